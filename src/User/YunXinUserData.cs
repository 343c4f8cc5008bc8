/*
 * Manages the NIM client lifecycle for one user. It chooses the data directory, initializes the
 * SDK, logs in and out, watches disconnects and reconnects, and registers an account with an HTTP
 * server. AppDataPath resolves the directory that InitApp passes to ClientAPI.Init. LoginApp
 * stores the account in a static field before logging in. Login, logout and reconnect results
 * arrive in SDK callbacks that only write logs or pass text to Tools.LogTips. DoLogout ends in
 * ClientAPI.Cleanup.
 */
using NIM;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace User
{
    /// <summary>
    /// 用户信息
    /// </summary>
    internal sealed class YunXinUserData
    {
        /// <summary>
        /// AppKey is passed to ClientAPI.Login; RegisterURL is the endpoint UserRegister posts to.
        /// </summary>
        private const string AppKey = "YOUR_APP_KEY";
        private const string AppSecret = "YOUR_APP_SECRET";
        private const string RegisterURL = @"http://register.example/xh/p/api/wyyx/register";
        private static string _userAccout;

        /// <summary>
        /// Reads and writes the account last stored by LoginApp; assigning it does not log in.
        /// </summary>
        internal static string UserAccount
        {
            get { return _userAccout; }
            set { _userAccout = value; }
        }

        /// <summary>
        /// 初始化app
        /// </summary>
        /// <param name="appdatePath"></param>
        internal static bool InitApp(string appdatePath)
        {
            Debug.Log(appdatePath);
            // The path is passed with an empty string and null as the remaining arguments; the
            // boolean result is logged and returned to the caller.
            var result = ClientAPI.Init(appdatePath, "", null);
            Debug.Log(result ? "初始化成功" : "初始化失败");
            return result;
        }


        /// <summary>
        /// 读取AppDataPath
        /// </summary>
        /// <param name="_appDataPath">Editor路径必须获取</param>
        internal static string AppDataPath(string _appDataPath)
        {
            // Only an empty argument is resolved by platform; a given path is returned as it is. On
            // platforms other than iPhone, Android and Windows, the empty value is returned unchanged.
            if (string.IsNullOrEmpty(_appDataPath))
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)//苹果操作系统
                {
                    // iPhone and Android get subfolders of persistentDataPath, while Windows gets
                    // a relative folder name, which resolves against the process's working
                    // directory.
                    _appDataPath = Application.persistentDataPath + "/Nurse";
                }
                else if (Application.platform == RuntimePlatform.Android)//安卓操作系统
                {
                    _appDataPath = Application.persistentDataPath + "/Nim";
                }
                else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    _appDataPath = "NimUnityDemo";
                }
                Debug.Log("AppDataPath:" + _appDataPath);
                return _appDataPath;
            }
            return _appDataPath;
        }

        /// <summary>
        /// 登陆 token在有效时间内是登陆，过期需要重新获取token
        /// </summary>
        /// <param name="Account"></param>
        /// <param name="Token"></param>
        internal static void LoginApp(string Account, string Token)
        {
            // Records the account, logs the current state and logs in with the token; the result
            // arrives in HandleLoginResult.
            _userAccout = Account;
            // The state read here is only logged; login proceeds whatever it is.
            NIMLoginState state = GetLoginState();
            Debug.Log("<color=green>登陆状态为</color>" + state);
            ClientAPI.Login(AppKey, Account, Token, HandleLoginResult);
        }


        private static void HandleLoginResult(NIMLoginResult result)
        {
            // Only the Login step inspects result.Code. Linking and Link are just logged, Logining
            // is ignored, and any other step matches no case.
            switch (result.LoginStep)
            {
                case NIMLoginStep.kNIMLoginStepLinking:
                    Debug.Log("建立连接");
                    break;
                case NIMLoginStep.kNIMLoginStepLink:
                    Debug.Log("连接到服务器");
                    break;
                case NIMLoginStep.kNIMLoginStepLogining:
                    break;
                case NIMLoginStep.kNIMLoginStepLogin:
                    switch (result.Code)
                    {
                        case ResponseCode.kNIMResSuccess:
                            Debug.Log("登录成功----");
                            break;
                        case ResponseCode.kNIMResUidPassError:
                            Debug.Log("账号或密码错误----" + result.Code);
                            break;
                        case ResponseCode.kNIMResTimeoutError:
                            Debug.Log("请求过程超时----" + result.Code);
                            break;
                        case ResponseCode.kNIMResParameterError:
                            Debug.Log("参数错误----" + result.Code);
                            break;
                        case ResponseCode.kNIMResConnectionError:
                            Debug.Log("网络连接错误----" + result.Code);
                            break;
                        case ResponseCode.kNIMResAccountBlock:
                            Debug.Log("账号被禁用:----" + result.Code);
                            break;
                        // Codes without their own case are written with Debug.LogError rather than
                        // Debug.Log.
                        default:
                            Debug.LogError("错误----" + result.Code);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// 断线重连配置
        /// </summary>
        internal static void RegisterAutoLoginCallback()
        {
            // Both registered callbacks only pass a text to Tools.LogTips and write a log line.
            ClientAPI.RegDisconnectedCb(OnDisconnected);
            ClientAPI.RegAutoReloginCb(OnAutoRelogin, null);
        }

        /// <summary>
        /// 自动重连回调
        /// </summary>
        /// <param name="result"></param>
        private static void OnAutoRelogin(NIMLoginResult result)
        {
            Tools.LogTips(string.Format("自动重连:{0}", result.Serialize()));
            Debug.Log(string.Format("自动重连:{0}", result.Serialize()));
        }

        /// <summary>
        /// 掉线
        /// </summary>
        private static void OnDisconnected()
        {
            Tools.LogTips("网络连接断开，已掉线");
            Debug.Log("网络连接断开，已掉线");
        }

        /// <summary>
        /// 登出
        /// </summary>
        internal static void DoLogout()
        {
            // The logout result arrives later, through OnAppLogoutCompleted, which cleans up.
            ClientAPI.Logout(NIMLogoutType.kNIMLogoutAppExit, OnAppLogoutCompleted);
        }

        /// <summary>
        /// 登出成功回调
        /// </summary>
        /// <param name="result"></param>
        private static void OnAppLogoutCompleted(NIMLogoutResult result)
        {
            Debug.Log("帐户注销 : " + result.ToString());
            Tools.LogTips("帐户注销 : " + result.ToString());
            ClientAPI.Cleanup();//方法逻辑登出后继续使用SDK需要调用 NIMClient.Init() API
        }

        /// <summary>
        /// 获取登录状态
        /// </summary>
        /// <returns></returns>
        internal static NIMLoginState GetLoginState()
        {
            return ClientAPI.GetLoginState(null);
        }

        /// <summary>
        /// 用户注册服务器
        /// </summary>
        /// <param name="accid"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        internal static IEnumerator UserRegister(string accid, string name)
        {
            // This is a coroutine, so nothing is sent until a MonoBehaviour runs it with
            // StartCoroutine. Giving WWW a form makes it send a POST with accid and name as
            // fields.
            WWWForm form = new WWWForm();
            form.AddField("accid", accid);
            form.AddField("name", name);

            WWW www = new WWW(RegisterURL, form);
            // Yielding the WWW suspends the coroutine until the request finishes. The response
            // text is only logged, and nothing is handed back to the caller.
            yield return www;
            if (www.isDone)
            {

                Debug.Log(www.text);
            }
        }
    }
}
