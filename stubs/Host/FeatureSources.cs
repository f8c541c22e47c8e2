// Stand-in for the map host's session of a drawing: the feature sources (FDO connections) connected in it.
using System;
using System.Collections.Generic;
using OSGeo.FDO.Connections;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        private readonly Dictionary<string, IConnection> connectedFeatureSources =
            new Dictionary<string, IConnection>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The feature sources connected in this drawing, by name, in the order they were connected.</summary>
        public IDictionary<string, IConnection> ConnectedFeatureSources
        {
            get { return connectedFeatureSources; }
        }
    }
}
