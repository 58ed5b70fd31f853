// Stand-in for the game's servers: the internet-cafe package server (/rockpay/get, /rockpay/del)
// and the SMS-billing status server (/pbp/mt, /pbp/dn), as one small HTTP server on 127.0.0.1.
// It answers unpaid: no package ("0") and a failed billing status ("5"); a test may set others.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

public static class GameServer
{
    // Paid packages by MAC address: "money|walnutrium".
    public static Dictionary<string, string> Packages = new Dictionary<string, string>();
    public static string MTStatus = "5";
    public static string DNStatus = "5";
    private static HttpListener s_listener;

    public static void Start(string anyUrl)
    {
        if (s_listener != null)
        {
            return;
        }
        Uri uri = new Uri(anyUrl);
        s_listener = new HttpListener();
        s_listener.Prefixes.Add("http://" + uri.Host + ":" + uri.Port + "/");
        try
        {
            s_listener.Start();
        }
        catch (HttpListenerException e)
        {
            Console.WriteLine("[server] cannot listen on port " + uri.Port + ": " + e.Message);
            return;
        }
        Thread thread = new Thread(Serve);
        thread.IsBackground = true;
        thread.Start();
    }

    private static void Serve()
    {
        while (true)
        {
            HttpListenerContext context = s_listener.GetContext();
            string path = context.Request.Url.AbsolutePath;
            string macId = context.Request.QueryString["macid"] ?? string.Empty;
            string answer;
            lock (Packages)
            {
                string package;
                if (path == "/rockpay/get")
                {
                    answer = Packages.TryGetValue(macId, out package) ? macId + "|" + package : "0";
                }
                else if (path == "/rockpay/del")
                {
                    answer = Packages.Remove(macId) ? "1" : "0";
                }
                else if (path == "/pbp/mt")
                {
                    answer = MTStatus;
                }
                else if (path == "/pbp/dn")
                {
                    answer = DNStatus;
                }
                else
                {
                    answer = string.Empty;
                    context.Response.StatusCode = 404;
                }
            }
            Console.WriteLine("[server] " + context.Request.Url.PathAndQuery + " -> " + answer);
            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
