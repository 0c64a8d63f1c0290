using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace SulUtils
{
    /// <summary>An e-mail address box, with a button that starts a mail to the address in the mail program.</summary>
    public class SulEmailAddress : UserControl
    {
        private TextBox mAddressTextBox = new TextBox { Dock = DockStyle.Fill };
        private Button mSendButton = new Button { Dock = DockStyle.Right, Width = 24, Text = "@" };

        public SulEmailAddress()
        {
            Height = mAddressTextBox.Height;
            mSendButton.Click += sendButton_Click;
            Controls.Add(mAddressTextBox);
            Controls.Add(mSendButton);
        }

        public string EmailAddress
        {
            get { return mAddressTextBox.Text; }
            set { mAddressTextBox.Text = value ?? ""; }
        }

        public bool ShowSendButt
        {
            get { return mSendButton.Visible; }
            set { mSendButton.Visible = value; }
        }

        /// <summary>The box and its button follow the control, so that enabling it again makes them usable.</summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            mAddressTextBox.Enabled = mSendButton.Enabled = Enabled;
        }

        private void sendButton_Click(object sender, EventArgs e)
        {
            if (EmailAddress != "")
            {
                Process.Start("mailto:" + EmailAddress);
            }
        }
    }
}
