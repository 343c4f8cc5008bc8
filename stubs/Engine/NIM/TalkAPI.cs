// Stand-in for the IM SDK's messages and sending (NIM TalkAPI): a message goes to the relay at NIM_SERVER,
// takes the relay's time and is kept in the sender's own log. JSON keys as in the team contract.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NIM.Session;
using UnityEngine;

namespace NIM
{
    public enum NIMMessageType { kNIMMessageTypeText = 0, kNIMMessageTypeImage = 1, kNIMMessageTypeAudio = 2, kNIMMessageTypeVideo = 3 }

    [JsonObject(MemberSerialization.OptIn)]
    public class NIMIMMessage
    {
        [JsonProperty("to_type")] public NIMSessionType SessionType { get; set; }
        [JsonProperty("to_accid")] public string ReceiverID { get; set; }
        [JsonProperty("from_id")] public string SenderID { get; set; }
        [JsonProperty("from_nick")] public string SenderNickname { get; set; }
        [JsonProperty("time")] public long TimeStamp { get; set; }
        [JsonProperty("msg_type")] public NIMMessageType MessageType { get; set; }
        [JsonProperty("msg_body")] internal string Body { get; set; }
        [JsonProperty("msg_attach")] internal NIMImageAttachment Attach { get; set; }
        [JsonProperty("client_msg_id")] public string ClientMsgID { get; set; }
        public bool Roaming { get; set; }
        public bool SavedOffline { get; set; }
        public bool ServerSaveHistory { get; set; }
        public bool AntiSpamEnabled { get; set; }
        public string AntiSpamContent { get; set; }

        public string SerializeWithIndented() => JsonConvert.SerializeObject(this, Formatting.Indented);

        internal static NIMIMMessage From(JObject json) => (NIMIMMessage)json.ToObject((int)json["msg_type"] switch
        { 0 => typeof(NIMTextMessage), 1 => typeof(NIMImageMessage), _ => typeof(NIMIMMessage) });
    }

    public class NIMTextMessage : NIMIMMessage
    {
        public NIMTextMessage() { MessageType = NIMMessageType.kNIMMessageTypeText; }
        public string TextContent { get => Body; set => Body = value; }
    }

    public class NIMImageMessage : NIMIMMessage
    {
        public NIMImageMessage() { MessageType = NIMMessageType.kNIMMessageTypeImage; }
        public string LocalFilePath { get; set; }
        public NIMImageAttachment ImageAttachment { get => Attach; set => Attach = value; }
    }

    public class NIMImageAttachment
    {
        [JsonProperty("md5")] public string MD5 { get; set; }
        [JsonProperty("size")] public long Size { get; set; }
        [JsonProperty("url")] public string RemoteUrl { get; set; }
        [JsonProperty("name")] public string DisplayName { get; set; }
        [JsonProperty("ext")] public string FileExtension { get; set; }
        [JsonProperty("w")] public int Width { get; set; }
        [JsonProperty("h")] public int Height { get; set; }
    }

    public class NIMReceivedMessage
    {
        public NIMIMMessage MessageContent { get; set; }
    }

    public class MessageArc
    {
        public ResponseCode Response { get; set; }
    }

    public class MessageArcEventArgs : EventArgs
    {
        public MessageArcEventArgs(MessageArc arc) { ArcInfo = arc; }
        public MessageArc ArcInfo { get; }
    }

    public static class TalkAPI
    {
        public static event EventHandler<NIMReceiveMessageEventArgs> OnReceiveMessageHandler;

        internal static void Received(NIMIMMessage msg) =>
            OnReceiveMessageHandler?.Invoke(null, new NIMReceiveMessageEventArgs(new NIMReceivedMessage { MessageContent = msg }));
        public static event EventHandler<MessageArcEventArgs> OnSendMessageCompleted;

        public static void SendMessage(NIMIMMessage message, object jsonExtension = null)
        {
            string me = ClientAPI.Account;
            if (!ClientAPI.LoggedIn)
            {
                PlayerLoop.Post(() => Completed(ResponseCode.kNIMLocalResAPIErrorEnterUndone));
                return;
            }
            message.SenderID = me;
            message.SenderNickname = me;
            // The image is never uploaded in this stub: the URL points at the local file, whereas
            // the SDK uploads the file and fills in a remote URL, size and MD5.
            if (message is NIMImageMessage img && img.LocalFilePath != null)
                (img.ImageAttachment ??= new NIMImageAttachment()).RemoteUrl = "file://" + Path.GetFullPath(img.LocalFilePath);
            string json = JsonConvert.SerializeObject(message);
            PlayerLoop.RequestStarted();
            Task.Run(async () =>
            {
                var code = ResponseCode.kNIMLocalResNetworkError;
                try
                {
                    var r = await ClientAPI.Post(ClientAPI.server + "send", "to", message.ReceiverID, "msg", json);
                    code = ResponseCode.kNIMResParameterError;
                    if ((int)r["code"] == 0)
                    {
                        message.TimeStamp = (long)r["time"];
                        code = ResponseCode.kNIMResSuccess;
                    }
                }
                catch (Exception) { }
                PlayerLoop.RequestEnded(() =>
                {
                    if (code == ResponseCode.kNIMResSuccess) ClientAPI.Log(me, l => l.Add(message));
                    Completed(code);
                });
            });
        }

        static void Completed(ResponseCode code) =>
            OnSendMessageCompleted?.Invoke(null, new MessageArcEventArgs(new MessageArc { Response = code }));
    }
}
