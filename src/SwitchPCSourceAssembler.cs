/*
 * Looks up playback endpoint names for one device. GetPCSources asks the client for the list under
 * the handle of the DeviceInfo given at construction.
 */
using Ixtelin.Synapse3.Common;
using System.Collections.Generic;

namespace Ixtelin.Synapse3.CommonVMs.SwitchPCSource
{
    /// <summary>
    /// Gathers the PC's playback endpoints that belong to one device.
    /// </summary>
    public class SwitchPCSourceAssembler
    {
        private readonly PlaybackAudioDeviceClient client;
        private readonly DeviceInfo device;

        public SwitchPCSourceAssembler(PlaybackAudioDeviceClient client, DeviceInfo device)
        {
            this.client = client;
            this.device = device;
        }

        /// <summary>
        /// The handle is read on every call, so a later change to that DeviceInfo's Handle changes
        /// which list is returned.
        /// </summary>
        public List<string> GetPCSources()
        {
            return client.GetPlaybackDevices(device.Handle);
        }
    }
}
