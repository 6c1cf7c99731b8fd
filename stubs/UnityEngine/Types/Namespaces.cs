// Stand-in for the Unity engine: namespaces that src only names in a using (UnityEngine.Serialization, .Networking, .Assertions, .iOS, .Internal).
namespace UnityEngine.Serialization { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Networking { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Assertions { internal static class NamespacePlaceholder { } }
namespace UnityEngine.iOS { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Internal { internal static class NamespacePlaceholder { } }
