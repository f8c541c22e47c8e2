/*
 * Resolves a layer handle to its map layer in the active document's layer table, and from there to
 * the data extension the layer shows. The commands use it to query layers and extensions and to
 * open CalculationForm for adding or editing a calculated property. CalculationForm works directly
 * on the ExtensionData it is given: OK validates the three text boxes, then writes the name and
 * expression into the property, and the extension name too when the extension is new. For a new
 * extension, AddExtension runs only after the dialog returns OK, so a cancelled dialog never
 * attaches it to the layer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.Gis.Map.UI.DataExtension
{
    /// <summary>
    /// The layers' extensions as the commands reach them: by layer handle or by feature source and
    /// extension name; and the calculated properties, each given its name and expression in a small
    /// dialog.
    /// </summary>
    public static class AcMapCalculationHelper
    {
        /// <summary>
        /// A null handle returns null without a lookup. An unknown handle leaves layer at null
        /// because TryGetValue finds nothing.
        /// </summary>
        private static MapLayer Layer(string sLayerHandle)
        {
            MapLayer layer = null;
            if (sLayerHandle != null)
                DataExtensionApi.ActiveDocument.MapLayers.TryGetValue(sLayerHandle, out layer);
            return layer;
        }

        /// <summary>
        /// The name of the extension the layer shows; "" when it shows none or there is no such layer.
        /// </summary>
        public static string GetExtensionName(string sLayerHandle)
        {
            MapLayer layer = Layer(sLayerHandle);
            return (layer == null) ? "" : layer.ExtensionName;
        }

        /// <summary>
        /// 0 when the layer's extension can be changed, -1 when its feature source is offline, 1 when
        /// the layer has outstanding edits, 2 when there is no such layer (or no handle).
        /// </summary>
        public static int CanExtensionBeChanged(string sLayerHandle)
        {
            MapLayer layer = Layer(sLayerHandle);
            if (layer == null)
                return 2;
            // The connection is checked before the edits, so an offline layer gives -1 even when
            // it also has outstanding edits.
            if (DataExtensionApi.OpenConnection(layer.FeatureSource) == null)
                return -1;
            return layer.HasOutstandingEdits ? 1 : 0;
        }

        /// <summary>
        /// The handle of the first layer that shows the extension; null when none does.
        /// </summary>
        public static string GetLayerIdHandle(string sFeatureSource, string sExtensionName)
        {
            // Feature source and extension name are both compared ignoring case. The length test
            // skips layers that show no extension, so an empty sExtensionName never matches and
            // the method returns null.
            foreach (MapLayer layer in DataExtensionApi.ActiveDocument.MapLayers.Values)
                if (String.Equals(layer.FeatureSource, sFeatureSource, StringComparison.OrdinalIgnoreCase)
                    && layer.ExtensionName.Length > 0
                    && String.Equals(layer.ExtensionName, sExtensionName, StringComparison.OrdinalIgnoreCase))
                    return layer.Handle.ToString();
            return null;
        }

        /// <summary>
        /// Reads a key of an extension (see KeyValue).
        /// </summary>
        public static SchemaReturnValues ReadKeyValue(string sFeatureSource, string sExtensionName, string sKey, out KeyValue value)
        {
            value = null;
            MdfModel.ExtensionData extension = DataExtensionApi.ActiveDocument.FindExtension(sFeatureSource, sExtensionName);
            if (extension == null)
                return SchemaReturnValues.SchemaNotPresent;
            // An empty key reads the extension's own class. For example, schema "S" and class "C"
            // give the value "S:C".
            if (sKey.Length == 0)
            {
                value = new KeyValue(sKey, extension.Schema + ":" + extension.FeatureClass);
                return SchemaReturnValues.ValuePresent;
            }
            // A join gives "schema:class@source". The property lookup runs after it, so if a join
            // and a calculated property share the key, the property's expression wins.
            MdfModel.JoinData join = extension.FindJoin(sKey);
            if (join != null)
                value = new KeyValue(sKey, join.TargetSchema + ":" + join.TargetClass + "@" + join.TargetFeatureSource);
            MdfModel.CalculatedPropertyData property = extension.FindCalculatedProperty(sKey);
            if (property != null)
                value = new KeyValue(sKey, property.Expression);
            return (value == null) ? SchemaReturnValues.ValueNotPresent : SchemaReturnValues.ValuePresent;
        }

        /// <summary>
        /// Adds a calculated property to the layer's extension, or to a new extension of the class
        /// that the layer then shows. False when the user cancels.
        /// </summary>
        public static bool AddCalculatedProperty(string sFeatureSource, string sSchema, string sFeatureClass, string sLayerHandle)
        {
            // When no extension is found, a new one of the given schema and class is built. It is
            // added and tied to the layer only after OK, so Cancel discards it.
            MdfModel.ExtensionData extension = DataExtensionApi.ActiveDocument.FindExtension(sFeatureSource, GetExtensionName(sLayerHandle));
            bool bNewExtension = (extension == null);
            if (bNewExtension)
                extension = DataExtensionApi.NewExtension(sFeatureSource, sSchema, sFeatureClass);
            if (DialogResult.OK != new CalculationForm(extension, bNewExtension, null).ShowDialog())
                return false;
            if (bNewExtension)
                DataExtensionApi.AddExtension(extension, sLayerHandle);
            return true;
        }

        /// <summary>
        /// Edits the extension behind the pointer in place. bNewExtension is false, so the
        /// extension name box is disabled and no extension is added.
        /// </summary>
        public static unsafe bool AddCalculatedProperty(string sFeatureSource, MdfModel.Extension* pExtension)
        {
            return DialogResult.OK == new CalculationForm(MdfModel.Native.Data(pExtension), false, null).ShowDialog();
        }

        public static unsafe bool ModifyCalculatedProperty(string sFeatureSource, MdfModel.Extension* pExtension, string sPropertyName)
        {
            MdfModel.ExtensionData extension = MdfModel.Native.Data(pExtension);
            // If no property has that name, FindCalculatedProperty gives null and the dialog
            // behaves as for a new property, adding one on OK.
            return DialogResult.OK == new CalculationForm(extension, false, extension.FindCalculatedProperty(sPropertyName)).ShowDialog();
        }
    }

    /// <summary>
    /// The name and expression of a calculated property (and, for a new extension, its name). OK
    /// stores them in the extension; a missing or taken name keeps the dialog open.
    /// </summary>
    public class CalculationForm : System.Windows.Forms.Form
    {
        private MdfModel.ExtensionData m_extension;
        private bool m_bNewExtension;
        /// <summary>
        /// Null means OK creates a new property in the extension; otherwise OK edits this one in
        /// place.
        /// </summary>
        private MdfModel.CalculatedPropertyData m_property;

        private Label m_labelExtension;
        private TextBox m_textExtension;
        private Label m_labelName;
        private TextBox m_textName;
        private Label m_labelExpression;
        private TextBox m_textExpression;
        private Label m_labelError;
        private Button m_btnOk;
        private Button m_btnCancel;

        public CalculationForm(MdfModel.ExtensionData extension, bool bNewExtension, MdfModel.CalculatedPropertyData property)
        {
            m_extension = extension;
            m_bNewExtension = bNewExtension;
            m_property = property;
            InitializeComponent();
            m_textExtension.Text = extension.Name;
            // The extension name can be typed only when the extension is new; an existing
            // extension keeps its name.
            m_textExtension.Enabled = bNewExtension;
            if (property != null)
            {
                Text = "Edit Calculated Property";
                m_textName.Text = property.Name;
                m_textExpression.Text = property.Expression;
            }
        }

        private void InitializeComponent()
        {
            this.m_labelExtension = new System.Windows.Forms.Label();
            this.m_textExtension = new System.Windows.Forms.TextBox();
            this.m_labelName = new System.Windows.Forms.Label();
            this.m_textName = new System.Windows.Forms.TextBox();
            this.m_labelExpression = new System.Windows.Forms.Label();
            this.m_textExpression = new System.Windows.Forms.TextBox();
            this.m_labelError = new System.Windows.Forms.Label();
            this.m_btnOk = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.m_labelExtension.Location = new Point(12, 15);
            this.m_labelExtension.Size = new Size(90, 20);
            this.m_labelExtension.Text = "Extension:";
            this.m_textExtension.Location = new Point(105, 12);
            this.m_textExtension.Size = new Size(255, 20);
            this.m_textExtension.Name = "m_textExtension";
            this.m_labelName.Location = new Point(12, 43);
            this.m_labelName.Size = new Size(90, 20);
            this.m_labelName.Text = "Name:";
            this.m_textName.Location = new Point(105, 40);
            this.m_textName.Size = new Size(255, 20);
            this.m_textName.Name = "m_textName";
            this.m_labelExpression.Location = new Point(12, 71);
            this.m_labelExpression.Size = new Size(90, 20);
            this.m_labelExpression.Text = "Expression:";
            this.m_textExpression.Location = new Point(105, 68);
            this.m_textExpression.Size = new Size(255, 20);
            this.m_textExpression.Name = "m_textExpression";
            this.m_labelError.Location = new Point(12, 98);
            this.m_labelError.Size = new Size(348, 20);
            this.m_labelError.ForeColor = Color.Red;
            this.m_labelError.Name = "m_labelError";
            this.m_btnOk.Location = new Point(204, 124);
            this.m_btnOk.Size = new Size(75, 23);
            this.m_btnOk.Text = "OK";
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            this.m_btnCancel.DialogResult = DialogResult.Cancel;
            this.m_btnCancel.Location = new Point(285, 124);
            this.m_btnCancel.Size = new Size(75, 23);
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.Name = "m_btnCancel";
            this.AcceptButton = this.m_btnOk;
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new Size(372, 159);
            this.Controls.AddRange(new Control[] { m_labelExtension, m_textExtension, m_labelName, m_textName,
                m_labelExpression, m_textExpression, m_labelError, m_btnOk, m_btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "New Calculated Property";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Returns the error text to show, or null when the input may be stored.
        /// </summary>
        private string Check(string sExtension, string sName, string sExpression)
        {
            if (sExtension.Length == 0 || sName.Length == 0 || sExpression.Length == 0)
                return "Enter a name and an expression.";
            // A new extension's name must be free on its feature source.
            if (m_bNewExtension && DataExtensionApi.ActiveDocument.FindExtension(m_extension.FeatureSource, sExtension) != null)
                return "The feature source has an extension " + sExtension + " already.";
            MdfModel.CalculatedPropertyData same = m_extension.FindCalculatedProperty(sName);
            // The property being edited is excluded from the duplicate test, so it may keep its
            // own name. Any other property or join with that name blocks OK.
            if ((same != null && same != m_property) || m_extension.FindJoin(sName) != null)
                return "The extension has a join or property " + sName + " already.";
            return null;
        }

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            string sExtension = m_textExtension.Text.Trim();
            string sName = m_textName.Text.Trim();
            string sExpression = m_textExpression.Text.Trim();
            // A null result from Check becomes "", so the length test below decides whether to
            // stop.
            m_labelError.Text = Check(sExtension, sName, sExpression) ?? "";
            if (m_labelError.Text.Length > 0)
                return;
            if (m_bNewExtension)
                m_extension.Name = sExtension;
            if (m_property == null)
            {
                // The new property joins the extension's list before its name and expression are
                // set below.
                m_property = new MdfModel.CalculatedPropertyData();
                m_extension.CalculatedProperties.Add(m_property);
            }
            m_property.Name = sName;
            m_property.Expression = sExpression;
            // The OK button itself has no DialogResult, so the dialog closes only here, after the
            // checks pass.
            DialogResult = DialogResult.OK;
        }
    }
}
