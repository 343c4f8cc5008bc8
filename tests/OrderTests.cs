/*
 * Drives the nurse app's order screens through an App harness. Each test logs in, opens the order
 * list, sends text commands to Do and checks the screen text it returns, while reading and
 * changing the server's seeded data directly. Rows counts the OrderItem buttons in one scroll
 * view, so page loads, tab switches and searches can be checked as row counts. Orders that Add
 * creates go straight into the server's list and show up only after a screen reloads. The check-in
 * and check-out tests place orders relative to the current clock.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using NurseServer;
using Xunit;

namespace Tests
{
    public class OrderTests
    {
        /// <summary>
        /// Paths of objects in the order list and order detail panels. CheckIn and CheckOut are
        /// built on Info, so they point into the detail panel's bottom bar.
        /// </summary>
        const string All = "Order/ScrollList/ScrollView_All", Info = "OrderInfo/ContentBG/ScrollView/Viewport/Content/";
        const string CheckIn = Info + "Bottom/Btn_CheckIn", CheckOut = Info + "Bottom/Btn_CheckOut";
        /// <summary>
        /// The path holds a space, so Form opens a double quote and every use closes it with \"
        /// after the field name. The command then receives the whole path as one argument.
        /// </summary>
        const string Form = "\"NurseQualificationPanel/Password/Scroll View/Viewport/Content/";

        /// <summary>
        /// Returns a logged-in app that is showing the order list. The caller owns it and disposes
        /// it through using var.
        /// </summary>
        static App OrderList()
        {
            var app = new App();
            app.Login();
            app.Do("click EducationAndTArainingPanel/Btn_List/Btn_TheOrder");
            return app;
        }

        /// <summary>
        /// Creates an order for nurse 1 that ends minutes after start, and puts it straight into
        /// the server's data, so only the next load of a list shows it. For example, a start of
        /// today 12:00 with 60 gives 12:00-13:00, which is what OrdersByDateWithCalendar checks.
        /// </summary>
        static Order Add(App app, int id, DateTime start, int minutes, int status = 0, string client = "client01")
        {
            var o = new Order { Id = id, Nurse = 1, Client = client, StartTime = start, EndTime = start.AddMinutes(minutes), Status = status, Plans = "1", Count = 1 };
            app.Server.Data.Orders.Add(o);
            return o;
        }

        /// <summary>
        /// Counts the OrderItem buttons under the named scroll view. Each loaded row adds one
        /// match, so the result is the number of orders loaded so far.
        /// </summary>
        static int Rows(string screen, string view) => Regex.Matches(screen, "Button ScrollList/" + view + "/Viewport/Content/OrderItem").Count;

        /// <summary>
        /// Regex.Match returns the first match only, so this is the status text of the top row of
        /// the All tab.
        /// </summary>
        static string FirstStatus(string screen) => Regex.Match(screen, "ScrollView_All/Viewport/Content/OrderItem\\S*/Txt_Status = (\\S+)").Groups[1].Value;

        /// <summary>
        /// Leaves the list through the My tab and comes back through the profile's order button, so
        /// the banner is rebuilt from the nurse's current status.
        /// </summary>
        static string Banner(App app) => app.Do("click Order/Btn_List/Btn_My", "click UserInfo/Btn_List/Btn_TheOrder", "show");

        [Fact]
        public void OrderListShowsTabsPagesAndCertificationBanner()
        {
            using var app = OrderList();
            string s = app.Screen();
            // The first load shows 5 rows, and the no-more item stays hidden while more pages may
            // follow.
            Assert.Equal(5, Rows(s, "ScrollView_All"));
            Assert.DoesNotContain("NoMoreContentItem", s);
            Assert.Contains("Attestation/Text = 想要接单需要护理资格认证", s);
            Assert.Contains("Button Attestation/btn_Attestation [on]", s);

            // A small upward scroll pulls past the bottom and loads the next page, which brings
            // the seeded total to 9 and shows the no-more item.
            s = app.Do("scroll " + All + " 0 -0.1", "show");
            Assert.Equal(9, Rows(s, "ScrollView_All"));
            Assert.Contains("Content/NoMoreContentItem = 没有更多内容了", s);
            // The next page goes below the first; back from an order or in again by the tab bar, the list starts from the first page.
            Assert.Equal("待服务", FirstStatus(s));
            // Two ways of leaving and re-entering the list: opening a row and pressing back, or
            // going round through the profile tab.
            foreach (var back in new[] { new[] { "click " + All + "/Viewport/Content/OrderItem[4]", "click OrderInfo/TitleBG/Btn_Back" }, new[] { "click Order/Btn_List/Btn_My", "click UserInfo/Btn_List/Btn_TheOrder" } })
            {
                s = app.Do(back[0], back[1], "show");
                Assert.Equal(5, Rows(s, "ScrollView_All"));
                Assert.Equal("待服务", FirstStatus(s));
                // Loads the second page again, so the next pass starts from a longer list and
                // still has to see the list reset to 5 rows.
                app.Do("scroll " + All + " 0 -0.1");
            }

            // Each tab has its own scroll view. The working tab holds no finished order and the
            // done tab holds no pending one.
            s = app.Do("toggle Order/ToggleGroup/bg/Tog_Working on", "show");
            Assert.Equal(3, Rows(s, "ScrollView_Working"));
            Assert.DoesNotContain("Txt_Status = 已完成", s);
            s = app.Do("toggle Order/ToggleGroup/bg/Tog_Done on", "show");
            Assert.Equal(5, Rows(s, "ScrollView_Done"));
            Assert.DoesNotContain("Txt_Status = 待服务", s);

            // With nurse status 2 the banner shows the in-review text and no button. With status 3
            // the banner is gone.
            app.Server.Data.Nurses[0].Status = 2;
            s = Banner(app);
            Assert.Contains("Attestation/Text = 认证信息审核中，请耐心等待", s);
            Assert.DoesNotContain("btn_Attestation", s);
            app.Server.Data.Nurses[0].Status = 3;
            Assert.DoesNotContain("Attestation", Banner(app));
        }

        [Fact]
        public void SearchByKeywordFromListAndResultPage()
        {
            using var app = OrderList();
            // An empty keyword keeps the order panel open and opens no result page. Replace
            // removes "\r" so that the "\n" after the panel name matches on any platform.
            Assert.StartsWith("panel Order\n", app.Do("type Order/Search/InputField ", "show").Replace("\r", ""));
            string s = app.Do("type Order/Search/InputField 幸福路", "show");
            Assert.StartsWith("panel SearchResult", s);
            // A street keyword matches 3 orders. The next search runs from the result page's own
            // field and narrows the list to the single order with that number.
            Assert.Equal(3, Rows(s, "ScrollView_Result"));
            Assert.DoesNotContain("刘建国", s);
            s = app.Do("type SearchResult/TitleBG/InputField XH001002", "show");
            Assert.Equal(1, Rows(s, "ScrollView_Result"));
            Assert.Contains("Txt_Name = 刘建国", s);
            // Clicking the only result opens that order's detail.
            Assert.Contains("Txt_UserName = 刘建国", app.Do("click SearchResult/ScrollList/ScrollView_Result/Viewport/Content/OrderItem", "show"));
        }

        [Fact]
        public void OrderDetailShowsClientPlansCallNavigateAndChecksInAndOut()
        {
            using var app = OrderList();
            // Holds the same object that the server changes, so the status checks below see each
            // check-out as it happens.
            var o = app.Server.Data.Orders.Find(x => x.Id == 1002);
            // The third row of the All tab is order 1002.
            string s = app.Do("click " + All + "/Viewport/Content/OrderItem[2]", "show");
            // The order time shown is one day before the service start. The service line prints
            // the start as date and time and the end as time only. A plan value is shown as 1/2,
            // and with status 1 only check-out is active.
            foreach (string line in new[] { "Txt_UserName = 刘建国", "Txt_Sex = 性别 : 男", "Txt_Age = 年龄 : 82", "Txt_Address = 地址 : 长青街8号2栋302",
                "Txt_Phone = 联系电话 : 13900000002", "Txt_Time = 订单时间 : " + o.StartTime.AddDays(-1).ToString("yyyy-MM-dd HH:mm"),
                o.StartTime.ToString("yyyy-MM-dd HH:mm") + "-" + o.EndTime.ToString("HH:mm"),
                "PlanItem(Clone)[0]/Txt_Name = 测量血压", "PlanItem(Clone)[0]/Txt_Value = 1/2", "PlanItem(Clone)[1]/Txt_Name = 协助进食",
                "Btn_CheckIn [off]", "Btn_CheckOut [on]" })
                Assert.Contains(line, s);
            // Calling and navigating both go through OpenURL, and the address is escaped with
            // Uri.EscapeDataString inside the navigation link.
            s = app.Do("click " + Info + "Phone/Btn_CallPhone", "click " + Info + "Navigation/Btn_Navigation");
            Assert.Contains("[OpenURL] tel://13900000002", s);
            Assert.Contains("[OpenURL] androidamap://keywordNavi?sourceApplication=nurse&keyword=" + Uri.EscapeDataString("长青街8号2栋302") + "&style=2", s);

            // Cancelling the confirm dialog keeps the status at 1. The second click brings the
            // dialog back so it can be checked.
            Assert.Contains("Txt_Content = 是否确认签出", app.Do("click " + CheckOut, "click Warn/Btn_Cancel", "click " + CheckOut, "show"));
            Assert.Equal(1, o.Status);
            // Confirming sets status 2, returns to the order list and shows the success message
            // there.
            s = app.Do("click Warn/Btn_Sure", "show");
            Assert.StartsWith("panel Order", s);
            Assert.Contains("message: 签出成功", s);
            Assert.Equal(2, o.Status);

            // 1003 starts in 5 hours; 1001 starts in 20 minutes and ends in 140.
            s = app.Do("click " + All + "/Viewport/Content/OrderItem[0]", "click " + CheckIn, "show");
            // Order 1003 starts outside the window, so check-in stays active and the refusal
            // message is shown.
            Assert.Contains("Btn_CheckIn [on]", s);
            Assert.Contains("message: 请在服务期间内签入", s);
            // Order 1001 starts within 30 minutes, so check-in sets status 1. Check-out is still
            // refused because the end is 140 minutes away.
            s = app.Do("click OrderInfo/TitleBG/Btn_Back", "click " + All + "/Viewport/Content/OrderItem[1]", "click " + CheckIn, "show");
            Assert.Contains("message: 签到成功", s);
            Assert.Contains("Btn_CheckIn [off]", s);
            Assert.Equal(1, app.Server.Data.Orders.Find(x => x.Id == 1001).Status);
            Assert.Contains("message: 无法签出，不在服务时间内", app.Do("click " + CheckOut, "show"));

            // The fourth row has both buttons inactive.
            s = app.Do("click OrderInfo/TitleBG/Btn_Back", "click " + All + "/Viewport/Content/OrderItem[3]", "show");
            Assert.Contains("Btn_CheckIn [off]", s);
            Assert.Contains("Btn_CheckOut [off]", s);
        }

        [Fact]
        public void OrdersByDateWithCalendar()
        {
            using var app = OrderList();
            var now = DateTime.Now;
            // The 10th day of the previous month, which is a date the calendar below can reach.
            var other = new DateTime(now.Year, now.Month, 10).AddMonths(-1);
            // One order today at noon and one finished order for client02 on the other date. Only
            // the second should be listed after the date changes.
            Add(app, 3001, DateTime.Today.AddHours(12), 60);
            Add(app, 3002, other.AddHours(9), 90, 2, "client02");
            // The by-date page opens on today and lists today's noon order.
            string s = app.Do("click Order/Btn_List/Btn_My", "click UserInfo/ContentBG/Btn_UserList/Btn_SearchOrder", "show");
            Assert.Contains("Txt_Date = " + now.ToString("yyyy-MM-dd"), s);
            Assert.Contains("Txt_Time = 12:00-13:00", s);

            // The picker opens on the current month, shown as year, two spaces, a slash, two
            // spaces and the month.
            Assert.Contains($"Txt_Data = {now.Year}  /  {now.Month}", app.Do("click SearchOrder/TitleBG/Btn_Date", "show"));
            // Twelve steps left reach the same month a year earlier, and eleven steps right then
            // land on the previous month, which is the month of other.
            for (int i = 0; i < 12; i++) app.Do("click Date/ContentBG/DateListBG/Btn_Left");
            Assert.Contains($"Txt_Data = {now.Year - 1}  /  {now.Month}", app.Screen());
            for (int i = 0; i < 11; i++) app.Do("click Date/ContentBG/DateListBG/Btn_Right");
            Assert.Contains($"Txt_Data = {other.Year}  /  {other.Month}", app.Screen());
            // Turns the first day's weekday into a Monday-first index (Monday 0, Sunday 6) and
            // adds 9, which gives the cell of the 10th. A month that starts on Sunday gives
            // (0+6)%7+9 = 15, that is 6 blanks plus day 10 at index 6+10-1.
            int cell = ((int)new DateTime(other.Year, other.Month, 1).DayOfWeek + 6) % 7 + 9;
            s = app.Do("click Date/ContentBG/DateListBG/DateListPos/" + cell, "click Date/ContentBG/Btn_Sure", "show");
            Assert.StartsWith("panel SearchOrder", s);
            Assert.Contains("Txt_Date = " + other.ToString("yyyy-MM-dd"), s);
            Assert.DoesNotContain("12:00-13:00", s);
            Assert.Contains("Txt_UserName = 刘建国", app.Do("click SearchOrder/ContentBG/ScrollView/Viewport/Content/SearchOrderItem", "show"));
        }

        [Fact]
        public void QualificationRefusesEachMissingFieldThenIsSentForReview()
        {
            using var app = OrderList();
            var agencies = app.Server.Data.Agencies;
            // With no agency list, the agency dropdown holds only its placeholder at index 0.
            app.Server.Data.Agencies = null; // the agency list is refused
            Assert.Contains("Dropdown—Mechanism = 0 请选择护理机构", app.Do("click Order/Attestation/btn_Attestation", "show"));
            app.Server.Data.Agencies = agencies;
            // Closes the panel and opens it again after the list is restored, so the dropdown is
            // loaded with agencies this time.
            app.Do("click NurseQualificationPanel/Button", "click Order/Attestation/btn_Attestation");
            string png = Path.Combine(app.DataPath, "p.png");
            // Writes the given bytes to p.png, which every photo command below hands to the next
            // picture pick.
            File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
            // Each pair is one field's input and the refusal the form gives while that field is
            // still empty. The form reports the first missing field, so the fields are filled in
            // this order.
            var steps = new[]
            {
                ("type " + Form + "InputField_Name\" 赵敏", "请填写名字！"),
                ("type " + Form + "InputField_Age\" 35", "请填写年龄！"),
                ("click " + Form + "GameObject/btn_Girl\"", "请选择性别！"),
                ("type " + Form + "InputField_Address\" 幸福路1号", "请填写地址！"),
                ("select " + Form + "Dropdown—Category\" 2", "请选择护理类别！"),
                ("select " + Form + "Dropdown—Mechanism\" 2", "请选择护理机构"),
                ("click " + Form + "IDcard/btn_Add\"", "请上传身份证正面照片"),
                ("click " + Form + "_IDcard/btn_Add\"", "请上传身份证反面照片"),
                ("click " + Form + "NurseZiGeZheng/btn_Add\"", "请上传资格照片"),
            };
            foreach (var (fill, refusal) in steps)
            {
                // Every refused submit must leave the server without an application.
                Assert.Contains("message: " + refusal, app.Do("click NurseQualificationPanel/Btn_Login", "show"));
                Assert.Empty(app.Server.Data.Applications);
                // Queues the picture before each fill, so the three upload steps each have one to
                // pick.
                app.Do("photo " + png, fill);
            }
            string s = app.Do("click NurseQualificationPanel/Btn_Login", "show");
            Assert.StartsWith("panel Order", s);
            Assert.Contains("Attestation/Text = 认证信息审核中，请耐心等待", s);
            var a = Assert.Single(app.Server.Data.Applications);
            // Pairs each form value with its request key. The girl button is sent as sex 2, and
            // each dropdown sends a value for its index-2 choice.
            Assert.Equal(("赵敏", "35", "2", "幸福路1号", "2", "12"), (a["name"], a["age"], a["sex"], a["address"], a["duid"], a["nid"]));
            // The certificate photo is sent under its own key and must not be empty.
            Assert.False(string.IsNullOrEmpty(a["kangfushi_certificate"]));
            // A sent application moves the nurse to status 2, which matches the in-review banner
            // above.
            Assert.Equal(2, app.Server.Data.Nurses[0].Status);
        }

        [Fact]
        public void CheckInAndOutWindowsAreThirtyMinutes()
        {
            using var app = OrderList();
            var now = DateTime.Now;
            // (start offset, length) in minutes; check-in needs the start, check-out the end within 30 minutes.
            var cases = new[] { (29, 60, true), (31, 60, false), (-29, 60, true), (-31, 60, false) };
            // Check-out cases start an hour ago. Length 89 ends 29 minutes from now and 91 ends 31
            // minutes from now. Length 31 ended 29 minutes ago and 29 ended 31 minutes ago.
            var outs = new[] { (-60, 89, true), (-60, 91, false), (-60, 31, true), (-60, 29, false) };
            // Searching from the order list opens the result page, whose own field is used for
            // each order below.
            app.Do("type Order/Search/InputField XH00");
            for (int i = 0; i < 8; i++)
            {
                bool checkIn = i < 4;
                var (start, len, ok) = checkIn ? cases[i] : outs[i - 4];
                // Check-in orders start at status 0 and check-out orders at status 1, so each
                // button is active. Their numbers are 2001 to 2008.
                var o = Add(app, 2001 + i, now.AddMinutes(start), len, checkIn ? 0 : 1);
                // Searches for XH00 followed by the id, for example XH002001, then opens the
                // match, presses the button and confirms.
                string s = app.Do("type SearchResult/TitleBG/InputField XH00" + o.Id, "click SearchResult/ScrollList/ScrollView_Result/Viewport/Content/OrderItem",
                    "click " + (checkIn ? CheckIn : CheckOut), "click Warn/Btn_Sure", "show");
                // This reads as (expected status == o.Status) == ok, so the status must reach 1 or
                // 2 exactly when the case is inside its window.
                Assert.True((checkIn ? 1 : 2) == o.Status == ok, "order " + o.Id);
                if (!ok) Assert.Contains(checkIn ? "message: 请在服务期间内签入" : "message: 无法签出，不在服务时间内", s);
                // A refused action leaves the detail open, so the test goes back before the next
                // search.
                if (app.Screen().StartsWith("panel OrderInfo")) app.Do("click OrderInfo/TitleBG/Btn_Back");
            }
        }

        [Theory]
        [InlineData(2026, 3, 6, 31)]  // starts on Sunday: 6 blanks + 31 days = 37 cells
        [InlineData(2026, 6, 0, 30)]  // starts on Monday
        [InlineData(2024, 2, 3, 29)]  // leap February, starts on Thursday
        [InlineData(2025, 2, 5, 28)]  // February, starts on Saturday
        public void CalendarPlacesTheFirstOnItsWeekdayAndFillsTheMonth(int year, int month, int blanks, int days)
        {
            using var app = OrderList();
            app.Do("click Order/Btn_List/Btn_My", "click UserInfo/ContentBG/Btn_UserList/Btn_SearchOrder", "click SearchOrder/TitleBG/Btn_Date");
            // The number of months from now to the target, for example 5 when the target is five
            // months ahead. Its sign picks the arrow and its size the number of clicks.
            int move = year * 12 + month - (DateTime.Now.Year * 12 + DateTime.Now.Month);
            for (int i = 0; i < Math.Abs(move); i++) app.Do("click Date/ContentBG/DateListBG/Btn_" + (move < 0 ? "Left" : "Right"));
            const string P = "ContentBG/DateListBG/DateListPos/";
            string s = app.Screen();
            Assert.Contains($"Txt_Data = {year}  /  {month}", s);
            // Cells are numbered from 0 in Monday-first order. The cell before the 1st is an
            // inactive blank, the 1st sits at index blanks and the last day at blanks+days-1, and
            // the next cell is inactive again.
            if (blanks > 0) Assert.Contains($"Button {P}{blanks - 1} [off]", s);
            // Removing "\r" lets the "\n" end each match, so day 1 cannot also match 10 to 19.
            Assert.Contains($"{P}{blanks}/Text = 1\n", s.Replace("\r", ""));
            Assert.Contains($"{P}{blanks + days - 1}/Text = {days}\n", s.Replace("\r", ""));
            Assert.Contains($"Button {P}{blanks + days} [off]", s);
        }

        [Fact]
        public void PullingPastTheBottomPagesEachTabToItsLast()
        {
            using var app = OrderList();
            // Four finished orders 20 to 23 days old raise the All total from 9 to 13.
            for (int i = 0; i < 4; i++) Add(app, 4001 + i, DateTime.Now.AddDays(-20 - i), 60, 2);
            // Switching to another tab and back reloads All from its first page, so the new orders
            // are counted.
            app.Do("toggle Order/ToggleGroup/bg/Tog_Working on", "toggle Order/ToggleGroup/bg/Tog_All on");
            int[] seen = new int[4];
            for (int i = 0; i < 4; i++) seen[i] = Rows(app.Do("scroll " + All + " 0 -0.1", "show"), "ScrollView_All");
            // The first page has 5 rows, so pulls give 10 and then 13. After that the count stays
            // at 13 because no page is left.
            Assert.Equal(new[] { 10, 13, 13, 13 }, seen);
            Assert.Contains("ScrollView_All/Viewport/Content/NoMoreContentItem", app.Screen());

            string s = app.Do("toggle Order/ToggleGroup/bg/Tog_Done on", "show");
            // The done tab keeps its own paging: 5 rows, and one pull brings 10 with the no-more
            // item.
            Assert.Equal(5, Rows(s, "ScrollView_Done"));
            Assert.DoesNotContain("NoMoreContentItem", s);
            s = app.Do("scroll Order/ScrollList/ScrollView_Done 0 -0.1", "show");
            Assert.Equal(10, Rows(s, "ScrollView_Done"));
            Assert.Contains("ScrollView_Done/Viewport/Content/NoMoreContentItem", s);
        }
    }
}
