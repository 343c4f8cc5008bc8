/*
 * Drives the profile screen of the nurse app through the App harness. Each test logs in the seeded
 * nurse, moves to the profile and checks the screen text from Do and Screen against values in the
 * server's data, which the tests change directly to test each case. The tests cover panel
 * navigation and the escape key, logging out and restarting, avatar upload, category and
 * certification text, and the feedback form's type, length limit, optional phone and photo. Photos
 * come from Png, written to disk and queued with the photo command before a pick.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// Path prefixes for the profile's button list, the detail panel's text area and the
        /// feedback form.
        /// </summary>
        const string List = "UserInfo/ContentBG/Btn_UserList/";
        const string Text = "ContentBG/TextContentBG/";
        const string Form = "Suggestion/ContentBG/";
        // A 3x2 red PNG.
        static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==");

        // Logs in the seeded nurse and opens the profile from the education home's bottom bar.
        static App OpenProfile()
        {
            var app = new App();
            app.Login();
            // The newbie guide's jump button is pressed before the My tab on the bottom bar.
            app.Do("click EducationAndTArainingPanel/NewbieGuide/But_jump", "click EducationAndTArainingPanel/Btn_List/Btn_My");
            return app;
        }

        /// <summary>
        /// Writes Png under the app's data folder and returns the path for a photo command.
        /// </summary>
        static string WritePng(App app)
        {
            string path = Path.Combine(app.DataPath, "photo.png");
            File.WriteAllBytes(path, Png);
            return path;
        }

        [Fact]
        public void ProfileShowsNurseOpensItsScreensAndLogoutLeadsToAWorkingLogin()
        {
            using var app = OpenProfile();
            string s = app.Screen();
            // The trailing "\n" makes each check match a whole line, not just its start.
            Assert.StartsWith("panel UserInfo\n", s);
            Assert.Contains("Text TitleBG/Txt_UserName = 王芳\n", s);
            Assert.Contains("Text TitleBG/Txt_UserStation = 阳光护理站\n", s);
            Assert.Contains("Btn_ShowStats/Number = 6次\n", s);
            Assert.Contains("RawImage TitleBG/Img_UserHead = none\n", s);

            // Each button must open its panel, and escape must return to the profile every time.
            foreach (var (button, panel) in new[] {
                ("UserInfo/Btn_List/Btn_EducationAndTraining", "EducationAndTArainingPanel"), ("UserInfo/Btn_List/Btn_MyCourse", "MyCoursePanel"),
                ("UserInfo/Btn_List/Btn_TheOrder", "Order"), (List + "Btn_ShowInfo", "UserContent"), (List + "Btn_Suggestion", "Suggestion"),
                (List + "Btn_SearchOrder", "SearchOrder"), (List + "Btn_ChangePassword", "ForgetPassword") })
            {
                Assert.StartsWith("panel " + panel + "\n", app.Do("click " + button, "show"));
                Assert.StartsWith("panel UserInfo\n", app.Do("key escape", "show"));
            }

            // Quit leads to the phone login, and a restart after that still opens the login. After
            // logging in again, a restart goes straight to the education home.
            Assert.StartsWith("panel PhoneLogin\n", app.Do("click UserInfo/ContentBG/Btn_Quit", "show"));
            app.Start();
            Assert.StartsWith("panel PhoneLogin\n", app.Screen());
            app.Login();
            Assert.StartsWith("panel EducationAndTArainingPanel\n", app.Screen());
            Assert.Contains("Txt_UserName = 王芳\n", app.Do("click EducationAndTArainingPanel/Btn_List/Btn_My", "show"));
            app.Start();
            Assert.StartsWith("panel EducationAndTArainingPanel\n", app.Screen());
        }

        [Fact]
        public void DetailsShowPhoneCategoryAndStatusUploadAvatarAndOpenCertifyAndChangePhone()
        {
            using var app = OpenProfile();
            string png = WritePng(app);
            // A nurse that is not certified shows both category and certification as not
            // certified, an active certify button, no station line and no avatar picture yet.
            string s = app.Do("click " + List + "Btn_ShowInfo", "show");
            Assert.Contains("Img_Phone/Text = 电话 ：13800000001\n", s);
            Assert.Contains("Img_Duty/Text = 护理类别 : 未认证\n", s);
            Assert.Contains("Img_Attestation/Text = 接单认证 ：未认证\n", s);
            Assert.Contains("Button " + Text + "Img_Attestation/GoRZ [on]", s);
            Assert.DoesNotContain("Img_Stats", s);
            Assert.DoesNotContain("TextureBG/RawImage", s);
            // The upload takes the queued photo, and wait 1 gives it time to finish before the
            // picture is shown at its 3x2 size.
            Assert.Contains("RawImage ContentBG/TextureBG/RawImage = 3x2\n",
                app.Do("photo " + png, "click UserContent/ContentBG/TextureBG/btn_UploadImg", "wait 1", "show"));
            // The server stores exactly the bytes that were picked.
            Assert.Equal(Png, app.Server.Data.Nurses[0].Avatar);
            // Going back shows the new avatar in the profile header too.
            Assert.Contains("RawImage TitleBG/Img_UserHead = 3x2\n", app.Do("click UserContent/TitleBG/Btn_Back", "show"));

            Assert.StartsWith("panel NurseQualificationPanel\n", app.Do("click " + List + "Btn_ShowInfo", "click UserContent/" + Text + "Img_Attestation/GoRZ", "show"));
            // Escape returns from the qualification panel to the details, where the change-phone
            // button opens its own panel.
            Assert.StartsWith("panel ChangePhone\n", app.Do("key escape", "click UserContent/" + Text + "Btn_ChangePhone", "show"));
        }

        [Fact]
        public void DetailsFollowServerCategoryAndCertificationStatus()
        {
            using var app = OpenProfile();
            var nurse = app.Server.Data.Nurses[0];
            // Each case sets the server's duid and status and reopens the details. The test
            // expects category and certification text to follow them, with the certify button
            // active only in the status 3 case.
            foreach (var (duid, status, category, text, certify) in new[] { (3, 2, "养老护理员", "审核中", false), (4, 3, "康复师", "已认证", true) })
            {
                nurse.Duid = duid;
                nurse.Status = status;
                string s = app.Do("click " + List + "Btn_ShowInfo", "show");
                Assert.Contains("Img_Duty/Text = 护理类别 : " + category + "\n", s);
                Assert.Contains("Img_Attestation/Text = 接单认证 ：" + text + "\n", s);
                Assert.Equal(certify, s.Contains("GoRZ [on]"));
                // Once a case is set, the station line is shown, although it was hidden for the
                // uncertified nurse.
                Assert.Contains("Text " + Text + "Img_Stats/Text = 阳光护理站\n", s);
                app.Do("key escape");
            }
        }

        [Fact]
        public void FeedbackTakesServerTypesCutsTextRefusesEmptyAndSendsOptionalPhoneAndPhoto()
        {
            using var app = OpenProfile();
            string png = WritePng(app);
            // The dropdown is filled from the server's reason list and opens on index 0.
            app.Server.Data.Reasons.Add("表扬");
            Assert.Contains("Dropdown ContentBG/Dropdown = 0 建议\n", app.Do("click " + List + "Btn_Suggestion", "show"));
            // Empty content is refused and nothing reaches the server.
            Assert.Contains("message: 内容不能为空！！！", app.Do("click " + Form + "Btn_Submit", "show"));
            Assert.Empty(app.Server.Data.Feedbacks);

            // 85 characters typed are cut to 80, and the counter shows the limit reached.
            string s = app.Do("type " + Form + "InputField_Content " + new string('好', 85), "show");
            Assert.Contains("InputField_Content = " + new string('好', 80) + "\n", s);
            Assert.Contains("InputLength = 已输入80/80字\n", s);
            s = app.Do("click " + Form + "Btn_Submit", "show");
            Assert.StartsWith("panel Warn\n", s);
            Assert.Contains("Text Txt_Content = 提交成功\n", s);
            var fb = app.Server.Data.Feedbacks.Single();
            // Index 0 is sent as type "1". An empty phone and a missing photo are both sent as
            // null.
            Assert.Equal(("1", new string('好', 80), null, null), (fb["type"], fb["content"], fb["phone"], fb["pic_url"]));

            // Dropdown index 3 is sent as type "4". The queued photo is used by the first pick
            // only.
            app.Do("click Warn/Btn_Sure", "click " + List + "Btn_Suggestion", "select " + Form + "Dropdown 3",
                "type " + Form + "InputField_Content 态度很好", "type " + Form + "InputField_Phone 13912345678",
                "photo " + png, "click " + Form + "TextureList/Btn_Add", "click " + Form + "TextureList/Btn_Add"); // the second pick is cancelled
            Assert.Contains("RawImage ContentBG/TextureList/Btn_Add/RawImage = 3x2\n", app.Screen());
            Assert.StartsWith("panel Warn\n", app.Do("click " + Form + "Btn_Submit", "show"));
            fb = app.Server.Data.Feedbacks[1];
            // The photo is sent as Base64 of its bytes, along with attend_id.
            Assert.Equal(("4", "态度很好", "13912345678", Convert.ToBase64String(Png), "1"),
                (fb["type"], fb["content"], fb["phone"], fb["pic_url"], fb["attend_id"]));

            // The form is reopened and no photo is picked, so pic_url is null again.
            app.Do("click Warn/Btn_Sure", "click " + List + "Btn_Suggestion", "type " + Form + "InputField_Content 再提一条", "click " + Form + "Btn_Submit");
            Assert.Null(app.Server.Data.Feedbacks[2]["pic_url"]); // the last form's photo is not sent again
        }
    }
}
