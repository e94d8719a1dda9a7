/*
 * Drives the main window and the command-line entry point end to end on files under dir from
 * TempFiles. Each window test fills the source, rule and target boxes, clicks a button, then
 * checks the written bytes and the console text. A rule line holds an enabled flag, a search text
 * and a replacement, each ending in a semicolon.
 */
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
            // The second rule is switched off, so only the first applies and the output reads "pro
            // h", not "off".
            string rules = Write("rules.rul", "true;single post;pro h;\nfalse;pro h;off;\n");
            string target = Path.Combine(dir, "out.atn");
            using (ActionTranslatorForm form = Filled(source, rules, target))
            {
                Click(form, "startTranslateButton");

                Assert.Equal(Atn.Be("pro h"), File.ReadAllBytes(target));
                Assert.Contains("Done!", form.Controls["consoleTextBox"].Text);
            }
        }

        [Fact]
        public void TranslatingInPlaceAgainReplacesTheEarlierBackup()
        {
            string source = Write("in.atn", Atn.Be("single post"));
            // A stale backup already exists; translating in place must overwrite it with the
            // current source rather than keep "older".
            Write("in.atn.bak", Atn.Be("older"));
            string rules = Write("rules.rul", "true;single post;pro h;\n");
            using (ActionTranslatorForm form = Filled(source, rules, source))
            {
                Click(form, "startTranslateButton");

                Assert.Equal(Atn.Be("pro h"), File.ReadAllBytes(source));
                Assert.Equal(Atn.Be("single post"), File.ReadAllBytes(source + ".bak"));
            }
        }

        [Fact]
        public void AFailedTranslationShowsItsErrorAndNoDoneAndAnEmptyConsoleCopies()
        {
            string rules = Write("rules.rul", "true;single post;pro h;\n");
            using (ActionTranslatorForm form = Filled(Path.Combine(dir, "missing.atn"), rules, Path.Combine(dir, "out.atn")))
            {
                // Copying while the console is still empty must not throw; the failing translation
                // then fills it.
                Click(form, "copyConsoleButton");
                Click(form, "startTranslateButton");

                string console = form.Controls["consoleTextBox"].Text;
                Assert.Contains("Could not find file", console);
                Assert.DoesNotContain("Done!", console);
            }
        }

        [Fact]
        public void TranslatesFromTheCommandLineWithEachPairInTurn()
        {
            string source = Write("in.atn", Atn.Be("single post"));
            string target = Path.Combine(dir, "out.atn");
            StringWriter console = new StringWriter();
            TextWriter stdout = Console.Out;
            // Console output is captured so the usage text can be checked, and the finally
            // restores stdout even if a run throws.
            Console.SetOut(console);
            try
            {
                // The arguments after input and output are search/replace pairs applied in turn:
                // "single post" becomes "pro h", then "pro" in it becomes "con", giving "con h".
                Run(source, target, "single post", "pro h", "pro", "con");
                // A search text with no replacement must print the usage line asserted below,
                // while the target still holds the first run's "con h".
                Run(source, target, "single post");
            }
            finally
            {
                Console.SetOut(stdout);
            }

            Assert.Equal(Atn.Be("con h"), File.ReadAllBytes(target));
            Assert.Contains("TranslateAtn [--lenient-le] inputFile outputFile", console.ToString());
        }

        static ActionTranslatorForm Filled(string source, string rules, string target)
        {
            ActionTranslatorForm form = new ActionTranslatorForm();
            form.Show();
            // Controls are found by Name in the form's top-level Controls, so renaming one breaks
            // these tests.
            form.Controls["atnTextBox"].Text = source;
            form.Controls["ruleTextBox"].Text = rules;
            form.Controls["atncopyTextBox"].Text = target;
            return form;
        }

        static void Run(params string[] args)
        {
            // Calls Main by reflection with args as its one string[] parameter, the same route a
            // real command line takes.
            typeof(ActionTranslatorForm).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }
    }
}
