/*
 * Lets the user switch an underlay reference's layers on or off in a modal Windows Forms dialog.
 * Execute opens the reference for write, reads its layer array and hands it to the nested dialog,
 * which lists one check box per layer in the same order. Only after OK are the check states copied
 * back by index, written with SetUnderlayLayers and committed. A reference with no layers, or a
 * dialog closed any other way, returns before Commit, so the transaction ends without saving.
 */
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Underlay
{
    /// <summary>
    /// Shows the layers of one underlay reference with on/off check boxes; OK applies them to the
    /// reference.
    /// </summary>
    internal class LayersCmd
    {
        public void Execute(ObjectId underlayId, string displayName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                UnderlayReference reference = (UnderlayReference)trans.GetObject(underlayId, OpenMode.ForWrite);
                UnderlayLayer[] layers = reference.GetUnderlayLayers();
                if (layers.Length == 0)
                {
                    doc.Editor.WriteMessage("\nThe " + displayName + " underlay has no layers.\n");
                    return;
                }
                using (LayersDialog dialog = new LayersDialog(displayName, layers))
                {
                    if (Application.ShowModalDialog(dialog) != DialogResult.OK)
                        return;
                    // Item i of the list is layer i because the dialog added the items in array
                    // order; this index match keeps each check with its layer.
                    for (int i = 0; i < layers.Length; i++)
                    {
                        layers[i].IsOn = dialog.LayerList.GetItemChecked(i);
                    }
                }
                // The edited array is written back to the reference here, inside the same
                // transaction that read it.
                reference.SetUnderlayLayers(layers);
                trans.Commit();
            }
        }

        private sealed class LayersDialog : Form
        {
            /// <summary>
            /// Public so Execute can read the check states after the dialog has closed.
            /// </summary>
            public readonly CheckedListBox LayerList = new CheckedListBox();

            public LayersDialog(string displayName, UnderlayLayer[] layers)
            {
                Button okButton = new Button();
                Button cancelButton = new Button();
                Text = displayName + " Layers";
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterScreen;
                MaximizeBox = false;
                MinimizeBox = false;
                ShowInTaskbar = false;
                ClientSize = new Size(300, 290);

                LayerList.Name = "layerList";
                // One click toggles a check instead of first only selecting the item.
                LayerList.CheckOnClick = true;
                LayerList.SetBounds(12, 12, 276, 230);
                foreach (UnderlayLayer layer in layers)
                {
                    // Each item starts checked when its layer is on.
                    LayerList.Items.Add(layer.Name, layer.IsOn);
                }

                okButton.Name = "okButton";
                okButton.Text = "OK";
                okButton.DialogResult = DialogResult.OK;
                okButton.SetBounds(132, 254, 75, 25);
                cancelButton.Name = "cancelButton";
                cancelButton.Text = "Cancel";
                cancelButton.DialogResult = DialogResult.Cancel;
                cancelButton.SetBounds(213, 254, 75, 25);

                Controls.AddRange(new Control[] { LayerList, okButton, cancelButton });
                AcceptButton = okButton;
                CancelButton = cancelButton;
            }
        }
    }
}
