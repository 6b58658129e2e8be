// Stand-in for the portal framework that hosts the Security module: Welririx.Resources,
// the portal's contacts.
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources
{
    public interface IContact
    {
        int ContactKey { get; set; }
        string EMailAddress { get; }
        ContactIdentity Identity { get; }
        Result LoadByKey();
    }

    public class ContactIdentity
    {
        public string FirstName, LastName;
    }

    public class Contact : BusinessObject, IContact
    {
        public Contact() : base("Contact", "ContactKey") { }

        public int ContactKey { get; set; }
        public string EMailAddress { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public ContactIdentity Identity => new ContactIdentity { FirstName = FirstName, LastName = LastName };
    }
}
