/*
 * Copies every entry of a HAL error list into a kiosk-engine error list, turning entries flagged
 * as warnings into warnings and all others into errors with the same code, description and
 * details.
 */
using Brarito.HAL.Component.Model;
using Brarito.KioskEngine.ComponentModel;
using Error = Brarito.KioskEngine.ComponentModel.Error;


namespace Brarito.HardwareServices.Proxy
{
	public static class ErrorListExtensions
	{
		public static void AddToLocalErrorList(this HAL.Component.Model.ErrorList foreginErrorList,
			KioskEngine.ComponentModel.ErrorList errors)
		{
			foreach (var er in foreginErrorList)
				errors.Add(er.IsWarning
					? Error.NewWarning(er.Code, er.Description, er.Details)
					: Error.NewError(er.Code, er.Description, er.Details));
		}
	}
}
