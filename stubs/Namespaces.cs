// Stand-in for the portal framework that hosts the Security module: namespaces that the
// module only names in a using directive.
namespace Welririx.Search { public static class Placeholder { } }
namespace Welririx.Metadata { public static class Placeholder { } }
namespace Welririx.Metadata.Data { public static class Placeholder { } }
namespace Welririx.Core.Reporting { public static class Placeholder { } }
namespace Welririx.Core.Messaging { public static class Placeholder { } }
namespace Welririx.Core.Authentication { public static class Placeholder { } }
