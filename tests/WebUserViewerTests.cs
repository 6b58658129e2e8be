/*
 * Exercises WebUserViewerApplet, which opens a stored web user in a modal window and edits,
 * reactivates or resets it. Open starts the applet with the given access rights, posts a shared
 * GridState under the log grid's control ID and calls InitView with the row key. Tests then read
 * the bound WebUser, the stored row, the HostLog and the commands queued on Page. The shared log
 * field shows through Refreshed whether an action reloaded the log grid.
 */
using System;
using System.Linq;
using Welririx.DynamicPortal;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Security.Tests
{
    public class WebUserViewerTests
    {
        /// <summary>
        /// Passed as the access right in the tests where the viewer must send button states;
        /// viewers opened without it receive none.
        /// </summary>
        const int SuperUser = 35395;
        /// <summary>
        /// The same GridState instance is posted to every viewer opened within one test.
        /// </summary>
        readonly GridState log = new GridState();

        public WebUserViewerTests() => Host.Store.Clear();

        WebUserViewerApplet Open(int key, params int[] accessRights)
        {
            var viewer = Host.Start<WebUserViewerApplet>(accessRights);
            viewer.VContext.ControlValues["WebUserViewer_gWebUserLog"] = log;
            // InitView is expected to succeed even for a key that is not stored.
            Assert.True(viewer.InitView(key).IsSuccess);
            return viewer;
        }

        static WebUser Viewed(WebUserViewerApplet viewer) => (WebUser)viewer.CompList.GetByID("WebUser");

        static object Stored(int key, string field) => Host.Store.Get("WebUser", key)[field];

        /// <summary>
        /// Flattens the queued commands into "name=value" strings, always listing visibility
        /// commands before disabled ones, whatever their order on Page.
        /// </summary>
        static string[] Buttons(WebUserViewerApplet viewer) =>
            viewer.Page.Commands.OfType<CmdSetActionButtonCommandsVisibility>().Select(c => c.Command + "=" + c.CommandVisible)
                .Concat(viewer.Page.Commands.OfType<CmdSetInternalButtonDisabled>().Select(c => c.Button + " disabled=" + c.Disabled)).ToArray();

        [Fact]
        public void InitViewOpensAStoredUserOnly()
        {
            int key = Host.SeedWebUser("ann");
            var viewer = Open(key);
            Assert.Equal("ann", Viewed(viewer).UserName);
            Assert.Equal(new[] { "OpenModalWindow 636x636 \"Web User Information\" ~/DynamicPortal/WebUserViewer.aspx" }, viewer.HostLog);

            // Key 99 does not exist after the store is cleared, so no window is requested.
            Assert.Empty(Open(99).HostLog);
        }

        [Fact]
        public void InitialLoadOfAnExpiredAccountReloadsThePage()
        {
            var viewer = Open(Host.SeedWebUser("ann", DateTime.Today.AddDays(-1)), SuperUser);
            Assert.True(viewer.LoadView().IsSuccess);
            Assert.True(log.Refreshed);
            Assert.IsType<CmdUpdateRecordSuccess>(viewer.Page.Commands[0]);
            // For an account that expired yesterday, the load refreshes the log, queues a
            // record-update success first, hides password editing, shows activation and disables
            // EditProcess.
            Assert.Equal(new[] { "mcEditPassword=False", "mcActivateAccount=True", "EditProcess disabled=True" }, Buttons(viewer));
        }

        [Fact]
        public void ReloadPageSendsButtonStatesToSuperUsersOnly()
        {
            int key = Host.SeedWebUser("ann", DateTime.Today.AddDays(1));
            var viewer = Open(key, SuperUser);
            Assert.True(viewer.LoadView().IsSuccess);
            // For an account that is still effective, the first load queues no commands.
            Assert.Empty(viewer.Page.Commands);

            viewer.ReloadPage();
            // Reloading for a super user sends the opposite button states for this effective
            // account.
            Assert.Equal(new[] { "mcEditPassword=True", "mcActivateAccount=False", "EditProcess disabled=False" }, Buttons(viewer));

            var plain = Open(key);
            plain.ReloadPage();
            Assert.True(log.Refreshed);
            // A viewer opened without access rights queues no button commands on reload.
            Assert.Empty(plain.Page.Commands);
        }

        /// <summary>
        /// Writes the values both as posted control values and onto the bound WebUser, so the two
        /// stay the same.
        /// </summary>
        static void Post(WebUserViewerApplet viewer, string userName, string question, string answer)
        {
            viewer.VContext.ControlValues["WebUserViewer_ebUserName"] = userName;
            viewer.VContext.ControlValues["WebUserViewer_ddbQuestion"] = question;
            viewer.VContext.ControlValues["WebUserViewer_ebAnswer"] = answer;
            Viewed(viewer).UserName = userName;
            Viewed(viewer).HintsAnswer = answer;
        }

        [Fact]
        public void OnEditWebUserSavesNameQuestionAndAnswer()
        {
            int key = Host.SeedWebUser("ann");
            var viewer = Open(key);
            Post(viewer, "ann", "PET", "Rex");
            Assert.True(viewer.OnEditWebUser().IsSuccess);
            Assert.Equal("PET", Stored(key, "SecretQuestion"));
            Assert.Equal("Rex", Stored(key, "HintsAnswer"));
        }

        [Fact]
        public void OnEditWebUserSavesNothingThatFailsValidation()
        {
            Host.SeedWebUser("bob");
            int key = Host.SeedWebUser("ann");
            var viewer = Open(key);
            // Drops the window request so HostLog holds only the validation messages.
            viewer.HostLog.Clear();

            // A blank name fails as invalid.
            Post(viewer, " ", "PET", "Rex");
            viewer.OnEditWebUser();
            // Another user's name fails as a duplicate.
            Post(viewer, "bob", "PET", "Rex");
            viewer.OnEditWebUser();
            // "anna" is free, so this case reaches the question check, and "NONE" is rejected.
            Post(viewer, "anna", "NONE", "Rex");
            viewer.OnEditWebUser();
            // A blank answer fails last, after name and question pass.
            Post(viewer, "anna", "PET", " ");
            viewer.OnEditWebUser();

            Assert.Equal(new[] { "Validation ebUserName: Invalid username.", "Validation ebUserName: Duplicate username.",
                "Validation ddbQuestion: Select a secret question.", "Validation ebAnswer: Answer is required." }, viewer.HostLog);
            // The row keeps its original name, so none of the four attempts saved anything.
            Assert.Equal("ann", Stored(key, "UserName"));
        }

        [Fact]
        public void OnActivateAccountMakesTheAccountEffective()
        {
            // An expiry date of today is stored; activating the account must clear it to null.
            int key = Host.SeedWebUser("ann", DateTime.Today);
            var viewer = Open(key);
            Assert.True(viewer.OnActivateAccount().IsSuccess);
            Assert.Null(Stored(key, "ExpireDate"));
            Assert.True(Viewed(viewer).IsEffective);
        }

        [Fact]
        public void OnResetPasswordAsksFirst_YesResetsIt_NoChangesNothing()
        {
            // A known password is seeded so the test can confirm that answering NO leaves it
            // unchanged.
            int key = Host.Seed("WebUser", "WebUserKey", "UserName", "ann", "Password", "secret", "IsPasswordResetRequired", false);
            var viewer = Open(key);

            // The reset only queues a confirmation box; nothing is stored until it is answered.
            viewer.OnResetPassword();
            var box = Assert.IsType<CmdShowMessageBox>(viewer.Page.Commands.Single());
            Assert.Equal("Do you wish to reset password for ann ?", box.Text);

            Assert.True(box.Answer("NO").IsSuccess);
            Assert.Equal("secret", Stored(key, "Password"));
            Assert.False(log.Refreshed);

            // YES stores a password unlike both the old one and the user name, reports it, flags a
            // reset as required and refreshes the log.
            Assert.True(box.Answer("YES").IsSuccess);
            Assert.NotEqual("ann", Stored(key, "Password"));
            Assert.NotEqual("secret", Stored(key, "Password"));
            Assert.Equal("MessageBox The new password of ann is " + Stored(key, "Password"), viewer.HostLog.Last());
            Assert.Equal(true, Stored(key, "IsPasswordResetRequired"));
            Assert.True(log.Refreshed);
        }

        [Fact]
        public void CloseUserWinClosesTheWindow()
        {
            var viewer = Open(Host.SeedWebUser("ann"));
            viewer.CloseUserWin();
            // The close request carries nothing after its space, unlike the creation applet's
            // close, which passes the new key.
            Assert.Equal("CloseModalView ", viewer.HostLog.Last());
        }
    }
}
