/*
 * One exception code with its description, the kind of record it applies to, its language and a
 * profile key.
 */
using MobileScan.Json.Enum;
using System.Runtime.Serialization;

namespace MobileScan.Json.Results
{
    public class ExceptionCodeResult
    {
        /// <summary>
        /// Only ProfileKey gets a default; the other strings stay null.
        /// </summary>
        public ExceptionCodeResult()
        {
            this.ProfileKey = string.Empty;
        }
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public ExceptionCodeTypeEnum Type { get; set; }
        [DataMember]
        public LanguageEnum Language { get; set; }
        [DataMember]
        public string ProfileKey { get; set; }
    }
}
