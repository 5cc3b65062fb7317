// Stand-in for Xamarin.Essentials' Connectivity: the served package's netstandard build throws for
// it, since the device part exists only in the phone builds. The device reports Internet unless a
// test sets it otherwise.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }
}
