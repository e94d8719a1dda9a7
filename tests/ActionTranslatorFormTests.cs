using System;
using System.IO;
using Xunit;

namespace AtnActionTranslator_Windows.Tests
{
    public class ActionTranslatorFormTests : TempFiles
    {
        [Fact]
        public void TranslatesFromTheWindow()
        {
            string source = Write("in.atn", Atn.Be("single post"));
            string rules = Write("rules.rul", "true;single post;pro h;\nfalse;pro h;off;\n");
            string target = Path.Combine(dir, "out.atn");
            using (ActionTranslatorForm form = new ActionTranslatorForm())
            {
                form.Show();
                form.Controls["atnTextBox"].Text = source;
                form.Controls["ruleTextBox"].Text = rules;
                form.Controls["atncopyTextBox"].Text = target;

                Click(form, "startTranslateButton");

                Assert.Equal(Atn.Be("pro h"), File.ReadAllBytes(target));
                Assert.Contains("Done!", form.Controls["consoleTextBox"].Text);
            }
        }

        [Fact]
        public void TranslatesFromTheCommandLineWithEachPairInTurn()
        {
            string source = Write("in.atn", Atn.Be("single post"));
            string target = Path.Combine(dir, "out.atn");
            StringWriter console = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(console);
            try
            {
                Run(source, target, "single post", "pro h", "pro", "con");
                Run(source, target, "single post");
            }
            finally
            {
                Console.SetOut(stdout);
            }

            Assert.Equal(Atn.Be("con h"), File.ReadAllBytes(target));
            Assert.Contains("TranslateAtn [--lenient-le] inputFile outputFile", console.ToString());
        }

        static void Run(params string[] args)
        {
            typeof(ActionTranslatorForm).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }
    }
}
