/*
 * Shows a localized help page in an embedded browser window. The page's file name comes from the
 * "HELP_FILE" string, and the page is loaded from the "help" folder next to the executable.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace AtnActionTranslator_Windows
{
    public class HelpForm : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.WebBrowser webBrowser1;


        public HelpForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it sets the Url of the browser created there;
            // setting Url starts loading the page.
            init();
        }

        public void init()
        {
            System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("AtnActionTranslator_Windows.strings", typeof(ActionTranslatorForm).Assembly);
            string path = Application.StartupPath;
            string filename = resmgr.GetString("HELP_FILE");
            // The help page is looked up under "help" in the program's own folder. The file name
            // comes from the localized resources, so each language can have its own page.
            webBrowser1.Url = new Uri(String.Format("file:///{0}/help/"+filename, path));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpForm));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            resources.ApplyResources(this.webBrowser1, "webBrowser1");
            this.webBrowser1.Name = "webBrowser1";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.webBrowser1);
            this.Name = "HelpForm";
            this.ResumeLayout(false);

        }
    }
}
