/*
 * Holds kiosk data as a list of collections plus a version timestamp that starts at a fixed early
 * default until a caller sets it.
 */
using Brarito.Rental.Model.KioskData;
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Data
{
    public class KioskDataInstance : IKioskDataInstance
    {
        public DateTime VersionTimeStamp { get; set; }

        public List<Collection> Collections { get; } = new List<Collection>();

        public KioskDataInstance()
        {
            // The fixed default gives a known starting version before any real timestamp is
            // assigned.
            VersionTimeStamp = new DateTime(2000, 1, 1);
        }
    }
}
