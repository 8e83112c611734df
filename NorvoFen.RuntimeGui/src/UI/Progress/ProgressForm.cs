// The window of LongProgressGuiSingleThreaded: a text, a bar that Step moves on, and a cancel button; Step throws OperationCanceledException once cancel was clicked.
using System;
using System.Windows.Forms;

namespace NorvoFen.RuntimeGui.UI.Progress
{
    public class ProgressForm : Form
    {
        private readonly Label _textLabel = new Label { Left = 12, Top = 12, Width = 360, Height = 36 };
        private readonly ProgressBar _progressBar = new ProgressBar { Left = 12, Top = 54, Width = 270, Height = 20, Maximum = 100 };
        private readonly Button _cancelButton = new Button { Left = 292, Top = 52, Width = 80, Text = "Abbrechen" };
        private bool _cancelled;

        public ProgressForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(384, 88);
            _cancelButton.Click += (s, e) => _cancelled = true;
            Controls.AddRange(new Control[] { _textLabel, _progressBar, _cancelButton });
        }

        public string ProgressText
        {
            get => _textLabel.Text;
            set => _textLabel.Text = value;
        }

        public bool IsCancelable
        {
            get => _cancelButton.Visible;
            set => _cancelButton.Visible = value;
        }

        public bool IsCancelled => _cancelled;

        public void Step()
        {
            if (_cancelled)
            {
                throw new OperationCanceledException();
            }
            _progressBar.Value = (_progressBar.Value + 1) % (_progressBar.Maximum + 1);
        }
    }
}
