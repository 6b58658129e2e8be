/*
 * Drives CreateWebUserApplet from its opening request to a stored WebUser row, checking what it
 * asks the host to do and what reaches the shared store. Each test starts the applet for a
 * signed-in admin through Host.Start, then calls InitView and LoadView. It reads the new user from
 * CompList and compares the HostLog strings and rows read back from Host.Store.
 */
using Welririx.DynamicPortal;
using Xunit;

namespace Security.Tests
{
    public class CreateWebUserTests
    {
        /// <summary>
        /// xUnit creates a fresh instance for every test, so this empties the shared
        /// DataProvider.Default before each one; Host turns off parallel runs because every test
        /// uses that one store.
        /// </summary>
        public CreateWebUserTests() => Host.Store.Clear();

        /// <summary>
        /// The new user is reached only through the component list under the ID "WebUser"; the cast
        /// throws if that entry is of another type.
        /// </summary>
        static WebUser NewUser(CreateWebUserApplet applet) => (WebUser)applet.CompList.GetByID("WebUser");

        [Fact]
        public void FromInitViewToAStoredWebUser()
        {
            var applet = Host.Start<CreateWebUserApplet>();
            Assert.True(applet.InitView(5, "jane@example.org", "Jane", "Smith").IsSuccess);
            // This window request is the first HostLog entry, which is why later assertions read
            // from index 1.
            Assert.Equal(new[] { "OpenModalWindow 525x350 \"Create a Dynamic Portal web user\" ~/DynamicPortal/CreateWebUser.aspx" }, applet.HostLog);

            Assert.True(applet.LoadView().IsSuccess);
            var user = NewUser(applet);
            Assert.Equal("JaneSmith", user.UserName);
            // The proposed name joins first and last name, "Jane" + "Smith" giving "JaneSmith",
            // and the answer starts out equal to it.
            Assert.Equal("JaneSmith", user.HintsAnswer);

            // The host's binding posts a new user name and clears the answer
            user.UserName = "jsmith";
            user.HintsAnswer = "";
            applet.OnUserNameTextChanged();
            // The answer was empty when the name changed, so it took "jsmith".
            Assert.Equal("jsmith", user.HintsAnswer);
            user.UserName = "jane";
            applet.OnUserNameTextChanged();
            // Now that the answer is not empty, a second name change leaves it at "jsmith".
            Assert.Equal("jsmith", user.HintsAnswer);

            Assert.True(applet.OnSaveNewWebUser().IsSuccess);
            var row = Host.Store.Get("WebUser", user.WebUserKey);
            // A random initial password, not the user name, shown to the creator
            Assert.NotEqual("jane", row["Password"]);
            Assert.Equal("jane@example.org", row["emailAddress"]);
            Assert.Equal(true, row["IsPasswordResetRequired"]);
            // After the window request come the message with the stored password and the close
            // request carrying the new row's key.
            Assert.Equal(new[] { "MessageBox The initial password of jane is " + row["Password"], "CloseModalView " + user.WebUserKey },
                applet.HostLog.GetRange(1, 2));

            applet.Close();
            Assert.Equal("", applet.ContactEmail);
        }

        [Fact]
        public void ProposesAFreeNameFromTheContactRecord()
        {
            int contact = Host.Seed("Contact", "ContactKey", "FirstName", "Jane", "LastName", "Smith", "EMailAddress", "js@example.org");
            Host.SeedWebUser("JaneSmith");
            Host.SeedWebUser("JaneSmith1");
            var applet = Host.Start<CreateWebUserApplet>();
            applet.InitView(contact, "", "", "");

            Assert.True(applet.LoadView().IsSuccess);
            // "JaneSmith" and "JaneSmith1" are already taken, so the first free suffix is 2.
            Assert.Equal("JaneSmith2", NewUser(applet).UserName);
            Assert.Equal("js@example.org", applet.ContactEmail);
        }

        [Fact]
        public void EmptyOrTakenUserNameIsNotSaved()
        {
            Host.SeedWebUser("JaneSmith");
            var applet = Host.Start<CreateWebUserApplet>();
            applet.InitView(5, "", "Jane", "Smith");
            applet.LoadView();
            var user = NewUser(applet);

            user.UserName = " ";
            applet.OnSaveNewWebUser();
            user.UserName = "JaneSmith";
            applet.OnSaveNewWebUser();

            // A whitespace name is rejected as invalid and a taken one as a duplicate, one message
            // per save attempt.
            Assert.Equal(new[] { "Validation ebUserName: Invalid username.", "Validation ebUserName: Duplicate username." }, applet.HostLog.GetRange(1, 2));
            // Only the seeded row exists, so neither rejected save wrote anything.
            Assert.Single(Host.Store.Select("WebUser", null));
        }
    }
}
