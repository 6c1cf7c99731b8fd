// Stand-in for the Unity engine: namespaces that src only names in a using (UnityEngine.Serialization, .Networking, .Assertions, .iOS, .Internal).
using System;

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
		public string oldName { get; }
	}
}

namespace UnityEngine.Networking { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Assertions { internal static class NamespacePlaceholder { } }
namespace UnityEngine.iOS { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Internal { internal static class NamespacePlaceholder { } }
