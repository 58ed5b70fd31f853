// Stand-ins for the Prime31 Facebook plug-in (sign-in: the session is valid; a post is printed and
// its completion handler called) and the Flurry analytics plug-in (sessions and events are printed).
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class Facebook
    {
        public static Facebook instance = new Facebook();

        /// <summary>
        /// Calls the handler at once with a null error, where the plug-in answers after the network
        /// request.
        /// </summary>
        public void postMessage(string message, Action<string, object> completionHandler)
        {
            Console.WriteLine("[facebook] post: " + message);
            completionHandler(null, message);
        }

        public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
        {
            Console.WriteLine("[facebook] post: " + message + " | " + linkName + " " + link + " | image " + linkToImage);
            completionHandler(null, message);
        }
    }

    public static class FacebookAndroid
    {
        /// <summary>
        /// Always true, unlike the plug-in, which reports the real session state.
        /// </summary>
        public static bool isSessionValid()
        {
            return true;
        }
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            Console.WriteLine("[facebook] result: " + obj);
        }
    }
}

public class FlurryAgent
{
    public static FlurryAgent Instance = new FlurryAgent();

    public void onStartSession(string apiKey)
    {
        Console.WriteLine("[flurry] session started (" + apiKey + ")");
    }

    public void onEndSession()
    {
        Console.WriteLine("[flurry] session ended");
    }

    public void logEvent(string eventName, Dictionary<string, string> parameters)
    {
        List<string> pairs = new List<string>();
        foreach (KeyValuePair<string, string> p in parameters)
        {
            pairs.Add(p.Key + "=" + p.Value);
        }
        Console.WriteLine("[flurry] event " + eventName + " " + string.Join(", ", pairs));
    }
}
