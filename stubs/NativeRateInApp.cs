// Stand-in for the store's in-app review prompt: always available, it prints when shown.
public static class NativeRateInApp
{
    public static bool CanRateInApp() { return true; }

    public static void ShowRate() { System.Console.WriteLine("RATE IN APP"); }
}
