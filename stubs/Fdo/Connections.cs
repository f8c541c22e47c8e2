// Stand-in for the FDO data-access platform (OSGeo.FDO.*): connections and their capabilities. A connection
// is made by provider name (FeatureAccessManager.CreateConnection) over a file named in its connection
// string ("File=...").
using System;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Connections.Capabilities;

namespace OSGeo.FDO.Connections
{
    public enum ConnectionState
    {
        ConnectionState_Closed,
        ConnectionState_Open
    }

    public interface IConnectionInfo
    {
        string ProviderName { get; }
    }

    /// <summary>Changes made inside a transaction reach the file on Commit; Rollback drops them.</summary>
    public interface ITransaction
    {
        void Commit();
        void Rollback();
    }

    public interface IConnection
    {
        string ConnectionString { get; set; }
        IConnectionInfo ConnectionInfo { get; }
        ConnectionState ConnectionState { get; }
        IConnectionCapabilities ConnectionCapabilities { get; }
        ISchemaCapabilities SchemaCapabilities { get; }
        ICommandCapabilities CommandCapabilities { get; }
        ConnectionState Open();
        void Close();
        ITransaction BeginTransaction();
        /// <summary>Creates a command of the type; throws FdoException when the provider lacks it.</summary>
        ICommand CreateCommand(CommandType commandType);
    }
}

namespace OSGeo.FDO.Connections.Capabilities
{
    public interface IConnectionCapabilities
    {
        bool SupportsLongTransactions();
    }

    public interface ISchemaCapabilities
    {
        bool SupportsMultipleSchemas { get; }
        /// <summary>Characters that may not appear in a schema, class or property name.</summary>
        string ReservedCharactersForName { get; }
    }

    public interface ICommandCapabilities
    {
        /// <summary>The CommandType values (as int) that the provider supports.</summary>
        int[] Commands { get; }
    }
}

namespace OSGeo.FDO.Common
{
    /// <summary>An error of the feature store or a provider.</summary>
    public class FdoException : Exception
    {
        public FdoException(string message)
            : base(message)
        {
        }
    }
}
