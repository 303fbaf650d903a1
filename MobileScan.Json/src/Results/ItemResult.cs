/*
 * One expected item of a downloaded order, identified by barcode, with its piece count, pallet,
 * item type and owning order id.
 */
using MobileScan.Json.Enum;
using System.Runtime.Serialization;

namespace MobileScan.Json.Results
{
    [DataContract]
    public class ItemResult
    {
        [DataMember]
        public string Barcode { get; set; }
        [DataMember]
        public int ExpectedPieces { get; set; }
        [DataMember]
        public string Pallet { get; set; }
        [DataMember]
        public ItemTypeEnum ItemType { get; set; }
        [DataMember]
        public string TmsOrderId { get; set; }
    }
}
