/*
 * Asks the user for a clip rectangle and writes it to the given underlay reference inside one
 * transaction. The first prompt also takes the Off keyword, which leaves the boundary null so the
 * transaction turns clipping off instead; cancelling either prompt ends the command before the
 * reference is opened.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Underlay
{
    /// <summary>
    /// Clips one underlay reference to a rectangle given by two corners, or turns its clipping off.
    /// </summary>
    internal class ClipCmd
    {
        public void Execute(ObjectId underlayId, string displayName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            PromptPointOptions firstOptions = new PromptPointOptions(
                "\nSpecify first corner of " + displayName + " clip boundary or [Off]");
            firstOptions.Keywords.Add("Off");
            PromptPointResult first = ed.GetPoint(firstOptions);
            if (first.Status != PromptStatus.OK && first.Status != PromptStatus.Keyword)
                return;

            Point2d[] boundary = null;
            if (first.Status == PromptStatus.OK)
            {
                PromptPointResult second = ed.GetPoint(new PromptPointOptions("\nSpecify opposite corner"));
                if (second.Status != PromptStatus.OK)
                    return;
                // The corners may be picked in any order; min and max sort them, so (5,1) and
                // (2,4) give x from 2 to 5 and y from 1 to 4.
                double minX = Math.Min(first.Value.X, second.Value.X), maxX = Math.Max(first.Value.X, second.Value.X);
                double minY = Math.Min(first.Value.Y, second.Value.Y), maxY = Math.Max(first.Value.Y, second.Value.Y);
                // Corners sharing an x or a y would make a zero-width or zero-height rectangle, so
                // they are refused here.
                if (minX == maxX || minY == maxY)
                {
                    ed.WriteMessage("\nThe clip boundary must enclose an area.\n");
                    return;
                }
                // Corners run counterclockwise from the lower left, and only X and Y of the picked
                // points are kept.
                boundary = new Point2d[] {
                    new Point2d(minX, minY), new Point2d(maxX, minY), new Point2d(maxX, maxY), new Point2d(minX, maxY) };
            }

            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                UnderlayReference reference = (UnderlayReference)trans.GetObject(underlayId, OpenMode.ForWrite);
                // A null boundary here means the Off keyword was chosen.
                if (boundary != null)
                    reference.SetClipBoundary(boundary);
                else
                    reference.IsClipped = false;
                trans.Commit();
            }
        }
    }
}
