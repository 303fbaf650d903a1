/*
 * Language of an exception code text; Spanish takes the implicit value 1.
 */
namespace MobileScan.Json.Enum
{
    public enum LanguageEnum
    {
        English = 0,Spanish
    }
}
