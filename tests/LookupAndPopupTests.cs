/*
 * Tests the user lookup and the web user popup, two search applets that filter users by expiry
 * date. Each test posts values into VContext.ControlValues under control IDs and then runs a
 * search or an action. It reads the result grid through GridRows. The constructor seeds three
 * AccessUser rows whose Employee.ExpireDate is unset, tomorrow and yesterday, so an active-only
 * search keeps ann and bob and drops cid.
 */
using System;
using System.Linq;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.DynamicPortal;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Security.Tests
{
    public class LookupAndPopupTests
    {
        /// <summary>
        /// Both dates are taken relative to today, so which accounts count as expired does not
        /// depend on the day the tests run.
        /// </summary>
        static readonly DateTime Past = DateTime.Today.AddDays(-1), Future = DateTime.Today.AddDays(1);

        public LookupAndPopupTests()
        {
            Host.Store.Clear();
            // The delete test depends on this seeding order: removing key "2" must remove bob.
            Host.Seed("AccessUser", "UserKey", "UserName", "ann", "Employee.ExpireDate", null);
            Host.Seed("AccessUser", "UserKey", "UserName", "bob", "Employee.ExpireDate", Future);
            Host.Seed("AccessUser", "UserKey", "UserName", "cid", "Employee.ExpireDate", Past);
        }

        /// <summary>
        /// Returns the user names in grid order; the assertions compare ordered arrays, so the
        /// search's row order matters.
        /// </summary>
        static string[] Names(SearchApplet applet) => applet.GridRows.Select(r => (string)r["UserName"]).ToArray();

        [Fact]
        public void Lookup_ActiveOnlyWhenCbActiveIsChecked()
        {
            var lookup = Host.Start<WebUserLookupApplet>();
            Assert.True(lookup.InitView().IsSuccess);
            Assert.Equal(new[] { "OpenView ~/Core/AccessControl/UserLookup.ascx" }, lookup.HostLog);

            lookup.VContext.ControlValues["UserLookup_cbActive"] = true;
            lookup.PerformSearch();
            Assert.Equal(new[] { "ann", "bob" }, Names(lookup));

            lookup.VContext.ControlValues["UserLookup_cbActive"] = false;
            lookup.PerformSearch();
            Assert.Equal(new[] { "ann", "bob", "cid" }, Names(lookup));
        }

        /// <summary>
        /// Mimics a grid posting a row deletion: SourceID names the grid control, and the GridState
        /// posted under that ID carries the picked key as a string.
        /// </summary>
        static WebUserLookupApplet PickForDelete(string key)
        {
            var lookup = Host.Start<WebUserLookupApplet>();
            var grid = new GridState();
            grid.DeletedKeys.Add(key);
            lookup.VContext.SourceID = "UserLookup_UsersList";
            lookup.VContext.ControlValues[lookup.VContext.SourceID] = grid;
            return lookup;
        }

        [Fact]
        public void Lookup_DeleteUserRuleDeletesThePickedUser_AndBackFromUserInfoSearchesAgain()
        {
            var lookup = PickForDelete("2");

            Assert.True(lookup.DeleteUserRule().IsSuccess);
            Assert.Contains("MessageBox User deleted successfully", lookup.HostLog);
            Assert.Null(Host.Store.Get("AccessUser", 2));

            Assert.True(lookup.BackFromUserInfo().IsSuccess);
            // Going back from user info reruns the search, and the grid no longer lists the
            // deleted bob.
            Assert.Equal(new[] { "ann", "cid" }, Names(lookup));
        }

        [Fact]
        public void Lookup_DeleteOfAnUnknownKeyFailsAndRollsBack()
        {
            var lookup = PickForDelete("9");

            // Key 9 matches no row, so the delete fails.
            Assert.True(lookup.DeleteUserRule().HasFailed);
            Assert.DoesNotContain(lookup.HostLog, l => l.StartsWith("MessageBox"));
            // All three seeded rows remain.
            Assert.Equal(3, Host.Store.Select("AccessUser", null).Count);
        }

        [Fact]
        public void Popup_OpensModal()
        {
            var popup = Host.Start<WebUserPopupApplet>();
            Assert.True(popup.InitView().IsSuccess);
            Assert.Equal(new[] { "OpenView modal ~/DynamicPortal/WebUserPopup.ascx" }, popup.HostLog);
        }

        [Fact]
        public void Popup_InitialSearchWithinStandingFilter_EffectiveOnlyUnlessUnchecked()
        {
            Host.SeedWebUser("ann");
            Host.SeedWebUser("bob", Future);
            Host.SeedWebUser("cid", Past);
            Host.SeedWebUser("dan");
            // A standing filter that excludes "dan" through a NOTEQ comparison on
            // WebUser.UserName.
            var notDan = new DBOperativeCollection { new IDOperativeByCommonID("DynamicPortal", "WebUser.UserName", ComparisonOperator.NOTEQ, "dan") };
            var popup = Host.Start<WebUserPopupApplet>();

            // cbEffectiveOnly not posted
            Assert.True(popup.InitView(true, true, notDan).IsSuccess);
            // With the checkbox unposted, expired cid is dropped and dan is excluded by the
            // standing filter.
            Assert.Equal(new[] { "ann", "bob" }, Names(popup));

            popup.VContext.ControlValues["WebUserPopup_cbEffectiveOnly"] = false;
            popup.PerformSearch();
            // Unchecking brings back expired cid but not dan, so the standing filter applies to
            // later searches as well as the first.
            Assert.Equal(new[] { "ann", "bob", "cid" }, Names(popup));

            popup.VContext.ControlValues["WebUserPopup_cbEffectiveOnly"] = true;
            popup.PerformSearch();
            Assert.Equal(new[] { "ann", "bob" }, Names(popup));
        }
    }
}
