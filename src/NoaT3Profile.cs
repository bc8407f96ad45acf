using Ixtelin.Synapse3.Contract.Common;

namespace Ixtelin.Synapse3.NoaT3Model
{
    /// <summary>
    /// A device profile as the page lists it; the list is sorted by ProfileNameLocal.
    /// </summary>
    public class NoaT3Profile
    {
        public NoaT3Profile(Profile profile)
        {
            DeviceProfile = profile;
            ProfileNameLocal = profile.Name;
        }

        public Profile DeviceProfile { get; set; }
        public string ProfileNameLocal { get; set; }
    }
}
