/*
 * Lets the user pick one item of an underlay file and how to place it, then records that item's
 * definition in the drawing. The caller passes in the items already read from the file.
 * IncomingFile ties those items to the file's path, and SetInitialState restores the last choices.
 * Browsing or typing another file rereads the items through GetSheets and refills the list, which
 * selects the first item and shows its preview and size. OK checks the numbers and rereads a
 * changed file instead of closing. Otherwise it stores the definition through StoreDefinition in
 * the caller's top transaction, then fills Result and Settings.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Underlay
{
    /// <summary>
    /// The attach dialog: the file (typed or browsed), the file's items with a preview, and the insertion
    /// point, scale and rotation, each given here or specified on screen afterwards. OK stores the
    /// definition of the chosen item in its type's dictionary, inside the caller's transaction, and
    /// leaves the values to place the reference in Result.
    /// </summary>
    internal class AttachUnderlayDialog : Form
    {
        /// <summary>
        /// Reads the items of a file; used whenever another file is browsed or typed.
        /// </summary>
        private UnderlayHost m_host;
        private UnderlayItem[] m_items;
        /// <summary>
        /// Full path of the file whose items are in m_items; OK compares the typed file with it to
        /// know whether the list is current. While it is null, OK rereads the typed file first.
        /// </summary>
        private string m_itemsFile;
        /// <summary>
        /// Gives the title, the browse filter, the item word and the definition type to create.
        /// </summary>
        private UnderlayFileDescriptor m_desc;
        /// <summary>
        /// Null until OK succeeds; the caller reads it through Result.
        /// </summary>
        private UnderlayAttachDlgParameters m_result;
        /// <summary>
        /// The choices to hand back to SetInitialState next time; null until OK succeeds.
        /// </summary>
        private UnderlayAttachDlgSettings m_settings;

        private TextBox m_fileText = new TextBox();
        private Button m_browseButton = new Button();
        private ListBox m_itemList = new ListBox();
        private PictureBox m_preview = new PictureBox();
        private Label m_sizeLabel = new Label();
        private CheckBox m_insertionOnScreen = new CheckBox();
        private TextBox m_xText = new TextBox();
        private TextBox m_yText = new TextBox();
        private TextBox m_zText = new TextBox();
        private CheckBox m_scaleOnScreen = new CheckBox();
        private TextBox m_scaleText = new TextBox();
        private CheckBox m_rotationOnScreen = new CheckBox();
        private TextBox m_rotationText = new TextBox();
        private Button m_okButton = new Button();
        private Button m_cancelButton = new Button();

        public AttachUnderlayDialog(UnderlayHost host, UnderlayItem[] items, UnderlayFileDescriptor desc)
        {
            m_host = host;
            m_items = items;
            // Set before InitializeComponent, which reads the descriptor's display name and
            // definition type.
            m_desc = desc;
            InitializeComponent();
            // Lists the given items and selects the first, which shows its preview.
            FillItems();
        }

        public string IncomingFile
        {
            // The items given to the constructor are taken as this file's, so OK does not reread
            // it unless the typed name changes.
            set { m_fileText.Text = value; m_itemsFile = Path.GetFullPath(value); }
        }

        public UnderlayAttachDlgParameters Result
        {
            get { return m_result; }
        }

        public UnderlayAttachDlgSettings Settings
        {
            get { return m_settings; }
        }

        /// <summary>
        /// Reads the items of the file. Returns null when the file cannot be read as this type, after
        /// telling the user (in a message box, or on the command line), unless quiet.
        /// </summary>
        public static UnderlayItem[] GetSheets(string file, UnderlayHost host, UnderlayFileDescriptor desc,
            bool quiet, bool useMessageBox)
        {
            try
            {
                // Only the AutoCAD runtime exception is caught; any other exception reaches the
                // caller.
                return host.GetItems(file);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                if (quiet == false)
                {
                    if (useMessageBox)
                    {
                        MessageBox.Show(null, string.Format(LocalResources.GetString("ERR_CANTOPENUNDERLAY"), desc.DisplayName) +
                            "\n" + ex.Message, string.Format(LocalResources.GetString("IDS_ATTACHDIALOGTITLE"), desc.DisplayName),
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                            string.Format(LocalResources.GetString("ERR_CANTOPENUNDERLAY_CMDLINE"), desc.DisplayName) + "\n" + ex.Message + "\n");
                    }
                }
                // Null in every failing case, whether or not the user was told.
                return null;
            }
        }

        public void SetInitialState(UnderlayAttachDlgSettings settings, bool disableFileControls)
        {
            m_insertionOnScreen.Checked = settings.InsertionOnScreen;
            m_scaleOnScreen.Checked = settings.ScaleOnScreen;
            m_rotationOnScreen.Checked = settings.RotationOnScreen;
            // An index beyond the current list, as with a file of fewer items than last time,
            // keeps the item FillItems selected.
            if (settings.SelectedItemIndex < m_itemList.Items.Count)
            {
                m_itemList.SelectedIndex = settings.SelectedItemIndex;
            }
            m_fileText.ReadOnly = disableFileControls;
            m_browseButton.Enabled = !disableFileControls;
            // Needed when none of the values above changed, since only a change raises the events
            // that update the fields.
            UpdateFields(null, EventArgs.Empty);
        }

        private void FillItems()
        {
            m_itemList.Items.Clear();
            foreach (UnderlayItem item in m_items)
            {
                m_itemList.Items.Add(item.Name);
            }
            // Selecting the first item raises SelectedIndexChanged, so ItemSelected shows its
            // preview; an empty list leaves OK disabled.
            if (m_items.Length > 0)
            {
                m_itemList.SelectedIndex = 0;
            }
            UpdateFields(null, EventArgs.Empty);
        }

        private void UpdateFields(object sender, EventArgs e)
        {
            // A value to be specified on screen cannot be typed; OK then uses its default.
            m_xText.Enabled = m_yText.Enabled = m_zText.Enabled = !m_insertionOnScreen.Checked;
            m_scaleText.Enabled = !m_scaleOnScreen.Checked;
            m_rotationText.Enabled = !m_rotationOnScreen.Checked;
            // OK needs a selected item, since OkClicked indexes m_items with the selection.
            m_okButton.Enabled = m_itemList.SelectedIndex >= 0;
        }

        private void ItemSelected(object sender, EventArgs e)
        {
            // The old image is taken out of the preview before it is disposed, so the box never
            // draws a disposed image.
            Image old = m_preview.Image;
            m_preview.Image = null;
            m_sizeLabel.Text = "";
            if (old != null)
            {
                old.Dispose();
            }
            if (m_itemList.SelectedIndex >= 0)
            {
                UnderlayItem item = m_items[m_itemList.SelectedIndex];
                Extents2d extents = item.Extents;
                // Width and height of the item's extents with four decimals, then its units:
                // extents (0,0) to (8.5,11) give 8.5000 x 11.0000.
                m_sizeLabel.Text = (extents.MaxPoint.X - extents.MinPoint.X).ToString("F4") + " x " +
                    (extents.MaxPoint.Y - extents.MinPoint.Y).ToString("F4") + " " + item.Units;
                try
                {
                    m_preview.Image = item.Thumbnail;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    // An item with nothing to show has no preview.
                }
            }
            UpdateFields(sender, e);
        }

        private void BrowseClicked(object sender, EventArgs e)
        {
            using (OpenFileDialog openDialog = new OpenFileDialog())
            {
                openDialog.Title = string.Format(LocalResources.GetString("ID_OPENFILEDIA_TITLE"), m_desc.DisplayName);
                openDialog.Filter = m_desc.FileFilter;
                if (openDialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // An unreadable file is reported in a message box and leaves the previous file and
                // list in place.
                UnderlayItem[] items = GetSheets(openDialog.FileName, m_host, m_desc, false, true);
                if (items != null)
                {
                    m_fileText.Text = openDialog.FileName;
                    m_itemsFile = Path.GetFullPath(openDialog.FileName);
                    m_items = items;
                    FillItems();
                }
            }
        }

        private void OkClicked(object sender, EventArgs e)
        {
            // Defaults kept for values specified on screen, which are not read: the origin, scale
            // 1 and no rotation.
            double x = 0, y = 0, z = 0, scale = 1, rotation = 0;
            // Each group is read only when it is not specified on screen; a scale of 0 or below is
            // refused, so 0 fails while 0.5 passes.
            if ((m_insertionOnScreen.Checked == false &&
                    !(ReadNumber(m_xText, out x) && ReadNumber(m_yText, out y) && ReadNumber(m_zText, out z))) ||
                (m_scaleOnScreen.Checked == false && !(ReadNumber(m_scaleText, out scale) && scale > 0)) ||
                (m_rotationOnScreen.Checked == false && !ReadNumber(m_rotationText, out rotation)))
            {
                MessageBox.Show(this, "Enter a number in each value that is not specified on screen (a scale above 0).",
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string fileName = m_fileText.Text.Trim();
            string filePath = Path.GetFullPath(fileName);
            // The typed name is compared as a full path, so a relative name of the same file
            // counts as unchanged.
            if (filePath != m_itemsFile)
            {
                // Another file was typed in the box: list its items, to choose one of them.
                UnderlayItem[] items = GetSheets(fileName, m_host, m_desc, false, true);
                if (items != null)
                {
                    m_itemsFile = filePath;
                    m_items = items;
                    FillItems();
                }
                // Returns without closing, so the user picks from the new list and presses OK
                // again; after a failed read m_itemsFile is unchanged, so the next OK tries the
                // typed file again.
                return;
            }
            UnderlayItem item = m_items[m_itemList.SelectedIndex];
            // Stored before Result is made, since Result carries the definition's dictionary key.
            string key = StoreDefinition(fileName, filePath, item);

            // Rotation is typed in degrees and passed on in radians: 90 gives 90 × π / 180 ≈
            // 1.5708. The scale is the same on all three axes.
            m_result = new UnderlayAttachDlgParameters(m_insertionOnScreen.Checked, m_scaleOnScreen.Checked,
                m_rotationOnScreen.Checked, true, new Point3d(x, y, z), new Scale3d(scale), rotation * Math.PI / 180.0,
                fileName, key, item.Units, item.Extents);
            // Kept so SetInitialState can restore these choices on the next attach.
            m_settings = new UnderlayAttachDlgSettings(m_insertionOnScreen.Checked, m_scaleOnScreen.Checked,
                m_rotationOnScreen.Checked, m_itemList.SelectedIndex);
            // OK has no DialogResult of its own, so it is set here before closing.
            DialogResult = DialogResult.OK;
            Close();
        }

        // Adds the item's definition to its type's dictionary in the caller's (top) transaction and returns its
        // key: the file name and the item name. An entry of that key for another file gets a numbered key; an
        // entry of the same file and item is reused.
        private string StoreDefinition(string fileName, string filePath, UnderlayItem item)
        {
            // The definition's type comes from the descriptor and must have a public parameterless
            // constructor for Activator.
            UnderlayDefinition definition = (UnderlayDefinition)Activator.CreateInstance(m_desc.DefinitionType);
            definition.SourceFileName = fileName;
            definition.SetUnderlayItem(fileName, filePath, item);
            string separator = LocalResources.GetString("IDS_SHEETKEYSEPARATOR");
            // RepairSymbolName turns the file and item name into a valid dictionary key.
            string key = SymbolUtilityServices.RepairSymbolName(
                Path.GetFileNameWithoutExtension(filePath) + separator + item.Name, false);

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            // TopTransaction is the caller's open transaction; the dictionaries and the definition
            // are added through it, so they are kept or dropped with it.
            Transaction trans = db.TransactionManager.TopTransaction;
            DBDictionary nod = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
            string className = UnderlayDefinition.GetDictionaryKey(m_desc.DefinitionType);
            // The type's dictionary under the named objects dictionary is created on first use and
            // registered with the transaction.
            if (nod.Contains(className) == false)
            {
                DBDictionary dict = new DBDictionary();
                nod.SetAt(className, dict);
                trans.AddNewlyCreatedDBObject(dict, true);
            }
            DBDictionary defTypeDict = (DBDictionary)trans.GetObject(nod.GetAt(className), OpenMode.ForWrite);
            if (defTypeDict.Contains(key))
            {
                UnderlayDefinition existing = (UnderlayDefinition)trans.GetObject(defTypeDict.GetAt(key), OpenMode.ForRead);
                int i = 0;
                // Only a loaded entry of another file forces a new key; an entry that is not
                // loaded is reused whatever its file. The suffix grows until a key is free,
                // checked against the first entry found.
                while (existing.Loaded && existing.ActiveFileName != filePath && defTypeDict.Contains(key))
                {
                    i++;
                    // The number goes after the file name: plan becomes plan_1, then plan_2 while
                    // plan_1 is taken, followed by the separator and the item name.
                    key = Path.GetFileNameWithoutExtension(filePath) + "_" + i + separator + item.Name;
                }
            }
            // A reused key gets no new definition; the returned key then names the existing entry.
            if (defTypeDict.Contains(key) == false)
            {
                defTypeDict.SetAt(key, definition);
                trans.AddNewlyCreatedDBObject(definition, true);
            }
            return key;
        }

        private static bool ReadNumber(TextBox box, out double value)
        {
            // Parsed with the user's culture and NumberStyles.Float: exponents such as 1e3 are
            // accepted, thousands separators are not, and under a decimal comma 1,5 reads as 1.5.
            return double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// The title and the item word come from the descriptor: the word is model when the
        /// definition type is DgnDefinition and sheet otherwise. OK has no DialogResult, so
        /// OkClicked decides whether the dialog closes.
        /// </summary>
        private void InitializeComponent()
        {
            GroupBox insertionGroup = new GroupBox();
            GroupBox scaleGroup = new GroupBox();
            GroupBox rotationGroup = new GroupBox();
            Label fileLabel = new Label();
            Label itemLabel = new Label();

            Text = string.Format(LocalResources.GetString("IDS_ATTACHDIALOGTITLE"), m_desc.DisplayName);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(520, 390);

            fileLabel.Text = "Name:";
            fileLabel.SetBounds(12, 15, 60, 20);
            m_fileText.Name = "fileText";
            m_fileText.SetBounds(75, 12, 340, 22);
            m_browseButton.Name = "browseButton";
            m_browseButton.Text = "Browse...";
            m_browseButton.SetBounds(425, 11, 83, 25);
            m_browseButton.Click += new EventHandler(BrowseClicked);

            itemLabel.Text = "Select one " + (m_desc.DefinitionType == typeof(DgnDefinition)
                ? LocalResources.GetString("IDS_MODEL") : LocalResources.GetString("IDS_SHEET")) + ":";
            itemLabel.SetBounds(12, 45, 240, 20);
            m_itemList.Name = "itemList";
            m_itemList.SetBounds(12, 68, 240, 140);
            m_itemList.SelectedIndexChanged += new EventHandler(ItemSelected);
            m_preview.Name = "preview";
            m_preview.BorderStyle = BorderStyle.FixedSingle;
            m_preview.SizeMode = PictureBoxSizeMode.CenterImage;
            m_preview.SetBounds(268, 45, 240, 140);
            m_sizeLabel.SetBounds(268, 190, 240, 20);

            insertionGroup.Text = "Insertion point";
            insertionGroup.SetBounds(12, 220, 160, 125);
            AddOnScreenBox(insertionGroup, m_insertionOnScreen, "insertionOnScreen");
            AddField(insertionGroup, "X:", m_xText, "xText", 50, "0");
            AddField(insertionGroup, "Y:", m_yText, "yText", 75, "0");
            AddField(insertionGroup, "Z:", m_zText, "zText", 100, "0");
            scaleGroup.Text = "Scale";
            scaleGroup.SetBounds(180, 220, 160, 125);
            AddOnScreenBox(scaleGroup, m_scaleOnScreen, "scaleOnScreen");
            AddField(scaleGroup, "", m_scaleText, "scaleText", 50, "1");
            rotationGroup.Text = "Rotation";
            rotationGroup.SetBounds(348, 220, 160, 125);
            AddOnScreenBox(rotationGroup, m_rotationOnScreen, "rotationOnScreen");
            AddField(rotationGroup, "Angle:", m_rotationText, "rotationText", 50, "0");

            m_okButton.Name = "okButton";
            m_okButton.Text = "OK";
            m_okButton.SetBounds(352, 355, 75, 25);
            m_okButton.Click += new EventHandler(OkClicked);
            m_cancelButton.Name = "cancelButton";
            m_cancelButton.Text = "Cancel";
            m_cancelButton.DialogResult = DialogResult.Cancel;
            m_cancelButton.SetBounds(433, 355, 75, 25);

            Controls.AddRange(new Control[] { fileLabel, m_fileText, m_browseButton, itemLabel, m_itemList, m_preview,
                m_sizeLabel, insertionGroup, scaleGroup, rotationGroup, m_okButton, m_cancelButton });
            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;
        }

        private void AddOnScreenBox(GroupBox group, CheckBox box, string name)
        {
            box.Name = name;
            box.Text = "Specify on-screen";
            box.SetBounds(10, 20, 145, 22);
            // Checking or unchecking the box enables or disables its fields through UpdateFields.
            box.CheckedChanged += new EventHandler(UpdateFields);
            group.Controls.Add(box);
        }

        private static void AddField(GroupBox group, string caption, TextBox box, string name, int top, string value)
        {
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(10, top + 3, 45, 20);
            box.Name = name;
            // Starts at the default passed in: 0 for the point and the angle, 1 for the scale.
            box.Text = value;
            box.SetBounds(58, top, 90, 22);
            group.Controls.Add(label);
            group.Controls.Add(box);
        }
    }
}
