/*
 * Builds and sends peer-to-peer text and image messages through TalkAPI.SendMessage and reports
 * send results as tips and log lines. Both send methods fill in the receiver, the P2P session type
 * and a Unix-second timestamp. They then derive a client message ID as the uppercase MD5 of a
 * random number joined with a seconds string, held in the shared static fields rand and randtime.
 * No per-message callback is passed. Outcomes are seen only after OnSendMessageListener subscribes
 * OnSendMessageResult to OnSendMessageCompleted, and OnSendMessageListenerCancel removes that
 * subscription.
 */
using UnityEngine;
using NIM;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System;
using TORLERO.Common.Threading;
using NimUtility.Json;

namespace User
{
    /// <summary>
    /// 发送信息
    /// </summary>
    internal sealed class MessageSend
    {
        /// <summary>
        /// rand and randtime are overwritten by every send and hold the values of the most recent
        /// one; randtime is also reused for the image display name.
        /// </summary>
        static int rand;
        static string randtime;
        /// <summary>
        /// 发送文字信息
        /// </summary>
        /// <param name="ReceiveID">接收ID</param>
        /// <param name="Message">信息内容</param>
        internal static void MessageText(string ReceiveID, string Message)
        {
            // A null or empty text returns without sending anything.
            if (string.IsNullOrEmpty(Message))
                return;
            // TimeStamp is whole seconds since the Unix epoch.
            NIMTextMessage textMessage = new NIMTextMessage()
            {
                ReceiverID = ReceiveID,
                SessionType = NIM.Session.NIMSessionType.kNIMSessionTypeP2P,
                MessageType = NIM.NIMMessageType.kNIMMessageTypeText,
                TimeStamp = (DateTime.Now.ToUniversalTime().Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond
            };
            // rand falls in 0..9999, because Random.Range with int arguments excludes the upper
            // bound. randtime is the whole seconds elapsed since the epoch as converted to UTC.
            rand = UnityEngine.Random.Range(0, 10000);
            System.DateTime startTime = System.TimeZoneInfo.ConvertTimeToUtc(new System.DateTime(1970, 1, 1));
            randtime = ((long)(System.DateTime.Now - startTime).TotalSeconds).ToString();
            // The int is concatenated with the string before hashing: for example, rand 42 and
            // randtime "123456" hash the text "42123456".
            textMessage.ClientMsgID = Md5Sum(rand + randtime);
            textMessage.TextContent = Message;
            // Roaming, offline storage, server history and anti-spam are all switched on. The
            // anti-spam content is a JSON object built from type 1 and the message text.
            textMessage.Roaming = true;
            textMessage.SavedOffline = true;
            textMessage.ServerSaveHistory = true;
            textMessage.AntiSpamEnabled = true;
            var value = new JsonExtension();
            value.AddItem("type", 1);
            value.AddItem("data", textMessage.TextContent);
            textMessage.AntiSpamContent = value.Value;
            TalkAPI.SendMessage(textMessage, null);
        }

        /// <summary>
        /// 发送图片文件信息
        /// </summary>
        /// <param name="ReceiveID">接收ID</param>
        /// <param name="Imgpath">图片文件路径</param>
        internal static void MessageImg(string ReceiveID, string Imgpath)
        {
            // A missing file is not sent.
            if (!File.Exists(Imgpath))
                return;
            NIMImageMessage imageMessage = new NIMImageMessage()
            {
                ReceiverID = ReceiveID,
                SessionType = NIM.Session.NIMSessionType.kNIMSessionTypeP2P,
                MessageType = NIM.NIMMessageType.kNIMMessageTypeImage,
                TimeStamp = (DateTime.Now.ToUniversalTime().Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond
            };
            rand = UnityEngine.Random.Range(0, 10000);
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            randtime = ((long)(System.DateTime.Now - startTime).TotalSeconds).ToString();
            imageMessage.ClientMsgID = Md5Sum(rand + randtime);
            imageMessage.LocalFilePath = Imgpath;

            // The attachment carries the file hash, the byte size, a display name made of randtime
            // plus "img", the extension and the pixel size; RemoteUrl is set to a single space.
            NIMImageAttachment imageattachment = new NIMImageAttachment();
            // This MD5 is lowercase hex, unlike Md5Sum's uppercase.
            imageattachment.MD5 = getFileHash(Imgpath); //文件MD5         
            imageattachment.Size = GetFileSize(Imgpath); //文件大小
            imageattachment.RemoteUrl = " ";
            imageattachment.DisplayName = randtime + "img"; //文件显示名称
            // The extension is the path's extension without the dot: "a/b.jpeg" gives "jpeg".
            imageattachment.FileExtension = Path.GetExtension(Imgpath).TrimStart('.'); //文件扩展名
            // The size is read from the image itself.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(Imgpath));
            imageattachment.Width = texture.width;
            imageattachment.Height = texture.height;
            // The texture is destroyed as soon as its width and height have been copied into the
            // attachment.
            UnityEngine.Object.Destroy(texture);
            imageMessage.ImageAttachment = imageattachment;
            TalkAPI.SendMessage(imageMessage, null);
        }

        /// <summary>
        /// 发送消息结果-回调方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void OnSendMessageResult(object sender, MessageArcEventArgs args)
        {
            if (args != null && args.ArcInfo != null)
            {
                // Each listed response code passes a text to Tools.LogTips through Dispatcher.Run
                // and writes the same text to the debug log. Any other code takes the final else
                // branch.
                if (args.ArcInfo.Response == ResponseCode.kNIMLocalResAPIErrorEnterUndone)
                {
                    Dispatcher.Run(() =>
                    {
                        Tools.LogTips("登陆错误");//发送消息状态给界面上
                    });
                    Debug.Log("登陆错误");
                }
                else if (args.ArcInfo.Response == ResponseCode.kNIMLocalResAPIErrorInitUndone)
                {
                    Dispatcher.Run(() =>
                    {
                        Tools.LogTips("初始化错误");
                    });
                    Debug.Log("初始化错误");
                }
                else if (args.ArcInfo.Response == ResponseCode.kNIMLocalResNetworkError)
                {
                    Dispatcher.Run(() =>
                    {
                        Tools.LogTips("请检查网络");
                    });
                    Debug.Log("请检查网络");
                }
                else if (args.ArcInfo.Response == ResponseCode.kNIMResFrequently)
                {
                    Dispatcher.Run(() =>
                    {
                        Tools.LogTips("操作太过频繁");
                    });
                    Debug.Log("操作太过频繁");
                }
                else if (args.ArcInfo.Response == ResponseCode.kNIMResSuccess)
                {
                    Dispatcher.Run(() =>
                    {
                        Tools.LogTips("发送成功");
                    });
                    Debug.Log("发送成功");
                }
                else if (args.ArcInfo.Response == ResponseCode.kNIMResParameterError)
                {
                    Dispatcher.Run(() =>
                    {
                        Tools.LogTips("参数错误");
                    });
                    Debug.Log("参数错误");
                }
                else
                {
                    Dispatcher.Run(() =>
                    {
                        Tools.LogTips("未知错误，不方便告诉你");
                    });
                    Debug.Log("未知错误，不方便告诉你");
                }
            }
        }

        /// <summary>
        /// 发送信息注册监听
        /// </summary>
        internal static void OnSendMessageListener()
        {
            TalkAPI.OnSendMessageCompleted += OnSendMessageResult;
        }

        /// <summary>
        /// 发送信息注销监听
        /// </summary>
        internal static void OnSendMessageListenerCancel()
        {
            TalkAPI.OnSendMessageCompleted -= OnSendMessageResult;
        }

        private static string Md5Sum(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // The input is encoded as ASCII, and each of the 16 hash bytes becomes two uppercase
            // hex digits, giving 32 characters.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        private static string getFileHash(string filePath)
        {
            try
            {
                // The whole file is read into one buffer sized from its length and hashed in a
                // single pass.
                FileStream fileStream = new FileStream(filePath, FileMode.Open);
                int len = (int)fileStream.Length;
                Byte[] bytes = new Byte[len];
                fileStream.Read(bytes, 0, len);
                fileStream.Close();
                Byte[] md5Bytes = new MD5CryptoServiceProvider().ComputeHash(bytes);
                string hash = "";
                foreach (Byte b in md5Bytes)
                {
                    hash += b.ToString("x2");
                }
                return hash;
            }
            catch (FileNotFoundException e)
            {
                // Only a missing file is caught: its message goes to the console and an empty
                // string is returned. Other IO exceptions propagate to MessageImg.
                Console.WriteLine(e.Message);
                return "";
            }
        }

        private static long GetFileSize(string sFullName)
        {
            long lSize = 0;
            // A missing file gives 0 instead of throwing.
            if (File.Exists(sFullName))
                lSize = new FileInfo(sFullName).Length;
            return lSize;
        }
    }
}
