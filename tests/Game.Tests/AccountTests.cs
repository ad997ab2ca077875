using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The scene's user panel, dialogs and what the game prints (Debug.Log, the native stand-in).</summary>
    public abstract class AccountGameTest : GameTest, IDisposable
    {
        /// <summary>
        /// DialogPath names the one open dialog clone; Dialog waits until it is gone, so the next
        /// call cannot match a dialog that is still closing.
        /// </summary>
        protected const string U = "Canvas/OptionPanel/OptionWindow/UserPanel/", DialogPath = "Canvas/Dialogs/Dialog(Clone)";
        readonly ConsoleCapture printed = new ConsoleCapture();

        protected AccountGameTest(ServerFixture f) : base(f)
        {
            // Every test starts only once the sign-in form is active.
            Until(() => Find(U + "AuthPanel")?.activeInHierarchy == true, "the sign-in form");
        }
        public override void Dispose() { base.Dispose(); printed.Dispose(); }

        /// <summary>
        /// This hides the base member of the same name and gives everything captured, where the
        /// native calls are checked.
        /// </summary>
        protected new string Printed => printed.ToString();
        protected static string Token => PlayerPrefs.GetString("AccessToken");
        protected static string NewEmail() => Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
        protected static string TextAt(string path) => Find(path).GetComponent<Text>().text;
        protected static bool Shown(string path) => Find(path)?.activeInHierarchy == true;

        /// <summary>Waits for the dialog, checks its message, presses its first button and waits until it is gone.</summary>
        protected void Dialog(string message)
        {
            const string ok = DialogPath + "/Buttons/Button(Clone)";
            // Waits until the button can be pressed, not just until it exists, so the click is not
            // lost.
            Until(() => Find(ok)?.GetComponent<Button>().IsInteractable() == true, "dialog " + message);
            // The message is a language key such as "#_Error", compared after translation.
            Assert.Equal(LanguagesManager.GetString(message), TextAt(DialogPath + "/Message"));
            Run("click " + ok);
            // Waiting for the dialog to go keeps the next step from acting on the one being
            // closed.
            Until(() => Find(DialogPath) == null, "dialog closed");
        }
        protected void Enter(string panel, string email, string password, string button) =>
            Run($"input {U}{panel}/Email {email}", $"input {U}{panel}/Password {password}", $"click {U}{panel}/{button}");
    }

    public class AccountTests : AccountGameTest
    {
        public AccountTests(ServerFixture f) : base(f) { }

        [Fact]
        public void RegisterThenLogInShowsTheProfileAndLogOutClearsIt()
        {
            var email = NewEmail();
            Run("click Canvas/AccountButton", $"click {U}AuthPanel/ToRegisterButton");
            Enter("RegisterPanel", email, "secret1", "RegisterButton");
            Dialog("#_Request_confirmation_of_registration");
            // After registering, the sign-in form is filled with the new address, so only the
            // password is typed.
            Assert.Equal(email, Find(U + "AuthPanel/Email").GetComponent<InputField>().text);
            Run($"input {U}AuthPanel/Password secret1", $"click {U}AuthPanel/LoginButton");
            Until(() => Shown(U + "AccountPanel"), "the profile");
            Assert.Equal(email, TextAt(U + "AccountPanel/Email"));
            Until(() => Find(U + "AccountPanel/Avatar").GetComponent<Image>().sprite != null, "the avatar");
            Assert.NotEqual("", Token);
            Assert.Contains($"[native] userLogOn(\"{Token}\")", Printed);

            Run($"click {U}AccountPanel/LogOutButton");
            // The token is cleared at the click, with no wait.
            Assert.Equal("", Token);
            Assert.True(Shown(U + "AuthPanel"));
            Assert.Contains("[native] userLogOut()", Printed);
        }

        [Fact]
        public void InvalidEmailOrShortPasswordIsRefusedBeforeAnyRequest()
        {
            void Refused(string panel, string email, string password, string button, string message)
            {
                Enter(panel, email, password, button);
                // Checked straight after the click, with no wait: the dialog is already there, so
                // the form is refused before any reply could come.
                Assert.NotNull(Find(DialogPath));
                Dialog(message);
            }
            Run("click Canvas/AccountButton");
            Refused("AuthPanel", "anna@example", "secret1", "LoginButton", "#_Uncorrect_email");
            Refused("AuthPanel", NewEmail(), "12345", "LoginButton", "#_Password_too_short");
            Run($"click {U}AuthPanel/ToRegisterButton");
            Refused("RegisterPanel", "anna example.com", "secret1", "RegisterButton", "#_Uncorrect_email");
            Refused("RegisterPanel", NewEmail(), "abc", "RegisterButton", "#_Password_too_short");
            Run($"click {U}RegisterPanel/ToLoginButton", $"click {U}AuthPanel/RecoveryButton", $"input {U}RecoveryPasswordPanel/Step1/Email a@b");
            var mails = Server.Outbox.Count;
            Run($"click {U}RecoveryPasswordPanel/Step1/OkButton");
            Dialog("#_Uncorrect_email");
            // An unchanged outbox shows that no recovery mail was sent for the malformed address.
            Assert.Equal(mails, Server.Outbox.Count);
            Assert.Equal("", Token);
        }

        [Fact]
        public void ServerErrorsShowTheCodesMessages()
        {
            var email = NewEmail();
            // The account exists, so a wrong password gets the server's message and registering
            // the same address fails.
            Server.AddUser(email, "secret1");
            Run("click Canvas/AccountButton");
            Enter("AuthPanel", email, "secret2", "LoginButton");
            Dialog("#_Email_or_password_are_incorrect");
            var url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            // Target reads this variable at each request, so only the next login goes to a
            // loopback port where no server is expected, and fails.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9/");
            try { Enter("AuthPanel", email, "secret1", "LoginButton"); Dialog("#_Authorization_error"); }
            finally { Environment.SetEnvironmentVariable("GAME_SERVER_URL", url); }
            Run($"click {U}AuthPanel/ToRegisterButton");
            Enter("RegisterPanel", email, "secret1", "RegisterButton");
            Dialog("#_Registration_error");
            Run($"click {U}RegisterPanel/ToLoginButton", $"click {U}AuthPanel/RecoveryButton", $"input {U}RecoveryPasswordPanel/Step1/Email " + NewEmail(),
                $"click {U}RecoveryPasswordPanel/Step1/OkButton");
            Dialog("#_Error");
            // After an error the recovery stays on its first step.
            Assert.True(Shown(U + "RecoveryPasswordPanel/Step1"));
            Assert.Equal("", Token);
        }

        [Fact]
        public void RecoverySendsTheCodeThenThePinAndTheNewPasswordLogsIn()
        {
            var email = NewEmail();
            Server.AddUser(email, "oldpass1");
            const string R = U + "RecoveryPasswordPanel/";
            Run("click Canvas/AccountButton", $"click {U}AuthPanel/RecoveryButton", $"input {R}Step1/Email {email}", $"click {R}Step1/OkButton");
            Dialog("#_Code_was_sended");
            Assert.True(Shown(R + "Step2"));
            Run($"click {R}Step2/OkButton");
            Dialog("#_Error");
            // An empty code and a made-up one both give the same error.
            Run($"input {R}Step2/Code 000000", $"click {R}Step2/OkButton");
            Dialog("#_Error");
            // The newest recovery mail for this address; the code is its last word.
            var code = Server.Outbox.Last(m => m.StartsWith(email + ": password recovery code ")).Split(' ').Last();
            Run($"input {R}Step2/Code {code}", $"click {R}Step2/OkButton");
            Dialog("#_New_password_was_sended");
            Assert.True(Shown(U + "AuthPanel"));
            var password = Server.Outbox.Last(m => m.StartsWith(email + ": new password ")).Split(' ').Last();
            Run($"input {U}AuthPanel/Password {password}", $"click {U}AuthPanel/LoginButton");
            Until(() => Shown(U + "AccountPanel"), "the profile");
            Assert.Equal(email, TextAt(U + "AccountPanel/Email"));
        }

        [Fact]
        public void NativeAppSetTokenLogsOnAndClearTokenLogsOut()
        {
            var email = NewEmail();
            var token = Server.AddUser(email, "secret1");
            // The native app signs in with the token the server gave for this user.
            Run("send ClientMediator SetToken " + token);
            Until(() => Shown(U + "AccountPanel"), "the profile");
            Assert.Equal(email, TextAt(U + "AccountPanel/Email"));
            Assert.Equal(token, Token);
            Run("send ClientMediator ClearToken");
            Assert.Equal("", Token);
            Assert.True(Shown(U + "AuthPanel"));
            Assert.Contains("[native] userLogOut()", Printed);
        }
    }
}
