// Stand-in for the IM SDK's sessions and history (NIM SessionAPI, MessagelogAPI), answered from the
// logged-in account's local log; the namespaces the app only imports (NIM.User, NIM.Team); NimUtility.Json.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NIM.Session;
using UnityEngine;

namespace NIM.Session
{
    public enum NIMSessionType { kNIMSessionTypeP2P = 0, kNIMSessionTypeTeam = 1 }

    public class SessionInfo
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("type")] public NIMSessionType SessionType { get; set; }
        public string SerializeWithIndented() => JsonConvert.SerializeObject(this, Formatting.Indented);
    }

    public class SessionDescList
    {
        public SessionInfo[] SessionList { get; set; }
    }

    public delegate void QueryRecentHandler(int unreadCount, SessionDescList result);

    public static class SessionAPI
    {
        // One session per peer of the local log, latest first.
        public static void QueryAllRecentSession(QueryRecentHandler handler)
        {
            string me = NIM.ClientAPI.Account;
            var list = NIM.ClientAPI.Log(me).AsEnumerable().Reverse().GroupBy(m => m.SenderID == me ? m.ReceiverID : m.SenderID)
                .Select(g => new SessionInfo { Id = g.Key, SessionType = g.First().SessionType }).ToArray();
            // The unread count is always 0 in this stub, unlike the SDK, which reports the real
            // unread total.
            PlayerLoop.Post(() => handler?.Invoke(0, new SessionDescList { SessionList = list }));
        }
    }
}

namespace NIM.Messagelog
{
    public class MsglogQueryResult
    {
        public NIMIMMessage[] MsglogCollection { get; set; }
    }

    public delegate void QueryMsglogResultDelegate(ResponseCode code, string accountId, NIMSessionType sType, MsglogQueryResult result);
    public delegate void DeleteMsglogDelegate(ResponseCode code, string uid, NIMSessionType sType);

    public static class MessagelogAPI
    {
        // The conversation with accountId, older than anchorTime (0: newest), newest first, at most limit.
        public static void QueryMsglogLocally(string accountId, NIMSessionType sType, int limit, long anchorTime, QueryMsglogResultDelegate handler) =>
            Query(accountId, sType, limit, 0, anchorTime, handler);

        // Answered from the same local log, within [startTime, endTime).
        public static void QueryMsglogOnline(string id, NIMSessionType sType, int limit, long startTime, long endTime, long endMsgId, bool reverse, bool needSaveToLocal, QueryMsglogResultDelegate handler) =>
            Query(id, sType, limit, startTime, endTime, handler);

        static void Query(string peer, NIMSessionType sType, int limit, long start, long end, QueryMsglogResultDelegate handler)
        {
            string me = NIM.ClientAPI.Account;
            var code = me == null ? ResponseCode.kNIMLocalResAPIErrorEnterUndone : ResponseCode.kNIMResSuccess;
            var msgs = NIM.ClientAPI.Log(me).AsEnumerable().Reverse()
                .Where(m => (m.SenderID == peer || m.ReceiverID == peer) && m.TimeStamp >= start && (end == 0 || m.TimeStamp < end))
                .OrderByDescending(m => m.TimeStamp).Take(limit).ToArray();
            PlayerLoop.Post(() => handler?.Invoke(code, peer, sType, new MsglogQueryResult { MsglogCollection = msgs }));
        }

        public static void BatchDeleteMeglog(string uid, NIMSessionType sType, DeleteMsglogDelegate handler) =>
            Delete(uid, sType, m => m.SenderID == uid || m.ReceiverID == uid, handler);

        public static void DeleteMsglogsBySessionType(NIMSessionType sType, bool deleteRoaming, DeleteMsglogDelegate handler) =>
            Delete(null, sType, m => m.SessionType == sType, handler);

        static void Delete(string uid, NIMSessionType sType, Predicate<NIMIMMessage> match, DeleteMsglogDelegate handler)
        {
            string me = NIM.ClientAPI.Account;
            NIM.ClientAPI.Log(me, l => l.RemoveAll(match));
            PlayerLoop.Post(() => handler?.Invoke(me == null ? ResponseCode.kNIMLocalResAPIErrorEnterUndone : ResponseCode.kNIMResSuccess, uid, sType));
        }
    }
}

namespace NIM.User
{
    /// <summary>
    /// These classes are empty here, unlike the SDK's UserAPI and TeamAPI, which carry user and
    /// team calls.
    /// </summary>
    public static class UserAPI { }
}

namespace NIM.Team
{
    public static class TeamAPI { }
}

namespace NimUtility.Json
{
    public class JsonExtension
    {
        readonly JObject items = new JObject();
        public void AddItem(string key, object value) => items[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        public string Value => items.ToString(Formatting.None);
    }
}
