/*
 * Drives the app's account screens end to end with text commands, then checks both the rendered
 * screen text and the server's in-memory data. Each test builds a fresh App, sends click, type and
 * key commands through Do, and reads panels, button states and pop-up messages from Screen or from
 * a trailing "show". SMS codes are never guessed: Code reads the one the server last stored for
 * that phone in Store.Codes. Calling Start again begins a later run on the same data, which shows
 * what the login saved. The last test calls GameFacade directly and settles the host after each
 * request, so every callback has run before the assertions.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Path prefix of the password form; the SMS form sits under PhoneLogin/Phone instead.
        /// </summary>
        const string Login = "PhoneLogin/Password/";

        /// <summary>
        /// The dictionary lookup throws KeyNotFoundException when the server has sent no code to
        /// that phone, so a missing SMS request fails here rather than as a wrong code.
        /// </summary>
        static string Code(App app, string phone) => app.Server.Data.Codes[phone];

        [Fact]
        public void PasswordLoginRefusesEmptyAndWrongPasswordThenSavesUserForNextStart()
        {
            using var app = new App();
            // Until the agreement pop-up is accepted and a phone number is typed, the login button
            // is off.
            Assert.Contains("Button Password/Btn_Login [off]", app.Screen());
            // A 10-digit number keeps the button off, and the 11-digit number typed next turns it
            // on.
            app.Do("click PhoneLogin/Panel/Image/Btn_Yes", "type " + Login + "InputField_PhoneNumber 1380000000");
            Assert.Contains("Button Password/Btn_Login [off]", app.Screen());
            app.Do("type " + Login + "InputField_PhoneNumber 13800000001");
            Assert.Contains("Button Password/Btn_Login [on]", app.Screen());
            // An empty password is refused with its own message before any password check.
            Assert.Contains("message: 密码不能为空！！", app.Do("click " + Login + "Btn_Login", "show"));
            // A non-empty wrong password gets the wrong-password message, and the app stays on the
            // login panel.
            Assert.Contains("message: 密码错误", app.Do("type " + Login + "InputField_Password 111", "click " + Login + "Btn_Login", "show"));
            Assert.StartsWith("panel PhoneLogin", app.Screen());

            // With no arguments, Login signs in nurse 13800000001, as the password check in the
            // facade test shows.
            app.Login();
            string edu = app.Screen();
            Assert.StartsWith("panel EducationAndTArainingPanel", edu);
            Assert.Contains("message: 您有新的订单待服务", edu); // the notice poll sends the stored nid
            Assert.Contains("张桂兰", app.Do("click EducationAndTArainingPanel/Btn_List/Btn_TheOrder", "show"));

            // The later run opens straight on the home panel and lists the orders again, so the
            // login saved the user for reuse.
            app.Start();
            Assert.StartsWith("panel EducationAndTArainingPanel", app.Screen());
            Assert.Contains("张桂兰", app.Do("click EducationAndTArainingPanel/Btn_List/Btn_TheOrder", "show"));
        }

        [Fact]
        public void AgreementPopupAgreeHidesRefuseQuitsAndProtocolPageOpensAndCloses()
        {
            using var app = new App();
            // The path holds a space, so it is quoted to stay one argument. Both the link in the
            // pop-up text and the panel's protocol button open the same page.
            Assert.StartsWith("panel Protocol", app.Do("click \"PhoneLogin/Panel/Image/Text (1)/Btn_agreement\"", "show"));
            Assert.StartsWith("panel PhoneLogin", app.Do("click Protocol/TitleBG/Btn_Back", "show"));
            Assert.StartsWith("panel Protocol", app.Do("click PhoneLogin/Btn_Protocol", "show"));
            // Clicking the page's text closes it, like the back button does.
            Assert.StartsWith("panel PhoneLogin", app.Do("click Protocol/ContentBG/ScrollView/Viewport/Content/Text", "show"));

            // Accepting hides the pop-up. Quitting is checked false first, so the later true can
            // only come from the refuse button.
            Assert.DoesNotContain("Btn_Yes", app.Do("click PhoneLogin/Panel/Image/Btn_Yes", "show"));
            Assert.False(PlayerLoop.QuitRequested);
            // On a fresh start, the refuse button of the pop-up asks the player loop to quit.
            app.Start();
            app.Do("click PhoneLogin/Panel/Image/Btn_No");
            Assert.True(PlayerLoop.QuitRequested);
        }

        [Fact]
        public void SmsLoginCountsDownResendsRefusesWrongCodeAndLogsInWithRightOne()
        {
            using var app = new App();
            // Switches from the password form to the SMS form.
            app.Do("click PhoneLogin/Panel/Image/Btn_Yes", "click " + Login + "Btn_ChangePhoneLogin");
            // The code button stays off until a full phone number is typed.
            Assert.Contains("Button Phone/Btn_GetPhoneCode [off]", app.Screen());
            app.Do("type PhoneLogin/Phone/InputField_PhoneNumber 13800000002");
            Assert.Contains("Button Phone/Btn_GetPhoneCode [on]", app.Screen());
            string s = app.Do("click PhoneLogin/Phone/Btn_GetPhoneCode", "show");
            Assert.StartsWith("panel PhoneCode", s);
            Assert.Contains("Text ContentBG/Txt_PhoneNumber = 13800000002", s);
            // The countdown starts at 60 seconds, and the label cannot be clicked while it runs.
            Assert.Contains("Text ContentBG/Txt_Time = 60秒后重新发送", s);
            Assert.Contains("not clickable", app.Do("click PhoneCode/ContentBG/Txt_Time"));

            // Advancing the host by 60 ends the countdown, and the label becomes a resend link.
            app.Host.Advance(60);
            Assert.Contains("Text ContentBG/Txt_Time = 重新发送", app.Screen());
            // Codes is cleared so that the Code lookup below can succeed only if the resend really
            // reached the server.
            app.Server.Data.Codes.Clear();
            Assert.Contains("message: 获取验证码成功", app.Do("click PhoneCode/ContentBG/Txt_Time", "show"));
            string code = Code(app, "13800000002");
            // The resend restarts the 60-second countdown.
            Assert.Contains("Txt_Time = 60秒后重新发送", app.Screen());

            s = app.Do("type PhoneCode/ContentBG/InputField_PhoneCode 123", "type PhoneCode/ContentBG/InputField_PhoneCode 12", "show");
            Assert.Contains("Code2 = 2\nText ContentBG/CodeText/Code3 = \n", s); // a deleted digit leaves its cell
            // Picks a code that surely differs from the real one: if the server sent 0000, the
            // test types 1111; otherwise it types 0000.
            string wrong = code == "0000" ? "1111" : "0000";
            Assert.Contains("message: 验证码错误", app.Do("type PhoneCode/ContentBG/InputField_PhoneCode " + wrong, "show"));
            // The right code logs in as soon as it is typed, with no confirm button, and lands on
            // the profile panel.
            s = app.Do("type PhoneCode/ContentBG/InputField_PhoneCode " + code, "show");
            Assert.StartsWith("panel UserInfo", s);
            Assert.Contains("Txt_UserName = 李强", s);
            Assert.Contains("message: 康宁护理站通知", s); // the notice poll sends the stored nid

            app.Start(); // the SMS login saved the user too
            Assert.StartsWith("panel EducationAndTArainingPanel", app.Screen());
        }

        [Fact]
        public void RegisterFromLoginScreenThenNewAccountLogsIn()
        {
            using var app = new App();
            // Phone and password go in one chain of commands, and registering returns to the login
            // panel.
            app.Do("click PhoneLogin/Panel/Image/Btn_Yes", "click " + Login + "Btn_RegisteredAccountNumber",
                "type PhoneregisterPanel/ContentBG/InputField_PhoneNumber 13900001111",
                "type PhoneregisterPanel/ContentBG/InputField_Password abc123",
                "click PhoneregisterPanel/ContentBG/Btn_Register");
            Assert.StartsWith("panel PhoneLogin", app.Screen());
            // The server keeps the password as typed, and the logins below rely on that.
            Assert.Equal("abc123", app.Server.Data.NurseByPhone("13900001111").Password);
            // The new account accepts only its own password; a wrong one is refused.
            app.Login("13900001111", "wrong1");
            Assert.Contains("message: 密码错误", app.Screen());
            app.Login("13900001111", "abc123");
            Assert.StartsWith("panel EducationAndTArainingPanel", app.Screen());
        }

        // Phone, code, the new password twice; the done button waits until both match.
        static void NewPassword(App app, string phone, string password)
        {
            // Code reads what the server stored for this phone, so the helper works for any seeded
            // number.
            app.Do("type ForgetPassword/ContentBG/InputField_ForgetPhoneNumber " + phone, "click ForgetPassword/ContentBG/Btn_GetForgetCode");
            Assert.StartsWith("panel ForgetCode", app.Screen());
            app.Do("type ForgetCode/ContentBG/InputField_ForgetCode " + Code(app, phone));
            Assert.StartsWith("panel ForgetAgain", app.Screen());
            // The second field gets an extra x, so the two fields differ and done stays off.
            app.Do("type ForgetAgain/ContentBG/InputField_Password " + password, "type ForgetAgain/ContentBG/InputField_PasswordAgain " + password + "x");
            Assert.Contains("Button ContentBG/Btn_Done [off]", app.Screen());
            app.Do("type ForgetAgain/ContentBG/InputField_PasswordAgain " + password);
            Assert.Contains("Button ContentBG/Btn_Done [on]", app.Screen());
            // editing the first one after they match, or clearing both, turns it off again
            Assert.Contains("Btn_Done [off]", app.Do("type ForgetAgain/ContentBG/InputField_Password " + password + "x", "show"));
            Assert.Contains("Btn_Done [off]", app.Do("type ForgetAgain/ContentBG/InputField_Password", "type ForgetAgain/ContentBG/InputField_PasswordAgain", "show"));
            // Both fields are typed again to match before done is clicked.
            app.Do("type ForgetAgain/ContentBG/InputField_Password " + password, "type ForgetAgain/ContentBG/InputField_PasswordAgain " + password);
            string s = app.Do("click ForgetAgain/ContentBG/Btn_Done", "show");
            Assert.StartsWith("panel PhoneLogin", s);
            Assert.Contains("message: 修改密码成功", s);
        }

        [Fact]
        public void ForgottenPasswordFromLoginAndChangePasswordFromProfileLetNewPasswordLogIn()
        {
            using var app = new App();
            app.Do("click PhoneLogin/Panel/Image/Btn_Yes", "click " + Login + "Btn_ForgetPassword");
            // Resets the password of nurse 13800000002 from the login screen.
            NewPassword(app, "13800000002", "pw2new");
            // The account's old password, 654321, is refused afterward.
            app.Login("13800000002", "654321");
            Assert.Contains("message: 密码错误", app.Screen());
            app.Login("13800000002", "pw2new");
            Assert.StartsWith("panel EducationAndTArainingPanel", app.Screen());

            // The profile's change-password button leads into the same three panels, so the helper
            // is reused while logged in.
            app.Do("click EducationAndTArainingPanel/Btn_List/Btn_My", "click UserInfo/ContentBG/Btn_UserList/Btn_ChangePassword");
            NewPassword(app, "13800000002", "pw2again");
            app.Login("13800000002", "pw2again");
            Assert.StartsWith("panel EducationAndTArainingPanel", app.Screen());
            // Nurse 13800000001 keeps 123456, so each reset changes only the account of the phone
            // the code was sent to.
            Assert.Equal("123456", app.Server.Data.NurseByPhone("13800000001").Password);
        }

        [Fact]
        public void ChangePhoneFromProfileDetailsThenNewPhoneLogsIn()
        {
            using var app = new App();
            app.Login();
            app.Do("click EducationAndTArainingPanel/Btn_List/Btn_My", "click UserInfo/ContentBG/Btn_UserList/Btn_ShowInfo",
                "click UserContent/ContentBG/TextContentBG/Btn_ChangePhone");
            // Get-code stays off until a phone number is typed.
            Assert.Contains("Button ContentBG/Btn_GetCode [off]", app.Screen());
            string s = app.Do("type ChangePhone/ContentBG/InputField_PhoneNumber 13700000001", "click ChangePhone/ContentBG/Btn_GetCode", "show");
            Assert.StartsWith("panel ChangePhoneCode", s);
            Assert.Contains("Txt_PhoneNumber = 13700000001", s);
            // The code is the one sent to the new number, not to the account's current phone.
            app.Do("type ChangePhoneCode/ContentBG/InputField_Code " + Code(app, "13700000001"));
            // After the code, the new-phone panel opens with done off until its field is filled.
            Assert.Contains("Button ContentBG/Btn_Done [off]", app.Screen());
            app.Do("type ChangePhonePhone/ContentBG/InputField_NewPhone 13700000001", "click ChangePhonePhone/ContentBG/Btn_Done");
            Assert.StartsWith("panel PhoneLogin", app.Screen());
            // NurseByPhone finds nobody under the old number, so the number was replaced rather
            // than added.
            Assert.Null(app.Server.Data.NurseByPhone("13800000001"));

            // Only the phone is given, so the default password must work for the moved account.
            app.Login("13700000001");
            Assert.StartsWith("panel EducationAndTArainingPanel", app.Screen());
        }

        [Fact]
        public void FacadeRequestsNoScreenUsesReachTheServerAndHandBackItsAnswer()
        {
            using var app = new App();
            app.Login();
            // Each callback stores its answer under a key. A callback that never ran leaves its
            // key missing, and the lookup below then throws.
            var got = new Dictionary<string, string>();
            var f = GameFacade.Instance;
            f.GetUserInfo(d => got["find"] = d);
            // Settling after every call lets its request and callback finish before the next call
            // starts.
            app.Host.Settle();
            f.UserUpdatePassword("pw1new", null, d => got["pwd"] = d);
            app.Host.Settle();
            f.KeJianByID(2, d => got["kejian"] = d);
            app.Host.Settle();
            f.UserGetLeadTexture(d => got["guide"] = d);
            app.Host.Settle();
            f.GetHeadUrlByAccID("client01", d => got["head"] = d);
            app.Host.Settle();
            f.SendPosition("120.15", "30.28");
            app.Host.Settle();

            Assert.Contains("\"name\":\"王芳\"", got["find"]);
            // A code of 0 is the success answer the tests expect from server calls.
            Assert.Contains("\"code\":0", got["pwd"]);
            Assert.Equal("pw1new", app.Server.Data.NurseByPhone("13800000001").Password);
            Assert.Contains("\"name\":\"老年人日常照护\"", got["kejian"]);
            Assert.Contains("\"status\":2", got["kejian"]); // the token names the nurse who joined it
            // Both addresses carry the size folder of the picture asked for: 540x960 for the guide
            // and 64x64 for a head picture.
            Assert.Contains("files/img/540x960/guide1.png", got["guide"]);
            Assert.Contains("files/img/64x64/client01.png", got["head"]);
            // The two arguments are stored joined by a comma in their given order, so 120.15 and
            // 30.28 become "120.15,30.28".
            Assert.Equal("120.15,30.28", app.Server.Data.NurseByPhone("13800000001").Jwd);
        }
    }
}
