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
            var output = new LineWriter(Console.OpenStandardOutput(), utf8) { AutoFlush = true };
            Console.SetOut(TextWriter.Synchronized(output));
            var loop = new MainLoop();
            var screen = new TextScreen(loop, Console.Out, () => output.AtLineStart);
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

    // Standard output, knowing whether the app's own output left a line unfinished.
    class LineWriter : StreamWriter
    {
        public LineWriter(Stream stream, Encoding encoding) : base(stream, encoding)
        {
        }

        public bool AtLineStart { get; private set; } = true;

        public override void Write(char value)
        {
            base.Write(value);
            AtLineStart = value == '\n';
        }

        public override void Write(char[] buffer, int index, int count)
        {
            base.Write(buffer, index, count);
            AtLineStart = count > 0 ? buffer[index + count - 1] == '\n' : AtLineStart;
        }

        public override void Write(string value)
        {
            base.Write(value);
            AtLineStart = string.IsNullOrEmpty(value) ? AtLineStart : value[value.Length - 1] == '\n';
        }
    }
}
