using System;
using System.Resources;

namespace Autodesk.Gis.Map.UI.DataExtension
{
    /// <summary>
    /// The plug-in's strings (prompts, messages and texts), read from its string table by key.
    /// </summary>
    public static class Resource
    {
        private static readonly ResourceManager m_resources =
            new ResourceManager("Autodesk.Gis.Map.UI.DataExtension.Resource", typeof(Resource).Assembly);

        public static string String(string sId)
        {
            return m_resources.GetString(sId);
        }
    }
}
