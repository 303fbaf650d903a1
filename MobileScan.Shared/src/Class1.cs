/*
 * Empty public class with only a parameterless constructor and no other members.
 */
namespace MobileScan.Shared
{
    public class Class1
    {
        public Class1()
        {
        }
    }
}
