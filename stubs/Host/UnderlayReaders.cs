// Stand-in for the host modules that read underlay files (Autodesk.AutoCAD.DatabaseServices.UnderlayHost):
// a PDF's pages with their MediaBox and optional-content layers, a DWF package's plotted sheets with their
// paper and layers, a DGN (V7) design file as one model with its units, range and levels in use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Autodesk.AutoCAD.Runtime;
using HostException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Reads the items of one kind of underlay file.</summary>
    public abstract class UnderlayHost
    {
        private static readonly UnderlayHost dwfHost = new DwfReader();
        private static readonly UnderlayHost dgnHost = new DgnReader();
        private static readonly UnderlayHost pdfHost = new PdfReader();

        public static UnderlayHost DwfHost
        {
            get { return dwfHost; }
        }

        public static UnderlayHost DgnDocHost
        {
            get { return dgnHost; }
        }

        public static UnderlayHost PdfHost
        {
            get { return pdfHost; }
        }

        /// <summary>The host module files whose work these readers do (the names that commands' conditions ask for).</summary>
        internal static readonly string[] ReaderModules = { "acdgnio.dbx", "PDFNetC.dll" };

        /// <summary>The items of the file, in the file's order. Throws when the file is missing or not of this kind.</summary>
        public UnderlayItem[] GetItems(string fileName)
        {
            if (!File.Exists(fileName))
                throw new HostException(ErrorStatus.FileNotFound, "File not found: " + fileName);
            try
            {
                return Read(fileName);
            }
            catch (System.Exception e) when (e is IOException || e is InvalidDataException || e is FormatException || e is System.Xml.XmlException || e is IndexOutOfRangeException)
            {
                throw new HostException(ErrorStatus.InvalidFileFormat, e.Message);
            }
        }

        internal abstract UnderlayItem[] Read(string fileName);

        internal static HostException NotOfType(string fileName, string kind)
        {
            return new HostException(ErrorStatus.InvalidFileFormat, Path.GetFileName(fileName) + " is not a valid " + kind + " file.");
        }

        internal static UnitsValue UnitsNamed(string name)
        {
            switch ((name ?? "").Trim().ToLowerInvariant())
            {
                case "in": case "inch": case "inches": case "\"": return UnitsValue.Inches;
                case "ft": case "feet": case "'": return UnitsValue.Feet;
                case "mi": return UnitsValue.Miles;
                case "mm": case "millimeters": return UnitsValue.Millimeters;
                case "cm": return UnitsValue.Centimeters;
                case "dm": return UnitsValue.Decimeters;
                case "m": case "meters": return UnitsValue.Meters;
                case "km": return UnitsValue.Kilometers;
                case "yd": return UnitsValue.Yards;
                case "mu": case "um": return UnitsValue.Microns;
                default: return UnitsValue.Undefined;
            }
        }
    }

    /// <summary>PDF: the pages of the page tree (named by number), in inches from their MediaBox.</summary>
    internal sealed class PdfReader : UnderlayHost
    {
        private static readonly Encoding Bytes = Encoding.GetEncoding(28591);
        private readonly Dictionary<int, string> objects = new Dictionary<int, string>();

        /// <summary>
        /// Nothing here decrypts an encrypted file's streams, and GetItems takes no password. The
        /// host's PDF reader, unlike this stub, opens password-protected files when it is given
        /// their password.
        /// </summary>
        internal override UnderlayItem[] Read(string fileName)
        {
            string text = Bytes.GetString(File.ReadAllBytes(fileName));
            if (!text.StartsWith("%PDF-", StringComparison.Ordinal))
                throw NotOfType(fileName, "PDF");
            lock (objects)
            {
                objects.Clear();
                foreach (Match m in Regex.Matches(text, @"(\d+)\s+\d+\s+obj\b(.*?)\bendobj", RegexOptions.Singleline))
                    objects[int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)] = m.Groups[2].Value;
                foreach (string body in objects.Values.Where(b => Regex.IsMatch(b, @"/Type\s*/ObjStm")).ToList())
                    ReadObjectStream(body);
                string catalog = objects.Values.FirstOrDefault(b => Regex.IsMatch(b, @"/Type\s*/Catalog"));
                Match pages = catalog == null ? Match.Empty : Regex.Match(catalog, @"/Pages\s+(\d+)\s+\d+\s+R");
                if (!pages.Success)
                    throw NotOfType(fileName, "PDF");
                var layers = objects.Values.Where(b => Regex.IsMatch(b, @"/Type\s*/OCG\b"))
                    .Select(b => Regex.Match(b, @"/Name\s*\(((?:\\.|[^\\)])*)\)").Groups[1].Value).Where(n => n.Length > 0).Distinct().ToList();
                var items = new List<UnderlayItem>();
                AddPages(int.Parse(pages.Groups[1].Value, CultureInfo.InvariantCulture), null, items, layers, 0);
                return items.ToArray();
            }
        }

        private void AddPages(int number, double[] inheritedBox, List<UnderlayItem> items, List<string> layers, int depth)
        {
            string node;
            if (depth > 64 || !objects.TryGetValue(number, out node))
                return;
            double[] box = MediaBox(node) ?? inheritedBox;
            Match kids = Regex.Match(node, @"/Kids\s*\[([^\]]*)\]");
            if (Regex.IsMatch(node, @"/Type\s*/Pages\b") && kids.Success)
            {
                foreach (Match kid in Regex.Matches(kids.Groups[1].Value, @"(\d+)\s+\d+\s+R"))
                    AddPages(int.Parse(kid.Groups[1].Value, CultureInfo.InvariantCulture), box, items, layers, depth + 1);
            }
            else if (Regex.IsMatch(node, @"/Type\s*/Page\b") && box != null)
            {
                items.Add(new UnderlayItem((items.Count + 1).ToString(CultureInfo.InvariantCulture), UnitsValue.Inches,
                    new Extents2d(box[0] / 72, box[1] / 72, box[2] / 72, box[3] / 72), layers));
            }
        }

        private static double[] MediaBox(string node)
        {
            Match box = Regex.Match(node, @"/MediaBox\s*\[\s*([-+\d.]+)\s+([-+\d.]+)\s+([-+\d.]+)\s+([-+\d.]+)\s*\]");
            if (!box.Success)
                return null;
            return Enumerable.Range(1, 4).Select(i => double.Parse(box.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>Adds the objects packed in a compressed object stream.</summary>
        private void ReadObjectStream(string body)
        {
            int start = body.IndexOf("stream", StringComparison.Ordinal);
            int end = body.LastIndexOf("endstream", StringComparison.Ordinal);
            Match count = Regex.Match(body, @"/N\s+(\d+)"), first = Regex.Match(body, @"/First\s+(\d+)");
            if (start < 0 || end < start || !count.Success || !first.Success || !Regex.IsMatch(body, "/FlateDecode"))
                return;
            start += 6;
            while (body[start] == '\r' || body[start] == '\n')
                start++;
            byte[] data = Bytes.GetBytes(body.Substring(start + 2, end - start - 2));
            string content;
            using (var inflated = new MemoryStream())
            {
                using (var deflate = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
                    deflate.CopyTo(inflated);
                content = Bytes.GetString(inflated.ToArray());
            }
            int offsetOfFirst = int.Parse(first.Groups[1].Value, CultureInfo.InvariantCulture);
            int[] header = Regex.Matches(content.Substring(0, offsetOfFirst), @"\d+").Cast<Match>()
                .Select(m => int.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
            for (int i = 0; i + 1 < header.Length; i += 2)
            {
                int from = offsetOfFirst + header[i + 1];
                int to = i + 3 < header.Length ? offsetOfFirst + header[i + 3] : content.Length;
                if (!objects.ContainsKey(header[i]))
                    objects[header[i]] = content.Substring(from, to - from);
            }
        }
    }

    /// <summary>
    /// DWF: a package "(DWF V06.00)" followed by a zip; manifest.xml names each plotted sheet (a section of
    /// type ePlot, titled with the sheet's name), whose descriptor gives its paper and whose graphics
    /// streams name its layers.
    /// </summary>
    internal sealed class DwfReader : UnderlayHost
    {
        internal override UnderlayItem[] Read(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            // Only a file that starts with the "(DWF V" header gets past this check. A DWFx
            // package is a zip with no such header, so this stub rejects it as not a DWF file,
            // unlike the host, whose DWF reader also attaches DWFx files.
            if (data.Length < 12 || !Encoding.ASCII.GetString(data, 0, 6).Equals("(DWF V", StringComparison.Ordinal))
                throw NotOfType(fileName, "DWF");
            // The zip's offsets count either from the start of the file or from the end of the header.
            try
            {
                return Read(fileName, new MemoryStream(data));
            }
            catch (InvalidDataException)
            {
                return Read(fileName, new MemoryStream(data, 12, data.Length - 12));
            }
        }

        private static UnderlayItem[] Read(string fileName, Stream zip)
        {
            using (ZipArchive package = new ZipArchive(zip, ZipArchiveMode.Read))
            {
                ZipArchiveEntry manifestEntry = package.Entries.FirstOrDefault(e => e.FullName.Equals("manifest.xml", StringComparison.OrdinalIgnoreCase));
                if (manifestEntry == null)
                    throw NotOfType(fileName, "DWF");
                XDocument manifest;
                using (Stream stream = manifestEntry.Open())
                    manifest = XDocument.Load(stream);
                var items = new List<UnderlayItem>();
                foreach (XElement section in manifest.Descendants().Where(e => e.Name.LocalName == "Section"
                    && ((string)e.Attribute("type") ?? "").EndsWith("ePlot", StringComparison.OrdinalIgnoreCase)))
                {
                    var resources = section.Descendants().Where(e => e.Name.LocalName == "Resource").ToList();
                    XElement paper = resources.Where(r => (string)r.Attribute("role") == "descriptor")
                        .Select(r => Load(package, (string)r.Attribute("href")))
                        .Where(d => d != null).SelectMany(d => d.Descendants()).FirstOrDefault(e => e.Name.LocalName == "Paper");
                    double width = paper == null ? 0 : double.Parse((string)paper.Attribute("width") ?? "0", CultureInfo.InvariantCulture);
                    double height = paper == null ? 0 : double.Parse((string)paper.Attribute("height") ?? "0", CultureInfo.InvariantCulture);
                    var layers = new List<string>();
                    foreach (XElement graphics in resources.Where(r => ((string)r.Attribute("href") ?? "").EndsWith(".w2d", StringComparison.OrdinalIgnoreCase)))
                        foreach (string layer in Layers(package, (string)graphics.Attribute("href")))
                            if (!layers.Contains(layer))
                                layers.Add(layer);
                    items.Add(new UnderlayItem((string)section.Attribute("title") ?? (string)section.Attribute("name"),
                        paper == null ? UnitsValue.Undefined : UnitsNamed((string)paper.Attribute("units")),
                        new Extents2d(0, 0, width, height), layers));
                }
                return items.ToArray();
            }
        }

        private static XDocument Load(ZipArchive package, string path)
        {
            ZipArchiveEntry entry = package.GetEntry(path ?? "");
            if (entry == null)
                return null;
            using (Stream stream = entry.Open())
                return XDocument.Load(stream);
        }

        /// <summary>The layer names that a graphics stream's (Layer number name) opcodes set.</summary>
        private static IEnumerable<string> Layers(ZipArchive package, string path)
        {
            ZipArchiveEntry entry = package.GetEntry(path ?? "");
            if (entry == null)
                yield break;
            string text;
            using (var reader = new StreamReader(entry.Open(), Encoding.GetEncoding(28591)))
                text = reader.ReadToEnd();
            foreach (Match m in Regex.Matches(text, @"\(Layer\s+\d+\s+(?:'([^']*)'|""([^""]*)""|([^\s)]+))"))
                yield return m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value;
        }
    }

    /// <summary>
    /// DGN (V7 design file): one model. The control block (the first element) gives the master and sub-unit
    /// names and ratios; the model's area is the union of its graphic elements' ranges, and its layers are
    /// the levels these elements are on.
    /// </summary>
    internal sealed class DgnReader : UnderlayHost
    {
        internal override UnderlayItem[] Read(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            // This check passes only a V7 design file. A V8 DGN file starts with the signature of
            // a compound document, so this stub reports it as not a DGN file, unlike the host,
            // which attaches V8 files. Every file that passes yields exactly one model, named
            // Default.
            if (data.Length < 1124 || (data[0] & 0x3f) != 8 || data[1] != 9 || data[2] != 0xFE || data[3] != 2)
                throw NotOfType(fileName, "DGN");
            double subPerMaster = Math.Max(1, Int32(data, 1112));
            double uorPerSub = Math.Max(1, Int32(data, 1116));
            UnitsValue master = UnitsNamed(Encoding.ASCII.GetString(data, 1120, 2));
            UnitsValue sub = UnitsNamed(Encoding.ASCII.GetString(data, 1122, 2));
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            var levels = new SortedSet<int>();
            int offset = 0;
            while (offset + 4 <= data.Length && !(data[offset] == 0xFF && data[offset + 1] == 0xFF))
            {
                int type = data[offset + 1] & 0x7f;
                bool deleted = (data[offset + 1] & 0x80) != 0;
                int length = 4 + 2 * (data[offset + 2] | data[offset + 3] << 8);
                if (!deleted && IsGraphic(type) && offset + 28 <= data.Length)
                {
                    levels.Add(data[offset] & 0x3f);
                    minX = Math.Min(minX, Range(data, offset + 4));
                    minY = Math.Min(minY, Range(data, offset + 8));
                    maxX = Math.Max(maxX, Range(data, offset + 16));
                    maxY = Math.Max(maxY, Range(data, offset + 20));
                }
                offset += length;
            }
            double uorPerMaster = uorPerSub * subPerMaster;
            Extents2d extents = levels.Count == 0
                ? new Extents2d(0, 0, 0, 0)
                : new Extents2d(minX / uorPerMaster, minY / uorPerMaster, maxX / uorPerMaster, maxY / uorPerMaster);
            return new UnderlayItem[]
            {
                new DgnUnderlayItem("Default", master, sub, subPerMaster, extents, levels.Select(l => l.ToString(CultureInfo.InvariantCulture)))
            };
        }

        private static bool IsGraphic(int type)
        {
            return new[] { 2, 3, 4, 6, 7, 11, 12, 14, 15, 16, 17 }.Contains(type);
        }

        /// <summary>A 32-bit integer stored as two little-endian words, the high word first.</summary>
        private static int Int32(byte[] data, int offset)
        {
            return data[offset + 2] | data[offset + 3] << 8 | data[offset] << 16 | data[offset + 1] << 24;
        }

        /// <summary>A range coordinate: stored with its sign bit flipped.</summary>
        private static double Range(byte[] data, int offset)
        {
            return unchecked((int)((uint)Int32(data, offset) ^ 0x80000000u));
        }
    }
}
