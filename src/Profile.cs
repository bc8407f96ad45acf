using System;

namespace Ixtelin.Synapse3.Contract.Common
{
    /// <summary>
    /// A device profile. Two instances with the same ProfileId are the same profile, as the
    /// service hands out fresh objects on every call.
    /// </summary>
    public class Profile
    {
        public Guid ProfileId { get; set; }
        public string Name { get; set; }
        public Device Device { get; set; }

        public override bool Equals(object obj)
        {
            return obj is Profile other && other.ProfileId == ProfileId;
        }

        public override int GetHashCode()
        {
            return ProfileId.GetHashCode();
        }
    }
}
