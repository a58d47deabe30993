// Stand-in for the ad network: it raises _AdShown and _AdHidden around an ad (a run or a test
// invokes them as the network would) and keeps whether the banner is up.
public static class ADs
{
    public static System.Action<bool> _AdShown;
    public static System.Action<bool> _AdHidden;

    static bool s_banner;

    public static bool HasBanner() { return s_banner; }

    public static void ShowBanner(bool top)
    {
        s_banner = true;
        System.Console.WriteLine("BANNER SHOWN");
    }
}
