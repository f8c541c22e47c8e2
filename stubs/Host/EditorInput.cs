// Stand-in for the CAD host's command-line editor (Autodesk.AutoCAD.EditorInput): each prompt writes its
// message to standard output and reads its answer as one line of standard input. An empty line takes the
// default; a line "*cancel*" or the end of input cancels. Entities are picked by typing their handles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        None = 5000,
        Modeless = 5027,
        Other = -5999,
        OK = 5100,
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001
    }

    public partial class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; private set; }
        public string StringResult { get; private set; }
    }

    public class PromptFileNameResult : PromptResult
    {
        internal PromptFileNameResult(PromptStatus status, string fileName)
            : base(status, fileName)
        {
        }
    }

    public class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus status, int value, string keyword)
            : base(status, keyword)
        {
            Value = value;
        }

        public int Value { get; private set; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value, string keyword)
            : base(status, keyword)
        {
            Value = value;
        }

        public double Value { get; private set; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value, string keyword)
            : base(status, keyword)
        {
            Value = value;
        }

        public Point3d Value { get; private set; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId objectId)
            : base(status, null)
        {
            ObjectId = objectId;
        }

        public ObjectId ObjectId { get; private set; }
    }

    public class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
            : base(status, null)
        {
            Value = value;
        }

        public SelectionSet Value { get; private set; }
    }

    public sealed class SelectionSet
    {
        private readonly ObjectId[] ids;

        internal SelectionSet(ObjectId[] ids)
        {
            this.ids = ids;
        }

        public ObjectId[] GetObjectIds()
        {
            return (ObjectId[])ids.Clone();
        }
    }

    public sealed class SelectionFilter
    {
        private readonly TypedValue[] values;

        public SelectionFilter(TypedValue[] value)
        {
            values = value;
        }

        /// <summary>True when the object's DXF name matches every DxfCode.Start pattern of the filter.</summary>
        internal bool Accepts(DBObject value)
        {
            // This stub uses only the DxfCode.Start entries and ignores every other type code,
            // unlike AutoCAD, which applies each group code of the filter, including layer values
            // and logical operators.
            return values.Where(v => v.TypeCode == (int)DxfCode.Start)
                .All(v => Utils.WcMatch(RXObject.GetClass(value.GetType()).DxfName, Convert.ToString(v.Value, CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>The keywords of a prompt, by their global names; an answer may abbreviate one.</summary>
    public sealed class KeywordCollection
    {
        private readonly List<string> names = new List<string>();

        public string Default { get; set; }

        public void Add(string globalName)
        {
            names.Add(globalName);
        }

        internal string Match(string answer)
        {
            string exact = names.FirstOrDefault(n => string.Equals(n, answer, StringComparison.OrdinalIgnoreCase));
            if (exact != null)
                return exact;
            var matches = names.Where(n => n.StartsWith(answer, StringComparison.OrdinalIgnoreCase)).ToList();
            return matches.Count == 1 ? matches[0] : null;
        }

        internal string Display()
        {
            return names.Count == 0 ? "" : " [" + string.Join("/", names) + "]";
        }
    }

    public abstract class PromptOptions
    {
        private readonly KeywordCollection keywords = new KeywordCollection();

        protected PromptOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public KeywordCollection Keywords
        {
            get { return keywords; }
        }

        /// <summary>The prompt as written: the message, the keywords, the default and a colon.</summary>
        internal string Text(string defaultValue)
        {
            string message = (Message ?? "").TrimEnd(' ', ':');
            if (message.IndexOf('[') < 0)
                message += keywords.Display();
            if (!string.IsNullOrEmpty(defaultValue))
                message += " <" + defaultValue + ">";
            return message + ": ";
        }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message)
            : base(message)
        {
        }

        public bool AllowSpaces { get; set; }
        public string DefaultValue { get; set; }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message, string globalKeywords)
            : base(message)
        {
            foreach (string keyword in globalKeywords.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                Keywords.Add(keyword);
        }
    }

    public class PromptIntegerOptions : PromptOptions
    {
        private int lowerLimit = int.MinValue;
        private int upperLimit = int.MaxValue;

        public PromptIntegerOptions(string message)
            : base(message)
        {
            AllowNegative = true;
            AllowZero = true;
        }

        public int DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public bool AllowNegative { get; set; }
        public bool AllowZero { get; set; }

        public int LowerLimit
        {
            get { return lowerLimit; }
            set { lowerLimit = value; }
        }

        public int UpperLimit
        {
            get { return upperLimit; }
            set { upperLimit = value; }
        }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message)
            : base(message)
        {
        }
    }

    public class PromptOpenFileOptions : PromptOptions
    {
        public PromptOpenFileOptions(string message)
            : base(message)
        {
        }

        public string DialogName { get; set; }
        public string DialogCaption { get; set; }
        public string Filter { get; set; }
        public bool PreferCommandLine { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        public PromptEntityOptions(string message)
            : base(message)
        {
        }

        /// <summary>
        /// This stub never reads this option because it has no layers; in AutoCAD, an entity on a
        /// locked layer is refused unless this option is true.
        /// </summary>
        public bool AllowObjectOnLockedLayer { get; set; }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
        public bool SingleOnly { get; set; }
        /// <summary>
        /// This stub ignores this option because it has no layers, unlike AutoCAD, which leaves out
        /// objects on locked layers when it is set.
        /// </summary>
        public bool RejectObjectsOnLockedLayers { get; set; }
    }

    public sealed partial class Editor
    {
        public const string CancelAnswer = "*cancel*";

        private readonly Document document;
        private ObjectId[] impliedSelection = new ObjectId[0];

        internal Editor(Document document)
        {
            this.document = document;
        }

        /// <summary>Writes the prompt and reads one answer; null when the user cancels.</summary>
        internal static string ReadAnswer(string message)
        {
            Console.Write(message);
            string line = Console.In.ReadLine();
            if (line == null || line.Trim() == CancelAnswer)
            {
                Console.WriteLine(CancelAnswer);
                return null;
            }
            Console.WriteLine(line);
            return line.Trim();
        }

        public PromptResult GetString(string message)
        {
            string answer = ReadAnswer(message);
            if (answer == null)
                return new PromptResult(PromptStatus.Cancel, null);
            return new PromptResult(PromptStatus.OK, answer);
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            string answer = ReadAnswer(options.Text(options.DefaultValue));
            if (answer == null)
                return new PromptResult(PromptStatus.Cancel, null);
            if (answer.Length == 0)
                return new PromptResult(PromptStatus.OK, options.DefaultValue ?? "");
            if (!options.AllowSpaces && answer.IndexOf(' ') > 0)
                answer = answer.Substring(0, answer.IndexOf(' '));
            return new PromptResult(PromptStatus.OK, answer);
        }

        /// <summary>Asks for one of the keywords; empty takes the default keyword, or is None without one.</summary>
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                string answer = ReadAnswer(options.Text(options.Keywords.Default));
                if (answer == null)
                    return new PromptResult(PromptStatus.Cancel, null);
                if (answer.Length == 0)
                    return options.Keywords.Default != null
                        ? new PromptResult(PromptStatus.OK, options.Keywords.Default)
                        : new PromptResult(PromptStatus.None, "");
                string keyword = options.Keywords.Match(answer);
                if (keyword != null)
                    return new PromptResult(PromptStatus.OK, keyword);
                WriteMessage("Invalid option keyword.\n");
            }
        }

        /// <summary>Asks for an integer within the options' limits; empty takes the default where one is used.</summary>
        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            while (true)
            {
                string answer = ReadAnswer(options.Text(options.UseDefaultValue ? options.DefaultValue.ToString(CultureInfo.InvariantCulture) : null));
                int value;
                if (answer == null)
                    return new PromptIntegerResult(PromptStatus.Cancel, 0, null);
                if (answer.Length == 0)
                    return options.UseDefaultValue
                        ? new PromptIntegerResult(PromptStatus.OK, options.DefaultValue, null)
                        : new PromptIntegerResult(PromptStatus.None, 0, null);
                string keyword = options.Keywords.Match(answer);
                if (keyword != null)
                    return new PromptIntegerResult(PromptStatus.Keyword, 0, keyword);
                if (!int.TryParse(answer, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    WriteMessage("Requires an integer value.\n");
                else if (!options.AllowNegative && value < 0)
                    WriteMessage("Value must be positive.\n");
                else if (!options.AllowZero && value == 0)
                    WriteMessage("Value must be nonzero.\n");
                else if (value < options.LowerLimit || value > options.UpperLimit)
                    WriteMessage("Requires an integer between " + options.LowerLimit + " and " + options.UpperLimit + ".\n");
                else
                    return new PromptIntegerResult(PromptStatus.OK, value, null);
            }
        }

        /// <summary>Asks for a point typed as x,y[,z] or a keyword; empty is None.</summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                string answer = ReadAnswer(options.Text(null));
                Point3d point;
                if (answer == null)
                    return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin, null);
                if (answer.Length == 0)
                    return new PromptPointResult(PromptStatus.None, Point3d.Origin, null);
                string keyword = options.Keywords.Match(answer);
                if (keyword != null)
                    return new PromptPointResult(PromptStatus.Keyword, Point3d.Origin, keyword);
                if (TryParsePoint(answer, out point))
                    return new PromptPointResult(PromptStatus.OK, point, null);
                WriteMessage("Point or option keyword required.\n");
            }
        }

        /// <summary>Asks for a file name (quotes around it are dropped); empty is None.</summary>
        public PromptFileNameResult GetFileNameForOpen(PromptOpenFileOptions options)
        {
            // This stub ignores the dialog name, caption, filter and PreferCommandLine and always
            // reads the name from the command line, unlike AutoCAD, which shows a file dialog
            // unless the command line is preferred or FILEDIA is 0.
            string answer = ReadAnswer(options.Text(null));
            if (answer == null)
                return new PromptFileNameResult(PromptStatus.Cancel, null);
            answer = answer.Trim('"');
            return new PromptFileNameResult(answer.Length == 0 ? PromptStatus.None : PromptStatus.OK, answer);
        }

        /// <summary>Asks for one entity of the drawing by its handle; empty is None.</summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string answer = ReadAnswer(options.Text(null));
                if (answer == null)
                    return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null);
                if (answer.Length == 0)
                    return new PromptEntityResult(PromptStatus.None, ObjectId.Null);
                ObjectId id = FindEntity(answer);
                if (!id.IsNull)
                {
                    // In this stub, the picked entity becomes the set that SelectImplied returns;
                    // in AutoCAD, a GetEntity prompt does not fill the pick-first set.
                    impliedSelection = new[] { id };
                    return new PromptEntityResult(PromptStatus.OK, id);
                }
            }
        }

        /// <summary>
        /// Asks for entities by their handles, on one line; those the filter refuses are left out. Error
        /// when none is selected.
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            string answer = ReadAnswer((options.MessageForAdding ?? "Select objects").TrimEnd(' ', ':') + ": ");
            if (answer == null)
                return new PromptSelectionResult(PromptStatus.Cancel, null);
            var ids = new List<ObjectId>();
            int refused = 0;
            foreach (string handle in answer.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ObjectId id = FindEntity(handle);
                if (id.IsNull || ids.Contains(id))
                    continue;
                if (!filter.Accepts(document.Database.GetObject(id)))
                    refused++;
                else
                    ids.Add(id);
                if (options.SingleOnly && ids.Count == 1)
                    break;
            }
            WriteMessage(ids.Count + " found" + (refused > 0 ? ", " + refused + " were filtered out" : "") + "\n");
            if (ids.Count == 0)
                return new PromptSelectionResult(PromptStatus.Error, null);
            impliedSelection = ids.ToArray();
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(impliedSelection));
        }

        /// <summary>The pick-first set: the objects of the last selection.</summary>
        public PromptSelectionResult SelectImplied()
        {
            // In this stub, this set comes from the last GetEntity or GetSelection of this editor;
            // in AutoCAD, the pick-first set holds the objects that were selected before the
            // command started.
            if (impliedSelection.Length == 0)
                return new PromptSelectionResult(PromptStatus.Error, null);
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(impliedSelection));
        }

        public void WriteMessage(string message)
        {
            Console.Write(message);
        }

        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Write(message, parameter);
        }

        /// <summary>The entity whose handle is typed; Null (with a message) when there is none.</summary>
        private ObjectId FindEntity(string handle)
        {
            ObjectId id;
            if (document.Database.TryGetObjectId(handle, out id) && document.Database.GetObject(id) is Entity)
                return id;
            WriteMessage("No entity has the handle " + handle + ".\n");
            return ObjectId.Null;
        }

        internal static bool TryParsePoint(string text, out Point3d point)
        {
            string[] parts = text.Split(',');
            var values = new double[3];
            point = Point3d.Origin;
            if (parts.Length < 2 || parts.Length > 3)
                return false;
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return false;
            point = new Point3d(values[0], values[1], values[2]);
            return true;
        }
    }
}
