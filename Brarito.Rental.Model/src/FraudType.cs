/*
 * FraudType has three values; Default comes first, so it is the zero value.
 */
using Brarito.Rental.Model.KioskData;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Model
{
	public enum FraudType
	{
		Default,
		Paper,
		Peel
	}
	
}
