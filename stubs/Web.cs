// Stand-in for the portal framework that hosts the Security module: Welririx.UI.Web, the applet
// bases. The host starts an applet, posts control values, calls its commands and reads what the
// applet asked of it (HostLog, ViewUrl, Page.Commands, GridRows).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Security;

namespace Welririx.UI.Web
{
    /// <summary>
    /// The components of an applet by id.
    /// </summary>
    public class ComponentList
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public static object Create(string typeName) =>
            Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null));

        public Result Add(object component, string id)
        {
            items[id] = component is string typeName ? Create(typeName) : component;
            return Result.Success;
        }

        public Result Clear()
        {
            items.Clear();
            return Result.Success;
        }

        public object GetByID(string id) => items.TryGetValue(id, out object c) ? c : null;
    }

    /// <summary>
    /// What the page posted: the control that raised the command and the controls' values by id.
    /// </summary>
    public class ViewContext
    {
        public string SourceID;
        public Hashtable ControlValues = new Hashtable();
    }

    /// <summary>
    /// The page of an applet: the commands sent to it.
    /// </summary>
    public class AppletPage
    {
        public List<object> Commands = new List<object>();

        public Result AddCommand(object command)
        {
            Commands.Add(command);
            return Result.Success;
        }
    }

    public class BusObjPageItem
    {
        public string Page, AppletType, BusObj;

        public BusObjPageItem(string page, string appletType, string busObj)
        {
            Page = page;
            AppletType = appletType;
            BusObj = busObj;
        }
    }

    public class BusObjPageCollection : List<BusObjPageItem> { }

    public abstract class VisualApplet
    {
        readonly Dictionary<string, object> state = new Dictionary<string, object>();

        public PortalUser CurrentUser { get; private set; }
        public ComponentList CompList { get; } = new ComponentList();
        public ViewContext VContext { get; } = new ViewContext();
        public AppletPage Page { get; } = new AppletPage();
        public List<string> HostLog { get; } = new List<string>();
        public string ViewUrl { get; protected set; }

        #region "Host entry points"

        public Result Start(PortalUser user)
        {
            CurrentUser = user;
            return SetDefaultValues();
        }

        public Result LoadView() => InitialLoad();

        public void Close() => CleanUpStateSettings();

        #endregion "Host entry points"

        // The module folder of the applet, e.g. ~/DynamicPortal
        protected string PagePath => "~/" + GetType().Namespace.Substring("Welririx.".Length).Replace('.', '/');

        protected virtual string PageUrl => PagePath;

        public virtual Result InitView() => Result.Success;

        public virtual Result InitView(object key) => Result.Success;

        protected virtual Result SetDefaultValues() => Result.Success;

        protected virtual Result InitialLoad() => Result.Success;

        protected virtual void CleanUpStateSettings() { }

        protected object NewComponent(string typeName, object user) => ComponentList.Create(typeName);

        protected object GetStateValue(string key) => state.TryGetValue(key, out object v) ? v : null;

        protected void SaveStateValue(string key, object value) => state[key] = value;

        protected void ClearStateValue(string key) => state.Remove(key);

        // The posted id of a control: its id, or its id behind a view prefix ("View_id")
        protected string GetDecoratedName(string id) =>
            VContext.ControlValues.Keys.Cast<string>().FirstOrDefault(k => k == id || k.EndsWith("_" + id));

        protected object GetControlValue(string id) => VContext.ControlValues[GetDecoratedName(id) ?? id];

        protected object GetControlValueContaining(string part) =>
            VContext.ControlValues.Cast<DictionaryEntry>().FirstOrDefault(e => ((string)e.Key).Contains(part)).Value;

        protected Result OpenView(string url, string request)
        {
            ViewUrl = url;
            HostLog.Add(request + " " + url);
            return Result.Success;
        }

        protected Result OpenModalWindow(string url, int width, int height, string title) =>
            OpenView(url, "OpenModalWindow " + width + "x" + height + " \"" + title + "\"");

        protected Result CloseModalView(object returnValue = null)
        {
            HostLog.Add("CloseModalView " + returnValue);
            return Result.Success;
        }

        protected void OpenMessageBox(string text) => HostLog.Add("MessageBox " + text);

        protected void OpenErrorBox(object error) => HostLog.Add("ErrorBox " + error);

        protected void SetValidationMessage(string id, string text) => HostLog.Add("Validation " + id + ": " + text);
    }

    public abstract class ChildVisualApplet : VisualApplet { }

    public abstract class InfoViewerApplet : VisualApplet
    {
        protected Result InitInfoViewer(object key, string componentId) =>
            CompList.GetByID(componentId) != null ? Result.Success : Result.Fail("No component " + componentId);
    }

    public abstract class SearchApplet : VisualApplet
    {
        DBOperativeCollection standing = new DBOperativeCollection();

        // The rows the grid shows after the last search
        public List<Dictionary<string, object>> GridRows { get; private set; }

        public virtual Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
        {
            BusObjColl = new BusObjPageCollection();
            return Result.Success;
        }

        protected Result InitView(bool modal, string url) => OpenView(url, modal ? "OpenView modal" : "OpenView");

        protected Result InitView(bool modal, bool initialSearch, string url, DBOperativeCollection where)
        {
            standing = where ?? new DBOperativeCollection();
            Result res = InitView(modal, url);
            return initialSearch ? res + PerformSearch() : res;
        }

        public virtual Result PerformSearch() => PerformSearch(null, false);

        // Searches the main business object within the standing filter
        protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            GetMainBusObjPageCollection(out BusObjPageCollection pages);
            if (pages.Count == 0)
                return Result.Fail("No main business object");
            var all = new DBOperativeCollection();
            all.AddRange(standing);
            all.AddRange(wheres ?? new DBOperativeCollection());
            GridRows = DataProvider.Default.Select(pages[0].BusObj, all);
            HostLog.Add("Search " + pages[0].BusObj + ": " + GridRows.Count + " rows");
            return GridRows.Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }
}
