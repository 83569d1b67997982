/*
 * Plays sound bytes, either waiting for the end or not, and stops playback.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public interface ISoundService
    {
        void PlaySync(byte[] sound);
        void PlayAsync(byte[] sound);
        void StopPlay();
    }
}
