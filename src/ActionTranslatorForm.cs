/*
 * Lets the user pick a source action file, a target action file and a rule file, by file dialogs,
 * by dropping files onto the text boxes, or through the rule editor dialog. The start button is
 * enabled only while all three path boxes contain text. Starting builds an argument array in a
 * fixed order and passes it to TranslateAtn.mainprocessing, whose TranslateAtn is constructed with
 * this form. The order is the optional "--lenient-le" flag, then the source path, then the target
 * path, then the pairs of strings read from the rule file. Status text is appended to the console
 * box through printout.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AtnActionTranslator_Windows
{
    public class ActionTranslatorForm : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button infoButton;
        private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.TextBox atnTextBox;
        private System.Windows.Forms.Button atnButton;
        private System.Windows.Forms.TextBox ruleTextBox;
        private System.Windows.Forms.Button ruleButton;
        private System.Windows.Forms.Button editRuleButton;
        private System.Windows.Forms.TextBox atncopyTextBox;
        private System.Windows.Forms.Button saveAtnButton;
        private System.Windows.Forms.Button resetFilesButton;
        private System.Windows.Forms.CheckBox useLittleEndianCheckbox;
        private System.Windows.Forms.Button startTranslateButton;
        private System.Windows.Forms.PictureBox atnPictureBox;
        private System.Windows.Forms.PictureBox rulePictureBox;
        private System.Windows.Forms.PictureBox atnCopyPictureBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox consoleTextBox;
        private System.Windows.Forms.Button clearConsoleButton;
        private System.Windows.Forms.Button copyConsoleButton;
        private System.Windows.Forms.Button exitButton;
        private OpenFileDialog openAtnDialog;
        private OpenFileDialog openRuleFileDialog;
        private SaveFileDialog saveAtnFileDialog;
        private Label label2; 
        /// <summary>
        /// Looks up localized strings from the "AtnActionTranslator_Windows.strings" resources in
        /// this assembly; startProcessing uses it for the empty-rule-set warning.
        /// </summary>
        System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("AtnActionTranslator_Windows.strings", typeof(ActionTranslatorForm).Assembly);

        public ActionTranslatorForm()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it sets images and handlers on controls
            // that InitializeComponent creates.
            myInitializeComponent();

        }
		
        /// <summary>
        /// Puts the three status images back to their not-loaded state, disables start, and
        /// attaches the drag-and-drop and TextChanged handlers; resetFilesButton_Click calls it
        /// again.
        /// </summary>
        public void myInitializeComponent()
        {
            atnPictureBox.Image = global::AtnActionTranslator_Windows.Properties.Resources.atncopy_notloaded;
            rulePictureBox.Image = global::AtnActionTranslator_Windows.Properties.Resources.rule_notloaded;
            atnCopyPictureBox.Image = global::AtnActionTranslator_Windows.Properties.Resources.atncopy_notloaded;
            this.startTranslateButton.Enabled = false;

            // set up dragndrop for text fields
            atnTextBox.AllowDrop = true;
            atnTextBox.DragEnter += new DragEventHandler(atnTextBox_DragOver);

            atnTextBox.DragDrop += new DragEventHandler(atnTextBox_DragDrop);
            atnTextBox.TextChanged += new EventHandler(allTextBoxes_TextChanged);
            atncopyTextBox.AllowDrop = true;
            atncopyTextBox.DragOver += new DragEventHandler(atncopyTextBox_DragOver);
            atncopyTextBox.DragDrop += new DragEventHandler(atncopyTextBox_DragDrop);
            atncopyTextBox.TextChanged += new EventHandler(allTextBoxes_TextChanged);
            ruleTextBox.AllowDrop = true;
            ruleTextBox.DragOver += new DragEventHandler(ruleTextBox_DragOver);
            ruleTextBox.DragDrop += new DragEventHandler(ruleTextBox_DragDrop);
            ruleTextBox.TextChanged += new EventHandler(allTextBoxes_TextChanged);
        }


        // disable start button if at least one textbox is empty
        void allTextBoxes_TextChanged(object sender, EventArgs e)
        {
            // Only text length is tested here, not whether the files exist, so typed paths also
            // enable start.
            bool atnNotEmpty = atnTextBox.TextLength > 0;
            bool atncopyNotEmpty = atncopyTextBox.TextLength > 0;
            bool ruleNotEmpty = ruleTextBox.TextLength > 0;

            if (atnNotEmpty && atncopyNotEmpty && ruleNotEmpty)
            {
                this.startTranslateButton.Enabled = true;
            }
            else
            {
                this.startTranslateButton.Enabled = false;
            }
        }

        private void atnTextBox_DragDrop(object sender, DragEventArgs e)
        {
            // Only the first dropped file is looked at. The drop is ignored unless that file
            // exists and its name ends in ".atn", compared case-sensitively, so "a.ATN" is
            // rejected.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] fileName = (string[])e.Data.GetData(DataFormats.FileDrop);

                if (File.Exists(fileName[0]) && fileName[0].EndsWith(".atn"))
                {
                    atnTextBox.Text = fileName[0];
                    this.atnPictureBox.Image = global::AtnActionTranslator_Windows.Properties.Resources.atn_loaded;
                }
            }
        }

        /// <summary>
        /// Shows the copy cursor for any file drop; the extension and existence checks happen only
        /// when the file is dropped.
        /// </summary>
        private void atnTextBox_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void atncopyTextBox_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] fileName = (string[])e.Data.GetData(DataFormats.FileDrop);

                // A dropped target must already exist; a new target file can only be chosen
                // through the save dialog.
                if (File.Exists(fileName[0]) && fileName[0].EndsWith(".atn"))
                {
                    atncopyTextBox.Text = fileName[0];
                    this.atnCopyPictureBox.Image = global::AtnActionTranslator_Windows.Properties.Resources.atncopy_loaded;
                }
            }
        }

        private void atncopyTextBox_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void ruleTextBox_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] fileName = (string[])e.Data.GetData(DataFormats.FileDrop);

                // Same check as for the action files, but the name must end in ".rul".
                if (File.Exists(fileName[0]) && fileName[0].EndsWith(".rul"))
                {
                    ruleTextBox.Text = fileName[0];
                    this.rulePictureBox.Image = global::AtnActionTranslator_Windows.Properties.Resources.rule_loaded;
                }
            }
        }

        private void ruleTextBox_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }



        private void atnButton_Click(object sender, EventArgs e)
        {
            if (openAtnDialog.ShowDialog() == DialogResult.OK)
            {
                this.atnTextBox.Text = openAtnDialog.FileName;
                this.atnPictureBox.Image = global::AtnActionTranslator_Windows.Properties.Resources.atn_loaded;
            }
        }


        private void ruleButton_Click(object sender, EventArgs e)
        {
           if (openRuleFileDialog.ShowDialog() == DialogResult.OK)
            {
                ruleTextBox.Text = openRuleFileDialog.FileName;
                this.rulePictureBox.Image = global::AtnActionTranslator_Windows.Properties.Resources.rule_loaded;
            }
         }

        private void editRuleButton_Click(object sender, EventArgs e)
        {
            // Show opens the dialog modeless, so the main form stays usable while it is open; the
            // dialog is given this form.
            RuleDialog ruleDialog = new RuleDialog(this);
            ruleDialog.Show();
        }

        private void saveAtnButton_Click(object sender, EventArgs e)
        {
            if(saveAtnFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Only records the target path; nothing is written until translation runs.
                atncopyTextBox.Text = saveAtnFileDialog.FileName;
                this.atnCopyPictureBox.Image = global::AtnActionTranslator_Windows.Properties.Resources.atncopy_loaded;
            }
        }


        private void resetFilesButton_Click(object sender, EventArgs e)
        {
            // Clearing the boxes raises TextChanged, which disables start before
            // myInitializeComponent resets the images.
            atnTextBox.Text = "";
            ruleTextBox.Text = "";
            atncopyTextBox.Text = "";
            myInitializeComponent();
        }


        private void startTranslateButton_Click(object sender, EventArgs e)
        {
            this.startProcessing();
        }



        private void clearConsoleButton_Click(object sender, EventArgs e)
        {
            this.consoleTextBox.Text = "";
        }


        private void copyConsoleButton_Click(object sender, EventArgs e)
        {

            String txt = consoleTextBox.Text;
            // Clipboard.SetText throws on an empty string, so an empty console only clears the
            // clipboard.
            Clipboard.Clear();
            if (txt.Length > 0)
            {
                Clipboard.SetText(txt);
            }
        }


        private void exitButton_Click(object sender, EventArgs e)
        {
          Application.Exit();
        }


        private void infoButton_Click(object sender, EventArgs e)
        {
            InfoForm infoForm = new InfoForm();
            infoForm.Show();
        }


        private void helpButton_Click(object sender, EventArgs e)
        {
            HelpForm helpForm = new HelpForm();
            helpForm.Show();
        }


        /*
        * Main processing
        */

        private void startProcessing()
        {
            // Gathered as strings and later converted to the args array, so the order of the Add
            // calls is the argument order.
            ArrayList list = new ArrayList();
            ArrayList rules;
            string[] args;

            // collect pathnames
            TranslateAtn act = new TranslateAtn(this);
            string sourcePathname = atnTextBox.Text;
            string copyPathname = atncopyTextBox.Text;
            string rulePathname = this.ruleTextBox.Text;
            if(useLittleEndianCheckbox.Checked)
            {
               list.Add("--lenient-le");
            }
            // Plain ordinal string equality, so the same file written with different case or a
            // different path form is not detected. The backup overwrites any existing ".bak". It
            // is made before the rules are checked, so it exists even when the run stops on an
            // empty rule set.
            if(sourcePathname == copyPathname)
            {
                // bak-up the original file
                File.Copy(sourcePathname, sourcePathname + ".bak", true);
            }
            list.Add(sourcePathname);
            list.Add(copyPathname);

            // collect rule set
            rules = processRuleFile(rulePathname);
            // Empty when the rule path is blank, the file cannot be read, or no line is enabled;
            // the run stops here, before the console is cleared.
            if(rules.Count == 0)
            {
                string p1 = resmgr.GetString("WARN_RULE_TEXT");
                string p2 = resmgr.GetString("WARN_RULE_TEXT2");
                string caption = resmgr.GetString("WARN_RULE");
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                // Displays the MessageBox.
                MessageBox.Show(p1 + System.Environment.NewLine + p2, caption, buttons);
                return;
            }
            list.AddRange(rules);

            // Now create the "args" array of parameters
            args = (string[])list.ToArray(typeof(string));

            // clear any old output txt
            consoleTextBox.Clear();
            // Run the processing
            act.mainprocessing(args);
        }

        // Opens the given file and parses its contents for rules. Those rules are returned as Arraylist.
        private ArrayList processRuleFile(string pathname)
        {
            // Each line is split on ';' as flag;from;to. "true;Foo;Bar" adds "Foo" and then "Bar".
            // "0;Foo;Bar" and "1;;Bar" are skipped. Fields after the third are ignored. The flag
            // is "true" or "1", ignoring case, and is not trimmed, so " true" is rejected.
            ArrayList rules = new ArrayList();

            if("" != pathname && pathname != null)
            {
                try
                {
                    using(StreamReader sr = new StreamReader(pathname))
                    {
                        // Peek returns -1 at the end of the stream, which ends the loop.
                        while(sr.Peek() >= 0)
                        {
                            // process the line
                            string source = sr.ReadLine();
                            char splitchar = ';';
                            string[] result = source.Split(splitchar);

                            if(result.Length >= 3 && !"".Equals(result[0]) && !"".Equals(result[1]) && !"".Equals(result[2]))
                            {
                                if("true".Equals(result[0], StringComparison.InvariantCultureIgnoreCase)
                                    || "1".Equals(result[0], StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // add the rule to the Arraylist
                                    rules.Add(result[1]);
                                    rules.Add(result[2]);
                                }
                            }

                        }

                    }
                }
                catch(Exception e)
				{
					Console.WriteLine("The rule file could not be processed:");
					Console.WriteLine(e.Message);
					printout(e.Message);
				}
                
            }

            return rules;
        }

        
        /*
         * Status output.
         */

        public void printout(String text)
        {
            // Each call adds exactly one line to the form's console box.
            consoleTextBox.AppendText(text + System.Environment.NewLine);
        }

        /// <summary>
        /// Setting the text raises TextChanged, so the start button state is updated, but the rule
        /// status image is left unchanged.
        /// </summary>
        public void setRulPathAndTextfield(string rulPathname)
        {
            ruleTextBox.Text = rulPathname;
        }

        public string getRulFieldText()
        {
            return ruleTextBox.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies the localized layout and text from the form's resources,
        /// and wires the button Click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionTranslatorForm));
            this.infoButton = new System.Windows.Forms.Button();
            this.helpButton = new System.Windows.Forms.Button();
            this.atnTextBox = new System.Windows.Forms.TextBox();
            this.atnButton = new System.Windows.Forms.Button();
            this.ruleTextBox = new System.Windows.Forms.TextBox();
            this.ruleButton = new System.Windows.Forms.Button();
            this.editRuleButton = new System.Windows.Forms.Button();
            this.atncopyTextBox = new System.Windows.Forms.TextBox();
            this.saveAtnButton = new System.Windows.Forms.Button();
            this.resetFilesButton = new System.Windows.Forms.Button();
            this.useLittleEndianCheckbox = new System.Windows.Forms.CheckBox();
            this.startTranslateButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.consoleTextBox = new System.Windows.Forms.TextBox();
            this.clearConsoleButton = new System.Windows.Forms.Button();
            this.copyConsoleButton = new System.Windows.Forms.Button();
            this.exitButton = new System.Windows.Forms.Button();
            this.openAtnDialog = new System.Windows.Forms.OpenFileDialog();
            this.openRuleFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveAtnFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.atnCopyPictureBox = new System.Windows.Forms.PictureBox();
            this.rulePictureBox = new System.Windows.Forms.PictureBox();
            this.atnPictureBox = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.atnCopyPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rulePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.atnPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // infoButton
            // 
            resources.ApplyResources(this.infoButton, "infoButton");
            this.infoButton.Name = "infoButton";
            this.infoButton.UseVisualStyleBackColor = true;
            this.infoButton.Click += new System.EventHandler(this.infoButton_Click);
            // 
            // helpButton
            // 
            resources.ApplyResources(this.helpButton, "helpButton");
            this.helpButton.Name = "helpButton";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // atnTextBox
            // 
            resources.ApplyResources(this.atnTextBox, "atnTextBox");
            this.atnTextBox.Name = "atnTextBox";
            // 
            // atnButton
            // 
            resources.ApplyResources(this.atnButton, "atnButton");
            this.atnButton.Name = "atnButton";
            this.atnButton.UseVisualStyleBackColor = true;
            this.atnButton.Click += new System.EventHandler(this.atnButton_Click);
            // 
            // ruleTextBox
            // 
            resources.ApplyResources(this.ruleTextBox, "ruleTextBox");
            this.ruleTextBox.Name = "ruleTextBox";
            // 
            // ruleButton
            // 
            resources.ApplyResources(this.ruleButton, "ruleButton");
            this.ruleButton.Name = "ruleButton";
            this.ruleButton.UseVisualStyleBackColor = true;
            this.ruleButton.Click += new System.EventHandler(this.ruleButton_Click);
            // 
            // editRuleButton
            // 
            resources.ApplyResources(this.editRuleButton, "editRuleButton");
            this.editRuleButton.Name = "editRuleButton";
            this.editRuleButton.UseVisualStyleBackColor = true;
            this.editRuleButton.Click += new System.EventHandler(this.editRuleButton_Click);
            // 
            // atncopyTextBox
            // 
            resources.ApplyResources(this.atncopyTextBox, "atncopyTextBox");
            this.atncopyTextBox.Name = "atncopyTextBox";
            // 
            // saveAtnButton
            // 
            resources.ApplyResources(this.saveAtnButton, "saveAtnButton");
            this.saveAtnButton.Name = "saveAtnButton";
            this.saveAtnButton.UseVisualStyleBackColor = true;
            this.saveAtnButton.Click += new System.EventHandler(this.saveAtnButton_Click);

            // 
            // resetFilesButton
            // 
            resources.ApplyResources(this.resetFilesButton, "resetFilesButton");
            this.resetFilesButton.Name = "resetFilesButton";
            this.resetFilesButton.UseVisualStyleBackColor = true;
            this.resetFilesButton.Click += new System.EventHandler(this.resetFilesButton_Click);
            // 
            // useLittleEndianCheckbox
            // 
            resources.ApplyResources(this.useLittleEndianCheckbox, "useLittleEndianCheckbox");
            this.useLittleEndianCheckbox.Name = "useLittleEndianCheckbox";
            this.useLittleEndianCheckbox.UseVisualStyleBackColor = true;
            // 
            // startTranslateButton
            // 
            resources.ApplyResources(this.startTranslateButton, "startTranslateButton");
            this.startTranslateButton.Name = "startTranslateButton";
            this.startTranslateButton.UseVisualStyleBackColor = true;
            this.startTranslateButton.Click += new System.EventHandler(this.startTranslateButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // consoleTextBox
            // 
            this.consoleTextBox.BackColor = System.Drawing.SystemColors.WindowText;
            this.consoleTextBox.ForeColor = System.Drawing.SystemColors.Info;
            resources.ApplyResources(this.consoleTextBox, "consoleTextBox");
            this.consoleTextBox.Name = "consoleTextBox";
            // 
            // clearConsoleButton
            // 
            resources.ApplyResources(this.clearConsoleButton, "clearConsoleButton");
            this.clearConsoleButton.Name = "clearConsoleButton";
            this.clearConsoleButton.UseVisualStyleBackColor = true;
            this.clearConsoleButton.Click += new System.EventHandler(this.clearConsoleButton_Click);
            // 
            // copyConsoleButton
            // 
            resources.ApplyResources(this.copyConsoleButton, "copyConsoleButton");
            this.copyConsoleButton.Name = "copyConsoleButton";
            this.copyConsoleButton.UseVisualStyleBackColor = true;
            this.copyConsoleButton.Click += new System.EventHandler(this.copyConsoleButton_Click);
            // 
            // exitButton
            // 
            resources.ApplyResources(this.exitButton, "exitButton");
            this.exitButton.Name = "exitButton";
            this.exitButton.UseVisualStyleBackColor = true;
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            // 
            // openAtnDialog
            // 
            resources.ApplyResources(this.openAtnDialog, "openAtnDialog");
            // 
            // openRuleFileDialog
            // 
            resources.ApplyResources(this.openRuleFileDialog, "openRuleFileDialog");
            // 
            // saveAtnFileDialog
            // 
            resources.ApplyResources(this.saveAtnFileDialog, "saveAtnFileDialog");
            // 
            // atnCopyPictureBox
            // 
            resources.ApplyResources(this.atnCopyPictureBox, "atnCopyPictureBox");
            this.atnCopyPictureBox.Name = "atnCopyPictureBox";
            this.atnCopyPictureBox.TabStop = false;
            // 
            // rulePictureBox
            // 
            resources.ApplyResources(this.rulePictureBox, "rulePictureBox");
            this.rulePictureBox.Name = "rulePictureBox";
            this.rulePictureBox.TabStop = false;
            // 
            // atnPictureBox
            // 
            resources.ApplyResources(this.atnPictureBox, "atnPictureBox");
            this.atnPictureBox.Name = "atnPictureBox";
            this.atnPictureBox.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.exitButton);
            this.Controls.Add(this.copyConsoleButton);
            this.Controls.Add(this.clearConsoleButton);
            this.Controls.Add(this.consoleTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.atnCopyPictureBox);
            this.Controls.Add(this.rulePictureBox);
            this.Controls.Add(this.atnPictureBox);
            this.Controls.Add(this.startTranslateButton);
            this.Controls.Add(this.useLittleEndianCheckbox);
            this.Controls.Add(this.resetFilesButton);
            this.Controls.Add(this.saveAtnButton);
            this.Controls.Add(this.atncopyTextBox);
            this.Controls.Add(this.editRuleButton);
            this.Controls.Add(this.ruleButton);
            this.Controls.Add(this.ruleTextBox);
            this.Controls.Add(this.atnButton);
            this.Controls.Add(this.atnTextBox);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.infoButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ActionTranslatorForm";
            ((System.ComponentModel.ISupportInitialize)(this.atnCopyPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rulePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.atnPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
