using System;

namespace Brarito.Rental.Model.Planogram
{
    /// <summary>
    /// A planogram document as listed by the kiosk client service: Path plus Filename locate it.
    /// </summary>
    public class Planogram
    {
        public string Path { get; set; }

        public string Filename { get; set; }

        public string Name { get; set; }

        public DateTime StartDate { get; set; }

        public FileType FileType { get; set; }
    }
}
