// Stand-in for the namespaces of the Prime31 plugins that the game's `using` lines name and takes
// nothing from (com.prime31 in IDGameCenterWrapperAndroid, P31RestKit.Util.Encryption in
// PlayerPrefsWrapper): a namespace exists only while a type is declared in it.
namespace com.prime31
{
	/// <summary>Holds the namespace.</summary>
	internal static class NamespaceHolder
	{
	}
}

namespace P31RestKit.Util.Encryption
{
	/// <summary>Holds the namespace.</summary>
	internal static class NamespaceHolder
	{
	}
}
