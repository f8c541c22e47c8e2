// Stand-in for the CAD host's database services (Autodesk.AutoCAD.DatabaseServices).
namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class HostApplicationServices
    {
        private static readonly HostApplicationServices current = new HostApplicationServices();

        public static HostApplicationServices Current
        {
            get { return current; }
        }
    }
}
