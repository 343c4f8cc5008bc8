// One app session for a job test: the server replacement on a free loopback port, a fresh data
// folder, and the host example's scene and commands.
using System;
using System.IO;
using NurseServer;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class App : IDisposable
    {
        public readonly ServerHost Server = ServerHost.Start();
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "nurse-" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter Output = new StringWriter();
        public readonly Host Host;
        readonly TextWriter console = Console.Out;

        // guideSeen: the guide was left before (PlayerPrefs "Frist"), so the login screen comes first.
        public App(bool guideSeen = true)
        {
            Environment.SetEnvironmentVariable("NURSE_API", Server.BaseUrl + "xh/p/");
            Environment.SetEnvironmentVariable("NIM_SERVER", Server.BaseUrl + "nim/");
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
            if (guideSeen) PlayerPrefs.SetString("Frist", "false");
            Console.SetOut(Output);
            Host = new Host(Output);
            Start();
        }

        // Builds the scene anew on the same data folder, as a later run of the app.
        public void Start()
        {
            Host.BuildScene();
            Host.Settle();
        }

        // Runs commands and returns what they printed.
        public string Do(params string[] commands)
        {
            int from = Output.GetStringBuilder().Length;
            foreach (string c in commands) Host.Run(c);
            return Output.ToString().Substring(from);
        }

        public string Screen() => Do("show");

        public string Login(string phone = "13800000001", string password = "123456") => Do(
            "click PhoneLogin/Panel/Image/Btn_Yes",
            "type PhoneLogin/Password/InputField_PhoneNumber " + phone,
            "type PhoneLogin/Password/InputField_Password " + password,
            "click PhoneLogin/Password/Btn_Login");

        public void Dispose()
        {
            PlayerLoop.Reset();
            Console.SetOut(console);
            Server.Dispose();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
