/*
 * Holds a text measurement's result: its size, the characters fitted and the lines filled.
 */
using System.Drawing;

namespace Brarito.KioskEngine.ComponentModel
{
    public class MeasureTextResult
    {
        public SizeF Size { get; set; }
        public int CharactersFitted { get; set; }
        public int LinesFilled { get; set; }
    }
}
