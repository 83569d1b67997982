namespace Brarito.KioskEngine.ComponentModel.TrackData
{
    /// <summary>
    /// The data of one card read, as the rental session keeps it; its members come with their callers.
    /// </summary>
    public interface ITrackData
    {
    }
}
