// Stand-ins for the two analytics services: each event is printed with its pairs on one line.
public static class Analytics
{
    public static void SendEvent(string name, params object[] keysAndValues)
    {
        var line = new System.Text.StringBuilder("EVENT " + name);
        for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            line.Append(" " + keysAndValues[i] + "=" + keysAndValues[i + 1]);
        System.Console.WriteLine(line);
    }
}

public static class YaMetrica
{
    public static void SendEvent(string name, params object[] keysAndValues)
    {
        Analytics.SendEvent(name, keysAndValues);
    }
}
