// Stand-in for GSSdk, the ad SDK, which is not here: it shows no ad and writes each call.
using System;

public class GSSdk
{
    public static readonly GSSdk Instance = new();

    public void LogScreen(string screen) { Console.WriteLine("GSSdk.LogScreen(" + screen + ")"); }
    public void ShowSequence(int sequence) { Console.WriteLine("GSSdk.ShowSequence(" + sequence + ")"); }
    public void ShowBanner() { Console.WriteLine("GSSdk.ShowBanner()"); }
    public void HideBanner() { Console.WriteLine("GSSdk.HideBanner()"); }
}
