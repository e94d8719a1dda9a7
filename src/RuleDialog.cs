/*
 * A dialog that shows a rule file as an editable grid, one row per line, with a checkbox flag in
 * the first column and two text columns. On opening it takes the path from the main form, when
 * there is one, and fills the grid. The load and save buttons read and write the
 * semicolon-separated lines through file dialogs. On success, each of them updates the path box,
 * the picture box and RulPathname. OK hands RulPathname back to the main form; Cancel only closes,
 * so a file already saved stays on disk while the main form keeps its old path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using AtnActionTranslator_Windows.Properties;

namespace AtnActionTranslator_Windows
{
    public class RuleDialog : Form
    {
        /// <summary>
        /// Looks up localized strings in the assembly of ActionTranslatorForm; here it only
        /// supplies the message shown when a row can't be deleted.
        /// </summary>
        private System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("AtnActionTranslator_Windows.strings", typeof(ActionTranslatorForm).Assembly);
        /// <summary>
        /// Set by init from the main form, then by loadRuleFile and the load and save buttons each
        /// time one of them succeeds; okButton_Click passes it back.
        /// </summary>
        private String rulPathname;
        public String RulPathname
        {
            get { return this.rulPathname; }
            set { this.rulPathname = value; }
        }

        /// <summary>
        /// Null when the parameterless constructor is used; every use goes through ?. so the dialog
        /// still opens, with init loading a null path.
        /// </summary>
        private ActionTranslatorForm atform;

        public RuleDialog()
        {
            this.InitializeComponent();
            this.init();
        }

        /// <summary>
        /// The form reference is stored before init runs because init reads the path from it, and
        /// InitializeComponent must run first because init touches the controls.
        /// </summary>
        public RuleDialog(ActionTranslatorForm theForm)
        {
            this.atform = theForm;
            this.InitializeComponent();
            this.init();
        }

        /// <summary>
        /// The current rule path is taken from the main form, when there is one, and loaded right
        /// away.
        /// </summary>
        private void init()
        {
            this.rulePictureBox.Image = Resources.rule_notloaded;
            // Hooks the painting of row numbers into the row headers.
            this.dataGridView1.RowPostPaint += new DataGridViewRowPostPaintEventHandler(dataGridView1_RowPostPaint);

            // show current rule and rulePath
            this.RulPathname = this.atform?.getRulFieldText();
            this.rulePathTextBox.Text = this.RulPathname;
            // With no main form the path is null; the exception that StreamReader throws for it is
            // caught in loadRuleFile, leaving the grid empty.
            this.loadRuleFile(RulPathname);
            this.rulePictureBox.Image = Resources.rule_loaded;
        }

        /// <summary>
        /// Draws the 1-based row number 12 px right of and 4 px below the row's top-left corner, so
        /// the row at index 0 shows "1".
        /// </summary>
        private void dataGridView1_RowPostPaint(object sender,
            DataGridViewRowPostPaintEventArgs e)
        {
            using (SolidBrush b = new SolidBrush(this.dataGridView1.RowHeadersDefaultCellStyle.ForeColor))
            {
                // Mono leaves the inherited row style without a font, so the grid's own is used.
                e.Graphics.DrawString((e.RowIndex + 1).ToString(),
                    e.InheritedRowStyle.Font ?? this.dataGridView1.Font, b, e.RowBounds.Location.X + 12, e.RowBounds.Location.Y + 4);
            }
        }

        /// <summary>
        /// The added row has null cells; on save a null flag is written as False and null texts as
        /// empty.
        /// </summary>
        private void insertRowButton_Click(object sender, EventArgs e)
        {
            // add rule statement to datagridview
            this.dataGridView1.Rows.Add();
        }

        private void deleteRowButton_Click(object sender, EventArgs e)
        {
            // RemoveAt throws InvalidOperationException for the grid's uncommitted new row; that
            // case becomes a localized message instead of a crash.
            try
            {
                // delete rule-statement
                int rindex = this.dataGridView1.CurrentCell.RowIndex;
                if (rindex > -1)
                {
                    this.dataGridView1.Rows.RemoveAt(rindex);
                    this.dataGridView1.Refresh();
                }
            } catch (System.InvalidOperationException)
            {
                MessageBox.Show(resmgr.GetString("ROW_DEL"));
            }
        }

        /// <summary>
        /// Moves the selected row up by taking the row above out and putting it back at the
        /// selected index. With index 3, row 2 is removed, the selected row slides to 2, and the
        /// old row 2 goes back in at 3.
        /// </summary>
        private void upRowButton_Click(object sender, EventArgs e)
        {
            // move the rulestatement up in the rulefile
            if (this.dataGridView1.RowCount > 0 && this.dataGridView1.SelectedRows.Count > 0)
            {
                int rowCount = this.dataGridView1.Rows.Count;
                // Whole rows must be selected for the check above to pass, but the row index is
                // read from the first selected cell.
                int index = this.dataGridView1.SelectedCells[0].OwningRow.Index;
                // The grid's extra empty row is last and is not moved.
                if (index == 0 || index == rowCount - 1)
                {
                    return;
                }
                DataGridViewRowCollection rows = this.dataGridView1.Rows;
                DataGridViewRow row = rows[index - 1];
                rows.Remove(row);
                row.Frozen = false;
                rows.Insert(index, row);
                this.dataGridView1.ClearSelection();
                // Re-selects the moved row at its new place so repeated clicks keep moving the
                // same rule.
                this.dataGridView1.Rows[index - 1].Selected = true;
            }
        }

        /// <summary>
        /// Mirror of upRowButton_Click: the row below is removed and reinserted at the selected
        /// index, so the selected row ends one lower. With index 1, row 2 goes to 1 and the
        /// selected row becomes 2.
        /// </summary>
        private void downRowButton_Click(object sender, EventArgs e)
        {
            // move the rulestatement down in the rulefile
            if (this.dataGridView1.RowCount > 0 && this.dataGridView1.SelectedRows.Count > 0)
            {
                int rowCount = this.dataGridView1.Rows.Count;
                int index = this.dataGridView1.SelectedCells[0].OwningRow.Index;
                // The last index is treated as the grid's extra empty row. With 4 rows, index 2 is
                // the last real rule and stays put, and so does the empty row at 3.
                if (index >= rowCount - 2)
                {
                    return;
                }
                DataGridViewRowCollection rows = this.dataGridView1.Rows;
                DataGridViewRow row = rows[index + 1];
                rows.Remove(row);
                row.Frozen = false;
                rows.Insert(index, row);
                this.dataGridView1.ClearSelection();
                this.dataGridView1.Rows[index + 1].Selected = true;
            }
        }

        /// <summary>
        /// SetValues with a single value fills only the first cell, the checkbox, and leaves both
        /// text columns unchanged.
        /// </summary>
        private void selectAllButton_Click(object sender, EventArgs e)
        {
            // checkbox all rules to active ones
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                dataGridView1.Rows[row.Index].SetValues(new Object[] { true });
            }
        }

        private void deselectAllButton_Click(object sender, EventArgs e)
        {
            // uncheckbox all rules to deactive ones
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                dataGridView1.Rows[row.Index].SetValues(new Object[] { false });
            }
        }

        private void loadRuleButton_Click(object sender, EventArgs e)
        {
            // load new rulefile from PC
            if (openRuleDialog.ShowDialog() == DialogResult.OK)
            {
                // The grid is cleared before the file is opened, so a read failure leaves it empty
                // or partly filled while RulPathname keeps its old value.
                dataGridView1.Rows.Clear();
                String rulPath = openRuleDialog.FileName;
                try
                {
                    using (StreamReader sr = new StreamReader(rulPath))
                    {
                        while (sr.Peek() >= 0)
                        {
                            String line = sr.ReadLine();
                            // Expected line layout is "flag;search;replace;". A line with fewer
                            // than two semicolons is skipped, as the main form skips it.
                            String[] arr = line.Split(';');
                            // Split keeps the empty piece after the trailing semicolon:
                            // "1;foo;bar;" gives ["1","foo","bar",""] and becomes the row (true,
                            // foo, bar), while ";foo;bar;" or "yes;foo;;" is skipped because a
                            // field is empty.
                            if (arr.Length >= 3 && !"".Equals(arr[0]) && !"".Equals(arr[1]) && !"".Equals(arr[2]))
                            {
                                dataGridView1.Rows.Add(new Object[] { convertToBoolean(arr[0]), arr[1], arr[2] });
                            }
                        }
                    }

                    // show used rulenname in textbox and set the rulPath 
                    this.rulePathTextBox.Text = openRuleDialog.FileName;
                    this.rulePictureBox.Image = Resources.rule_loaded;
                    RulPathname = rulPath;
                }
                catch (Exception exc)
                {
                    Console.WriteLine("The file could not be read:");
                    Console.WriteLine(exc.Message);
                    MessageBox.Show(exc.Message);
                }
            }
        }

        /// <summary>
        /// Writes each grid row as flag;text;text; followed by a newline; the file is only written
        /// once the user confirms the save dialog.
        /// </summary>
        private void saveRuleButton_Click(object sender, EventArgs e)
        {
            // write new rulefile to PC
            if (saveRuleDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    using (StreamWriter sw = new StreamWriter(saveRuleDialog.FileName))
                    {
                        // The enumeration includes the grid's empty new row, which is written as
                        // "False;;;"; on reading, such a line and any row with an empty text are
                        // skipped.
                        foreach (DataGridViewRow row in dataGridView1.Rows)
                        {
                            Object cell1 = row.Cells[0].Value;
                            if (cell1 == null)
                            {
                                // Writes the bool false, which StreamWriter writes as "False"; a
                                // checked cell writes "True", and convertToBoolean reads both back
                                // case-insensitively.
                                sw.Write(false);
                            }
                            else
                            {
                                sw.Write(cell1.ToString());
                            }
                            sw.Write(";");
                            Object cell2 = row.Cells[1].Value;
                            if (cell2 == null)
                            {
                                sw.Write("");
                            }
                            else
                            {
                                sw.Write(cell2.ToString());
                            }
                            sw.Write(";");
                            Object cell3 = row.Cells[2].Value;
                            if (cell3 == null)
                            {
                                sw.Write("");
                            }
                            else
                            {
                                sw.Write(cell3.ToString());
                            }
                            sw.Write(";");
                            sw.Write(Environment.NewLine);
                        }
                    }
                    // show rulename in texfield
                    this.rulePathTextBox.Text = saveRuleDialog.FileName;
                    this.rulePictureBox.Image = Resources.rule_loaded;
                    RulPathname = saveRuleDialog.FileName;
                }
                catch (Exception exc)
                {
                    Console.WriteLine("The file could not be written:");
                    Console.WriteLine(exc.Message);
                    MessageBox.Show(exc.Message);
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // change rulepathname in mainform
            this.atform?.setRulPathAndTextfield(this.RulPathname);
            // close window
            this.Close();
        }

        /// <summary>
        /// Leaves the main form untouched; edits not saved to a file are lost.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // close window
            this.Close();
        }

        /// <summary>
        /// Uses the same parsing as loadRuleButton_Click, but on failure it only writes to the
        /// console, shows no message box and leaves RulPathname as it was.
        /// </summary>
        private void loadRuleFile(String pathname)
        {
            dataGridView1.Rows.Clear();
            try
            {
                using (StreamReader sr = new StreamReader(pathname))
                {
                    while (sr.Peek() >= 0)
                    {
                        String line = sr.ReadLine();
                        String[] arr = line.Split(';');
                        if (arr.Length >= 3 && !"".Equals(arr[0]) && !"".Equals(arr[1]) && !"".Equals(arr[2]))
                        {
                            dataGridView1.Rows.Add(new Object[] { convertToBoolean(arr[0]), arr[1], arr[2] });
                        }
                    }
                }

                // show used rulenname in textbox and set the rulPath 
                this.rulePathTextBox.Text = pathname;
                this.rulePictureBox.Image = Resources.rule_loaded;
                RulPathname = pathname;
            }
            catch (Exception exc)
            {
                Console.WriteLine("The rulfile could not be read:");
                Console.WriteLine(exc.Message);
            }
        }

        /// convert string with sth. from "boolish" to boolean ("true" or "false")
        /// if nothing relevant is detected 'false' will be createt
        private bool convertToBoolean(string value)
        {
            bool ret = false;
            // Only "1", "yes", "true" and "on" in any letter case give true; "0", "no", an empty
            // string and anything else give false.
            if (("1".Equals(value, StringComparison.InvariantCultureIgnoreCase) || 
                 "yes".Equals(value, StringComparison.InvariantCultureIgnoreCase) || 
                 "true".Equals(value, StringComparison.InvariantCultureIgnoreCase) || 
                 "on".Equals(value, StringComparison.InvariantCultureIgnoreCase)))
            {
                ret = true;
            }
            return ret;
        }

        private IContainer components;
        private PictureBox rulePictureBox;
        private TextBox rulePathTextBox;
        private DataGridView dataGridView1;
        private Button insertRowButton;
        private Button deleteRowButton;
        private Button upRowButton;
        private Button downRowButton;
        private Button selectAllButton;
        private Button deselectAllButton;
        private Button loadRuleButton;
        private Button saveRuleButton;
        private Button okButton;
        private Button cancelButton;
        private OpenFileDialog openRuleDialog;
        private SaveFileDialog saveRuleDialog;
        /// <summary>
        /// Cells[0], Cells[1] and Cells[2] in the save and load code rely on these three columns
        /// being added in this order.
        /// </summary>
        private DataGridViewCheckBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text, sizes and positions come from the form's resource file through ApplyResources;
        /// every button's Click handler is wired here, so a new button needs its handler added in
        /// the same way.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RuleDialog));
            this.rulePathTextBox = new TextBox();
            this.dataGridView1 = new DataGridView();
            this.Column1 = new DataGridViewCheckBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.insertRowButton = new Button();
            this.deleteRowButton = new Button();
            this.upRowButton = new Button();
            this.downRowButton = new Button();
            this.selectAllButton = new Button();
            this.deselectAllButton = new Button();
            this.loadRuleButton = new Button();
            this.saveRuleButton = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.openRuleDialog = new OpenFileDialog();
            this.saveRuleDialog = new SaveFileDialog();
            this.rulePictureBox = new PictureBox();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((ISupportInitialize)(this.rulePictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // rulePathTextBox
            // 
            resources.ApplyResources(this.rulePathTextBox, "rulePathTextBox");
            this.rulePathTextBox.Name = "rulePathTextBox";
            this.rulePathTextBox.ReadOnly = true;
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
                this.Column1,
                this.Column2,
                this.Column3});
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            // 
            // Column1
            // 
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.Resizable = DataGridViewTriState.True;
            this.Column1.SortMode = DataGridViewColumnSortMode.Automatic;
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            // 
            // Column3
            // 
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            // 
            // insertRowButton
            // 
            resources.ApplyResources(this.insertRowButton, "insertRowButton");
            this.insertRowButton.Name = "insertRowButton";
            this.insertRowButton.UseVisualStyleBackColor = true;
            this.insertRowButton.Click += new EventHandler(this.insertRowButton_Click);
            // 
            // deleteRowButton
            // 
            resources.ApplyResources(this.deleteRowButton, "deleteRowButton");
            this.deleteRowButton.Name = "deleteRowButton";
            this.deleteRowButton.UseVisualStyleBackColor = true;
            this.deleteRowButton.Click += new EventHandler(this.deleteRowButton_Click);
            // 
            // upRowButton
            // 
            resources.ApplyResources(this.upRowButton, "upRowButton");
            this.upRowButton.Name = "upRowButton";
            this.upRowButton.UseVisualStyleBackColor = true;
            this.upRowButton.Click += new EventHandler(this.upRowButton_Click);
            // 
            // downRowButton
            // 
            resources.ApplyResources(this.downRowButton, "downRowButton");
            this.downRowButton.Name = "downRowButton";
            this.downRowButton.UseVisualStyleBackColor = true;
            this.downRowButton.Click += new EventHandler(this.downRowButton_Click);
            // 
            // selectAllButton
            // 
            resources.ApplyResources(this.selectAllButton, "selectAllButton");
            this.selectAllButton.Name = "selectAllButton";
            this.selectAllButton.UseVisualStyleBackColor = true;
            this.selectAllButton.Click += new EventHandler(this.selectAllButton_Click);
            // 
            // deselectAllButton
            // 
            resources.ApplyResources(this.deselectAllButton, "deselectAllButton");
            this.deselectAllButton.Name = "deselectAllButton";
            this.deselectAllButton.UseVisualStyleBackColor = true;
            this.deselectAllButton.Click += new EventHandler(this.deselectAllButton_Click);
            // 
            // loadRuleButton
            // 
            resources.ApplyResources(this.loadRuleButton, "loadRuleButton");
            this.loadRuleButton.Name = "loadRuleButton";
            this.loadRuleButton.UseVisualStyleBackColor = true;
            this.loadRuleButton.Click += new EventHandler(this.loadRuleButton_Click);
            // 
            // saveRuleButton
            // 
            resources.ApplyResources(this.saveRuleButton, "saveRuleButton");
            this.saveRuleButton.Name = "saveRuleButton";
            this.saveRuleButton.UseVisualStyleBackColor = true;
            this.saveRuleButton.Click += new EventHandler(this.saveRuleButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // openRuleDialog
            // 
            resources.ApplyResources(this.openRuleDialog, "openRuleDialog");
            // 
            // saveRuleDialog
            // 
            resources.ApplyResources(this.saveRuleDialog, "saveRuleDialog");
            // 
            // rulePictureBox
            // 
            resources.ApplyResources(this.rulePictureBox, "rulePictureBox");
            this.rulePictureBox.Name = "rulePictureBox";
            this.rulePictureBox.TabStop = false;
            // 
            // RuleDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.saveRuleButton);
            this.Controls.Add(this.loadRuleButton);
            this.Controls.Add(this.deselectAllButton);
            this.Controls.Add(this.selectAllButton);
            this.Controls.Add(this.downRowButton);
            this.Controls.Add(this.upRowButton);
            this.Controls.Add(this.deleteRowButton);
            this.Controls.Add(this.insertRowButton);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.rulePathTextBox);
            this.Controls.Add(this.rulePictureBox);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "RuleDialog";
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            ((ISupportInitialize)(this.rulePictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
