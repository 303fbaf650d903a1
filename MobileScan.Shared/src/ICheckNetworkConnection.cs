/*
 * Declares checks for general network availability and for whether an address and port are
 * reachable.
 */
namespace MobileScan.Shared
{
    public interface ICheckNetworkConnection
    {
        bool NetworkAvailable();
        bool IsReachable(string ip, string port);
    }
}
