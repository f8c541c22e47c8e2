using System.Globalization;
using System.Resources;

namespace Autodesk.AutoCAD.Underlay
{
    /// <summary>
    /// The commands' own strings (LocalResources.resx), looked up by key in the current UI culture.
    /// </summary>
    internal static class LocalResources
    {
        private static readonly ResourceManager m_resources =
            new ResourceManager("Autodesk.AutoCAD.Underlay.LocalResources", typeof(LocalResources).Assembly);

        public static string GetString(string key)
        {
            return m_resources.GetString(key, CultureInfo.CurrentUICulture);
        }
    }
}
