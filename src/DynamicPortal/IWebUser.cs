#region Using Directives

using System;
using Welririx.Core;
using Welririx.Core.Metadata;

#endregion Using Directives

namespace Welririx.DynamicPortal
{
    /// <summary>
    /// A web user of the Dynamic Portal
    /// </summary>
    public interface IWebUser
    {
        int WebUserKey { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        string emailAddress { get; set; }
        string HintsAnswer { get; set; }
        CodeItem SecretQuestion { get; }
        bool IsPasswordResetRequired { get; set; }
        DateTime ExpireDate { get; set; }
        bool IsEffective { get; }

        Result LoadByKey();
        Result Add();
        Result Update();
        Result ResetPassword();
    }

    public interface IWebUserCollection
    {
        Result Load(Welririx.Core.Data.DBOperativeCollection oWhere);
    }
}
