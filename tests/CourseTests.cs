/*
 * Checks the education home and the course screens built from the server's course data: home
 * buttons and links, the caregiver list, a course introduction with its join button, the
 * courseware and test tabs, and the nurse's own course lists. LoggedIn signs in and dismisses the
 * newbie guide, and OpenCourse opens a row of the caregiver list, so most tests start from the
 * home panel. Expected names and counts are read from Store where possible, and joining is checked
 * against the nurse's course ids there. Tab switches push panels, so many steps count the escapes
 * needed to get back.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class CourseTests
    {
        const string Home = "EducationAndTArainingPanel/";
        /// <summary>
        /// Row is relative to a list panel, and List prefixes it with the caregiver panel. Sections
        /// names the courseware's chapter items.
        /// </summary>
        const string Row = "ScrollList/ScrollView_All/Viewport/Content/MyCourseItem(Clone)", List = "HuLiYuanTrainingPanel/" + Row;
        const string Sections = "KeJianIntroductiuonPanel/ScrollList/ScrollView_All/Viewport/Content/BigSectionItem(Clone)";

        // Logs in with the seeded nurse and skips the newbie guide of the education home.
        static App LoggedIn()
        {
            // The caller owns the app and must dispose of it; every test takes it with using.
            var app = new App();
            app.Login();
            app.Do("click " + Home + "NewbieGuide/But_jump");
            return app;
        }

        // Opens the caregiver course at list row k (0: 老年人日常照护, joined; 1: 失能老人康复护理, not joined).
        static string OpenCourse(App app, int k) =>
            app.Do("click " + Home + "ListChoose/bg/Button_huliyuanTraining", "click " + List + "[" + k + "]", "show");

        [Fact]
        public void HomeButtonsOpenTheirScreensLinksOpenAndSkippedGuideStaysAway()
        {
            using var app = new App();
            app.Login();
            Assert.StartsWith("panel EducationAndTArainingPanel", app.Screen());
            // On a first login the newbie guide shows, with its skip button on.
            Assert.Contains("Button NewbieGuide/But_jump [on]", app.Screen());
            app.Do("click " + Home + "NewbieGuide/But_jump");
            Assert.DoesNotContain("NewbieGuide", app.Screen());
            // Online test before any course was opened: an empty header, tabs that open nothing, and back returns home.
            Assert.StartsWith("panel MyTestPanel\n", app.Do("click " + Home + "ListChoose/bg/Button_OnlineTestTraining", "show"));
            // With no course chosen, the tabs switch to nothing and MyTestPanel stays on top.
            Assert.StartsWith("panel MyTestPanel\n", app.Do("toggle MyTestPanel/ToggleGroup/bg/Tog_introduction on", "toggle MyTestPanel/ToggleGroup/bg/Tog_courseware on", "show"));
            Assert.StartsWith("panel EducationAndTArainingPanel", app.Do("key escape", "show"));

            // Paths with spaces are quoted. Both images open outside pages through OpenURL, which
            // shows up in the command output.
            string links = app.Do("click \"" + Home + "Scroll View/Viewport/Content/Image\"",
                "click \"" + Home + "Scroll View/Viewport/Content/Image (1)\"");
            Assert.Contains("[OpenURL] http://www.college.example/", links);
            Assert.Contains("[OpenURL] http://www.hospital.example/Web100/News/20200129/460.htm", links);

            // Each tuple holds a home button, the panel it opens, and the back control inside that
            // panel.
            var screens = new[]
            {
                ("ListChoose/bg/Button_NurseTraining", "NurseTrainingPanel", "title/Return"),
                ("ListChoose/bg/Button_huliyuanTraining", "HuLiYuanTrainingPanel", "title/Return"),
                ("ListChoose/bg/Button_OnlineTestTraining", "MyTestPanel", "HeadImage/Button"),
                ("ListChoose/bg/Button_MyCredits", "MyIntegraPanel", "head/Return"),
                ("Btn_List/Btn_MyCourse", "MyCoursePanel", "Btn_List/Btn_EducationAndTraining"),
                ("Btn_List/Btn_TheOrder", "Order", "Btn_List/Btn_EducationAndTraining"),
                ("Btn_List/Btn_My", "UserInfo", "Btn_List/Btn_EducationAndTraining"),
            };
            foreach (var (button, panel, back) in screens)
            {
                Assert.StartsWith("panel " + panel + "\n", app.Do("click " + Home + button, "show"));
                // Back returns home each time, so the loop walks every entry without resetting.
                Assert.StartsWith("panel EducationAndTArainingPanel", app.Do("click " + panel + "/" + back, "show"));
            }

            // The guide stays away after a restart, so the skip was saved.
            app.Start();
            string again = app.Screen();
            Assert.StartsWith("panel EducationAndTArainingPanel", again);
            Assert.DoesNotContain("NewbieGuide", again);
        }

        [Fact]
        public void CaregiverTrainingListsServerCoursesWithCoversAndOpensOne()
        {
            using var app = LoggedIn();
            string list = app.Do("click " + Home + "ListChoose/bg/Button_huliyuanTraining", "show");
            // Caregiver courses are those of Type 2, expected in the server's order.
            var caregiver = app.Server.Data.Courses.Where(c => c.Type == 2).ToList();
            for (int i = 0; i < caregiver.Count; i++)
            {
                Assert.Contains(Row + "[" + i + "]/Name = " + caregiver[i].Name, list);
                Assert.Contains(Row + "[" + i + "]/HeadIamge = 320x180", list);
            }
            // Single also checks that the seed holds exactly one Type 1 course, and that course
            // must not appear in this list.
            Assert.DoesNotContain(app.Server.Data.Courses.Single(c => c.Type == 1).Name, list);

            // Row 2 opens the introduction of the third caregiver course.
            string intro = app.Do("click " + List + "[2]", "show");
            Assert.StartsWith("panel CourseIntroductionPanel", intro);
            Assert.Contains("title/name = " + caregiver[2].Name, intro);
        }

        [Fact]
        public void IntroductionShowsCourseJoinsOnceAndTabsOpenCoursewareAndTest()
        {
            using var app = LoggedIn();
            // Row 1 is a course not yet joined, so its join button is on.
            string intro = OpenCourse(app, 1);
            foreach (string line in new[] { "RawImage HeadIamge = 320x180", "title/name = 失能老人康复护理", "title/author = 王老师",
                "title/create_time = 2024-04-15", "zhujiangIntroduction = 王老师，康复治疗师", "kechengIntroduction = 失能老人的康复训练方法。",
                "Button btn_list/Btn_jon [on]", "Btn_jon/Text = 添加到我的课程" })
                Assert.Contains(line, intro);

            string joined = app.Do("click CourseIntroductionPanel/btn_list/Btn_jon", "show");
            Assert.Contains("Button btn_list/Btn_jon [off]", joined);
            Assert.Contains("Btn_jon/Text = 已参加", joined);
            // The first seeded nurse had course 2, and the join appends course 3.
            Assert.Equal(new[] { 2, 3 }, app.Server.Data.Nurses[0].Courses);

            string tab = app.Do("toggle CourseIntroductionPanel/ToggleGroup/bg/Tog_courseware on", "show");
            Assert.StartsWith("panel KeJianIntroductiuonPanel", tab);
            Assert.Contains("title/name = 失能老人康复护理", tab);
            // Escape leaves the courseware panel for the introduction, and its test tab then opens
            // MyTestPanel.
            app.Do("key escape", "toggle CourseIntroductionPanel/ToggleGroup/bg/Tog_test on");
            tab = app.Screen();
            Assert.StartsWith("panel MyTestPanel", tab);
            Assert.Contains("title/theme = 失能老人康复护理", tab);
            // A tab switch pushes only the panel of the tab turned on, so back returns to the panel of the tabs.
            string T = "toggle MyTestPanel/ToggleGroup/bg/", K = "toggle KeJianIntroductiuonPanel/ToggleGroup/bg/";
            // Traced: courseware pushes KeJian and escape returns to MyTest; introduction pushes
            // the introduction and escape returns to MyTest again.
            Assert.StartsWith("panel MyTestPanel", app.Do(T + "Tog_courseware on", "key escape", T + "Tog_introduction on", "key escape", "show"));
            // One more escape drops the test panel and shows the introduction opened from the
            // list.
            Assert.StartsWith("panel CourseIntroductionPanel", app.Do("key escape", "show"));
            // The same holds from courseware: introduction then escape, and test then escape,
            // leave KeJian on top.
            Assert.StartsWith("panel KeJianIntroductiuonPanel", app.Do("toggle CourseIntroductionPanel/ToggleGroup/bg/Tog_courseware on",
                K + "Tog_introduction on", "key escape", K + "Tog_test on", "key escape", "show"));

            // A course joined before: its button is off and a click is refused.
            app.Do("key escape", "key escape", "key escape");
            string before = OpenCourse(app, 0);
            Assert.Contains("title/name = 老年人日常照护", before);
            Assert.Contains("Button btn_list/Btn_jon [off]", before);
            Assert.Contains("Btn_jon/Text = 已参加", before);
            Assert.Contains("not clickable", app.Do("click CourseIntroductionPanel/btn_list/Btn_jon"));
            // The test screen from home keeps its last course, and the introduction tabs after it open that course.
            string test = "click " + Home + "ListChoose/bg/Button_OnlineTestTraining";
            // Course 0 was opened only as an introduction, so the test screen still holds course
            // 1, and the tabs reached from it show that course.
            Assert.Contains("title/name = 失能老人康复护理", app.Do("key escape", "key escape", test, T + "Tog_courseware on", K + "Tog_introduction on", "show"));
            app.Do("key escape", "key escape", "key escape");
            OpenCourse(app, 0);
            // A second opening of course 0 does not change the test screen's course either.
            Assert.Contains("title/name = 失能老人康复护理", app.Do("key escape", "key escape", test, T + "Tog_introduction on", "show"));
        }

        [Fact]
        public void CoursewareOpensSectionsWithIconsAndPlaysAnItemByItsAddress()
        {
            using var app = LoggedIn();
            OpenCourse(app, 0);
            string ware = app.Do("toggle CourseIntroductionPanel/ToggleGroup/bg/Tog_courseware on", "show");
            // The chapter names keep their leading spaces.
            Assert.Contains("BigSectionItem(Clone)[0]/Name =    第一章 基础照护", ware);
            Assert.Contains("BigSectionItem(Clone)[1]/Name =    第二章 饮食照护", ware);
            // Items stay hidden until their chapter is opened.
            Assert.DoesNotContain("翻身与体位", ware);

            string open = app.Do("click " + Sections + "[0]/btn_down", "show");
            string items = "BigSectionItem(Clone)[0]/ScrollList/ScrollView_All/Viewport/Content/SmallSectionItem(Clone)";
            Assert.Contains(items + "[0]/name = 翻身与体位", open);
            Assert.Contains(items + "[0]/Image = 16x9", open);   // video icon
            Assert.Contains(items + "[1]/name = 照护要点", open);
            Assert.Contains(items + "[1]/Image = 8x8", open);    // PDF icon
            Assert.DoesNotContain("协助进食", open);
            // A second click folds the chapter again.
            Assert.DoesNotContain("翻身与体位", app.Do("click " + Sections + "[0]/btn_down", "show"));

            app.Do("click " + Sections + "[1]/btn_down");
            string play = app.Do("click " + Sections + "[1]/ScrollList/ScrollView_All/Viewport/Content/SmallSectionItem(Clone)", "show");
            // The item's address is expected under the server's base URL; it is opened and the
            // video panel is shown.
            Assert.Contains("[OpenURL] " + app.Server.BaseUrl + "files/video/221.mp4", play);
            Assert.Contains("panel PlayVideosPanel", play);
        }

        [Fact]
        public void MyCoursesListsJoinedAndSelectedCoursesAndRowsOpenThem()
        {
            using var app = LoggedIn();
            string mine = app.Do("click " + Home + "Btn_List/Btn_MyCourse", "show");
            Assert.Contains("MyCourseScrollList/ScrollView_All/Viewport/Content/CourseItem(Clone)/Name = 老年人日常照护", mine);
            Assert.Contains("CourseItem(Clone)/HeadIamge = 320x180", mine);
            // No indexed row appears, so the joined list is expected to hold a single course.
            Assert.DoesNotContain("Content/CourseItem(Clone)[", mine);
            // The selected list shows both courses in order.
            Assert.Contains("SelectedCourseItem(Clone)[0]/name = 老年人日常照护", mine);
            Assert.Contains("SelectedCourseItem(Clone)[1]/name = 失能老人康复护理", mine);
            Assert.Contains("SelectedCourseItem(Clone)[1]/headIamge = 320x180", mine);

            string joined = app.Do("click MyCoursePanel/MyCourseScrollList/ScrollView_All/Viewport/Content/CourseItem(Clone)", "show");
            Assert.StartsWith("panel CourseIntroductionPanel", joined);
            Assert.Contains("title/name = 老年人日常照护", joined);
            app.Do("key escape");
            string picked = app.Do("click MyCoursePanel/ScrollList/ScrollView_All/Viewport/Content/SelectedCourseItem(Clone)[1]", "show");
            Assert.Contains("title/name = 失能老人康复护理", picked);

            // An expired token: both lists are refused with the server's reason, and no callback throws.
            app.Server.Data.Tokens.Clear();
            // stderr is captured while the lists load so that an exception written there would
            // show. It is restored before the assertions.
            var err = new System.IO.StringWriter();
            var was = System.Console.Error;
            System.Console.SetError(err);
            string refused = app.Do("key escape", "key escape", "click " + Home + "Btn_List/Btn_MyCourse", "show");
            System.Console.SetError(was);
            // The server's reason, asking the user to log in first, is shown as a pop-up message.
            Assert.Contains("message: 请先登录", refused);
            Assert.DoesNotContain("Exception:", err.ToString());
        }
    }
}
