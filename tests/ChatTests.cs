// Notices and chat: the message centre beneath the order list, the IM stand-in and its relay.
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace Tests
{
    public class ChatTests
    {
        /// <summary>
        /// Path prefixes in the Dialogue panel. Toasts names the cloned notice items, which the
        /// screen text indexes as [0], [1] and so on. Rows is the contact list, Items the message
        /// list, and Input the send bar.
        /// </summary>
        const string Me = "13800000001", Toasts = "ScrollView_Toast/Viewport/Content/ToastItem(Clone)",
            Rows = "ScrollView_ChatGroup/Viewport/Content/", Items = "ChatList/ScrollView/Viewport/Content/",
            Input = "Dialogue/UserInput/InputBg/";

        // A text message from a client to the nurse, sent through the relay as the contract's message JSON.
        static void FromClient(App app, string accid, string nick, string text)
        {
            // The JSON is built by concatenation, so accid, nick and text go in unescaped and must
            // hold no quote or backslash. time is sent as 0 because Relay overwrites it with the
            // current Unix milliseconds.
            string msg = "{\"to_type\":0,\"to_accid\":\"" + Me + "\",\"from_id\":\"" + accid + "\",\"from_nick\":\"" + nick +
                "\",\"time\":0,\"msg_type\":0,\"msg_body\":\"" + text + "\",\"msg_attach\":null,\"client_msg_id\":\"" + text + "\"}";
            using var http = new HttpClient();
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["to"] = Me, ["msg"] = msg });
            // Posts to the server's send route the way an outside client would; a code of 0 is the
            // expected success answer.
            Assert.Contains("\"code\":0", http.PostAsync(app.Server.BaseUrl + "nim/send", form).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Store.Pull removes the queue it returns, so each call yields only messages relayed since
        /// the previous pull, or an empty string when there are none.
        /// </summary>
        static string Pull(App app, string accid) => string.Join("\n", app.Server.Data.Pull(accid));

        // The size the full-screen viewer gives its image.
        static string Shown()
        {
            // The screen text reports the texture's pixel size, while this reads the rect size the
            // viewer gives the image in the scene.
            var size = UnityEngine.GameObject.Find("TextureContent(Clone)").transform.Find("ImgContent/RawImage").GetComponent<UnityEngine.UI.RawImage>().rectTransform.sizeDelta;
            return size.x + "x" + size.y;
        }

        [Fact]
        public void NoticesPopUpNewestFirstArePolledEvery30sAndDeleteAllKeepsTheLastSeen()
        {
            using var app = new App();
            app.Login();
            Assert.Contains("message: 您有新的订单待服务", app.Screen());
            string s = app.Do("key escape", "key escape", "show");
            Assert.StartsWith("panel Dialogue", s);
            // Newest first: index 0 holds the latest of this nurse's three seeded notices.
            Assert.Contains(Toasts + "[0]/Txt_Content = 您有新的订单待服务", s);
            Assert.Contains(Toasts + "[1]/Txt_Content = 本周六开展护理技能培训", s);
            Assert.Contains(Toasts + "[2]/Txt_Content = 欢迎加入阳光护理站", s);
            // The notice shown after the SMS login of nurse 13800000002 is absent, so only notices
            // for this nurse's nid appear.
            Assert.DoesNotContain("康宁护理站通知", s);

            // AddNotice gives the notice the highest Mid plus one, so it ranks newer than every
            // seeded notice. nid 1001 is the one this nurse is expected to poll.
            app.Server.Data.AddNotice("1001", "明天上午停水");
            // Advancing by 30 reaches the next poll, and Settle lets its answer arrive before the
            // screen is read.
            app.Host.Advance(30);
            app.Host.Settle();
            s = app.Screen();
            Assert.Contains(Toasts + "[0]/Txt_Content = 明天上午停水", s);
            Assert.Contains("message: 明天上午停水", s);
            // The new notice pushes the oldest one from [2] to [3].
            Assert.Contains(Toasts + "[3]/Txt_Content = 欢迎加入阳光护理站", s);

            Assert.Contains("Text Txt_Content = 将清空所有消息", app.Do("click Dialogue/bg/Btn_Del", "show"));
            s = app.Do("click Warn/Btn_Sure", "show");
            // Confirming empties the list but stays on the Dialogue panel.
            Assert.StartsWith("panel Dialogue", s);
            Assert.DoesNotContain("ToastItem", s);

            // A later run asks only for notices after the last one seen.
            app.Server.Data.AddNotice("1001", "新排班已发布");
            app.Start();
            s = app.Do("key escape", "key escape", "show");
            // The toast path carries no [n] here, which matches a list holding one item.
            Assert.Contains(Toasts + "/Txt_Content = 新排班已发布", s);
            // The cleared notice does not come back, so the last seen notice outlived the restart.
            Assert.DoesNotContain("明天上午停水", s);
        }

        [Fact]
        public void ChatFromOrderSendsTextAndPhotoShowsRepliesAndImageFullScreen()
        {
            using var app = new App();
            app.Login();
            // One escape, then the chat button of the second order in the list.
            app.Do("key escape", "click Order/ScrollList/ScrollView_All/Viewport/Content/OrderItem[1]", "click OrderInfo/Message");
            // The picture is written under DataPath, and the relayed url below is expected to be
            // its full file path.
            string png = Path.Combine(app.DataPath, "p.png");
            File.WriteAllBytes(png, System.Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEklEQVR4nGP4z8AARwzEcQwMAGruC/VEZwqJAAAAAElFTkSuQmCC"));
            Assert.Contains("Text bg/ChatBG/Txt_Name = 张桂兰", app.Screen());

            string s = app.Do("type " + Input + "InputField 您好，我是护士王芳", "click " + Input + "Btn_Send", "show");
            // Sending adds a right-hand item and clears the input field.
            Assert.Contains(Items + "RightChatItem(Clone)/Txt_Content = 您好，我是护士王芳", s);
            Assert.Contains("InputField UserInput/InputBg/InputField = \n", s);
            // The message was relayed to the client's accid, client01, with the nurse's phone as
            // from_id.
            string got = Pull(app, "client01");
            Assert.Contains("\"from_id\":\"" + Me + "\"", got);
            Assert.Contains("\"msg_body\":\"您好，我是护士王芳\"", got);

            // photo chooses the file, then the picture button sends it. msg_type 1 marks an image
            // in the relayed JSON.
            s = app.Do("photo " + png, "click " + Input + "Btn_Texture", "show");
            Assert.Contains(Items + "RightImgItem(Clone)/Img_Content = 4x3", s);
            got = Pull(app, "client01");
            Assert.Contains("\"msg_type\":1", got);
            Assert.Contains("\"url\":\"file://" + Path.GetFullPath(png) + "\"", got);
            // A portrait JPEG goes with its own extension and size.
            string jpg = Path.Combine(app.DataPath, "q.jpeg");
            File.WriteAllBytes(jpg, System.Convert.FromBase64String("/9j/wAALCAJYASwBAREA/9kAAAAAAAAAAA=="));
            app.Do("photo " + jpg, "click " + Input + "Btn_Texture");
            // The attachment names the file's own extension and its pixel size, 300 wide and 600
            // high.
            Assert.Contains("\"ext\":\"jpeg\",\"w\":300,\"h\":600", Pull(app, "client01"));

            // Only the open conversation's contact shows in it.
            FromClient(app, "client01", "张桂兰", "谢谢，下午见");
            FromClient(app, "client02", "刘建国", "血压药吃完了");
            // wait 2 gives the app time to receive the relayed messages before the screen is read.
            s = app.Do("wait 2", "show");
            Assert.Contains(Items + "LeftChatItem(Clone)/Txt_Content = 谢谢，下午见", s);
            // The other client's message is kept out of the open conversation.
            Assert.DoesNotContain("血压药吃完了", s);

            s = app.Do("click Dialogue/" + Items + "RightImgItem", "show");
            Assert.StartsWith("panel TextureContent", s);
            Assert.Contains("RawImage ImgContent/RawImage = 4x3", s);
            // Worked example: a 4x3 picture fitted to 1080 wide gets 1080*3/4 = 810 high.
            Assert.Equal("1080x810", Shown());
            // Clicking the image closes the viewer and returns to the conversation.
            Assert.StartsWith("panel Dialogue", app.Do("click TextureContent/ImgContent", "show"));
            app.Do("click Dialogue/" + Items + "RightImgItem[2]");
            // The portrait 300x600 picture is fitted to 1920 high instead, so it is 1920*300/600 =
            // 960 wide.
            Assert.Equal("960x1920", Shown());
            app.Do("click TextureContent/ImgContent");

            // Back on the order, a new message pops up.
            Assert.StartsWith("panel OrderInfo", app.Do("click Dialogue/bg/ChatBG/Btn_Back", "show"));
            FromClient(app, "client01", "张桂兰", "到楼下了吗");
            // From the order screen, an incoming message shows as a pop-up message.
            Assert.Contains("message: 到楼下了吗", app.Do("wait 2", "show"));
        }

        [Fact]
        public void IncomingMessagePopsUpOverOtherScreensAndContactsShowEachLatestMessage()
        {
            using var app = new App();
            app.Login();
            FromClient(app, "client03", "陈秀英", "明天几点来");
            FromClient(app, "client02", "刘建国", "血压药吃完了");
            // Two clients write, and the pop-up shows the later message.
            Assert.Contains("message: 血压药吃完了", app.Do("wait 2", "show"));

            string s = app.Do("key escape", "key escape", "toggle Dialogue/bg/DialogueBG/Tog_ChatGroup on", "show");
            // The contact tab lists one row per client, with the row named by its accid.
            Assert.Contains(Rows + "client02/Txt_Name = 刘建国", s);
            Assert.Contains(Rows + "client02/Txt_Content = 血压药吃完了", s);
            FromClient(app, "client02", "刘建国", "麻烦带一盒");
            // A new message replaces the row's text with the latest one.
            Assert.Contains(Rows + "client02/Txt_Content = 麻烦带一盒", app.Do("wait 2", "show"));
            // The nurse's reply, sent from the opened row, becomes that contact's latest message.
            app.Do("click Dialogue/" + Rows + "client02", "type " + Input + "InputField 好的，下午带来", "click " + Input + "Btn_Send");

            // A later run reloads the contacts and each one's latest message from the local logs.
            app.Start();
            s = app.Do("key escape", "key escape", "toggle Dialogue/bg/DialogueBG/Tog_ChatGroup on", "show");
            Assert.Contains(Rows + "client02/Txt_Name = 刘建国", s);
            // The reloaded row shows the nurse's own reply, not the client's last message.
            Assert.Contains(Rows + "client02/Txt_Content = 好的，下午带来", s);
            Assert.Contains(Rows + "client03/Txt_Name = 陈秀英", s);
            Assert.Contains(Rows + "client03/Txt_Content = 明天几点来", s);
        }

        [Fact]
        public void ReopenedConversationPagesOlderHistoryAndContactsCanBeDeleted()
        {
            using var app = new App();
            app.Login();
            for (int i = 1; i <= 25; i++)
            {
                // Two-digit numbers keep the labels apart: "= 第2" would also match 第25, but "=
                // 第02" cannot.
                FromClient(app, "client01", "张桂兰", "第" + i.ToString("00") + "条");
                // The 3 ms sleep keeps Relay's millisecond stamps apart, so no two messages share
                // a time.
                Thread.Sleep(3);
            }
            FromClient(app, "client03", "陈秀英", "明天几点来");
            // wait 1 lets the app receive the relayed messages before the contact list opens.
            app.Do("wait 1", "key escape", "key escape", "toggle Dialogue/bg/DialogueBG/Tog_ChatGroup on");

            string s = app.Do("click Dialogue/" + Rows + "client01", "show");
            Assert.Contains("= 第25条", s);
            // The first page holds the newest 20 messages, 06 to 25, so 25 - 20 = 5 older ones are
            // held back.
            Assert.Contains(Items + "LeftChatItem(Clone)[0]/Txt_Content = 第06条", s);
            Assert.DoesNotContain("= 第05条", s);
            // Held past the top for two frames, the older page comes once.
            var view = UnityEngine.GameObject.Find("Dialogue(Clone)").transform.Find("ChatList/ScrollView").GetComponent<UnityEngine.UI.ScrollRect>();
            // Position 1.1 is past the top. It is set, held across an Advance of 0.1, set again,
            // and the scroll command repeats it.
            view.verticalNormalizedPosition = 1.1f;
            app.Host.Advance(0.1);
            view.verticalNormalizedPosition = 1.1f;
            s = app.Do("scroll Dialogue/ChatList/ScrollView 0 1.1", "show");
            Assert.Contains(Items + "LeftChatItem(Clone)[0]/Txt_Content = 第01条", s);
            Assert.Contains("= 第25条", s);
            // Splitting on the label counts its uses: 26 pieces mean 25 labels, so the older page
            // was added exactly once. The other client's message carries no such label.
            Assert.Equal(25, s.Split("Txt_Content = 第").Length - 1);

            // With a conversation open, delete offers to remove only that contact and its history.
            Assert.Contains("Text Txt_Content = 将删除当前联系人及聊天记录", app.Do("click Dialogue/bg/Btn_Del", "show"));
            s = app.Do("click Warn/Btn_Sure", "show");
            Assert.DoesNotContain(Rows + "client01", s);
            Assert.Contains(Rows + "client03/Txt_Content = 明天几点来", s);

            // With no conversation open, delete offers to clear every contact.
            Assert.Contains("Text Txt_Content = 将清空所有联系人及聊天记录", app.Do("click Dialogue/bg/Btn_Del", "show"));
            Assert.DoesNotContain(Rows, app.Do("click Warn/Btn_Sure", "show"));
            // The list stays empty after a restart, so the deletion also reached the local logs
            // that a later run reloads from.
            app.Start();
            Assert.DoesNotContain(Rows, app.Do("key escape", "key escape", "toggle Dialogue/bg/DialogueBG/Tog_ChatGroup on", "show"));
        }
    }
}
