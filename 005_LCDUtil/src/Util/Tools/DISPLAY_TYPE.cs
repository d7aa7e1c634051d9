/*
 * Display types with fixed integer codes; -1 marks none, and two later names alias the Intel and
 * AMD codes.
 */
namespace Util.Tools
{
    /// <summary>
    /// 设备类型
    /// </summary>
    public enum DISPLAY_TYPE
    {
        DISPLAY_TYPE_NONE = -1,
        DISPLAY_TYPE_INTEL = 0,
        DISPLAY_TYPE_AMD = 1,
        DISPLAY_TYPE_QUALCOMM = 2,
        DISPLAY_TYPE_AMD_NEW = 3,
        DISPLAY_DEVICE_NVIDIA = 4,
        DISPLAY_DEVICE_NormalIntel = DISPLAY_TYPE_INTEL,
        DISPLAY_DEVICE_AMD = DISPLAY_TYPE_AMD,
    };
}
