// Stands in for the host program's interface assembly (namespace S4.SoundSources.DllInterfaces). The plug-in imports
// this namespace (BoxController, BoxCollectionController, Waveform) but uses no type from it; a namespace only exists
// in an assembly through a type, so this file holds one empty marker.
namespace S4.SoundSources.DllInterfaces
{
    public static class DllInterfacesNamespace
    {
    }
}
