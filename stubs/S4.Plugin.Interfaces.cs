// Stands in for the host program's interface assembly (namespace S4.Plugin.Interfaces). The plug-in imports this
// namespace (GUI_Helpers) but uses no type from it; a namespace only exists in an assembly through a type, so this file
// holds one empty marker.
namespace S4.Plugin.Interfaces
{
    public static class PluginInterfacesNamespace
    {
    }
}
