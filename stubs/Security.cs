// Stand-in for the portal framework that hosts the Security module: Welririx.Core.Security,
// the user signed in to the portal, as the host signs him in.
using System.Collections.Generic;

namespace Welririx.Core.Security
{
    public class PortalUser
    {
        readonly HashSet<int> rights;

        public PortalUser(string userInfo, params int[] accessRights)
        {
            UserInfo = userInfo;
            rights = new HashSet<int>(accessRights);
        }

        public string UserInfo { get; }

        public bool HasAccess(int accessRight) => rights.Contains(accessRight);
    }
}
