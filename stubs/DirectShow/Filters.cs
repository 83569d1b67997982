// Stand-in for the DirectShow device enumeration of the capture library 021 uses (Windows COM, not here).
// The video input category holds one stand-in camera.
using System;
using System.Collections.Generic;

namespace Brarito.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; private set; }

        public string MonikerString { get; private set; }
    }

    public class FilterInfoCollection : List<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
        {
            if (category == FilterCategory.VideoInputDevice)
                Add(new FilterInfo("Stand-in camera", "@device:stand-in:camera0"));
        }
    }
}
