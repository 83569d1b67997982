/*
 * Kiosk data whose settable timestamp identifies which version it is.
 */
using System;

namespace Brarito.Rental.Model.KioskData
{
	public interface IKioskDataInstance
	{
		DateTime VersionTimeStamp { get; set; }
	}
}
