using System;
using System.Collections.Generic;
using Welririx.Core.Data;
using Welririx.Core.Security;
using Welririx.UI.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// The portal host's part: seeds the store and starts applets for a signed-in user.
    /// </summary>
    static class Host
    {
        public static DataProvider Store => DataProvider.Default;

        public static T Start<T>(params int[] accessRights) where T : VisualApplet, new()
        {
            var applet = new T();
            Assert.True(applet.Start(new PortalUser("admin", accessRights)).IsSuccess);
            return applet;
        }

        // Stores a row from name/value pairs and returns its key
        public static int Seed(string table, string keyField, params object[] fields)
        {
            var row = new Dictionary<string, object>();
            for (int i = 0; i < fields.Length; i += 2)
                row[(string)fields[i]] = fields[i + 1];
            return Store.Insert(table, keyField, row);
        }

        public static int SeedWebUser(string userName, DateTime? expireDate = null) =>
            Seed("WebUser", "WebUserKey", "UserName", userName, "ExpireDate", expireDate);
    }
}
