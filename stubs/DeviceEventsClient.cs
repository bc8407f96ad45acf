// Stand-in for the device service's event feed, which is not part of this project: the host side
// raises what the device would report.
using Ixtelin.Synapse3.Contract.Common;
using System;

namespace Ixtelin.Synapse3.Common
{
    public class DeviceEventsClient
    {
        private static readonly DeviceEventsClient instance = new DeviceEventsClient();

        public event Action<Device, Guid> OnProfileChanged;
        public event Action<Device> OnAudioEndpointsChanged;

        public static DeviceEventsClient getInstance()
        {
            return instance;
        }

        public void RaiseProfileChanged(Device device, Guid profileId)
        {
            OnProfileChanged?.Invoke(device, profileId);
        }

        public void RaiseAudioEndpointsChanged(Device device)
        {
            OnAudioEndpointsChanged?.Invoke(device);
        }
    }
}
