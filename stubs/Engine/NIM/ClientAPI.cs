// Stand-in for the IM SDK's client (NIM ClientAPI): logs in through the relay at NIM_SERVER, pulls
// incoming messages every 0.3 s and keeps each account's message log in <Init folder>/<account>/msglog.json.
// Every callback and event reaches the app on the frame loop (UnityEngine.PlayerLoop.Post).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NIM
{
    public enum ResponseCode
    {
        kNIMResSuccess = 200, kNIMResUidPassError = 302, kNIMResTimeoutError = 408, kNIMResParameterError = 414,
        kNIMResConnectionError = 415, kNIMResFrequently = 416, kNIMResAccountBlock = 422,
        kNIMLocalResNetworkError = 10001, kNIMLocalResAPIErrorInitUndone, kNIMLocalResAPIErrorEnterUndone
    }

    public enum NIMLoginStep { kNIMLoginStepLinking, kNIMLoginStepLink, kNIMLoginStepLogining, kNIMLoginStepLogin }
    public enum NIMLoginState { kNIMLoginStateUnLogin, kNIMLoginStateLogin }
    public enum NIMLogoutType { kNIMLogoutChangeAccount, kNIMLogoutAppExit }

    public class NIMLoginResult
    {
        [JsonProperty("login_step")] public NIMLoginStep LoginStep { get; set; }
        [JsonProperty("err_code")] public ResponseCode Code { get; set; }
        public string Serialize() => JsonConvert.SerializeObject(this);
    }

    public class NIMLogoutResult
    {
        public ResponseCode Code { get; set; }
    }

    public delegate void LoginResultDelegate(NIMLoginResult result);
    public delegate void LogoutResultDelegate(NIMLogoutResult result);

    public static class ClientAPI
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        static string dataDir;
        internal static string server;
        static int session; // bumped by every login and logout: pulls of an older session stop
        internal static string Account { get; private set; }
        internal static bool LoggedIn { get; private set; }

        /// <summary>
        /// appInstallDir and config are ignored in this stub, while the SDK applies them when it
        /// starts up.
        /// </summary>
        public static bool Init(string appDataDir, string appInstallDir, object config)
        {
            if (string.IsNullOrEmpty(appDataDir)) return false;
            dataDir = Directory.CreateDirectory(appDataDir).FullName;
            return true;
        }

        /// <summary>
        /// appKey is ignored here; the SDK sends it with the login to identify the app.
        /// </summary>
        public static void Login(string appKey, string account, string token, LoginResultDelegate handler)
        {
            int s = ++session;
            Account = account;
            LoggedIn = false;
            string at = server = Environment.GetEnvironmentVariable("NIM_SERVER");
            PlayerLoop.RequestStarted();
            Task.Run(async () =>
            {
                var code = ResponseCode.kNIMResConnectionError;
                try { code = (int)(await Post(at + "login", "accid", account, "token", token))["code"] == 0 ? ResponseCode.kNIMResSuccess : ResponseCode.kNIMResUidPassError; }
                catch (Exception) { }
                PlayerLoop.RequestEnded(() =>
                {
                    if (s != session) return;
                    LoggedIn = code == ResponseCode.kNIMResSuccess;
                    if (LoggedIn) handler?.Invoke(new NIMLoginResult { LoginStep = NIMLoginStep.kNIMLoginStepLink, Code = code });
                    handler?.Invoke(new NIMLoginResult { LoginStep = NIMLoginStep.kNIMLoginStepLogin, Code = code });
                });
                while (code == ResponseCode.kNIMResSuccess && s == session)
                {
                    await Task.Delay(300);
                    JArray msgs = null;
                    try { if (s == session) msgs = (await Post(at + "pull", "accid", account))["msgs"] as JArray; }
                    catch (Exception) { }
                    if (msgs != null && msgs.Count > 0) PlayerLoop.Post(() =>
                    {
                        if (s != session) return;
                        foreach (JObject m in msgs)
                        {
                            var msg = NIMIMMessage.From(m);
                            Log(account, l => l.Add(msg));
                            TalkAPI.Received(msg);
                        }
                    });
                }
            });
        }

        public static NIMLoginState GetLoginState(object jsonExtension) =>
            LoggedIn ? NIMLoginState.kNIMLoginStateLogin : NIMLoginState.kNIMLoginStateUnLogin;

        // The relay never drops a connection: these handlers are accepted and never called.
        public static void RegDisconnectedCb(Action handler) { }
        public static void RegAutoReloginCb(LoginResultDelegate handler, object jsonExtension) { }

        public static void Logout(NIMLogoutType logoutType, LogoutResultDelegate handler)
        {
            session++;
            LoggedIn = false;
            PlayerLoop.Post(() => handler?.Invoke(new NIMLogoutResult { Code = ResponseCode.kNIMResSuccess }));
        }

        public static void Cleanup()
        {
            session++;
            LoggedIn = false;
            Account = null;
        }

        internal static async Task<JObject> Post(string url, params string[] fields)
        {
            var form = new List<KeyValuePair<string, string>>();
            for (int i = 0; i + 1 < fields.Length; i += 2) form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            using var res = await http.PostAsync(url, new FormUrlEncodedContent(form));
            return JObject.Parse(await res.EnsureSuccessStatusCode().Content.ReadAsStringAsync());
        }

        // An account's log, changed and saved when change is given; used on the frame loop only.
        internal static List<NIMIMMessage> Log(string account, Action<List<NIMIMMessage>> change = null)
        {
            string file = dataDir == null || account == null ? null : Path.Combine(dataDir, account, "msglog.json");
            var log = file != null && File.Exists(file) ? JArray.Parse(File.ReadAllText(file)).Select(t => NIMIMMessage.From((JObject)t)).ToList() : new List<NIMIMMessage>();
            if (change == null || file == null) return log;
            change(log);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(log, Formatting.Indented));
            return log;
        }
    }
}
