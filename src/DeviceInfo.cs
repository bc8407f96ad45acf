/*
 * Identifies a device by product, edition and handle.
 */
namespace Ixtelin.Synapse3.Common
{
    public class DeviceInfo
    {
        public int Product_ID { get; set; }
        public int Edition_ID { get; set; }
        public int Handle { get; set; }
    }
}
