using System;
using Microsoft.Win32;

namespace Util.Tools
{
    /// <summary>
    /// Finds the GPU vendor of the display adapter from the registry.
    /// </summary>
    public class DisplayQuery
    {
        /// <summary>
        /// The display adapter device class; each adapter is a numbered subkey (0000, 0001, …).
        /// </summary>
        private const string DisplayClassKey = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}";

        /// <summary>
        /// The first adapter, in subkey order, whose ProviderName names a known vendor decides;
        /// none gives DISPLAY_TYPE_NONE.
        /// </summary>
        public static DISPLAY_TYPE GetDisplayType()
        {
            using (RegistryKey classKey = Registry.LocalMachine.OpenSubKey(DisplayClassKey))
            {
                if (classKey == null)
                {
                    return DISPLAY_TYPE.DISPLAY_TYPE_NONE;
                }
                string[] adapters = classKey.GetSubKeyNames();
                Array.Sort(adapters, StringComparer.Ordinal);
                foreach (string adapter in adapters)
                {
                    using (RegistryKey adapterKey = classKey.OpenSubKey(adapter))
                    {
                        DISPLAY_TYPE type = GetVendorType(adapterKey?.GetValue("ProviderName") as string);
                        if (type != DISPLAY_TYPE.DISPLAY_TYPE_NONE)
                        {
                            return type;
                        }
                    }
                }
            }
            return DISPLAY_TYPE.DISPLAY_TYPE_NONE;
        }

        private static DISPLAY_TYPE GetVendorType(string providerName)
        {
            if (string.IsNullOrEmpty(providerName))
            {
                return DISPLAY_TYPE.DISPLAY_TYPE_NONE;
            }
            // Whole words only: "ati" is also inside "Corporation".
            foreach (string word in providerName.ToUpperInvariant().Split(' ', ',', '.', '(', ')'))
            {
                switch (word)
                {
                    case "NVIDIA":
                        return DISPLAY_TYPE.DISPLAY_DEVICE_NVIDIA;
                    case "AMD":
                    case "ATI":
                    case "ADVANCED":
                        return DISPLAY_TYPE.DISPLAY_DEVICE_AMD;
                    case "INTEL":
                        return DISPLAY_TYPE.DISPLAY_DEVICE_NormalIntel;
                    case "QUALCOMM":
                        return DISPLAY_TYPE.DISPLAY_TYPE_QUALCOMM;
                }
            }
            return DISPLAY_TYPE.DISPLAY_TYPE_NONE;
        }
    }
}
