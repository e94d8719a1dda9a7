using System;
using System.Windows.Forms;

namespace AtnActionTranslator_Windows
{
    internal static class Program
    {
        /// <summary>
        /// With no arguments the main window opens; with arguments the program is the command
        /// line that TranslateAtn.printUsage describes.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            ActionTranslatorForm form = new ActionTranslatorForm();
            if (args.Length == 0)
            {
                Application.Run(form);
            }
            else
            {
                new TranslateAtn(form).mainprocessing(args);
            }
        }
    }
}
