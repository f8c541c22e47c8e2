// Stand-in for the map host's geospatial workspace (Autodesk.Gis.Map.GeospatialManager): named feature
// sources over FDO connections. Despite the "I", these are classes that callers create.
using System.Collections.Generic;
using OSGeo.FDO.Connections;

namespace Autodesk.Gis.Map.GeospatialManager
{
    public class IGWS
    {
        private readonly IGWSFeatureSourceCollection featureSources = new IGWSFeatureSourceCollection();

        public IGWSFeatureSourceCollection FeatureSourceCollection
        {
            get { return featureSources; }
        }
    }

    public class IGWSFeatureSourceCollection
    {
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, IGWSFeatureSource> sources = new Dictionary<string, IGWSFeatureSource>();

        /// <summary>The names in the order they were added.</summary>
        public IEnumerable<string> Names
        {
            get { return names; }
        }

        /// <summary>The feature source of that name, or null.</summary>
        public IGWSFeatureSource Find(string name)
        {
            IGWSFeatureSource source;
            sources.TryGetValue(name, out source);
            return source;
        }

        public void Add(string name, IGWSFeatureSource source)
        {
            if (!sources.ContainsKey(name))
                names.Add(name);
            sources[name] = source;
        }
    }

    /// <summary>A feature source over one connection; every session gives that same connection.</summary>
    public class IGWSFeatureSource
    {
        private readonly IConnection connection;

        private IGWSFeatureSource(IConnection connection)
        {
            this.connection = connection;
        }

        public static IGWSFeatureSource Create(IConnection connection)
        {
            return new IGWSFeatureSource(connection);
        }

        /// <summary>Opens the connection unless it is open.</summary>
        public void Connect()
        {
            if (connection.ConnectionState != ConnectionState.ConnectionState_Open)
                connection.Open();
        }

        public void Disconnect()
        {
            connection.Close();
        }

        /// <summary>A session on the connection, which is opened again if a Disconnect closed it.</summary>
        public IGWSFeatureSourceSession StartSession()
        {
            Connect();
            return new IGWSFeatureSourceSession(connection);
        }
    }

    public class IGWSFeatureSourceSession
    {
        private readonly IConnection connection;

        internal IGWSFeatureSourceSession(IConnection connection)
        {
            this.connection = connection;
        }

        public IConnection Connection
        {
            get { return connection; }
        }
    }
}
