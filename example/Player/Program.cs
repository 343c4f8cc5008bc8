// Entry of the host example: dotnet run --project example/Player -- [script-file] (commands from the file or stdin).
using System;
using System.IO;

namespace Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var host = new Host(Console.Out);
            host.BuildScene();
            host.Settle();
            using (TextReader reader = args.Length > 0 ? new StreamReader(args[0]) : Console.In)
            {
                host.RunScript(reader);
            }
            UnityEngine.PlayerLoop.Reset();
        }
    }
}
