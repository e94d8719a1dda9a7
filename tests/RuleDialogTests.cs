/*
 * Checks the rule editor that the main window's edit button opens: how a rule file loads into its
 * grid, how row moves and select-all change it, and that only OK hands its rule path back to the
 * main window's rule box.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AtnActionTranslator_Windows.Tests
{
    public class RuleDialogTests : TempFiles
    {
        static RuleDialog OpenEditor(ActionTranslatorForm form, string rules)
        {
            form.Controls["ruleTextBox"].Text = rules;
            return Open<RuleDialog>(form, "editRuleButton");
        }

        static string[] Rows(RuleDialog dialog)
        {
            DataGridView grid = (DataGridView)dialog.Controls["dataGridView1"];
            // Skips the grid's trailing new-row placeholder and joins each row's cell values with
            // semicolons, so a row reads like "True;a;b".
            return grid.Rows.Cast<DataGridViewRow>().Where(row => !row.IsNewRow)
                .Select(row => string.Join(";", row.Cells.Cast<DataGridViewCell>().Select(cell => cell.Value))).ToArray();
        }

        [Fact]
        public void EditorChangesTheChosenRulesAndOkHandsItsPathBack()
        {
            string rules = Write("rules.rul", "true;a;b;\nfalse;c;d;\n");
            string other = Write("other.rul", "");
            using (ActionTranslatorForm form = new ActionTranslatorForm())
            {
                form.Show();
                RuleDialog dialog = OpenEditor(form, rules);
                Assert.Equal(new[] { "True;a;b", "False;c;d" }, Rows(dialog));
                DataGridView grid = (DataGridView)dialog.Controls["dataGridView1"];
                // Renders the grid off screen once; the bitmap is discarded, only the drawing is
                // exercised.
                using (Bitmap picture = new Bitmap(grid.Width, grid.Height))
                {
                    grid.DrawToBitmap(picture, grid.ClientRectangle);
                }

                // Row a;b moves below c;d, then select all sets every flag, giving c;d before a;b,
                // both True.
                grid.Rows[0].Selected = true;
                Click(dialog, "downRowButton");
                Click(dialog, "selectAllButton");
                Assert.Equal(new[] { "True;c;d", "True;a;b" }, Rows(dialog));

                dialog.RulPathname = other;
                // Cancel drops the changed path, so the rule box keeps the first file.
                Click(dialog, "cancelButton");
                Assert.Equal(rules, form.Controls["ruleTextBox"].Text);

                dialog = OpenEditor(form, rules);
                dialog.RulPathname = other;
                Click(dialog, "okButton");
                Assert.Equal(other, form.Controls["ruleTextBox"].Text);
                Assert.True(dialog.IsDisposed);
            }
        }

        [Fact]
        public void OnlyTrueOneYesAndOnLoadAsOnAndLinesWithAnEmptyFieldAreSkipped()
        {
            // Flags 1, Yes, on and TRUE load as True and no as False; the blank line and the lines
            // with an empty flag, search or replacement field add no row.
            string rules = Write("rules.rul", "1;a;b;\nYes;c;d;\non;e;f;\nTRUE;g;h;\nno;i;j;\n\n;k;l;\ntrue;;m;\ntrue;n;;\n");
            using (ActionTranslatorForm form = new ActionTranslatorForm())
            {
                form.Show();
                RuleDialog dialog = OpenEditor(form, rules);

                Assert.Equal(new[] { "True;a;b", "True;c;d", "True;e;f", "True;g;h", "False;i;j" }, Rows(dialog));
                dialog.Close();
            }
        }
    }
}
