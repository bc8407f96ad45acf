// Stand-in for the device service's profile store, which is not part of this project: it keeps
// each device's profiles and active profile in memory, shared by every client, and hands out
// copies as the service does over its connection.
using Ixtelin.Synapse3.Contract.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtelin.Synapse3.Common
{
    public class ProfileControllerClient : IDisposable
    {
        private static readonly object storeLock = new object();
        private static readonly Dictionary<int, List<Profile>> profilesByHandle = new Dictionary<int, List<Profile>>();
        private static readonly Dictionary<int, Guid> activeProfileIdByHandle = new Dictionary<int, Guid>();

        public List<Profile> GetProfilesByDeviceHandle(int handle)
        {
            lock (storeLock)
            {
                return ProfilesOf(handle).Select(Copy).ToList();
            }
        }

        /// <summary>
        /// Returns a new, empty profile when the device has no active profile.
        /// </summary>
        public Profile GetActiveProfileByDeviceHandle(int handle)
        {
            lock (storeLock)
            {
                Guid activeId;
                var active = activeProfileIdByHandle.TryGetValue(handle, out activeId)
                    ? ProfilesOf(handle).FirstOrDefault(p => p.ProfileId == activeId)
                    : null;
                return active == null ? new Profile() : Copy(active);
            }
        }

        public void Set(Profile profile)
        {
            lock (storeLock)
            {
                activeProfileIdByHandle[profile.Device.Handle] = profile.ProfileId;
            }
        }

        public Profile Add(Device device)
        {
            lock (storeLock)
            {
                return Store(device, "Profile");
            }
        }

        /// <summary>
        /// Returns false when the device has no profile of that id; when the active profile is
        /// deleted, the first remaining one becomes active.
        /// </summary>
        public bool Delete(Profile profile)
        {
            lock (storeLock)
            {
                var handle = profile.Device.Handle;
                var profiles = ProfilesOf(handle);
                if (profiles.RemoveAll(p => p.ProfileId == profile.ProfileId) == 0)
                {
                    return false;
                }
                Guid activeId;
                if (activeProfileIdByHandle.TryGetValue(handle, out activeId) && activeId == profile.ProfileId)
                {
                    activeProfileIdByHandle.Remove(handle);
                    if (profiles.Count > 0)
                    {
                        activeProfileIdByHandle[handle] = profiles[0].ProfileId;
                    }
                }
                return true;
            }
        }

        public Profile Duplicate(Profile profile)
        {
            lock (storeLock)
            {
                return Store(profile.Device, profile.Name + " Copy");
            }
        }

        public bool Rename(Profile profile)
        {
            lock (storeLock)
            {
                var stored = ProfilesOf(profile.Device.Handle).FirstOrDefault(p => p.ProfileId == profile.ProfileId);
                if (stored == null)
                {
                    return false;
                }
                stored.Name = profile.Name;
                return true;
            }
        }

        public void Dispose()
        {
        }

        private static List<Profile> ProfilesOf(int handle)
        {
            List<Profile> profiles;
            if (!profilesByHandle.TryGetValue(handle, out profiles))
            {
                profiles = new List<Profile>();
                profilesByHandle[handle] = profiles;
            }
            return profiles;
        }

        /// <summary>
        /// Stores a new profile under the first of "name", "name 2", "name 3"... not yet used on
        /// the device.
        /// </summary>
        private static Profile Store(Device device, string name)
        {
            var profiles = ProfilesOf(device.Handle);
            var uniqueName = name;
            for (var number = 2; profiles.Any(p => p.Name == uniqueName); number++)
            {
                uniqueName = name + " " + number;
            }
            var profile = new Profile
            {
                ProfileId = Guid.NewGuid(),
                Name = uniqueName,
                Device = new Device { Handle = device.Handle }
            };
            profiles.Add(profile);
            return Copy(profile);
        }

        private static Profile Copy(Profile profile)
        {
            return new Profile
            {
                ProfileId = profile.ProfileId,
                Name = profile.Name,
                Device = new Device { Handle = profile.Device.Handle }
            };
        }
    }
}
