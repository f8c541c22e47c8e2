// Stand-in for the CAD host's database services: the host's registry root key, whose text after the last
// ':' is the language id (hex) of the installed product.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class HostApplicationServices
    {
        public string RegistryProductRootKey
        {
            get { return @"Software\CadHost\R1\CADHOST-1:409"; }
        }
    }
}
