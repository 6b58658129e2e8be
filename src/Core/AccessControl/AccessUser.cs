#region Using Directives

using Welririx.Core.Business;
using Welririx.Core.Data;

#endregion Using Directives

namespace Welririx.Core.AccessControl
{
    /// <summary>
    /// A user of the portal's access control, stored as business object "AccessUser"
    /// </summary>
    public interface IAccessUser
    {
        int UserKey { get; set; }

        DataProvider GetProvider();
        Result LoadByKey();
        Result Delete();
        Result CommitTransaction();
        Result RollBackTransaction();
    }

    public class AccessUser : BusinessObject, IAccessUser
    {
        public AccessUser() : base("AccessUser", "UserKey") { }

        public int UserKey { get; set; }
    }
}
