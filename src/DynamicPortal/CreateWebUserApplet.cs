/*
 * Creates a portal web user for a contact in a modal window. InitView stores the contact key and
 * any supplied email and names in applet state, then opens CreateWebUser.aspx. SetDefaultValues
 * puts a fresh WebUser component in the component list. InitialLoad fills that component's
 * username from the names or the contact record, makes the name unique by appending a counter, and
 * sets a default hint answer and the reset flag. OnSaveNewWebUser checks the username, assigns a
 * generated password and the email, adds the record, shows the password and closes the window,
 * returning the new key.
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


#endregion Using Directives

namespace Welririx.DynamicPortal
{
    public class CreateWebUserApplet : ChildVisualApplet
    {
        #region "Control Name Constants"

        // Input fields
        const string m_CONTACTKEY           = "CONTACTKEY"; 
        const string m_CONTACTEMAIL         = "CONTACTEMAIL";
        const string m_CONTACTFIRSTNAME     = "CONTACTFIRSTNAME";
        const string m_CONTACTLASTNAME      = "CONTACTLASTNAME";

        // Child applets
        const string m_WebUser              = "WebUser"; 

        
        #endregion "Control Name Constants"

        #region "Properties"

        // Return URL
        protected override string PageUrl
		{
            // This is the page that InitView opens as the modal window.
            get{ return PagePath + "/CreateWebUser.aspx";}
        }
        
        /// <summary>
        /// Gets/Sets the contact key
        /// </summary>
        /// <returns>The contact key, or 0 if none is set</returns>
        public int ContactKey
        {
            // State values persist between requests of the modal window. A missing entry reads as
            // 0, and InitialLoad then uses that as the contact key to load.
            get
            {
                if (GetStateValue(m_CONTACTKEY) != null)
                    return Converter.CastToInt(GetStateValue(m_CONTACTKEY));
                else
                    return 0;
            }
            set { SaveStateValue(m_CONTACTKEY, value); }
        }
        
        /// <summary>
        /// Gets/Sets the contact e-mail address
        /// </summary>
        /// <returns>current contact e-mail address</returns>
        public string ContactEmail
        {
            // A missing entry reads as an empty string, which InitialLoad treats as a cue to take
            // the address from the contact.
            get
            {
                if (GetStateValue(m_CONTACTEMAIL) != null)
                    return Converter.CastToString(GetStateValue(m_CONTACTEMAIL));
                else
                    return "";
            }
            set { SaveStateValue(m_CONTACTEMAIL, value); }
        }

        public string ContactFirstName
        {
            get
            {
                if (GetStateValue(m_CONTACTFIRSTNAME) != null)
                    return Converter.CastToString(GetStateValue(m_CONTACTFIRSTNAME));
                else
                    return "";
            }
            set { SaveStateValue(m_CONTACTFIRSTNAME, value); }
        }

        public string ContactLastName
        {
            get
            {
                if (GetStateValue(m_CONTACTLASTNAME) != null)
                    return Converter.CastToString(GetStateValue(m_CONTACTLASTNAME));
                else
                    return "";
            }
            set { SaveStateValue(m_CONTACTLASTNAME, value); }
        }

        #endregion "Properties"

        #region "Public base class overrides"

        /// <summary>
        /// Inititalize and populates new WebUser object with default values
        /// </summary>
        /// <returns></returns>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            
            try
            {
                res = base.SetDefaultValues();

                if ( res.IsSuccess )
                {
                    // The component list is emptied before WebUser is added, so each view starts
                    // from one new, unsaved web user object. If Clear fails, the add is skipped
                    // and the failing result is returned.
                    res = CompList.Clear();

                    if ( res.IsSuccess )
                    {
                        // add components to current collection
                        CompList.Add(NewComponent("Welririx.DynamicPortal.WebUser", CurrentUser), m_WebUser); 

                    }
                }
            }
            catch ( Exception ex )
            {
                // An exception is shown in an error box and not rethrown. The method then returns
                // whatever result it held when the exception occurred.
                OpenErrorBox(ex);
            }
            return res;
        }

        /// <summary>
        /// Remove stored state from session - overridable
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            // Clears all four contact values so that a later opening of the window does not pick
            // up the previous contact's key, email or names.
            ClearStateValue(m_CONTACTKEY); 
            ClearStateValue(m_CONTACTEMAIL);
            ClearStateValue(m_CONTACTFIRSTNAME);
            ClearStateValue(m_CONTACTLASTNAME);
        }


        #endregion "Public base class overrides"


        #region "Public Applet Commands"

        /// <summary>
        /// InitView
        /// </summary>
        /// <param name="oKey"></param>
        /// <param name="email"></param>
        /// <param name="firstname"></param>
        /// <param name="lastname"></param>
        /// <returns></returns>
        public Result InitView(object oKey, string email, string firstname, string lastname)
        {
            // Names and email are stored before the single-argument InitView runs, because
            // InitialLoad reads them back from state when the window loads.
            ContactFirstName = firstname;
            ContactLastName = lastname;
            ContactEmail = email;

            return InitView(oKey);
        }

        public override Result InitView(object oKey)
        {
            Result res = Result.Success;

            // Only an int key is stored; any other key type leaves ContactKey as it already is in
            // state. The window opens in either case.
            if(oKey is int )
            {
                ContactKey = Converter.CastToInt(oKey); 
            }
            res = OpenModalWindow(this.PageUrl, 525, 350, "Create a Dynamic Portal web user");

            return res; 
        }

        protected override Result InitialLoad()
        {
            Result res = Result.Success;
            
            try
            {

                IWebUser oUserInfo = (IWebUser)CompList.GetByID(m_WebUser);
                if (oUserInfo != null)
                {
                    
                    // First and last names are joined with no separator, e.g. "Jane" and "Doe"
                    // give "JaneDoe". Blank names give an empty string, which the contact can then
                    // replace.
                    String UserName = ContactFirstName + ContactLastName;

                    // Check if there is a valid contact in which case we
                    // use the email address/ username from there
                    IContact oContact = (IContact)NewComponent("Welririx.Resources.Contact", CurrentUser.UserInfo);
                    if (oContact != null)
                    {
                        oContact.ContactKey = ContactKey; 
                        // ContactKey is 0 when none was set. The contact's values are used only
                        // when the load succeeds and finds a row.
                        res = oContact.LoadByKey();

                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            // A supplied email or name takes priority; the contact only fills
                            // values that are blank after trimming.
                            if ( ContactEmail.Trim() == "" )
                            {
                                ContactEmail = oContact.EMailAddress;
                            }
                            if ( UserName.Trim() == "" )
                            {
                                UserName = oContact.Identity.FirstName + oContact.Identity.LastName;
                            }
                        }
                    }

                    oUserInfo.UserName = UserName.Trim();

                    int i = 0;
                    bool bOk = false;
                    // Each pass searches for an existing web user with the candidate name. No
                    // match ends the loop. A match appends the next counter to the trimmed base
                    // name, e.g. "JaneDoe", then "JaneDoe1", then "JaneDoe2". A failed load leaves
                    // the loop with that failure in res.
                    while ( !bOk )
                    {
                        // Check if default username is unique
                        IWebUserCollection oColl = (IWebUserCollection)NewComponent("Welririx.DynamicPortal.WebUserCollection", CurrentUser.UserInfo);
                        if (oColl != null)
                        {
                            // Search criteria ...
                            DBOperativeCollection oSearch = new DBOperativeCollection();
                            oSearch.Add(new IDOperativeByCommonID("DynamicPortal", "WebUser.UserName", ComparisonOperator.EQ, oUserInfo.UserName));

                            // load records
                            res = oColl.Load(oSearch);

                            if (res.IsSuccess && res.IsNoDataFound)
                            {
                                // No current webuser with the same username:
                                bOk = true; 
                            }
                            else if (res.IsSuccess)
                            {
                                i++;
                                oUserInfo.UserName = UserName.Trim() + i.ToString(); 
                            }
                            else // reload failed, don't loop
                                break; 
                        }
                    }

                    // Default security.
                    oUserInfo.HintsAnswer = oUserInfo.UserName;
                    // The hint answer and the reset flag are set only on the unsaved object here.
                    // They reach storage when OnSaveNewWebUser adds the record.
                    oUserInfo.IsPasswordResetRequired = true; 
                }
            }
            catch ( Exception ex )
            {
                OpenErrorBox(ex);
            }
            return res;
        }
        
        /// <summary>
        /// Saves the current web user and then tell the calling window about the new valu. 
        /// </summary>
        /// <returns></returns>
        public Result OnSaveNewWebUser()
        {
            // Nothing is saved unless ValidateUserName passes. That check puts its own message on
            // the username field when the name is blank or already taken.
            Result res = Result.Success;

            // Validate Username
            if (ValidateUserName() && res.IsSuccess )
            {
                // Save WebUser object
                IWebUser webUserObject = (IWebUser)CompList.GetByID(m_WebUser);
                if (webUserObject != null)
                {
                    // Initialize security to a random password, to be changed at the first sign-in
                    webUserObject.Password = WebUser.NewPassword();
                    // The email comes from applet state, as set by InitView or filled from the
                    // contact in InitialLoad.
                    webUserObject.emailAddress = ContactEmail;

                    res = webUserObject.Add();

                    if ( res.IsSuccess )
                    {
                        // The generated password is shown to the operator once, then
                        // CloseModalView hands WebUserKey back to the calling window. A failed Add
                        // returns its result without closing the window.
                        OpenMessageBox("The initial password of " + webUserObject.UserName + " is " + webUserObject.Password);
                        res = CloseModalView(webUserObject.WebUserKey); 
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Syncronizes answer with username if no answer exists. 
        /// </summary>
        /// <returns></returns>
        public Result OnUserNameTextChanged()
        {
            Result res = Result.Success;

            IWebUser oWebUser = (IWebUser)CompList.GetByID(m_WebUser);
            // The username is copied into the hint answer only while the answer is null or empty,
            // so an answer that was already filled in is kept.
            if (oWebUser != null && String.IsNullOrEmpty(oWebUser.HintsAnswer))
            {
                oWebUser.HintsAnswer = oWebUser.UserName; 
            }

            return res;
        }


        #endregion "Public Applet Commands"

        #region "Private Applet Commands"

        /// <summary>
        /// Retrive the secret question info from UI
        /// </summary>
        /// <returns>success / failure</returns>
        private bool ValidateSecretQuestion()
        {
            // A value of NONE in ddbQuestion means no question was chosen and produces a
            // validation message. Otherwise the selected code is written to the web user's
            // SecretQuestion. The method returns false if the component is missing.
            bool bRet = false;

            string question = (string)GetControlValue("ddbQuestion");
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

        /// <summary>
        /// Retrive username from UI
        /// </summary>
        /// <returns>success / failure</returns>
        private bool ValidateUserName()
        {
            bool bRet = false;
            Result res = Result.Success;

            IWebUser oUserInfo = (IWebUser)CompList.GetByID(m_WebUser);
            if (oUserInfo != null)
            {

                // The name is read from the web user object rather than from a control.
                string username = oUserInfo.UserName;
                if (username.Trim() != "")
                {
                    // Check if username already exists.
                    IWebUserCollection oColl = (IWebUserCollection)NewComponent("Welririx.DynamicPortal.WebUserCollection", CurrentUser.UserInfo);
                    if (oColl != null)
                    {
                        // Search criteria ...
                        DBOperativeCollection oSearch = new DBOperativeCollection();
                        oSearch.Add(new IDOperativeByCommonID("DynamicPortal", "WebUser.UserName", ComparisonOperator.EQ, username));
                        // Excluding the user's own WebUserKey lets a record match itself without
                        // being counted as a duplicate.
                        oSearch.Add(new IDOperativeByCommonID("DynamicPortal", "WebUser.WebUserKey", ComparisonOperator.NOTEQ, oUserInfo.WebUserKey));


                        // load records
                        res = oColl.Load(oSearch);

                        // Only a successful load that returns no rows passes. A failed load also
                        // reaches the else branch and shows the duplicate message.
                        if (res.IsSuccess && res.IsNoDataFound)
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
                else
                {
                    SetValidationMessage("ebUserName", "Invalid username.");
                }

            }
            return bRet;
        }

        #endregion "Private Applet Commands"

    }
}
