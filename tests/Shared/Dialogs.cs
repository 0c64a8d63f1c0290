using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Suite.Tests
{
    /// <summary>The desktop tests' dialogs, answered as a user would.</summary>
    public static class Dialogs
    {
        /// <summary>
        /// Runs pAction, answering each message box it shows with Yes and handing each other dialog
        /// to pDialog (closing it when there is none); gives the message boxes as "caption: text", in order.
        /// </summary>
        public static List<string> Answering(Action pAction, Action<Form> pDialog = null)
        {
            List<string> lMessages = new List<string>();
            HashSet<Form> lAnswered = new HashSet<Form>();
            Type lBoxType = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);
            FieldInfo lText = lBoxType.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            using (System.Windows.Forms.Timer lTimer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                lTimer.Tick += (s, e) =>
                {
                    foreach (Form lForm in Application.OpenForms.Cast<Form>().Where(f => f.Modal && lAnswered.Add(f)).ToList())
                    {
                        if (lBoxType.IsInstanceOfType(lForm))
                        {
                            lMessages.Add(lForm.Text + ": " + lText.GetValue(lForm));
                            lForm.DialogResult = DialogResult.Yes;
                        }
                        else
                        {
                            (pDialog ?? (f => f.Close()))(lForm);
                        }
                    }
                };
                lTimer.Start();
                pAction();
            }
            return lMessages;
        }
    }
}
