/*
 * Runs the FARRTray plug-in from the command line, playing the launcher's role. It prints the
 * general info, and with a query argument it lists each result's caption, group, path and icon
 * file. With a second argument it executes that result. If the result clears the hide flag, it
 * keeps this thread's messages flowing until Enter is pressed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FARRCSharpSDK;
using FARRTunes;

namespace Example
{
    /// <summary>
    /// Does the launcher's part: Example.exe [query [result number]].
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            FARRTray plugin = new FARRTray();
            // Commands meant for the launcher are only printed, not acted on.
            plugin.FARRCommand += (command, parameter) => Console.WriteLine("command: " + command + " " + parameter);
            GeneralInfo info = plugin.GetGeneralInfo();
            // Reflection over the public fields prints every GeneralInfo value, so a field added
            // there shows up without changing this loop.
            foreach (var field in typeof(GeneralInfo).GetFields())
                Console.WriteLine(field.Name + ": " + field.GetValue(info));
            if (args.Length == 0)
                return;

            var results = plugin.Query(args[0]);
            Console.WriteLine(results.Count + " results for \"" + args[0] + "\"");
            for (int i = 0; i < results.Count; i++)
            {
                string group, path;
                results[i].GetData(out group, out path);
                Console.WriteLine((i + 1) + ". " + results[i].CaptionRaw + " | " + group + " | " + path + " | " + results[i].IconFilename);
            }
            if (args.Length < 2)
                return;

            bool hide = true;
            // The number is 1-based, so "2" runs results[1]; a non-number makes int.Parse throw,
            // and a number outside 1..Count throws on the index.
            results[int.Parse(args[1]) - 1].Execute(ref hide);
            if (hide)
                return;
            Console.WriteLine("The launcher stays open; press Enter to close it.");
            // Console.ReadLine blocks, so it runs on a pool thread while this thread pumps its
            // queue with DoEvents every 20 ms until Enter arrives.
            Task<string> enter = Task.Run(() => Console.ReadLine());
            while (!enter.IsCompleted)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
