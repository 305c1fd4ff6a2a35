using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace EvriDex
{
    /// <summary>
    /// Viewer of a register's documentation page and of the user manual. The WebBrowser
    /// control renders nothing under Mono, so the form shows the text of the HTML document:
    /// its tags dropped, paragraphs, headings, list items and table rows on lines of their
    /// own, table cells separated by tabs.
    /// </summary>
    public class PecBrowserForm : Form
    {
        private TextBox documentTextBox;

        public PecBrowserForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the document at url under the title; says so if there is none or it cannot be read.
        /// </summary>
        public void DisplayDoc(string title, string url)
        {
            Text = title;

            string text;
            if (url == null || url.Trim() == "")
            {
                text = "There is no documentation for this item.";
            }
            else
            {
                string path = url;
                Uri uri;
                // A file URI becomes a local path. Any other url is tried as a path as it is, so a
                // web address ends in the not-found message.
                if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
                {
                    path = uri.LocalPath;
                }
                if (File.Exists(path))
                {
                    text = HtmlToText(File.ReadAllText(path));
                }
                else
                {
                    text = "The document " + url + " was not found.";
                }
            }
            documentTextBox.Text = text;
            documentTextBox.Select(0, 0);
        }

        /// <summary>
        /// The readable text of an HTML document.
        /// </summary>
        private static string HtmlToText(string html)
        {
            // Head, script and style go with their content. The backreference makes the closing
            // tag match the opening one.
            string text = Regex.Replace(html, @"<(head|script|style)[^>]*>.*?</\1\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // Whitespace is collapsed before tags become line breaks, so source line breaks vanish
            // and only the tags below start lines.
            text = Regex.Replace(text, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>|</?(p|div|h[1-6]|ul|ol|table|title|pre)(\s[^>]*)?>|</(tr|li)\s*>", "\r\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</t[dh]\s*>", "\t", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            // Entities are decoded after tags are stripped, so an encoded "<" in the text is not
            // taken for a tag.
            text = WebUtility.HtmlDecode(text);

            string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // Starting as blank drops leading blank lines. Runs of blank lines shrink to one.
            bool lastBlank = true;
            foreach (string rawLine in lines)
            {
                string line = rawLine.Trim(' ').TrimEnd('\t');
                bool blank = line.Trim() == "";
                if (blank && lastBlank)
                {
                    continue;
                }
                result.Append(line).Append("\r\n");
                lastBlank = blank;
            }
            return result.ToString().TrimEnd();
        }

        private void InitializeComponent()
        {
            this.documentTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // documentTextBox
            // 
            this.documentTextBox.BackColor = System.Drawing.Color.White;
            this.documentTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.documentTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.documentTextBox.Multiline = true;
            this.documentTextBox.Name = "documentTextBox";
            this.documentTextBox.ReadOnly = true;
            this.documentTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.documentTextBox.WordWrap = true;
            // 
            // PecBrowserForm
            // 
            this.ClientSize = new System.Drawing.Size(720, 520);
            this.Controls.Add(this.documentTextBox);
            this.Name = "PecBrowserForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Documentation";
            this.ResumeLayout(false);
        }
    }
}
