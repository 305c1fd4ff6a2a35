// Stand-in for ActiproSoftware UIStudio: the DefaultableBoolean of ActiproSoftware.ComponentModel,
// plus the placeholder types that let the code import namespaces from which it uses no type.

namespace ActiproSoftware.ComponentModel
{
	/// <summary>
	/// An option that overrides an inherited setting. Only the two values the code uses.
	/// </summary>
	public enum DefaultableBoolean
	{
		False,
		True
	}
}

// The code imports these namespaces but uses no type from them; a namespace exists only when
// it holds a type, so each one holds an empty internal type.
namespace ActiproSoftware.UIStudio.Bar.Serialization
{
	internal static class NamespaceAnchor
	{
	}
}

namespace ActiproSoftware.UIStudio.NavigationBar
{
	internal static class NamespaceAnchor
	{
	}
}

namespace ActiproSoftware.UIStudio.WinUICore
{
	internal static class NamespaceAnchor
	{
	}
}

namespace ActiproSoftware.WinUICore.Commands
{
	internal static class NamespaceAnchor
	{
	}
}
