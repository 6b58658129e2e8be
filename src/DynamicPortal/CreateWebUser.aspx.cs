#region Using Directives
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;


using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Metadata;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;




using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Resources;




#endregion Using Directives

namespace Welririx.DynamicPortal
{
	/// <summary>
	/// Summary description for CreateWebUser.
	/// </summary>
	public class CreateWebUser : Welririx.UI.Web.Controls.Page
	{
        
		/// <summary>
		/// Page for the create-web-user applet. All behaviour is in CreateWebUserApplet; there is
		/// no load logic here.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
			InitializeComponent();
			// The designer wiring runs before base.OnInit, so the Load handler is attached before
			// base initialisation.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
