/*
 * Runs a search screen over access users. It names UserLookup.ascx as the page for the AccessUser
 * business object, registers that component, and adds an active-employee filter to searches when
 * the page's active checkbox is ticked. Deletes come from a grid whose state lists the deleted row
 * keys: the first key is loaded and deleted inside a provider transaction, which is committed on
 * success and rolled back otherwise. BackFromUserInfo reruns the search when the user viewer
 * returns.
 */
#region Using Directitves

using System;
using System.Web;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Security;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Data;
using Welririx.Core.Metadata;
using Welririx.Search;
using Welririx.UI.Web;
using System.Web.UI.HtmlControls;

using Welririx.Metadata;
using Welririx.Metadata.Data;
using Welririx.Resources;


#endregion Using Directitves

namespace Welririx.Core.AccessControl
{
    public class WebUserLookupApplet : SearchApplet 
    {
        #region "Business Object Constants"

        protected const string bo_User     = "User";
        

        #endregion "Business Object Constants"

        #region "Public base class overrides
        /// <summary>
        /// Pairs the UserLookup.ascx control with this applet type and the AccessUser object, so
        /// the framework knows which page hosts the search results.
        /// </summary>
        public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
        {
            BusObjColl = new BusObjPageCollection();
            BusObjColl.Add(new BusObjPageItem("UserLookup.ascx", "Welririx.Core.AccessControl.WebUserLookupApplet", "AccessUser"));
            return Result.Success;
        }

        public override Result InitView()
        {
            return base.InitView(false, PagePath + "/UserLookup.ascx");
        }
        protected override Result SetDefaultValues()
        {
            Result res = base.SetDefaultValues();

            if (res.IsSuccess)
            {
                CompList.Add("Welririx.Core.AccessControl.AccessUser", "AccessUser");
            }

            return res;

        }
        #endregion "Public base class overrides"

        #region "Public Applet Commands"

        public Result DeleteUserRule()
        {
            Result res = Result.Success;
            int userKey = 0;
            // The grid that raised the command is found through VContext.SourceID. Only the first
            // entry of DeletedKeys is acted on, and Int32.Parse turns its string form into the
            // key, e.g. "42" gives 42.
            Welririx.UI.Web.Controls.GridState gridState = (Welririx.UI.Web.Controls.GridState)GetControlValue(VContext.SourceID);
            userKey = Int32.Parse(((string)gridState.DeletedKeys[0]));

            IAccessUser accessUserObject = (IAccessUser)NewComponent("Welririx.Core.AccessControl.AccessUser", CurrentUser);
            accessUserObject.UserKey = userKey;
            accessUserObject.GetProvider().BeginTransaction();
            res = accessUserObject.LoadByKey();
            
            if ( res.IsSuccess )
            {
                res = accessUserObject.Delete();
            }

            if (res.IsSuccess)
            {
                res = accessUserObject.CommitTransaction();
                if (res.IsSuccess)
                    OpenMessageBox("User deleted successfully");
            }
            else
            {
                // The rollback result is added to the failure rather than replacing it, so the
                // load or delete error still reaches the caller.
                res += accessUserObject.RollBackTransaction();
            }
            return res;
        }

        /// <summary>
        /// Finds the first control value whose key ends with UsersList and returns the first
        /// deleted key in its grid state. It returns 0 when there is no such control, no grid state
        /// or no deleted-key list.
        /// </summary>
        private int GetUserKey() 
        {
            int userKey = 0;
            string dictionaryEntryKey = null;

            foreach (DictionaryEntry objDE in VContext.ControlValues)
            {
                if (objDE.Key.ToString().EndsWith("UsersList"))
                {
                    dictionaryEntryKey = objDE.Key.ToString();
                    break;
                }
            }
            if (dictionaryEntryKey != null)
            {
                Welririx.UI.Web.Controls.GridState gridState = GetControlValue(dictionaryEntryKey) as Welririx.UI.Web.Controls.GridState;
                if (gridState != null && gridState.DeletedKeys != null)
                {
                    userKey = Int32.Parse(((string)gridState.DeletedKeys[0]));
                }
            }
            return userKey;
        }

        public override Result PerformSearch()
        {
            //Put in standard filter for active employees:
            DBOperativeCollection dboColl = new DBOperativeCollection();
            //Just loop through them...easier than figuring out the right control id to do this:
            foreach (DictionaryEntry objDE in VContext.ControlValues)
            {
                string ctrlKey = objDE.Key.ToString();
                // IndexOf must be greater than zero, so a key only matches when cbActive appears
                // after at least one leading character, as in a prefixed control id.
                if (ctrlKey.IndexOf("cbActive") > 0)
                {
                    // An unticked checkbox ends the scan without a filter, which leaves dboColl
                    // empty and sends the search down the plain base path.
                    if ((bool)objDE.Value == false) break;

                    DBOperativeCollection dboSubColl = new DBOperativeCollection();
                    dboSubColl.Add(new IDOperativeByCommonID("Resources", "Employee.ExpireDate", ComparisonOperator.ISNULL, "null"));
                    dboSubColl.Add(new IDOperativeByCommonID("Resources", "Employee.ExpireDate", ComparisonOperator.GT, ServerApplication.GetDateToday()));
                    // The two ExpireDate tests are nested with Or, so an employee with no expiry
                    // or with an expiry after today passes. The nest is joined to the other
                    // criteria with and.
                    dboColl.Add(new IDOpNestCollection(dboSubColl, Concatinator.Or, Concatinator.and));
                    break;
                }
            }

            if (dboColl.Count > 0)
                return base.PerformSearch(dboColl, true);

            return base.PerformSearch();
        }

        public Result BackFromUserInfo(params object[] obj)
        {
            Result res = Result.Success; 
            
            // This command is called from WebUserViewer after a potential failure or a cancel
            res = PerformSearch();

            return res; 
        }

        #endregion "Public Applet Commands"

    }
}
