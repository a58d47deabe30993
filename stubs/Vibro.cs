// Stand-in for the vibration device: it counts the pulses it would give while not muted.
public static class Vibro
{
    public static bool Muted { get; private set; }
    public static int Pulses { get; private set; }

    public static void Mute(bool mute) { Muted = mute; }

    public static void Light() { Pulse(); }
    public static void Medium() { Pulse(); }
    public static void Heavy() { Pulse(); }

    static void Pulse()
    {
        if (!Muted)
            Pulses++;
    }
}
