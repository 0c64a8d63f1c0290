using System;
using System.Windows.Forms;

namespace SharedUtils
{
    /// <summary>The suite's base form, which its forms and dialogs derive from.</summary>
    public class FormTemplate : Form
    {
    }
}
