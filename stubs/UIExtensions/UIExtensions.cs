// Stand-in for Unity UI Extensions (namespace UnityEngine.UI.Extensions): LockRightsUI imports the namespace but
// uses none of its types, so it holds only this one empty type to make the namespace exist.
namespace UnityEngine.UI.Extensions
{
    public static class ExtensionsNamespace { }
}
