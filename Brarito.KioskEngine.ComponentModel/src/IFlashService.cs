/*
 * Declares control of a stack of movie files: push one into a screen rectangle, peek at the top
 * file name, pop it or switch it.
 */
using System.Drawing;

namespace Brarito.KioskEngine.ComponentModel
{
    public interface IFlashService
    {
        void Reset();
        void ClearCache();
        void SwitchTopMovie(string fileName);
        void PopFlashMovie();
        string PeekFlashMovie();
        void PushFlashMovie(string fileName, Rectangle zone);
    }
}
