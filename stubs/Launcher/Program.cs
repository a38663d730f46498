// Stand-in for the phone (Android's launcher): it starts the activity marked MainLauncher on the main thread's loop,
// then takes the user's commands from standard input, one a line, and shows the screen as text (TextScreen).
// End of input is quit.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var utf8 = new UTF8Encoding(false);
            var output = new StreamWriter(Console.OpenStandardOutput(), utf8) { AutoFlush = true };
            Console.SetOut(output);
            var loop = new MainLoop();
            var screen = new TextScreen(loop, Console.Out);
            loop.Post(_ => Android.App.Phone.Start(typeof(WiFiCO2Sensor.Droid.MainActivity).Assembly), null);
            new Thread(() =>
            {
                var input = new StreamReader(Console.OpenStandardInput(), utf8);
                screen.Execute("start");
                string line;
                while (!screen.Finished && (line = input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length > 0 && !line.StartsWith("#"))
                    {
                        screen.Execute(line);
                    }
                }
                if (!screen.Finished)
                {
                    screen.Execute("quit");
                }
                Environment.Exit(0);
            }) { IsBackground = true }.Start();
            loop.Run();
            return 0;
        }
    }
}
