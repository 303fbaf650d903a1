using MobileScan.Json.Enum;
using SQLite;

namespace MobileScan.Shared.Model
{
    /// <summary>
    /// Rows are looked up by Type, Language and ProfileKey together, so one Code can appear once
    /// for each language and profile.
    /// </summary>
    public class ExceptionCode : BaseEntity
    {
        [MaxLength(10)]
        public string Code { get; set; }

        [MaxLength(30)]
        public string Description { get; set; }

        /// <summary>
        /// The BothParcelAndOrders type shows up in both the order list and the item list.
        /// </summary>
        public ExceptionCodeTypeEnum Type { get; set; }

        public LanguageEnum Language { get; set; }

        //Last update of data from server
        public System.DateTime LastUpdated { get; set; }

        public string ProfileKey { get; set; }
    }
}
