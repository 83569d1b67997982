namespace Brarito.HAL.Core
{
    public enum MerchandisingModes
    {
        Mode0,
        VMZ_Gen2
    }

    /// <summary>
    /// The older spelling some callers use for the same modes.
    /// </summary>
    public static class MerchandizingMode
    {
        public const MerchandisingModes VMZ_Gen2 = MerchandisingModes.VMZ_Gen2;
    }
}
