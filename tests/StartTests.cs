/*
 * Drives the app through its start screens: a first run shows the guide panel before phone login,
 * and a later run with no saved user opens on login directly. Quitting from login takes two
 * back-key presses, the first only showing a hint.
 */
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstRunShowsGuideThenLoginAndBackKeyAsksBeforeQuitting()
        {
            using var app = new App(guideSeen: false);
            Assert.StartsWith("panel Lead", app.Screen());
            Assert.DoesNotContain("Btn_JumpLead", app.Screen());
            // The jump button is absent until the guide's scroll view is scrolled; after that,
            // "show" lists it as on.
            Assert.Contains("Button Btn_JumpLead [on]", app.Do("scroll Lead/ScrollView 1 0", "show"));
            UnityEngine.PlayerLoop.PressKey(UnityEngine.KeyCode.Escape); // back with the tap: its quit hint must not stop the guide closing
            app.Do("click Lead/Btn_JumpLead");
            Assert.StartsWith("panel PhoneLogin", app.Screen());
            // Time passes on the host before the back key is tested.
            app.Host.Advance(2);

            app.Do("key escape");
            Assert.Contains("message: 再次点击返回退出", app.Screen());
            // One escape only shows the hint; only a second press requests quit.
            Assert.False(UnityEngine.PlayerLoop.QuitRequested);
            app.Do("key escape");
            Assert.True(UnityEngine.PlayerLoop.QuitRequested);
        }

        [Fact]
        public void LaterRunWithoutSavedUserShowsLoginAtOnce()
        {
            using var app = new App();
            Assert.StartsWith("panel PhoneLogin", app.Screen());
        }
    }
}
