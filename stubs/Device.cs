// Stand-in for the phone: fixed device facts, and an SMS that is printed, not sent.
using System;

public static class Device
{
    public static string DeviceId = "356938035643809";
    public static string CountryCode = "PH";
    public static string TelcoName = "Demo Telco";
    public static string MacAddress = "00:1A:2B:3C:4D:5E";
    public static bool NetworkReachable = true;

    public static bool SendSms(string phoneNumber, string text)
    {
        Console.WriteLine("[sms] to " + phoneNumber + ": " + text);
        return true;
    }
}
