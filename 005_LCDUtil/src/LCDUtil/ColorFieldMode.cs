namespace LCDUtil
{
    /// <summary>
    /// Values are compared by name when parsed, so reordering does not affect parsing but changes
    /// the stored numbers.
    /// </summary>
    public enum ColorFieldMode
    {
        DEFAULT_MODE = 0,
        SRGB_MODE = 1,
        P3_MODE = 2
    }
}
