// Stand-in for the FDO data-access platform (OSGeo.FDO.*). Each namespace that the suite imports
// holds at least one type here; the feature store itself fills them.
namespace OSGeo.FDO.Connections { public interface IConnection { } }
namespace OSGeo.FDO.Connections.Capabilities { public interface IConnectionCapabilities { } }
namespace OSGeo.FDO.Commands { public interface ICommand { } }
namespace OSGeo.FDO.Commands.Feature { public interface ISelect : OSGeo.FDO.Commands.ICommand { } }
namespace OSGeo.FDO.Commands.Schema { public interface IDescribeSchema : OSGeo.FDO.Commands.ICommand { } }
namespace OSGeo.FDO.Commands.SQL { public interface ISQLCommand : OSGeo.FDO.Commands.ICommand { } }
namespace OSGeo.FDO.Expression { public abstract class Expression { } }
namespace OSGeo.FDO.Filter { public abstract class Filter { } }
namespace OSGeo.FDO.Common { public abstract class IDisposableObject { } }
namespace OSGeo.FDO.Schema { public abstract class SchemaElement { } }
namespace OSGeo.FDO.Geometry { public interface IGeometry { } }
namespace OSGeo.FDO.ClientServices { public static class FeatureAccessManager { } }
