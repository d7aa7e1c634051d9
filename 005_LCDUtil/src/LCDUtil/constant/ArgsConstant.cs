/*
 * Defines one string constant, MonitorMode, as a compile-time const.
 */
namespace LCDUtil.constant
{
    public class ArgsConstant
    {
        public const string MonitorMode = "lcd_monitor_mode#0";
    }
}
