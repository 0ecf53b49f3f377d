using System.Windows.Forms;

namespace Ac.Gui.Forms
{
    /// <summary>
    /// One small progress window for long steps run on the calling thread: a title, a status
    /// line, a comment line and a running bar. Each change repaints at once.
    /// </summary>
    public static class Progress
    {
        private static Form form;
        private static Label status;
        private static Label comment;

        public static bool IsShown
        {
            get { return form != null && form.Visible; }
        }

        /// <summary>
        /// Shows the window with the text as title and status; topMost keeps it above other windows.
        /// </summary>
        public static void Show(string text, bool topMost)
        {
            Hide();
            form = new Form
            {
                Text = text,
                Width = 420,
                Height = 140,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterScreen,
                ControlBox = false,
                ShowInTaskbar = false,
                TopMost = topMost
            };
            status = new Label { Dock = DockStyle.Top, Text = text };
            comment = new Label { Dock = DockStyle.Top };
            form.Controls.Add(new ProgressBar { Dock = DockStyle.Bottom, Style = ProgressBarStyle.Marquee });
            form.Controls.Add(comment);
            form.Controls.Add(status);
            form.Show();
            form.Refresh();
        }

        public static void SetStatus(string text)
        {
            if (IsShown)
            {
                status.Text = text;
                form.Refresh();
            }
        }

        public static void SetComment(string text)
        {
            if (IsShown)
            {
                comment.Text = text;
                form.Refresh();
            }
        }

        public static void Hide()
        {
            if (form != null)
            {
                form.Close();
                form.Dispose();
                form = null;
            }
        }
    }
}
