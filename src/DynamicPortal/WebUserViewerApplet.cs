/*
 * Shows one portal web user in a modal info viewer and runs its edit, activate and password-reset
 * commands. InitView loads the WebUser component by key and opens WebUserViewer.aspx only when a
 * row is found. ReloadPage refreshes the log grid and, for users who pass the access check, shows
 * or hides the edit-password and activate actions and enables or disables EditProcess according to
 * whether the web user is effective. Password reset takes two steps: OnResetPassword asks a yes/no
 * question, and OnResetPasswordConfirmation performs the reset on YES.
 */
#region Using Directives

using System;
using Welririx.Core;
using Welririx.Core.Metadata;
using Welririx.Core.Security;
using Welririx.Core.Business; 
using Welririx.Core.Data;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls; 
using Welririx.Resources;


using Welririx.Core.Authentication;

#endregion Using Directives

namespace Welririx.DynamicPortal
{
    public class WebUserViewerApplet : InfoViewerApplet
    {


        #region "Control Name Constants"

        // Root
        const string m_Contact      = "Contact";
        const string m_WebUser      = "WebUser";
        
        #endregion "Constants"

        #region "Public base class overrides"

        public override Result InitView(object oKey)
        {
            Result res = Result.Success;

            // A key that is not an int returns Success without opening anything. The window opens
            // at 636 by 636 only after InitInfoViewer and LoadByKey both succeed and a row is
            // found.
            if (oKey is int)
            {

                // Save WebUser object
                IWebUser webUserObject = (IWebUser)CompList.GetByID(m_WebUser);
                if (webUserObject != null)
                {
                    res = InitInfoViewer(oKey, m_WebUser);
                    if (res.IsSuccess)
                    {
                        webUserObject.WebUserKey = Converter.CastToInt(oKey);
                        res = webUserObject.LoadByKey();
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            res = OpenModalWindow(this.PageUrl, 636, 636, "Web User Information");
                        }
                    }
                }
            }

            return res;
        }

        protected override Result InitialLoad()
        {
            Result res = Result.Success;
            res = base.InitialLoad();
            
            if (res.IsSuccess)
            {

                // Establish status of Activate account
                IWebUser webUserObject = (IWebUser)CompList.GetByID(m_WebUser);
                // ReloadPage runs here only for a user who is not effective, so that the activate
                // action and the disabled edit state are set. For an effective user, no reload
                // runs at this point.
                if (webUserObject != null && !webUserObject.IsEffective)
                {
                    res = ReloadPage();
                }
            }

            return res; 

        }


        // Return URL
        protected override string PageUrl
		{
            get { return PagePath + "/WebUserViewer.aspx"; }
        }


        protected override Result SetDefaultValues()
        {
            Result res = base.SetDefaultValues();

            // Both components are added after the base defaults whether or not those succeeded,
            // and the base result is returned.
            CompList.Add("Welririx.DynamicPortal.WebUser", m_WebUser);
            CompList.Add("Welririx.Resources.Contact", m_Contact);
           
            return res; 
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
        }


        #endregion "Public base class overrides"

        #region "Public Applet Commands"

