namespace DFSSearchPluginCommonModle
{
    /// <summary>
    /// Category of a result; the order is the tie-break order of equal scores in the best-fit view.
    /// </summary>
    public enum PluginType
    {
        Programs,
        Documents,
        Images,
        Videos,
        Audio,
        Archives,
        Folders,
        Others,
        RemoteFiles,
        Web
    }

    /// <summary>
    /// Whether a result lives on this PC or on the connected remote device.
    /// </summary>
    public enum PluginDeviceType
    {
        PluginDeviceLocal,
        PluginDeviceRemote
    }

    public class ProgramType
    {
        /// <summary>
        /// How a program result is started: from its RunPath, or as a UWP app by its ProgramID.
        /// </summary>
        public enum ProgramTypeEnum
        {
            ProgramTypeWin32,
            ProgramTypeUWPs
        }
    }
}
