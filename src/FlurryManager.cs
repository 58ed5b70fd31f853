/*
 * Logs an event through FlurryAgent with one parameter. The value is passed before its key.
 */
using System.Collections.Generic;

public class FlurryManager
{
    public static void LogEventWithPara(string eventName, string value, string key)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters[key] = value;
        FlurryAgent.Instance.logEvent(eventName, parameters);
    }
}
