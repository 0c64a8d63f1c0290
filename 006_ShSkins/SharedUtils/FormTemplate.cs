using System;
using System.Windows.Forms;

namespace SharedUtils
{
    /// <summary>The suite's base form: its forms open centred on their owner and stay out of the task bar.</summary>
    public class FormTemplate : Form
    {
        public FormTemplate()
        {
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
        }
    }
}
