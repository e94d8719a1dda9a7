/*
 * Gives each test instance its own random folder under the temp path, deleted with everything in
 * it on Dispose. The Write helpers store bytes or UTF-8 text there and return the full path; Click
 * presses a named button, and Open returns an open form of the requested type after that click.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace AtnActionTranslator_Windows.Tests
{
    /// <summary>A folder of its own for each test, a click on a form's button, and the window
    /// that such a click opens.</summary>
    public abstract class TempFiles : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this initializer makes a fresh folder per
        /// test.
        /// </summary>
        protected readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        protected string Write(string name, byte[] data)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        protected string Write(string name, string text)
        {
            return Write(name, System.Text.Encoding.UTF8.GetBytes(text));
        }

        protected static void Click(Control form, string button)
        {
            ((Button)form.Controls[button]).PerformClick();
        }

        protected static T Open<T>(Control form, string button) where T : Form
        {
            Click(form, button);
            // Last throws if the click opened no form of type T.
            return Application.OpenForms.OfType<T>().Last();
        }
    }
}
