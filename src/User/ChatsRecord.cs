/*
 * Wraps the NIM message-log and session APIs for peer-to-peer chats. It queries history locally or
 * online, deletes it for one account or for all P2P sessions, and lists recent sessions. Results
 * arrive in SDK callbacks. Only the local query and the two deletions forward anything to the
 * caller, by handing the caller's callback to Dispatcher.Run after a success code. Non-success
 * codes are not reported back. ConvertDateTimeToInt supplies the millisecond timestamps the online
 * query takes.
 */
using System;
using UnityEngine;
using NIM.Session;
using NIM.Messagelog;
using NIM.User;
using NIM;
using NIM.Team;
using UnityEngine.UI;
using TORLERO.Common.Threading;

namespace User
{
    /// <summary>
    /// 聊天记录
    /// </summary>
    internal class ChatsRecord
    {
        /// <summary>
        /// 本地数据库搜索消息记录
        /// </summary>
        /// <param name="accountID">用户ID</param>
        /// <param name="timetag">锚点时间戳(单位：毫秒)</param>
        /// <param name="limit">查询总条数</param>
        internal static void MessageRecord(string accountID, int limit, UnityEngine.Events.UnityAction<NIMIMMessage[]> callBack = null, long timetag = 0, DateTime sTimetag = default(DateTime), DateTime eTimetag = default(DateTime))
        {
            MessagelogAPI.QueryMsglogLocally(accountID, NIM.Session.NIMSessionType.kNIMSessionTypeP2P, limit, timetag, (code, accountId, sType, result) =>
            {
                // Non-success codes end the callback here, so the caller's callback never runs on
                // failure and receives no error.
                if (code == NIM.ResponseCode.kNIMResSuccess)
                {
                    Debug.Log("查询" + accountID + "消息");
                    // The null check skips dispatching when no callback was given; the caller
                    // receives the result's MsglogCollection.
                    if (callBack != null)
                    {
                        Dispatcher.Run(() =>
                        {
                            callBack?.Invoke(result.MsglogCollection);
                        });
                    }
                }
            });
        }

        /// <summary>
        /// 云端服务器搜索消息记录
        /// </summary>
        /// <param name="account">用户ID</param>
        /// <param name="limit">返回记录数量</param>
        /// <param name="sTimetag">查询指定时间范围内的漫游消息记录 事件范围的开始时间</param>
        /// <param name="eTimetag">查询指定时间范围内的漫游消息记录 事件范围的结束时间</param>
        internal static void CloudMessageRecord(string account, int limit, DateTime sTimetag, DateTime eTimetag)
        {
            // The time range is converted to milliseconds by ConvertDateTimeToInt. The results are
            // only written to the debug log, one indented JSON string per message, and nothing is
            // returned to the caller.
            MessagelogAPI.QueryMsglogOnline(account, NIM.Session.NIMSessionType.kNIMSessionTypeP2P, limit, ConvertDateTimeToInt(sTimetag), ConvertDateTimeToInt(eTimetag), 1, false, false, (code, accountId, sType, result) =>
            {
                if (code == NIM.ResponseCode.kNIMResSuccess)
                {
                    foreach (var msg in result.MsglogCollection)
                    {
                        Debug.Log(msg.SerializeWithIndented());
                    }
                }
            });
        }
        /// <summary>
        /// 删除单个用户的消息记录
        /// </summary>
        /// <param name="id">用户ID</param>
        internal static void DelOneUserMessage(string id,UnityEngine.Events.UnityAction action = null)
        {
            // action runs only when the SDK reports success.
            MessagelogAPI.BatchDeleteMeglog(id, NIM.Session.NIMSessionType.kNIMSessionTypeP2P, (code, account, sessionType) =>
            {
                if (code != NIM.ResponseCode.kNIMResSuccess)
                    return;
                Dispatcher.Run(() =>
                {
                    action?.Invoke();
                });
                Debug.Log("删除成功");
            });
        }

        /// <summary>
        /// 删除所有消息记录
        /// </summary>
        internal static void DelAllMessage(UnityEngine.Events.UnityAction action = null)
        {
            // Clears the log of every P2P session. As with single deletion, action fires only on
            // success.
            MessagelogAPI.DeleteMsglogsBySessionType(NIM.Session.NIMSessionType.kNIMSessionTypeP2P, true, (code, account, sessionType) =>
            {
                if (code != NIM.ResponseCode.kNIMResSuccess)
                    return;
                Dispatcher.Run(() =>
                {
                    action?.Invoke();
                });
                Debug.Log("删除所有信息成功");
            });
        }

        /// <summary>
        /// 查询会话列表
        /// </summary>
        internal static void QueryAllRecentSession()
        {
            SessionAPI.QueryAllRecentSession((value, sessionInfo) =>
            {
                // A null reply or a null session list ends the callback without logging anything.
                if (sessionInfo == null || sessionInfo.SessionList == null)
                    return;
                foreach (var data in sessionInfo.SessionList)
                {
                    Debug.Log(data.SerializeWithIndented());
                }
            });
        }

        /// <summary>
        /// 将 DateTime 转换为时间戳
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        internal static long ConvertDateTimeToInt(System.DateTime time)
        {
            // The result is the tick difference from the epoch value (after ToLocalTime), divided
            // by TicksPerMillisecond, which is 10,000. A time exactly one second after startTime
            // is 10,000,000 ticks later and returns 1000.
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
            return (time.Ticks - startTime.Ticks) / TimeSpan.TicksPerMillisecond;   //除10000调整为13位
        }
    }
}
