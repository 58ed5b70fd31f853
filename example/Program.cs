using System;
using UnityEngine;

// Starts the game and reads commands, one a line, until quit or the end of input.
// With "--language NAME" the phone's language is NAME (English, Chinese, ChineseSimplified, ChineseTraditional, Korean, Turkish, Arabic).
public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length == 2 && args[0] == "--language")
        {
            if (!Enum.TryParse(args[1], true, out Application.systemLanguage))
            {
                Console.WriteLine("no language " + args[1] + "; the languages are " + string.Join(", ", Enum.GetNames(typeof(SystemLanguage))));
                return;
            }
        }
        Host host = new Host(Console.Out);
        Console.WriteLine("The endless level is loaded; type help for the commands.");
        string line;
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            try
            {
                host.Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("cannot do that: " + e.Message);
            }
        }
    }
}
