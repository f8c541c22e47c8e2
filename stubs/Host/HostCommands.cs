// Stand-in for the CAD host's own command that the plug-ins' jobs need: SELECT picks objects before a
// command (the pick-first set that commands flagged UsePickSet find with Editor.SelectImplied).
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Internal
{
    public static class HostCommands
    {
        [CommandMethod("ACAD_MAIN", "SELECT", CommandFlags.Modal)]
        public static void Select()
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult result = editor.GetSelection(new PromptSelectionOptions());
            if (result.Status == PromptStatus.OK)
                editor.SetImpliedSelection(result.Value.GetObjectIds());
        }
    }
}
