/*
 * Holds process-wide settings in one shared instance: current device, active profile and
 * basic-mode flag, reached through _instance or GetApplicationSettingInstance.
 */
using Ixtelin.Synapse3.Contract.Common;

namespace Ixtelin.Synapse3.Common
{
    public class ApplicationSetting
    {
        public static ApplicationSetting _instance = new ApplicationSetting();

        public DeviceInfo CurrentDevice { get; set; }
        public Profile ActiveProfile { get; set; }
        public bool IsBasicMode { get; set; }

        public static ApplicationSetting GetApplicationSettingInstance()
        {
            return _instance;
        }
    }
}
