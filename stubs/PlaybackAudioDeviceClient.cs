// Stand-in for the PC's playback audio endpoints, which are not part of this project: the host
// side fills Endpoints with each device's endpoint names.
using System;
using System.Collections.Generic;

namespace Ixtelin.Synapse3.Common
{
    public class PlaybackAudioDeviceClient : IDisposable
    {
        public static Dictionary<int, List<string>> Endpoints = new Dictionary<int, List<string>>();

        public List<string> GetPlaybackDevices(int deviceHandle)
        {
            List<string> endpoints;
            return Endpoints.TryGetValue(deviceHandle, out endpoints)
                ? new List<string>(endpoints)
                : new List<string>();
        }

        public void Dispose()
        {
        }
    }
}