        public Result OnEditWebUser()
        {
            Result res = Result.Success;

            // Save WebUser object
            IWebUser webUserObject = (IWebUser)CompList.GetByID(m_WebUser);
            if (webUserObject != null)
            {
                // Validate UI:
                if (ValidateUserName() && ValidateSecretQuestion() && ValidateAnswer())
                {
                    res = webUserObject.Update();
                    // A failed update is shown in an error box and returned. A successful one is
                    // followed by ReloadPage, whose result is added to the update's result.
                    if (res.HasFailed)
                    {
                        OpenErrorBox(res);
                    }
                    else
                    {
                        res += ReloadPage();
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// This command gets executed exactly after the user management windows has 
        /// returned a successful edit. 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public Result ReturnFromEditWebUser(params object[] obj)
        {
            Result res = Result.Success; 

            return res; 
        }



        public Result OnActivateAccount()
        {
            Result res = Result.Success;

            // Save WebUser object
            IWebUser webUserObject = (IWebUser)CompList.GetByID(m_WebUser);
            if (webUserObject != null)
            {
                // Writes the framework's default date into ExpireDate and saves. ReloadPage then
                // runs even when the component is missing, because res is still Success in that
                // case.
                webUserObject.ExpireDate = NullDefault.DateTimeDefault;
                res = webUserObject.Update();
            }

            if (res.IsSuccess)
            {
                res = ReloadPage();
            }

            return res;
        }

        
        public Result OnResetPassword()
        {
            Result res = Result.Success;

            // Save WebUser object
            IWebUser webUserObject = (IWebUser)CompList.GetByID(m_WebUser);
            if (webUserObject != null)
            {
                // This only queues a yes/no message box. The reset itself waits for
                // OnResetPasswordConfirmation, which the box calls back with the chosen answer.
                res = res + Page.AddCommand(new CmdShowMessageBox
                    (CmdShowMessageBox.MessageBoxType.YesNo
                    , "Reset Password"
                    , "Do you wish to reset password for " + webUserObject.UserName + " ?"
                    , null
                    , 300
                    , 150
                    , false
                    , new EventDelegate(OnResetPasswordConfirmation)
                    , Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton.CloseOnly));

            }
            return res;
        }

        public Result OnResetPasswordConfirmation(params object[] args)
        {
            Result res = Result.Success;

            // args[0] is compared after upper-casing, so yes or Yes also confirms. Any other
            // answer, or no arguments, leaves the password unchanged and returns Success.
            if (args != null && args.Length > 0 && args[0].ToString().ToUpper() == "YES")
            {
                // Save WebUser object
                IWebUser oWebUser = (IWebUser)CompList.GetByID(m_WebUser);
                if (oWebUser != null)
                {
                    res = oWebUser.ResetPassword();
                    if (res.IsSuccess)
                    {
                        // The new password is shown to the operator, then only the log grid is
                        // refreshed.
                        OpenMessageBox("The new password of " + oWebUser.UserName + " is " + oWebUser.Password);
                        res = ReloadLogGrid(); 
                    }
                }
            }

            return res;
        }

        public void CloseUserWin()
        {
            CloseModalView();
        }

        #endregion "Public Applet Commands"

        #region "Private Applet Commands"

        public Result ReloadLogGrid(params object[] info)
        {
            Result res = Result.Success;

            // The grid state is found by part of its control name. If no matching state exists,
            // nothing is refreshed and Success is returned.
            GridState oState = (GridState)GetControlValueContaining("gWebUserLog");
            if (oState != null)
            {
                oState.Refresh(true); 
            }


            return res;
        }

        public Result ReloadPage(params object[] info)
        {
            Result res = Result.Success;
            
            // The access-checked button changes below are skipped if the log refresh fails. A user
            // who fails HasAccess gets only the grid refresh.
            res = ReloadLogGrid(); 

            if (res.IsSuccess)
            {

                // Only if super-user:
                if ( CurrentUser.HasAccess(35395))
                {
                    res = Page.AddCommand(new CmdUpdateRecordSuccess());

                    IWebUser oWebUser = (IWebUser)CompList.GetByID(m_WebUser);
                    if (oWebUser != null)
                    {
                        // Effective users get the edit-password action and an enabled EditProcess
                        // button, with activate hidden; users who are not effective get the
                        // reverse.
                        if (oWebUser.IsEffective)
                        {
                            res += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btAction", true, "mcEditPassword", true));
                            res += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btAction", true, "mcActivateAccount", false));
                            res += Page.AddCommand(new CmdSetInternalButtonDisabled("EditProcess", false));
                        }
                        // Not effective
                        else
                        {
                            res += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btAction", true, "mcEditPassword", false));
                            res += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btAction", true, "mcActivateAccount", true));
                            res += Page.AddCommand(new CmdSetInternalButtonDisabled("EditProcess", true));
                        }
                    }
                }

            }


            return res; 
        }

        /// <summary>
        /// Retrive the secret question info from UI
        /// </summary>
        /// <returns>success / failure</returns>
        private bool ValidateSecretQuestion()
        {
            bool bRet = false; 
                
            string question = (string)GetControlValue("ddbQuestion");
            // NONE is the dropdown value that means no question was chosen.
            if (question != "NONE")
            { 
                IWebUser webUserObject = (IWebUser)CompList.GetByID(m_WebUser);
                if (webUserObject != null)
                {
                    webUserObject.SecretQuestion.Code = (string)GetControlValue("ddbQuestion");
                    bRet = true;
                }
            }
            else
            {
                SetValidationMessage("ddbQuestion", "Select a secret question.");
            }
            return bRet;
        }

        private bool ValidateAnswer()
        {
            // The answer is trimmed before the emptiness check, so an answer made only of spaces
            // fails.
            if (String.IsNullOrEmpty( ((string)GetControlValue("ebAnswer")).Trim()))
            {
                SetValidationMessage("ebAnswer", "Answer is required.");
                return false; 
            }
            return true; 
        }

        /// <summary>
        /// Retrive password from UI
        /// </summary>
        /// <returns>success / failure</returns>
        private bool ValidatePassword()
        {
            bool bRet = false;

            string newPassword1 = (string)GetControlValue("ebEditPassword");
            string newPassword2 = (string)GetControlValue("ebEditPassword2");

            // Both entries must match exactly, including case. On a match the password is set on
            // the web user object only; nothing is saved here.
            if (newPassword1 == newPassword2)
            {
                IWebUser webUserObject = (IWebUser)CompList.GetByID(m_WebUser);
                if(webUserObject != null)
                {
                    webUserObject.Password = newPassword1;
                    bRet = true;
                }
                else
                {
                    OpenMessageBox("WebUser can't be retrieved.");
                }
            }
            else
            {
                SetValidationMessage("ebEditPassword2", "Passwords are not the same.");
            }

            return bRet;
        }
      
        private bool ValidateUserName()
        {
            bool bRet = false;
            Result res = Result.Success;

            // The name is read from the ebUserName control and is not written to the web user
            // here. The check excludes this user's own key, so keeping the current name passes.
            string username = (string)GetControlValue("ebUserName");
            if (username.Trim() != "")
            {
                // Save WebUser object
                IWebUser webUserObject = (IWebUser)CompList.GetByID(m_WebUser);
                if (webUserObject != null)
                {
                    // Check if username already exists.
                    IWebUserCollection oColl = (IWebUserCollection)NewComponent("Welririx.DynamicPortal.WebUserCollection", CurrentUser.UserInfo);
                    if (oColl != null)
                    {
                        // Search criteria ...
                        DBOperativeCollection oSearch = new DBOperativeCollection();
                        oSearch.Add(new IDOperativeByCommonID("DynamicPortal", "WebUser.UserName", ComparisonOperator.EQ, username));
                        oSearch.Add(new IDOperativeByCommonID("DynamicPortal", "WebUser.WebUserKey", ComparisonOperator.NOTEQ, webUserObject.WebUserKey));


                        // load records
                        res = oColl.Load(oSearch);

                        // A failed load also falls into the else branch and shows the duplicate
                        // message.
                        if ( res.IsSuccess && res.IsNoDataFound)
                        {
                            // No duplicates!
                            bRet = true;
                        }
                        else 
                        {
                            SetValidationMessage("ebUserName", "Duplicate username.");
                        }

                    }

                }
            }
            else
            {
                SetValidationMessage("ebUserName", "Invalid username.");
            }

            return bRet;
        }

        #endregion "Private Applet Commands"


    }
}
