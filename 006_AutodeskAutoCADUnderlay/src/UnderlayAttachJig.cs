using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Underlay
{
    /// <summary>
    /// Places a new underlay reference: on each drag it asks for the value named by PromptType (the
    /// insertion point, the scale factor or the rotation) and moves the reference to it. The scale
    /// prompt's Unit keyword changes the drawing's units and returns Keyword, so the caller shows the
    /// converted size and asks again.
    /// </summary>
    internal class UnderlayAttachJig : EntityJig
    {
        private Point3d m_insertionPoint;
        private Scale3d m_scaleFactor;
        private double m_rotationFactor;
        private Scale3d m_defaultScale;
        private PromptTypeOptions m_promptType = PromptTypeOptions.InsertionPoint;

        public UnderlayAttachJig(UnderlayReference entity, Scale3d defaultScale, double defaultRotation)
            : base(entity)
        {
            m_scaleFactor = defaultScale;
            m_defaultScale = defaultScale;
            m_rotationFactor = defaultRotation;
        }

        public Point3d InsertionPoint
        {
            get { return m_insertionPoint; }
            set { m_insertionPoint = value; }
        }

        public Scale3d ScaleFactor
        {
            get { return m_scaleFactor; }
            set { m_scaleFactor = value; }
        }

        // In radians.
        public double RotationFactor
        {
            get { return m_rotationFactor; }
            set { m_rotationFactor = value; }
        }

        public PromptTypeOptions PromptType
        {
            set { m_promptType = value; }
        }

        // The scale proposed at the scale prompt.
        public Scale3d DefaultScale
        {
            set { m_defaultScale = value; }
        }

        // The factor from the item's units to the drawing's units; the default scale shows the item at its
        // true size.
        public double UnitsConversionFactor { get; set; }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            switch (m_promptType)
            {
                case PromptTypeOptions.InsertionPoint:
                    {
                        PromptPointResult result = prompts.AcquirePoint(new JigPromptPointOptions("\nSpecify insertion point"));
                        if (result.Status != PromptStatus.OK)
                            return result.Status == PromptStatus.Cancel ? SamplerStatus.Cancel : SamplerStatus.NoChange;
                        m_insertionPoint = result.Value;
                        return SamplerStatus.OK;
                    }
                case PromptTypeOptions.ScaleFactor:
                    {
                        JigPromptDistanceOptions options = new JigPromptDistanceOptions("\nSpecify scale factor or [Unit]");
                        options.Keywords.Add("Unit");
                        options.DefaultValue = m_defaultScale.X;
                        PromptDoubleResult result = prompts.AcquireDistance(options);
                        if (result.Status == PromptStatus.Keyword)
                            return PromptDrawingUnits() ? SamplerStatus.NoChange : SamplerStatus.Cancel;
                        if (result.Status == PromptStatus.None)
                            m_scaleFactor = m_defaultScale;
                        else if (result.Status == PromptStatus.OK)
                            m_scaleFactor = new Scale3d(result.Value);
                        else
                            return SamplerStatus.Cancel;
                        return SamplerStatus.OK;
                    }
                default:
                    {
                        JigPromptAngleOptions options = new JigPromptAngleOptions("\nSpecify rotation angle");
                        options.DefaultValue = m_rotationFactor;
                        PromptDoubleResult result = prompts.AcquireAngle(options);
                        if (result.Status == PromptStatus.OK)
                            m_rotationFactor = result.Value;
                        else if (result.Status != PromptStatus.None)
                            return SamplerStatus.Cancel;
                        return SamplerStatus.OK;
                    }
            }
        }

        protected override bool Update()
        {
            UnderlayReference reference = (UnderlayReference)Entity;
            reference.Position = m_insertionPoint;
            reference.ScaleFactors = m_scaleFactor;
            reference.Rotation = m_rotationFactor;
            return true;
        }

        // Asks for the drawing's units; the caller then converts the item's size with the new factor.
        private bool PromptDrawingUnits()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptKeywordOptions options = new PromptKeywordOptions("\nSpecify drawing units",
                string.Join(" ", Enum.GetNames(typeof(UnitsValue))));
            options.Keywords.Default = db.Insunits.ToString();
            PromptResult result = ed.GetKeywords(options);
            if (result.Status != PromptStatus.OK)
                return false;
            db.Insunits = (UnitsValue)Enum.Parse(typeof(UnitsValue), result.StringResult);
            return true;
        }
    }
}
