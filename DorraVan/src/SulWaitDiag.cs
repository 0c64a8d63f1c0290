using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorraVan
{
    /// <summary>
    /// A small window that asks the user to wait while work runs on the same thread. It shows
    /// itself when made; kill closes it, and once closed both kill and changeLabel do nothing.
    /// </summary>
    public class SulWaitDiag : Form
    {
        private readonly Label mLabel;

        public SulWaitDiag(string pMessage, string pCaption)
        {
            Text = pCaption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 110);
            mLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = pMessage };
            Controls.Add(mLabel);
            Show();
            Refresh();
        }

        public void changeLabel(string pText)
        {
            if (IsDisposed) { return; }
            mLabel.Text = pText;
            mLabel.Refresh();
        }

        public void kill()
        {
            if (!IsDisposed) { Close(); }
        }
    }
}
