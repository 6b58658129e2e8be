// Stand-in for the portal framework that hosts the Security module: Welririx.UI.Web.Controls
// (page bases, grid state, the commands an applet sends to its page) and Welririx.UI.Web.Events.
using System.Collections;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
    public delegate Welririx.Core.Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web.Controls
{
    public class Page : System.Web.UI.Page { }

    public class InfoViewerPage : Page
    {
        public string HeaderTitle { get; set; }
    }

    /// <summary>
    /// What a grid posts: the keys deleted in it; Refresh asks the page to reload it.
    /// </summary>
    public class GridState
    {
        public IList DeletedKeys = new ArrayList();
        public bool Refreshed;

        public void Refresh(bool reload) => Refreshed = reload;
    }

    public class CmdUpdateRecordSuccess { }

    public class CmdSetActionButtonCommandsVisibility
    {
        public string Button, Command;
        public bool ButtonVisible, CommandVisible;

        public CmdSetActionButtonCommandsVisibility(string button, bool buttonVisible, string command, bool commandVisible)
        {
            Button = button;
            ButtonVisible = buttonVisible;
            Command = command;
            CommandVisible = commandVisible;
        }
    }

    public class CmdSetInternalButtonDisabled
    {
        public string Button;
        public bool Disabled;

        public CmdSetInternalButtonDisabled(string button, bool disabled)
        {
            Button = button;
            Disabled = disabled;
        }
    }

    public class CmdShowMessageBox
    {
        public enum MessageBoxType { YesNo }
        public enum MessageBoxButton { CloseOnly }

        public MessageBoxType Type;
        public string Title, Text;
        public EventDelegate Answer;

        public CmdShowMessageBox(MessageBoxType type, string title, string text, object icon, int width, int height,
            bool modal, EventDelegate answer, MessageBoxButton button)
        {
            Type = type;
            Title = title;
            Text = text;
            Answer = answer;
        }
    }
}
