using System.IO;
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
                InfoForm info = Open<InfoForm>(form, "infoButton");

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
                HelpForm help = Open<HelpForm>(form, "helpButton");

                // Mono's browser has no engine here and reads no address back, so the page that
                // HelpForm.init points it at is looked up beside the program.
                Assert.True(help.Visible);
                Assert.True(File.Exists(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "help", strings.HELP_FILE)));
                help.Close();
            }
        }
    }
}
