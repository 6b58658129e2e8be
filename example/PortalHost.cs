// The portal host's part, for trying the Security module by hand: reads a session file of host
// actions, one a line, carries each out on the applet that is open and prints what came of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace PortalHost
{
    /// <summary>
    /// Renders a view of the web root through ASP.NET, in the web application's domain.
    /// </summary>
    public class ViewRenderer : MarshalByRefObject
    {
        /// <summary>
        /// Runs in the web application's domain; the host calls it through a proxy, which is why
        /// the class derives from MarshalByRefObject.
        /// </summary>
        public string Render(string page, string query)
        {
            var html = new StringWriter();
            // The page path is relative to the application's virtual root "/", and the response
            // body is written into html.
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, query, html));
            return html.ToString();
        }
    }

    static class Program
    {
        /// <summary>
        /// Actions run as this user, who has no access rights, until a "signin" line replaces it.
        /// </summary>
        static PortalUser user = new PortalUser("anonymous");
        static VisualApplet applet;
        static ViewRenderer renderer;
        /// <summary>
        /// These count the HostLog entries and page commands already printed, so Report prints only
        /// new ones.
        /// </summary>
        static int logSeen, commandsSeen;

        static int Main(string[] args)
        {
            // ComponentList.Create looks up types by name among the loaded assemblies, so the
            // module must be loaded before any "open".
            Assembly.Load("Security"); // the module the portal hosts
            // Blank lines and lines starting with # are skipped. The session file path is the
            // first argument.
            foreach (string line in File.ReadAllLines(args[0]).Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")))
            {
                Console.WriteLine("> " + line);
                // Values cannot hold spaces, because any run of spaces separates words.
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // The view is taken before the action so that Report can tell whether the action
                // opened a new one.
                string view = applet?.ViewUrl;
                object result = Do(words[0], words.Skip(1).ToArray());
                if (result != null)
                    Console.WriteLine("  result: " + result);
                Report(view);
            }
            return 0;
        }

        static object Do(string action, string[] args)
        {
            switch (action)
            {
                case "store": // store BUSOBJ KEYFIELD field=value ...
                    // Each pair splits at its first '='. A pair without '=' throws, and so does a
                    // field named twice.
                    return "key " + DataProvider.Default.Insert(args[0], args[1], args.Skip(2).ToDictionary(Name, a => Value(a.Substring(a.IndexOf('=') + 1))));
                case "signin": // signin NAME ACCESSRIGHT ...
                    user = new PortalUser(args[0], args.Skip(1).Select(int.Parse).ToArray());
                    return null;
                case "open": // open APPLETTYPE INITVIEWARG ...
                    applet = (VisualApplet)ComponentList.Create(args[0]);
                    // A new applet starts with an empty log and no page commands.
                    logSeen = commandsSeen = 0;
                    Result res = applet.Start(user);
                    // InitView gets the remaining words and runs only if Start succeeded;
                    // otherwise the failed Result is printed.
                    return res.IsSuccess ? Call("InitView", args.Skip(1).ToArray()) : res;
                case "post": // post CONTROLID=value ...
                    foreach (string a in args)
                        applet.VContext.ControlValues[Name(a)] = Value(a.Substring(a.IndexOf('=') + 1));
                    return null;
                case "grid": // grid CONTROLID DELETEDKEY ...: posts a grid that raises the next command
                    var grid = new GridState();
                    args.Skip(1).ToList().ForEach(k => grid.DeletedKeys.Add(k));
                    applet.VContext.ControlValues[args[0]] = grid;
                    // The grid becomes the control that raised the command the next "call" runs.
                    applet.VContext.SourceID = args[0];
                    return null;
                case "bind": // bind COMPONENT field=value ...: what the framework's binding puts into it
                    object component = applet.CompList.GetByID(args[0]);
                    foreach (string a in args.Skip(1))
                    {
                        PropertyInfo p = component.GetType().GetProperty(Name(a));
                        p.SetValue(component, Convert(a.Substring(a.IndexOf('=') + 1), p.PropertyType));
                    }
                    return null;
                case "call": // call COMMAND ARG ...
                    return Call(args[0], args.Skip(1).ToArray());
                case "answer": // answer YES|NO: the open message box
                    // This answers the most recent message box on the page. With none open, Last
                    // throws.
                    return applet.Page.Commands.OfType<CmdShowMessageBox>().Last().Answer(args[0]);
                case "show": // show COMPONENT: what the framework's binding shows of it
                    object shown = applet.CompList.GetByID(args[0]);
                    return string.Join(", ", shown.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(shown)));
                case "render": // render VIEWURL: a view that the portal opens by its address
                    Render(args[0]);
                    return null;
                case "close":
                    applet.Close();
                    return null;
            }
            // Nothing catches this, so an unknown action ends the session.
            throw new ArgumentException("Unknown action " + action);
        }

        /// <summary>
        /// Takes the text before the first '='. Without an '=', Substring throws.
        /// </summary>
        static string Name(string assignment) => assignment.Substring(0, assignment.IndexOf('='));

        // "null", "" (empty), true/false, a whole number, a date yyyy-mm-dd, else the text
        static object Value(string text) =>
            text == "null" ? null : text == "\"\"" ? "" : bool.TryParse(text, out bool b) ? b : int.TryParse(text, out int i) ? i :
            DateTime.TryParse(text, out DateTime d) ? d : (object)text;

        /// <summary>
        /// "null" gives null for any type, and an object property gets the parsed value as is.
        /// Otherwise the value is converted: "5" for a string property parses to 5, then converts
        /// back to "5".
        /// </summary>
        static object Convert(string text, Type type) =>
            type == typeof(object) || Value(text) == null ? Value(text) : System.Convert.ChangeType(Value(text) ?? text, type);

        static object Call(string command, string[] args)
        {
            // Takes the first public method with that name that has one parameter per word, or a
            // single object[] parameter that takes all the words. Where overloads tie, the order
            // GetMethods returns decides. With no match, First throws.
            MethodInfo m = applet.GetType().GetMethods().First(x => x.Name == command &&
                (x.GetParameters().Length == args.Length || x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == typeof(object[])));
            var ps = m.GetParameters();
            object[] values = ps.Length == 1 && ps[0].ParameterType == typeof(object[])
                ? new object[] { args.Select(Value).ToArray() }
                : args.Select((a, n) => Convert(a, ps[n].ParameterType)).ToArray();
            // Methods that return nothing print "done", so every call shows a result.
            return m.Invoke(applet, values) ?? "done";
        }

        // What the applet asked of the host since the last action
        static void Report(string viewBefore)
        {
            // Before the first "open" there is nothing to report.
            if (applet == null)
                return;
            foreach (string l in applet.HostLog.Skip(logSeen))
            {
                Console.WriteLine("  host: " + l);
                if (l.StartsWith("Search") && applet is SearchApplet search)
                    foreach (var row in search.GridRows)
                        Console.WriteLine("    row: " + string.Join(", ", row.Select(f => f.Key + "=" + f.Value)));
            }
            foreach (object c in applet.Page.Commands.Skip(commandsSeen))
                Console.WriteLine("  page: " + c.GetType().Name + " " + string.Join(" ", c.GetType().GetFields()
                    .Where(f => !typeof(Delegate).IsAssignableFrom(f.FieldType)).Select(f => f.Name + "=" + f.GetValue(c))));
            logSeen = applet.HostLog.Count;
            commandsSeen = applet.Page.Commands.Count;
            // A changed view URL means the applet opened a view. It is loaded as the portal would
            // load it, whatever the load asked is reported, and then it is rendered. The nested
            // Report passes the current URL, so it loads again only if the load opened yet another
            // view.
            if (applet.ViewUrl != null && applet.ViewUrl != viewBefore)
            {
                Result res = applet.LoadView();
                Console.WriteLine("  view loaded: " + res);
                Report(applet.ViewUrl);
                Render(applet.ViewUrl);
            }
        }

        static void Render(string url)
        {
            // The web root and its application domain are set up once, at the first render.
            if (renderer == null)
            {
                string web = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web");
                Directory.CreateDirectory(Path.Combine(web, "bin"));
                // ASP.NET loads the application's assemblies from bin, ViewRenderer's among them,
                // so the host's own files are copied there, overwriting older copies.
                foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
                    File.Copy(f, Path.Combine(web, "bin", Path.GetFileName(f)), true);
                // The host's page passes on to a page, and shows a user control inside itself
                File.WriteAllText(Path.Combine(web, "Host.aspx"), "<%@ Page Language=\"C#\" %><html><body><form id=\"Host\" runat=\"server\">" +
                    "<asp:PlaceHolder id=\"View\" runat=\"server\" /></form></body></html><script runat=\"server\">" +
                    "void Page_Load(object s, EventArgs e) { string v = Request.QueryString[\"view\"]; " +
                    "if (v.EndsWith(\".aspx\")) Server.Transfer(v); else View.Controls.Add(LoadControl(v)); }</script>");
                renderer = (ViewRenderer)ApplicationHost.CreateApplicationHost(typeof(ViewRenderer), "/", web);
            }
            // The view URL goes into the query string unencoded.
            string html = renderer.Render("Host.aspx", "view=" + url);
            Match header = Regex.Match(html, "<h1>(.*?)</h1>");
            // Ids starting with "__" belong to ASP.NET's own hidden fields and are left out.
            var ids = Regex.Matches(html, "\\bid=\"([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).Where(id => !id.StartsWith("__"));
            Console.WriteLine("  rendered " + url + (header.Success ? ": header \"" + header.Groups[1].Value + "\"" : "") + "; controls " + string.Join(", ", ids));
        }
    }
}
