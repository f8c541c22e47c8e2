/*
 * Tests the DalvaTor wizard and its data class against the "AUD System" ODBC database and the
 * configuration XML. The constructor resets the configuration files, replaces the ProjectExplorer
 * function with the one defined here, clears the data center and drops the three tables, so each
 * test starts from the same state. Wizard tests open the form modally through Run and act inside
 * its Shown handler, using reflection to reach private controls and handlers as a user's clicks
 * would. ModalAnswer answers the message boxes raised meanwhile and exposes their captions and
 * texts. Results are checked in the lists and tree, the saved XML, and the table columns read back
 * from information_schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Xml;
using AudConfig;
using DalvaTor;
using Xunit;

namespace DalvaTorTests
{
	/// <summary>
	/// The DalvaTor wizard run as a user runs it, on the AUD System database and the sample
	/// configuration files (003_AudConfig/setup.sh) with the Project Explorer function written here.
	/// </summary>
	public class DalvaTorTests : IDisposable
	{
		/// <summary>
		/// The layout every test starts from: one tab, two sections and four fields, with widths,
		/// options, a description and a key. Edit changes this text in the written file.
		/// </summary>
		private const string ProjectExplorer =
			"<function name=\"ProjectExplorer\" alwaysShowInfo=\"true\">" +
			"<config fieldlabelwidth=\"120\" minWidthToShowHelpPanel=\"600\" fixedfieldwidth=\"200\">" +
			"<imagepath>file:///logo.bmp</imagepath>" +
			"<tab name=\"General\"><section title=\"Work\" fieldwidth=\"50%\" tabcontrol=\"\">" +
			"<field id=\"WO_NUMBER\" name=\"Work Order\" type=\"Text\" maxlen=\"20\" key=\"workorder\" editable=\"true\" sapObject=\"none\"/>" +
			"<field id=\"DUE_DATE\" name=\"Due Date\" type=\"Date\" editable=\"true\" sapObject=\"none\"/></section>" +
			"<section title=\"Job\" fieldwidth=\"\" tabcontrol=\"\">" +
			"<field id=\"STATUS\" name=\"Status\" type=\"Text\" editable=\"true\" sapObject=\"none\"><description>State</description><option>Open</option><option>Closed</option></field>" +
			"<field id=\"URGENT\" name=\"Urgent\" type=\"Boolean\" editable=\"true\" image=\"file:///u.bmp\" sapObject=\"none\"/></section></tab>" +
			"</config></function>";

		private readonly string configPath = Tests.AudConfig.AudConfigFiles.ConfigurationXml;

		public DalvaTorTests()
		{
			Tests.AudConfig.AudConfigFiles.Reset();
			XmlDocument doc = new XmlDocument();
			doc.Load(configPath);
			// Replaces the existing ProjectExplorer function node in place; SelectSingleNode
			// returns null if it is missing, and ParentNode then throws.
			XmlNode old = doc.SelectSingleNode("//function[@name='ProjectExplorer']");
			XmlDocumentFragment pe = doc.CreateDocumentFragment();
			pe.InnerXml = ProjectExplorer;
			old.ParentNode.ReplaceChild(pe, old);
			doc.Save(configPath);
			// Called after each write to the configuration file, here and in Edit, before the
			// wizard or data class reads it.
			AudCfgDataCenter.GlobalDataCenter.ClearData();
			// Dropping the tables lets the Finish test observe them being created from scratch.
			Sql("DROP TABLE IF EXISTS SHEET, STATUSNOTES, EV_WORK_ORDER");
		}

		public void Dispose()
		{
			// Closes the provider the wizard opened, then restores the configuration files for the
			// next test.
			DalvaTorOdbcProvider.CloseOdbcProvider();
			Tests.AudConfig.AudConfigFiles.Reset();
		}

		#region helpers
		/// <summary>
		/// Opens a new connection for each statement and returns the first column of the first row,
		/// or null.
		/// </summary>
		private static object Sql(string sql)
		{
			using (OdbcConnection conn = new OdbcConnection("DSN=AUD System;"))
			{
				conn.Open();
				OdbcCommand cmd = conn.CreateCommand();
				cmd.CommandText = sql;
				return cmd.ExecuteScalar();
			}
		}

		private static string[] Columns(string table)
		{
			List<string> columns = new List<string>();
			using (OdbcConnection conn = new OdbcConnection("DSN=AUD System;"))
			{
				conn.Open();
				OdbcCommand cmd = conn.CreateCommand();
				// ODBC parameters are positional at "?", so the name "t" has no effect. Rows come
				// back as the upper-cased name and the server's type, for example "WO_NUMBER
				// varchar".
				cmd.CommandText = "SELECT COLUMN_NAME, DATA_TYPE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = ? ORDER BY ORDINAL_POSITION";
				cmd.Parameters.AddWithValue("t", table);
				using (OdbcDataReader reader = cmd.ExecuteReader())
					while (reader.Read())
						columns.Add(reader.GetString(0).ToUpper() + " " + reader.GetString(1));
			}
			return columns.ToArray();
		}

		private static T Get<T>(object owner, string name)
		{
			// Walks the base types because GetField does not return private fields declared on a
			// base class; it throws MissingFieldException when no type has the field.
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (field != null)
					return (T)field.GetValue(owner);
			}
			throw new MissingFieldException(name);
		}

		private static void Call(object owner, string method, params object[] args)
		{
			// Looks only at the runtime type's own non-public instance methods.
			owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
		}

		/// <summary>
		/// Opens the wizard modally, as Form1's test button opens a second one, and runs the job
		/// on it once it shows; the wizard is closed after the job unless the job closed it.
		/// </summary>
		private static void Run(Action<DalvaTorForm> job)
		{
			DalvaTorForm form = new DalvaTorForm();
			Exception error = null;
			// The job runs inside ShowDialog's message loop, once the form is first shown.
			form.Shown += delegate
			{
				try
				{
					job(form);
				}
				catch (Exception e)
				{
					// The exception is kept so the form can still close and ShowDialog can return.
					error = e;
				}
				// Closes the form unless the job already did, since ShowDialog does not return
				// while it is shown.
				if (form.Visible)
					form.Close();
			};
			form.ShowDialog();
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		private static void Click(object owner, string button)
		{
			Get<Button>(owner, button).PerformClick();
			// Processes the messages the click queued before the next step looks at the controls.
			Application.DoEvents();
		}

		private static string[] Items(ListBox list)
		{
			return list.Items.Cast<object>().Select(item => item.ToString()).ToArray();
		}

		private static string Tree(TreeNode node)
		{
			// Nests children in parentheses, comma-separated, for example "Section: Work(Field:
			// Work Order,Field: Due Date)".
			return node.Text + (node.Nodes.Count == 0 ? "" : "(" + string.Join(",", node.Nodes.Cast<TreeNode>().Select(Tree)) + ")");
		}

		private static TreeNode Node(TreeView tree, string text)
		{
			// Searches depth-first, parents before children, and returns the first node with the
			// given Text.
			return Flatten(tree.Nodes).First(node => node.Text == text);
		}

		private static IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
		{
			return nodes.Cast<TreeNode>().SelectMany(node => new[] { node }.Concat(Flatten(node.Nodes)));
		}

		/// <summary>
		/// Changes the written Project Explorer function as a user editing the file does.
		/// </summary>
		private void Edit(string text, string replacement)
		{
			// Replaces every occurrence; text that is not found leaves the file unchanged without
			// error.
			File.WriteAllText(configPath, File.ReadAllText(configPath).Replace(text, replacement));
			AudCfgDataCenter.GlobalDataCenter.ClearData();
		}

		/// <summary>
		/// Renames the selected field id in step 3 as a user does: double-click, type, Enter.
		/// </summary>
		private static void RenameSelected(DalvaTorStep3Panel step3, string newId)
		{
			// The double-click handler opens the tbField editor, and '\r' passed to EditOver
			// commits the typed id.
			Call(step3, "listField_DoubleClick", Get<ListBox>(step3, "listField"), EventArgs.Empty);
			TextBox tbField = Get<TextBox>(step3, "tbField");
			tbField.Text = newId;
			Call(step3, "EditOver", tbField, new KeyPressEventArgs('\r'));
		}
		#endregion

		[Fact]
		public void FieldsAreAddedRetypedRenamedRemovedAndShownAsSql()
		{
			Run(form =>
			{
				DalvaTorStep3Panel step3 = Get<DalvaTorStep3Panel>(form, "step3Panel");
				ListBox list = Get<ListBox>(step3, "listField");
				Assert.True(step3.Visible);
				// Fields are listed by id in file order.
				Assert.Equal(new[] { "WO_NUMBER", "DUE_DATE", "STATUS", "URGENT" }, Items(list));

				Click(step3, "btnAddField");
				// The first added field is named NEW_FIELD0 and becomes selected.
				Assert.Equal("NEW_FIELD0", list.SelectedItem);
				Get<ComboBox>(step3, "cmbType").SelectedItem = "Number";
				RenameSelected(step3, "COST");
				list.SelectedItem = "DUE_DATE";
				using (ModalAnswer answer = new ModalAnswer("OK"))
				{
					// "cost" collides with COST even though the case differs, so the rename is
					// refused with an error box; Escape then closes the editor.
					RenameSelected(step3, "cost");
					Assert.Equal(new[] { "Error Renaming Field Id" }, answer.Captions);
				}
				Call(step3, "EditOver", Get<TextBox>(step3, "tbField"), new KeyPressEventArgs((char)Keys.Escape));
				list.SelectedItem = "STATUS";
				Click(step3, "btnRemoveField");
				Assert.Equal(new[] { "WO_NUMBER", "DUE_DATE", "URGENT", "COST" }, Items(list));
				// After STATUS is removed, the next item is selected; the added field is last in
				// the list.
				Assert.Equal("URGENT", list.SelectedItem);

				using (ModalAnswer answer = new ModalAnswer("OK"))
				{
					Click(step3, "btnShowSQL");
					Assert.Equal(new[] { "DalvaTorSqlForm" }, answer.Captions);
					Assert.Contains("Create Table EV_WORK_ORDER", answer.Texts[0]);
					// As shown here, Number maps to INT, Date to DATE, Boolean to BIT, and Text
					// with maxlen 20 to VARCHAR(20).
					Assert.Contains("WO_NUMBER VARCHAR(20),\r\nDUE_DATE DATE,\r\nURGENT BIT,\r\nCOST INT);", answer.Texts[0]);
					Assert.DoesNotContain("\nSTATUS ", answer.Texts[0]);
				}
			});
		}

		[Fact]
		public void LayoutIsEditedInTheTreeAndItsPanels()
		{
			Run(form =>
			{
				DalvaTorStep3Panel step3 = Get<DalvaTorStep3Panel>(form, "step3Panel");
				Click(step3, "btnAddField");
				Click(form, "btnNext");
				DalvaTorStep4Panel step4 = Get<DalvaTorStep4Panel>(form, "step4Panel");
				TreeView tree = Get<TreeView>(step4, "tvProject");
				Assert.True(step4.Visible);
				// The added field appears at the end of the last section.
				Assert.Equal("ProjectExplorer(Tab: General(Section: Work(Field: Work Order,Field: Due Date),Section: Job(Field: Status,Field: Urgent,Field: NEW_FIELD0)))", Tree(tree.Nodes[0]));

				// Each node's Tag holds a controller whose Panel edits that node.
				DalvaTorEditPanel project = ((DalvaTorPanelController)tree.Nodes[0].Tag).Panel;
				Assert.True(project.Visible);
				Assert.Equal("file:///logo.bmp", Get<TextBox>(project, "tbImage").Text);
				Assert.Equal("200", Get<TextBox>(project, "tbFixedFieldWidth").Text);

				tree.SelectedNode = Node(tree, "Field: Status");
				DalvaTorEditPanel field = ((DalvaTorPanelController)tree.SelectedNode.Tag).Panel;
				Assert.Equal(new[] { "State" }, Get<TextBox>(field, "tbDescription").Lines);
				Assert.Equal(new[] { "Open", "Closed" }, Get<TextBox>(field, "tbFieldValue").Lines);
				ComboBox sapObject = Get<ComboBox>(field, "cmbSapObject");
				Assert.Equal("none", sapObject.Items[0]);
				// Choosing the second SAP object is expected to fill the property list and select
				// an entry.
				sapObject.SelectedIndex = 1;
				ComboBox sapProperty = Get<ComboBox>(field, "cmbSapProperty");
				Assert.True(sapProperty.Items.Count > 0);
				string property = sapProperty.SelectedItem.ToString();
				Get<TextBox>(field, "tbSapMatchValue").Text = "M1";
				Get<TextBox>(field, "tbName").Text = "State";
				// Moving up the first field of Job places it at the end of Work, and the renamed
				// field shows as State.
				Click(step4, "btnMoveUp");
				Assert.Equal("Section: Work(Field: Work Order,Field: Due Date,Field: State)", Tree(Node(tree, "Section: Work")));

				Click(step4, "btnNewTab");
				Assert.Equal("Tab: New_Tab0", tree.SelectedNode.Text);
				DalvaTorEditPanel tab = ((DalvaTorPanelController)tree.SelectedNode.Tag).Panel;
				// A blank tab name is refused when another node is selected, and the selection
				// stays on the tab.
				Get<TextBox>(tab, "tbName").Text = " ";
				using (ModalAnswer answer = new ModalAnswer("OK"))
				{
					tree.SelectedNode = tree.Nodes[0];
					Assert.Equal(new[] { "Field Name Error" }, answer.Captions);
				}
				Assert.Equal("Tab:  ", tree.SelectedNode.Text);
				Get<TextBox>(tab, "tbName").Text = "Extra";
				Click(step4, "btnNewSection");
				Assert.Equal("Tab: Extra(Section: New_Section0)", Tree(Node(tree, "Tab: Extra")));
				Click(step4, "btnNewSection");
				// Remove deletes the selected section, the second one just added, and leaves the
				// first.
				Click(step4, "btnRemove");
				Assert.Equal("Tab: Extra(Section: New_Section0)", Tree(Node(tree, "Tab: Extra")));

				// Going back and forward again keeps every tree edit and the SAP values entered on
				// the field panel.
				Click(form, "btnBack");
				Click(form, "btnNext");
				Assert.Equal("ProjectExplorer(Tab: General(Section: Work(Field: Work Order,Field: Due Date,Field: State),Section: Job(Field: Urgent,Field: NEW_FIELD0)),Tab: Extra(Section: New_Section0))", Tree(tree.Nodes[0]));
				tree.SelectedNode = Node(tree, "Field: State");
				Assert.Equal("M1", Get<TextBox>(field, "tbSapMatchValue").Text);
				Assert.Equal(property, Get<ComboBox>(field, "cmbSapProperty").SelectedItem.ToString());
			});
		}

		[Fact]
		public void FinishCreatesAndUpdatesTheTablesAndSavesTheLayout()
		{
			Run(form =>
			{
				Click(form, "btnNext");
				TreeView tree = Get<TreeView>(Get<DalvaTorStep4Panel>(form, "step4Panel"), "tvProject");
				tree.SelectedNode = Node(tree, "Section: Job");
				// Moving Job above Work is what makes the saved section order "Job,Work".
				Click(Get<DalvaTorStep4Panel>(form, "step4Panel"), "btnMoveUp");
				// No button is given, so any message box shown would appear in Captions, which
				// must stay empty.
				using (ModalAnswer answer = new ModalAnswer())
				{
					Click(form, "btnFinish");
					Assert.Empty(answer.Captions);
				}
				Assert.False(form.Visible);
			});
			// Four fixed columns come first, then the fields in order. Status has no maxlen, so it
			// becomes text.
			Assert.Equal(new[] { "FEAT_NUM int", "SELECTEDSHEET int", "ACTIVESHEET int", "BASESHEET int", "WO_NUMBER varchar", "DUE_DATE date", "STATUS text", "URGENT bit" }, Columns("EV_WORK_ORDER"));
			Assert.Equal(5, Columns("SHEET").Length);
			Assert.Equal(5, Columns("STATUSNOTES").Length);
			XmlDocument saved = new XmlDocument();
			saved.Load(configPath);
			Assert.Equal("Job,Work", string.Join(",", saved.SelectNodes("//function[@name='ProjectExplorer']/config/tab/section/@title").Cast<XmlNode>().Select(n => n.Value)));
			Assert.Equal("file:///logo.bmp", saved.SelectSingleNode("//function[@name='ProjectExplorer']/config/imagepath").InnerText);

			AudCfgDataCenter.GlobalDataCenter.ClearData();
			Run(form =>
			{
				DalvaTorStep3Panel step3 = Get<DalvaTorStep3Panel>(form, "step3Panel");
				Get<ListBox>(step3, "listField").SelectedItem = "DUE_DATE";
				Click(step3, "btnRemoveField");
				Click(step3, "btnAddField");
				Click(form, "btnNext");
				TreeView tree = Get<TreeView>(Get<DalvaTorStep4Panel>(form, "step4Panel"), "tvProject");
				// The field added in this run goes to Work, now the last section, and DUE_DATE is
				// gone.
				Assert.Equal("ProjectExplorer(Tab: General(Section: Job(Field: Status,Field: Urgent),Section: Work(Field: Work Order,Field: NEW_FIELD0)))", Tree(tree.Nodes[0]));
				using (ModalAnswer answer = new ModalAnswer("Yes"))
				{
					Click(form, "btnFinish");
					// The change to the existing table raises Alter Table Error, which is answered
					// Yes.
					Assert.Equal(new[] { "Alter Table Error" }, answer.Captions);
				}
			});
			// After the Yes, DUE_DATE is dropped, NEW_FIELD0 is added, and the columns follow the
			// new section order.
			Assert.Equal(new[] { "FEAT_NUM int", "SELECTEDSHEET int", "ACTIVESHEET int", "BASESHEET int", "STATUS text", "URGENT bit", "WO_NUMBER varchar", "NEW_FIELD0 text" }, Columns("EV_WORK_ORDER"));

			byte[] before = File.ReadAllBytes(configPath);
			Run(form =>
			{
				Click(Get<DalvaTorStep3Panel>(form, "step3Panel"), "btnAddField");
				Click(form, "btnNext");
				Click(form, "btnCancel");
				Assert.False(form.Visible);
			});
			// Cancel writes neither the configuration nor the table, so the file bytes and the 8
			// columns stay as they were.
			Assert.Equal(before, File.ReadAllBytes(configPath));
			Assert.Equal(8, Columns("EV_WORK_ORDER").Length);
		}

		[Fact]
		public void CsUnitFieldTestPasses()
		{
			// Runs a test from the wizard's own unit test class.
			new DalvaTorUnitTest.FieldTest().testContainChildNode();
		}

		[Fact]
		public void KeyFieldsAreCheckedAndFieldChangesReachTheXml()
		{
			DalvaTorData data = new DalvaTorData();
			data.LoadExistPeData();
			Assert.True(data.CheckKeyFields());
			// Ids are looked up without case. Giving due_date the key already used by WO_NUMBER
			// makes the key check fail with an error box.
			data.GetFieldRowById("due_date")["key"] = "workorder";
			using (ModalAnswer answer = new ModalAnswer("OK"))
			{
				Assert.False(data.CheckKeyFields());
				Assert.Equal(new[] { "Key Field Error" }, answer.Captions);
			}

			data.RenameField("status", "STATE");
			data.RemoveField("URGENT");
			data.NewField("NOTE", "Note");
			// FieldSet holds all four fields, but RootNode lists only the three already in the
			// XML. NOTE reaches the XML only through SaveToRootNode.
			Assert.Equal(new[] { "WO_NUMBER", "DUE_DATE", "STATE", "NOTE" }, data.FieldSet.Tables[0].Rows.Cast<DataRow>().Select(row => row["id"].ToString()));
			Assert.Equal("WO_NUMBER,DUE_DATE,STATE", string.Join(",", data.RootNode.SelectNodes("config/tab/section/field/@id").Cast<XmlNode>().Select(n => n.Value)));
			Assert.Equal(new[] { "Open", "Closed" }, data.GetComboValues("State"));
			// Expected false for an id that already exists, compared without case.
			Assert.False(data.CheckFieldName("note"));
			Assert.Equal(new string[0], data.GetDescLines("NOTE"));

			DalvaTorTreeNode root = new DalvaTorTreeNode("");
			root.LoadTreeFromXml(data, new Panel());
			// The empty last line is not written. The new field goes into section Job with every
			// attribute, empty where unset, and one description element per line.
			data.SetDescLines("NOTE", new[] { "first", "second", "" });
			data.SaveToRootNode(root);
			Assert.Equal("<field id=\"NOTE\" name=\"Note\" type=\"Text\" editable=\"true\" maxlen=\"\" default=\"\" rows=\"\" key=\"\" sapObject=\"none\" sapProperty=\"\" sapMatchProp=\"\" sapMatchValue=\"\" image=\"\"><description>first</description><description>second</description></field>",
				data.RootNode.SelectSingleNode("config/tab/section[@title='Job']/field[@id='NOTE']").OuterXml);
		}

		[Fact]
		public void AddedFieldIsSelectedWhenAnEarlierIdBeginsWithItsId()
		{
			Run(form =>
			{
				DalvaTorStep3Panel step3 = Get<DalvaTorStep3Panel>(form, "step3Panel");
				ListBox list = Get<ListBox>(step3, "listField");
				list.SelectedItem = "DUE_DATE";
				// An existing id that only begins with NEW_FIELD0 must not be taken for the new
				// field: NEW_FIELD0 is still selected, and the renamed field keeps its Date type.
				RenameSelected(step3, "NEW_FIELD0_DUE");
				Click(step3, "btnAddField");
				Assert.Equal("NEW_FIELD0", list.SelectedItem);
				Assert.Equal("Date", Get<DalvaTorData>(form, "configData").GetFieldType("NEW_FIELD0_DUE"));
			});
		}

		[Fact]
		public void SectionWidthsNotInTheListAreKept()
		{
			// 120 and 20 are widths from outside the section panel's list; selecting each section
			// in turn must leave them unchanged.
			Edit("fieldwidth=\"50%\"", "fieldwidth=\"120\"");
			Edit("title=\"Job\" fieldwidth=\"\"", "title=\"Job\" fieldwidth=\"20\"");
			Run(form =>
			{
				Click(form, "btnNext");
				TreeView tree = Get<TreeView>(Get<DalvaTorStep4Panel>(form, "step4Panel"), "tvProject");
				tree.SelectedNode = Node(tree, "Section: Work");
				tree.SelectedNode = Node(tree, "Section: Job");
				tree.SelectedNode = Node(tree, "Section: Work");
				Assert.Equal("120", ((DalvaTorTreeNode)Node(tree, "Section: Work")).LocalXmlNode.Attributes["fieldwidth"].Value);
				Assert.Equal("20", ((DalvaTorTreeNode)Node(tree, "Section: Job")).LocalXmlNode.Attributes["fieldwidth"].Value);
			});
		}

		[Fact]
		public void LayoutWithoutAValidTabLoadsWithoutAPanel()
		{
			// Without a valid tab, the tree is loaded with a General tab holding one General
			// Information section with all four fields, and no panel is needed.
			Edit("<tab name=\"General\">", "<tab>");
			DalvaTorData data = new DalvaTorData();
			data.LoadExistPeData();
			DalvaTorTreeNode root = new DalvaTorTreeNode("");
			root.LoadTreeFromXml(data, null);
			Assert.Equal("ProjectExplorer(Tab: General(Section: General Information(Field: Work Order,Field: Due Date,Field: Status,Field: Urgent)))", Tree(root));
		}

		[Fact]
		public void FieldWithoutANameIsSetAside()
		{
			// A field without a name attribute still loads, shown as "Field: " at its place in
			// Job.
			Edit(" name=\"Urgent\"", "");
			Run(form =>
			{
				Click(form, "btnNext");
				TreeView tree = Get<TreeView>(Get<DalvaTorStep4Panel>(form, "step4Panel"), "tvProject");
				Assert.Equal("ProjectExplorer(Tab: General(Section: Work(Field: Work Order,Field: Due Date),Section: Job(Field: Status,Field: )))", Tree(tree.Nodes[0]));
			});
		}
	}
}
