using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Syvetix.WizardControl;

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// Shows a wizard form and moves through it with the wizard control's own buttons, as a user
    /// would. Dialogs that open meanwhile are answered with Answer (OK unless a test sets it),
    /// and their texts are kept in Messages; a file dialog is given FileName and accepted.
    /// </summary>
    internal sealed class WizardDriver : IDisposable
    {
        public readonly Form Form;
        public readonly WizardControl Control;
        public readonly List<string> Messages = new List<string>();
        public DialogResult Answer = DialogResult.OK;
        public string FileName;
        private readonly Timer closer = new Timer();

        public WizardDriver(Form form)
        {
            Form = form;
            Control = FindControl(form);
            closer.Interval = 50;
            closer.Tick += (s, e) => CloseDialogs();
            closer.Start();
            Form.Show();
            Pump();
        }

        public WizardPage Page { get { return Control.CurrentPage; } }

        public bool Closed { get { return Form.IsDisposed || !Form.Visible; } }

        public bool BackEnabled { get { return Control.Controls.Find("bBack", true)[0].Enabled; } }

        public void Next() { Control.ClickNextButton(); Pump(); }

        public void Back() { Control.ClickBackButton(); Pump(); }

        public void Cancel() { Control.ClickCancelButton(); Pump(); }

        /// <summary>
        /// Clicks the first link of the page's link label, as a user's click does.
        /// </summary>
        public void ClickLink(string name)
        {
            LinkLabel link = Find<LinkLabel>(name);
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
            Pump();
        }

        /// <summary>
        /// Lets pending events, timers and delayed page actions run.
        /// </summary>
        public void Pump(int rounds = 20)
        {
            for (int i = 0; i < rounds; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        public T Find<T>(string name) where T : Control
        {
            return (T)Page.Controls.Find(name, true).First();
        }

        private void CloseDialogs()
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
            {
                if (open == Form || !open.Modal)
                    continue;
                ComboBox name = FileNameBox(open);
                if (name != null && FileName != null)
                {
                    // Mono's file dialog counts any close but its own accept button as Cancel.
                    name.Text = FileName;
                    ((Button)open.AcceptButton).PerformClick();
                    continue;
                }
                FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                Messages.Add(text != null ? (string)text.GetValue(open) : open.Text);
                open.DialogResult = Answer;
                open.Close();
            }
        }

        private static ComboBox FileNameBox(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
                    return (ComboBox)c;
                ComboBox inner = FileNameBox(c);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        private static WizardControl FindControl(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is WizardControl)
                    return (WizardControl)c;
                WizardControl inner = FindControl(c);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        public void Dispose()
        {
            closer.Stop();
            closer.Dispose();
            if (!Form.IsDisposed)
                Form.Dispose();
        }
    }
}
