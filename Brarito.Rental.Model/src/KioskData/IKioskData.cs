/*
 * A contract that reports whether data has been staged and returns a data instance.
 */
using Brarito.Rental.Model.KioskData;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Model.KioskData
{
	public interface IKioskData
	{
		bool HasStaged();
		IKioskDataInstance GetData();
	}
}
