/*
 * Builds a small fixed dialog whose label shows the assembly's product name and, on the next line,
 * its version, and whose OK button, also bound to Enter, closes it.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace AtnActionTranslator_Windows
{
    /// <summary>
    /// Shows the program's name and version, both read from the assembly.
    /// </summary>
    public class InfoForm : Form
    {
        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.Button closeButton;

        public InfoForm()
        {
            InitializeComponent();
            Assembly assembly = typeof(InfoForm).Assembly;
            // Needs an AssemblyProductAttribute on the assembly; without one the lookup returns
            // null and reading Product throws.
            string product = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))).Product;
            infoLabel.Text = product + Environment.NewLine + "Version " + assembly.GetName().Version;
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.infoLabel = new System.Windows.Forms.Label();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.Location = new System.Drawing.Point(12, 12);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(260, 40);
            this.infoLabel.TabIndex = 0;
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(172, 60);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(100, 24);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "OK";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // InfoForm
            // 
            this.AcceptButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(284, 96);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.infoLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "InfoForm";
            this.Text = "Info";
            this.ResumeLayout(false);
        }
    }
}
