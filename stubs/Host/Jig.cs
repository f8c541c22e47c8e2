// Stand-in for the CAD host's dragging of a new entity (Autodesk.AutoCAD.EditorInput jigs). The host drags
// the entity with the mouse; the stand-in asks once for the typed value (a point x,y[,z], a distance, an
// angle in degrees or a keyword), hands it to the jig's Sampler and then calls its Update.
using System;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum SamplerStatus
    {
        OK = 0,
        NoChange = 1,
        Cancel = 2
    }

    public class JigPromptPointOptions : PromptPointOptions
    {
        public JigPromptPointOptions(string message)
            : base(message)
        {
        }
    }

    public class JigPromptDistanceOptions : PromptOptions
    {
        public JigPromptDistanceOptions(string message)
            : base(message)
        {
        }

        public double DefaultValue { get; set; }
    }

    /// <summary>An angle prompt; the answer is typed in degrees, the values are in radians.</summary>
    public class JigPromptAngleOptions : PromptOptions
    {
        public JigPromptAngleOptions(string message)
            : base(message)
        {
        }

        public double DefaultValue { get; set; }
    }

    /// <summary>The input the jig asks for during one drag.</summary>
    public sealed class JigPrompts
    {
        private readonly Editor editor;

        internal JigPrompts(Editor editor)
        {
            this.editor = editor;
        }

        internal PromptResult LastResult { get; private set; }

        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            PromptPointResult result = editor.GetPoint(options);
            LastResult = result;
            return result;
        }

        /// <summary>A positive number or a keyword; empty is None.</summary>
        public PromptDoubleResult AcquireDistance(JigPromptDistanceOptions options)
        {
            return Acquire(options, Number(options.DefaultValue), 1.0, false);
        }

        /// <summary>An angle in degrees (returned in radians) or a keyword; empty is None.</summary>
        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
        {
            return Acquire(options, Number(options.DefaultValue * 180.0 / Math.PI), Math.PI / 180.0, true);
        }

        private PromptDoubleResult Acquire(PromptOptions options, string defaultText, double factor, bool allowNegative)
        {
            PromptDoubleResult result = null;
            while (result == null)
            {
                string answer = Editor.ReadAnswer(options.Text(defaultText));
                double value;
                string keyword = string.IsNullOrEmpty(answer) ? null : options.Keywords.Match(answer);
                if (answer == null)
                    result = new PromptDoubleResult(PromptStatus.Cancel, 0, null);
                else if (answer.Length == 0)
                    result = new PromptDoubleResult(PromptStatus.None, 0, null);
                else if (keyword != null)
                    result = new PromptDoubleResult(PromptStatus.Keyword, 0, keyword);
                else if (double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && (allowNegative || value > 0))
                    result = new PromptDoubleResult(PromptStatus.OK, value * factor, null);
                else
                    editor.WriteMessage(allowNegative ? "Requires a number or option keyword.\n" : "Requires a positive number or option keyword.\n");
            }
            LastResult = result;
            return result;
        }

        private static string Number(double value)
        {
            return value.ToString("0.####", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The base of a jig that places one new entity.</summary>
    public abstract class EntityJig
    {
        protected EntityJig(Entity entity)
        {
            Entity = entity;
        }

        public Entity Entity { get; private set; }

        protected abstract SamplerStatus Sampler(JigPrompts prompts);

        protected abstract bool Update();

        internal PromptResult Drag(Editor editor)
        {
            var prompts = new JigPrompts(editor);
            SamplerStatus status = Sampler(prompts);
            if (status == SamplerStatus.OK)
                Update();
            if (prompts.LastResult != null)
                return prompts.LastResult;
            return new PromptResult(status == SamplerStatus.Cancel ? PromptStatus.Cancel : PromptStatus.OK, null);
        }
    }

    public sealed partial class Editor
    {
        /// <summary>Lets the user place the jig's entity: one typed answer, then the jig updates it.</summary>
        public PromptResult Drag(EntityJig jig)
        {
            return jig.Drag(this);
        }
    }
}
