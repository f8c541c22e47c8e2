// Stand-in for the CAD host's underlays (Autodesk.AutoCAD.DatabaseServices): the definitions that name an
// underlay file and one of its items, the references that place them in the drawing, the items read from
// the file and the hosts that read each kind of file (see UnderlayReaders.cs).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using HostException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>One underlay file and the item of it that is shown; kept in the drawing's per-type dictionary.</summary>
    public abstract class UnderlayDefinition : DBObject
    {
        /// <summary>The key of the named objects dictionary entry that holds the definitions of this type.</summary>
        public static string GetDictionaryKey(Type underlayDefinitionType)
        {
            return "ACAD_" + underlayDefinitionType.Name.ToUpperInvariant() + "S";
        }

        public string SourceFileName { get; set; }
        public string ActiveFileName { get; private set; }
        public UnderlayItem UnderlayItem { get; private set; }

        public bool Loaded
        {
            get { return UnderlayItem != null; }
        }

        public void SetUnderlayItem(string sourceFileName, string activeFileName, UnderlayItem underlayItem)
        {
            SourceFileName = sourceFileName;
            ActiveFileName = activeFileName;
            UnderlayItem = underlayItem;
        }

        internal override string Describe()
        {
            return "file " + SourceFileName + " (" + ActiveFileName + "), item " + (Loaded ? UnderlayItem.Name : "-") + (Loaded ? ", loaded" : ", unloaded");
        }
    }

    public class DwfDefinition : UnderlayDefinition
    {
    }

    public class DgnDefinition : UnderlayDefinition
    {
    }

    public class PdfDefinition : UnderlayDefinition
    {
    }

    /// <summary>A layer of an underlay's item and whether a reference shows it.</summary>
    public sealed class UnderlayLayer
    {
        public UnderlayLayer(string name, bool isOn)
        {
            Name = name;
            IsOn = isOn;
        }

        public string Name { get; private set; }
        public bool IsOn { get; set; }
    }

    /// <summary>An underlay placed in the drawing: its definition, placement, display and clip settings.</summary>
    public abstract class UnderlayReference : Entity
    {
        private HashSet<string> layersOff = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private Point2d[] clipBoundary = new Point2d[0];

        protected UnderlayReference()
        {
            ScaleFactors = new Scale3d(1.0);
            Normal = new Vector3d(0, 0, 1);
            Fade = DefaultFade;
            Contrast = DefaultContrast;
        }

        public static int DefaultFade
        {
            get { return 25; }
        }

        public static int DefaultContrast
        {
            get { return 20; }
        }

        public static int FadeLowerLimit
        {
            get { return 0; }
        }

        public static int FadeUpperLimit
        {
            get { return 80; }
        }

        public static int ContrastLowerLimit
        {
            get { return 20; }
        }

        public static int ContrastUpperLimit
        {
            get { return 100; }
        }

        public ObjectId DefinitionId { get; set; }
        public Point3d Position { get; set; }
        public Scale3d ScaleFactors { get; set; }
        public double Rotation { get; set; }
        public Vector3d Normal { get; set; }
        public int Fade { get; set; }
        public int Contrast { get; set; }
        public bool Monochrome { get; set; }

        /// <summary>Whether the clip boundary is applied.</summary>
        public bool IsClipped { get; set; }

        /// <summary>The clip boundary, in drawing coordinates.</summary>
        public Point2d[] GetClipBoundary()
        {
            return (Point2d[])clipBoundary.Clone();
        }

        /// <summary>Sets the clip boundary (a closed polygon, in drawing coordinates) and turns clipping on.</summary>
        public void SetClipBoundary(Point2d[] boundary)
        {
            if (boundary.Length < 3)
                throw new HostException(ErrorStatus.InvalidInput, "A clip boundary needs at least three points.");
            clipBoundary = (Point2d[])boundary.Clone();
            IsClipped = true;
        }

        /// <summary>The layers of the definition's item, each on unless this reference turned it off.</summary>
        public UnderlayLayer[] GetUnderlayLayers()
        {
            var definition = Database.GetObject(DefinitionId) as UnderlayDefinition;
            if (definition == null || !definition.Loaded)
                return new UnderlayLayer[0];
            return definition.UnderlayItem.LayerNames.Select(name => new UnderlayLayer(name, !layersOff.Contains(name))).ToArray();
        }

        public void SetUnderlayLayers(UnderlayLayer[] layers)
        {
            layersOff = new HashSet<string>(layers.Where(layer => !layer.IsOn).Select(layer => layer.Name), StringComparer.OrdinalIgnoreCase);
        }

        internal override string Describe()
        {
            string clip = IsClipped ? string.Join(" ", clipBoundary.Select(p => p.ToString()).ToArray()) : "off";
            return "definition " + DefinitionId.Handle + ", position " + Position + ", scale " + ScaleFactors
                + ", rotation " + Coordinates.Number(Rotation * 180.0 / Math.PI) + " degrees, normal " + Normal
                + ", fade " + Fade + ", contrast " + Contrast + ", monochrome " + (Monochrome ? "yes" : "no")
                + ", clip " + clip + ", layers off " + (layersOff.Count == 0 ? "none" : string.Join(" ", layersOff.OrderBy(n => n).ToArray()));
        }

        internal override DBObject Snapshot()
        {
            var copy = (UnderlayReference)base.Snapshot();
            copy.layersOff = new HashSet<string>(layersOff, StringComparer.OrdinalIgnoreCase);
            return copy;
        }
    }

    public class DwfReference : UnderlayReference
    {
    }

    public class DgnReference : UnderlayReference
    {
    }

    public class PdfReference : UnderlayReference
    {
    }

    /// <summary>One item of an underlay file (a DWF sheet, a DGN model, a PDF page) as read from the file.</summary>
    public class UnderlayItem : IDisposable
    {
        private readonly UnitsValue units;
        private readonly Extents2d extents;

        internal UnderlayItem(string name, UnitsValue units, Extents2d extents, IEnumerable<string> layerNames)
        {
            Name = name;
            this.units = units;
            this.extents = extents;
            LayerNames = layerNames.ToArray();
        }

        public string Name { get; private set; }

        public virtual UnitsValue Units
        {
            get { return units; }
        }

        /// <summary>The item's area, in its units.</summary>
        public virtual Extents2d Extents
        {
            get { return extents; }
        }

        /// <summary>The names of the item's layers, in the file's order.</summary>
        public string[] LayerNames { get; private set; }

        /// <summary>
        /// A preview: a blank page of the item's proportions with its name and size (the stand-in renders no
        /// content). An item that covers no area holds nothing to show.
        /// </summary>
        public Bitmap Thumbnail
        {
            get
            {
                double width = Extents.MaxPoint.X - Extents.MinPoint.X, height = Extents.MaxPoint.Y - Extents.MinPoint.Y;
                if (!(width > 0 && height > 0))
                    throw new HostException(ErrorStatus.BrokenUnderlayReference, "The " + Name + " item is empty.");
                double scale = 120.0 / Math.Max(width, height);
                var bitmap = new Bitmap(Math.Max(8, (int)(width * scale)), Math.Max(8, (int)(height * scale)));
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawRectangle(Pens.Gray, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
                    graphics.DrawString(Name + "\n" + Coordinates.Number(width) + " x " + Coordinates.Number(height) + "\n" + Units,
                        SystemFonts.DefaultFont, Brushes.Black, 4, 4);
                }
                return bitmap;
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A DGN model: its units and area follow either the master units or the sub-units of the file.</summary>
    public class DgnUnderlayItem : UnderlayItem
    {
        private readonly UnitsValue subUnits;
        private readonly double subUnitsPerMaster;

        internal DgnUnderlayItem(string name, UnitsValue masterUnits, UnitsValue subUnits, double subUnitsPerMaster, Extents2d masterExtents, IEnumerable<string> layerNames)
            : base(name, masterUnits, masterExtents, layerNames)
        {
            this.subUnits = subUnits;
            this.subUnitsPerMaster = subUnitsPerMaster;
            UseMasterUnits = true;
        }

        public bool UseMasterUnits { get; set; }

        public override UnitsValue Units
        {
            get { return UseMasterUnits ? base.Units : subUnits; }
        }

        public override Extents2d Extents
        {
            get
            {
                Extents2d master = base.Extents;
                double f = UseMasterUnits ? 1.0 : subUnitsPerMaster;
                return new Extents2d(master.MinPoint.X * f, master.MinPoint.Y * f, master.MaxPoint.X * f, master.MaxPoint.Y * f);
            }
        }
    }
}
