// Stand-in for the FDO data-access platform (OSGeo.FDO.*). Each namespace that the suite imports holds at
// least one type; these few are imported (by 002) but no job of the suite calls into them.
namespace OSGeo.FDO.Commands.SQL { public interface ISQLCommand : OSGeo.FDO.Commands.ICommand { } }
namespace OSGeo.FDO.Expression { public abstract class Expression { } }
namespace OSGeo.FDO.Filter { public abstract class Filter { } }
namespace OSGeo.FDO.Geometry { public interface IGeometry { } }
