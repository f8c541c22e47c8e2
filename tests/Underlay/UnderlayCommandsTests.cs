/*
 * Tests the underlay commands: attaching DWF, PDF and DGN files through a dialog or the command
 * line, then clipping, adjusting and switching the layers of the references. Each test starts with
 * NewDrawing, which gives the folder that holds plan.dwf, details.pdf and site.dgn. It passes the
 * prompt answers to Run as newline-separated lines, consumed in the order the command asks, and
 * gives an action that drives any dialog. It then checks the written output, the references in the
 * drawing and the stored definition keys. An empty line takes the offered default, as the <FADE>
 * and <60> checks show.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Underlay;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using static Tests.Underlay.UnderlaySession;

namespace Tests.Underlay
{
    public class UnderlayCommandsTests
    {
        // Picks the item in the attach dialog, asks for every value on screen and presses OK.
        private static Action<Form> ChooseItem(string item)
        {
            return dialog =>
            {
                Control<ListBox>(dialog, "itemList").SelectedItem = item;
                // With all three on-screen boxes checked, the command reads insertion point, scale
                // and rotation from the answers once OK is pressed, so every answer string that
                // uses ChooseItem carries those three lines after the file path.
                foreach (string box in new[] { "insertionOnScreen", "scaleOnScreen", "rotationOnScreen" })
                    Control<CheckBox>(dialog, box).Checked = true;
                Click(dialog, "okButton");
            };
        }

        private static ObjectId AttachFromCommandLine(Action command, string lines)
        {
            // Each call attaches exactly one reference, so the last UnderlayReference in the
            // drawing is taken to be the one just added.
            Run(command, lines);
            return Entities<UnderlayReference>().Last().ObjectId;
        }

        [Fact]
        public void DialogAttachPlacesOneReferenceOfTheChosenSheet()
        {
            string folder = NewDrawing();

            // The answers are the file path, insertion point 10,20, an empty line for the default
            // scale, and rotation 30, which the check below reads back as π/6 radians to nine
            // digits.
            string output = Run(Commands.DwfAttach, Path.Combine(folder, "plan.dwf") + "\n10,20\n\n30\n", ChooseItem("First Floor"));

            DwfReference reference = Entities<DwfReference>().Single();
            // The key joins the file's base name and the chosen item with a dash: "plan" and
            // "First Floor" give "plan-First Floor".
            Assert.Equal(new[] { "plan-First Floor" }, DefinitionKeys(typeof(DwfDefinition)));
            Assert.Equal("First Floor", Open<DwfDefinition>(reference.DefinitionId).UnderlayItem.Name);
            Assert.Equal(10, reference.Position.X);
            Assert.Equal(20, reference.Position.Y);
            Assert.Equal(Math.PI / 6, reference.Rotation, 9);
            Assert.Contains("Underlay size: 420.0000 x 297.0000 Millimeters", output);
            Assert.Contains("Added DwfReference", output);
        }

        [Fact]
        public void CancelAfterTheDialogRollsBackTheStoredDefinition()
        {
            string folder = NewDrawing();

            // The dialog has already chosen item 2 when "*cancel*" answers the insertion prompt,
            // so the test shows that no reference and no stored definition remain.
            Run(Commands.PdfAttach, Path.Combine(folder, "details.pdf") + "\n*cancel*\n", ChooseItem("2"));

            Assert.Empty(Entities<UnderlayReference>());
            Assert.Empty(DefinitionKeys(typeof(PdfDefinition)));
        }

        [Fact]
        public void AttachFromCodeReturnsTheNewReference()
        {
            string folder = NewDrawing();
            PromptAttachResult result = null;

            // Rotation 0 and scale 2 are given after insertion 0,0; the lambda keeps the result so
            // its status and id can be checked.
            Run(() => result = Commands.AttachDgn(Path.Combine(folder, "site.dgn")), "0,0\n2\n0\n", ChooseItem("Default"));

            Assert.Equal(PromptStatus.OK, result.Status);
            Assert.IsType<DgnReference>(Open<DBObject>(result.UnderlayId));
            Assert.Equal(2, Open<DgnReference>(result.UnderlayId).ScaleFactors.X);
        }

        [Fact]
        public void CommandLineAttachListsTheModelsAndUsesTheChosenUnits()
        {
            string folder = NewDrawing();
            // The answer "SITE" is a bare name, so the file is looked up in this folder.
            Directory.SetCurrentDirectory(folder);

            // "?" and then "*" list every model, "Default" picks the model, "Sub" answers the
            // units prompt, and the last three lines place the reference at 0,0 with the default
            // scale and rotation.
            string output = Run(Commands.DgnAttachCmdLine, "SITE\n?\n*\nDefault\nSub\n0,0\n\n\n");

            // Carriage returns are removed so the check holds whatever line ending the output
            // uses.
            Assert.Contains("\nDefault\n", output.Replace("\r", ""));
            Assert.Contains("Underlay size: 50000.0000 x 30000.0000 Millimeters", output);
            Assert.Equal(new[] { "site-Default" }, DefinitionKeys(typeof(DgnDefinition)));
            Assert.Single(Entities<DgnReference>());
        }

        [Fact]
        public void CommandLineAttachReusesADefinitionAndRenamesTheKeyOfAnotherFileOfTheSameName()
        {
            string folder = NewDrawing();
            string other = Directory.CreateDirectory(Path.Combine(folder, "other")).FullName;
            File.Copy(Path.Combine(folder, "details.pdf"), Path.Combine(other, "details.pdf"));
            string place = "0,0\n\n\n";

            // The first two runs name the same file, once without its extension, so the second
            // reuses the definition "details-2".
            Run(Commands.PdfAttachCmdLine, Path.Combine(folder, "details") + "\n2\n" + place);
            Run(Commands.PdfAttachCmdLine, Path.Combine(folder, "details.pdf") + "\n2\n" + place);
            // Item "3" is refused, then "2" is accepted; the file in the other folder has the same
            // base name, so its key gains "_1".
            string output = Run(Commands.PdfAttachCmdLine, Path.Combine(other, "details.pdf") + "\n3\n2\n" + place);

            Assert.Contains("\"3\" is not an item of", output);
            Assert.Equal(new[] { "details-2", "details_1-2" }, DefinitionKeys(typeof(PdfDefinition)));
            var references = Entities<PdfReference>();
            Assert.Equal(3, references.Count);
            Assert.Equal(references[0].DefinitionId, references[1].DefinitionId);
            Assert.NotEqual(references[0].DefinitionId, references[2].DefinitionId);
        }

        [Fact]
        public void CommandLineAttachRefusesAFileOfAnotherType()
        {
            string folder = NewDrawing();

            // A PDF handed to the DGN command fails to open, so nothing is stored; the cancel ends
            // the prompt that follows.
            string output = Run(Commands.DgnAttachCmdLine, Path.Combine(folder, "details.pdf") + "\n*cancel*\n");

            Assert.Contains("Unable to open the DGN underlay", output);
            Assert.Empty(DefinitionKeys(typeof(DgnDefinition)));
        }

        [Fact]
        public void ClipRefusesAnotherUnderlayTypeThenClipsTheDwf()
        {
            string folder = NewDrawing();
            // The empty line after the path accepts the default item, and the other lines place
            // the reference at 0,0 with the default scale and rotation.
            ObjectId pdf = AttachFromCommandLine(Commands.PdfAttachCmdLine, Path.Combine(folder, "details.pdf") + "\n\n0,0\n\n\n");
            ObjectId dwf = AttachFromCommandLine(Commands.DwfAttachCmdLine, Path.Combine(folder, "plan.dwf") + "\n\n0,0\n\n\n");

            // The PDF handle is refused and the DWF handle accepted; the corners 300,200 and 10,10
            // give a boundary whose minimum X is 10 and maximum Y is 200, whatever order the
            // corners are picked in.
            string output = Run(Commands.DwfClip, pdf.Handle + "\n" + dwf.Handle + "\n300,200\n10,10\n");

            Assert.Contains("The object selected is not a DWF underlay.", output);
            DwfReference clipped = Open<DwfReference>(dwf);
            Assert.True(clipped.IsClipped);
            Assert.Equal(10, clipped.GetClipBoundary().Min(p => p.X));
            Assert.Equal(200, clipped.GetClipBoundary().Max(p => p.Y));
            Assert.False(Open<PdfReference>(pdf).IsClipped);
        }

        [Fact]
        public void TheLastSelectionIsUsedOnlyWhenItIsOneUnderlayOfTheExactType()
        {
            string folder = NewDrawing();
            string attach = Path.Combine(folder, "details.pdf") + "\n\n0,0\n\n\n";
            ObjectId pdf = AttachFromCommandLine(Commands.PdfAttachCmdLine, attach);
            ObjectId second = AttachFromCommandLine(Commands.PdfAttachCmdLine, attach);

            // Selecting the PDF here leaves it as the last selection for the runs that follow.
            Run(Commands.PdfClip, pdf.Handle + "\noff\n");
            // Without a handle the clip takes that last selection, so no selection prompt is
            // written.
            string implied = Run(Commands.PdfClip, "off\n");
            // The last selection is a PDF, so the DWF command refuses it instead of using it.
            string otherType = Run(Commands.DwfClip, "*cancel*\n");
            // Selecting two references replaces the last selection with a set of two, which the
            // next PdfClip refuses.
            Run(Commands.PdfAdjustCmdLine, pdf.Handle + " " + second.Handle + "\n*cancel*\n");
            string twice = Run(Commands.PdfClip, "*cancel*\n");

            Assert.DoesNotContain("Select PDF underlay to clip", implied);
            Assert.Contains("The object selected is not a DWF underlay.", otherType);
            Assert.Contains("Only one underlay can be selected.", twice);
        }

        [Fact]
        public void AdjustChangesEverySelectedReferenceWithinTheLimitsAndKeepsTheValuesAsDefaults()
        {
            string folder = NewDrawing();
            string attach = Path.Combine(folder, "details.pdf") + "\n\n0,0\n\n\n";
            ObjectId first = AttachFromCommandLine(Commands.PdfAttachCmdLine, attach);
            ObjectId second = AttachFromCommandLine(Commands.PdfAttachCmdLine, attach);
            ObjectId dwf = AttachFromCommandLine(Commands.DwfAttachCmdLine, Path.Combine(folder, "plan.dwf") + "\n\n0,0\n\n\n");
            string all = first.Handle + " " + second.Handle + " " + dwf.Handle + "\n";

            // The DWF among the three handles is filtered out and is left with its default
            // contrast and monochrome setting. The contrast 150 lies outside 20 to 100 and is
            // refused, and 70 is then accepted.
            string output = Run(Commands.PdfAdjustCmdLine, all + "CONTRAST\n150\n70\n");
            Run(Commands.PdfAdjustCmdLine, all + "FADE\n60\n");
            // The two empty lines take the previous option and value, shown as <FADE> and <60>.
            string again = Run(Commands.PdfAdjustCmdLine, first.Handle + "\n\n\n");
            Run(Commands.PdfAdjustCmdLine, all + "MONOCHROME\nYES\n");

            Assert.Contains("2 found, 1 were filtered out", output);
            Assert.Contains("Requires an integer between 20 and 100.", output);
            Assert.Contains("<FADE>", again);
            Assert.Contains("<60>", again);
            foreach (ObjectId id in new[] { first, second })
            {
                Assert.Equal(70, Open<PdfReference>(id).Contrast);
                Assert.Equal(60, Open<PdfReference>(id).Fade);
                Assert.True(Open<PdfReference>(id).Monochrome);
            }
            Assert.Equal(UnderlayReference.DefaultContrast, Open<DwfReference>(dwf).Contrast);
            Assert.False(Open<DwfReference>(dwf).Monochrome);
        }

        [Fact]
        public void LayersDialogTurnsTheUncheckedLayersOff()
        {
            string folder = NewDrawing();
            ObjectId dwf = AttachFromCommandLine(Commands.DwfAttachCmdLine, Path.Combine(folder, "plan.dwf") + "\n\n0,0\n\n\n");

            // Only "Doors" is unchecked, so the check below expects every other layer to stay on
            // and the layers to keep their order.
            Run(Commands.DwfLayers, dwf.Handle + "\n", dialog =>
            {
                CheckedListBox layers = Control<CheckedListBox>(dialog, "layerList");
                layers.SetItemChecked(layers.Items.IndexOf("Doors"), false);
                Click(dialog, "okButton");
            });

            UnderlayLayer[] result = Open<DwfReference>(dwf).GetUnderlayLayers();
            Assert.Equal(new[] { "Walls", "Doors", "Furniture" }, result.Select(l => l.Name).ToArray());
            Assert.Equal(new[] { "Doors" }, result.Where(l => !l.IsOn).Select(l => l.Name).ToArray());
        }
    }
}
