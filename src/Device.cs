/*
 * Device identity used in events and profiles, reduced to its handle.
 */
namespace Ixtelin.Synapse3.Contract.Common
{
    public class Device
    {
        public int Handle { get; set; }
    }
}
