namespace Util.Tools
{
    /// <summary>
    /// 设备类型
    /// </summary>
    public enum DISPLAY_TYPE
    {
        /// <summary>
        /// -1 means no display type was detected.
        /// </summary>
        DISPLAY_TYPE_NONE = -1,
        DISPLAY_TYPE_INTEL = 0,
        DISPLAY_TYPE_AMD = 1,
        DISPLAY_TYPE_QUALCOMM = 2,
        DISPLAY_TYPE_AMD_NEW = 3,
    };
}
