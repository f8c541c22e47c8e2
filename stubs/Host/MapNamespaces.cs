// Stand-in for two namespaces of the CAD and map host that the data-extension plug-in imports and uses
// nothing of: the host's window classes and the map's object data.
namespace Autodesk.AutoCAD.Windows
{
    internal static class NamespaceOfTheHostWindows
    {
    }
}

namespace Autodesk.Gis.Map.ObjectData
{
    internal static class NamespaceOfTheObjectData
    {
    }
}
