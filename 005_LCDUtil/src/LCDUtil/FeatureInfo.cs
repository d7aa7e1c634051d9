namespace LCDUtil
{
    /// <summary>
    /// One eye-protection entry of the device table.
    /// </summary>
    public class EyeProtectInfo
    {
        /// <summary>
        /// 0, or 1 for the "rhine" type.
        /// </summary>
        public int type;
        public bool isPriority;
        public double protectValue;
    }

    /// <summary>
    /// One colour gamut entry of the device table: its mode and ICC file.
    /// </summary>
    public class ColorFieldInfo
    {
        public ColorFieldMode mode;
        public string iccFile;
    }
}
