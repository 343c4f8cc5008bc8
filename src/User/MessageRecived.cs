/*
 * Listens for incoming NIM messages and forwards text and image message contents, serialized as
 * indented JSON, to the static callBack through Dispatcher.Run. Listening starts with
 * OnReceiveMessageHandleListener and stops with OnReceiveMessageHandleCancel. Registering twice
 * adds the handler twice, so each message would then be handled twice.
 */
using UnityEngine;
using NIM;
using TORLERO.Common.Threading;

namespace User
{
    /// <summary>
    /// 消息接收
    /// </summary>
    internal sealed class MessageRecived
    {
        /// <summary>
        /// Public and static, so any code can set or replace it; while it is null, matching
        /// messages are only logged.
        /// </summary>
        public static UnityEngine.Events.UnityAction<string> callBack;

        /// <summary>
        /// 接收信息注册监听
        /// </summary>
        internal static void OnReceiveMessageHandleListener()
        {
            Debug.Log("接收信息注册");
            TalkAPI.OnReceiveMessageHandler += OnMessageReceived;
        }

        /// <summary>
        /// 接收信息注销监听
        /// </summary>
        internal static void OnReceiveMessageHandleCancel()
        {
            TalkAPI.OnReceiveMessageHandler -= OnMessageReceived;
        }

        private static void OnMessageReceived(object sender, NIMReceiveMessageEventArgs args)
        {
            if (args != null && args.Message != null)
            {
                // Audio and video messages reach empty branches, and any other type matches no
                // branch, so only text and image contents are logged and forwarded.
                if (args.Message.MessageContent.MessageType == NIMMessageType.kNIMMessageTypeText)
                {
                    Debug.Log(args.Message.MessageContent.SerializeWithIndented());
                    if (callBack != null)
                    {
                        // The content is serialized a second time here, and the closure captures
                        // the resulting string.
                        var msg = args.Message.MessageContent.SerializeWithIndented();
                        Dispatcher.Run(() =>
                        {
                            callBack?.Invoke(msg);
                        });
                    }
                }
                else if (args.Message.MessageContent.MessageType == NIMMessageType.kNIMMessageTypeAudio)
                {

                }
                else if (args.Message.MessageContent.MessageType == NIMMessageType.kNIMMessageTypeVideo)
                {

                }
                else if (args.Message.MessageContent.MessageType == NIMMessageType.kNIMMessageTypeImage)
                {
                    Debug.Log(args.Message.MessageContent.SerializeWithIndented());
                    if (callBack != null)
                    {
                        var msg = args.Message.MessageContent.SerializeWithIndented();
                        Dispatcher.Run(() =>
                        {
                            callBack?.Invoke(msg);
                        });
                    }
                }
            }
        }
    }
}
