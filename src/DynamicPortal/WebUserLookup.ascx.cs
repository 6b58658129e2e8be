/*
 * Empty user control class for the web user lookup; its initialize and load handlers do nothing,
 * and this class wires up neither.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Welririx.DynamicPortal
{
	/// <summary>
	///		Summary description for WebUserLookup.
	/// </summary>
	public abstract class WebUserLookup : System.Web.UI.UserControl
	{
	
		private void InitializeComponent()
		{
	
		}
		#region Event Handlers
		
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion Event Handlers

	}
}
