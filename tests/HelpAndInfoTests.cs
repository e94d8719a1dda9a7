using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AtnActionTranslator_Windows.Tests
{
    public class HelpAndInfoTests : TempFiles
    {
        [Fact]
        public void InfoShowsTheVersionAndCloses()
        {
            using (ActionTranslatorForm form = new ActionTranslatorForm())
            {
                form.Show();
                Click(form, "infoButton");
                InfoForm info = Application.OpenForms.OfType<InfoForm>().Last();

                Assert.Contains("Version " + typeof(InfoForm).Assembly.GetName().Version, info.Controls["infoLabel"].Text);
                Click(info, "closeButton");
                Assert.True(info.IsDisposed);
            }
        }

        [Fact]
        public void HelpOpensAndItsPageShipsBesideTheProgram()
        {
            using (ActionTranslatorForm form = new ActionTranslatorForm())
            {
                form.Show();
                Click(form, "helpButton");
                HelpForm help = Application.OpenForms.OfType<HelpForm>().Last();

                // Mono's browser has no engine here and reads no address back, so the page that
                // HelpForm.init points it at is looked up the same way.
                Assert.True(help.Visible);
                Assert.True(File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "help", strings.HELP_FILE)));
                help.Close();
            }
        }
    }
}
