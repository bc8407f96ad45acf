/*
 * Maps a DeviceInfo to a new Device that carries only its handle.
 */
using Ixtelin.Synapse3.Contract.Common;

namespace Ixtelin.Synapse3.Common
{
    public static class UtilityFunctions
    {
        public static Device ConvertDevice(DeviceInfo deviceInfo)
        {
            // A null deviceInfo throws NullReferenceException.
            return new Device { Handle = deviceInfo.Handle };
        }
    }
}
