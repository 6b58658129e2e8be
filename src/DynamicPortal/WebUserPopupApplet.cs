/*
 * Search applet that lists portal web users in the WebUserPopup.ascx control. Its PerformSearch
 * override adds a filter for web users whose ExpireDate is empty or after today, unless the page's
 * effective-only checkbox is unticked. It then hands the combined criteria to the base search.
 */
#region Using Directitves

using System.Web;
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

namespace Welririx.DynamicPortal
{
    /// <summary>
    /// Derived empty Search Applet for creation of WebUser search applet
    /// </summary>
    public class WebUserPopupApplet : SearchApplet
    {
        public WebUserPopupApplet() : base() { }

        #region "Public Applet Commands"
        
        public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
        {
            BusObjColl = new BusObjPageCollection();
            BusObjColl.Add(new BusObjPageItem("WebUserPopup.ascx", "Welririx.DynamicPortal.WebUserPopupApplet", "WebUser"));
            return Result.Success;
        }

        public override Result InitView()
        {
            // Passes true in the position that the three-argument overload names modal.
            return base.InitView(true, PagePath + "/WebUserPopup.ascx");
        }

        public Result InitView(bool modal, bool initialSearch, DBOperativeCollection oWhere)
        {
            return base.InitView(modal, initialSearch, PagePath + "/WebUserPopup.ascx", oWhere);
        }

        /// <summary>
        /// Perform search with filter excluding expired webusers
        /// </summary>
        /// <param name="wheres"></param>
        /// <param name="substitute"></param>
        /// <returns></returns>
        protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            Result res = Result.Success;

            if (wheres == null)
            {
                // A null filter is replaced with an empty collection so the expiry nest can still
                // be added.
                wheres = new DBOperativeCollection();
            }

            if (wheres != null)
            { 
                string ctrlId = GetDecoratedName("cbEffectiveOnly");
                // If GetDecoratedName finds no cbEffectiveOnly control, the filter is applied
                // anyway. If the control exists, its value is cast to bool, and an unticked box
                // skips the filter.
                if (ctrlId == null || (bool)GetControlValue(ctrlId))
                {
                    // Effective only
                    string callee = "DynamicPortal";
                    string bo = "WebUser";
                    DBOperativeCollection dboColl = new DBOperativeCollection();
                    dboColl.Add(new IDOperativeByCommonID(callee, bo + ".ExpireDate", ComparisonOperator.ISNULL, "null"));
                    dboColl.Add(new IDOperativeByCommonID(callee, bo + ".ExpireDate", ComparisonOperator.GT, ServerApplication.GetDateToday()));
                    // Or inside the nest lets either ExpireDate test pass, and the nest is joined
                    // to the caller's criteria with and. For example, a name filter combined with
                    // no expiry or an expiry after today.
                    wheres.Add(new IDOpNestCollection(dboColl, Concatinator.Or, Concatinator.and));
                }

                res = base.PerformSearch(wheres, substitute);
            }

            return res;
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

        }

        #endregion "Public Applet Commands"
    }
}
