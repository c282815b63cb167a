using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace System.Windows.Controls
{
    /// <summary>
    /// RichTextBox Extensions
    /// </summary>
    public static class RichTextBoxExtensions
    {
        /// <summary>
        /// Retrieves the plain text from a RichTextBox.
        /// </summary>
        /// <param name="rtb">The RichTextBox instance.</param>
        /// <returns>A string representing the plain text of the RTB.</returns>
        public static string Text(this RichTextBox rtb)
        {
            StringBuilder sb = new StringBuilder();

            // Only top-level paragraphs are read, and inside them only Run and LineBreak. Span
            // content such as Bold, and list or table text, is left out. Paragraphs join without a
            // separator, so "ab" and "cd" give "abcd".
            foreach (Block block in rtb.Document.Blocks)
            {
                if (block is Paragraph par)
                {
                    foreach (Inline inline in par.Inlines)
                    {
                        if (inline is Run run)
                        {
                            sb.Append(run.Text);
                        }
                        else if (inline is LineBreak)
                        {
                            sb.Append(Environment.NewLine);
                        }
                    }
                }
            }

            return sb.ToString();
        }
    }
}
