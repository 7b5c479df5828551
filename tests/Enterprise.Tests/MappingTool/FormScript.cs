using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Enterprise.Tests.MappingTool
{
    /// <summary>
    /// Plays a user's part while a call of the mapping tool blocks the test thread in its modal
    /// dialogs: each step waits until its dialog is the top modal form, then acts on it from the
    /// message loop (a timer tick must not open a dialog itself: Mono runs no timer during its own
    /// tick). A failed step or a stall answers every dialog (No where there is one, else Cancel)
    /// until the call returns, and then fails the test.
    /// </summary>
    public sealed class FormScript
    {
        private readonly Queue<KeyValuePair<string, Func<Action>>> _steps = new Queue<KeyValuePair<string, Func<Action>>>();
        private Exception _failure;
        private bool _busy;

        /// <summary>Acts on the dialog of type T once it is on top.</summary>
        public FormScript On<T>(Action<T> act) where T : Form
        {
            return On(form => true, act);
        }

        /// <summary>Acts on the dialog of type T once it is on top and ready.</summary>
        public FormScript On<T>(Func<T, bool> ready, Action<T> act) where T : Form
        {
            return Step(typeof(T).Name, () =>
            {
                T form = Top() as T;
                return form == null || !ready(form) ? null : (Action)(() => act(form));
            });
        }

        /// <summary>Answers the message box on top, which must show text.</summary>
        public FormScript Message(string text, string button)
        {
            return Step("message \"" + text + "\"", () =>
            {
                Form box = Top();
                if (box == null || !MessageText(box).Contains(text))
                    return null;
                return () => Click(box, button);
            });
        }

        /// <summary>Picks file in the open file dialog on top.</summary>
        public FormScript File(string file)
        {
            return Step("file dialog", () =>
            {
                Form dialog = Top();
                if (dialog == null || dialog.GetType().FullName != "System.Windows.Forms.CommonDialog+DialogForm")
                    return null;
                return () =>
                {
                    Controls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                    Click(dialog, "Open");
                };
            });
        }

        /// <summary>Runs act once ready holds.</summary>
        public FormScript When(string what, Func<bool> ready, Action act)
        {
            return Step(what, () => ready() ? act : null);
        }

        private FormScript Step(string what, Func<Action> find)
        {
            _steps.Enqueue(new KeyValuePair<string, Func<Action>>(what, find));
            return this;
        }

        /// <summary>Calls call on this thread while the steps run; fails unless every step ran.</summary>
        public T Run<T>(Func<T> call, int seconds = 60)
        {
            Stopwatch clock = Stopwatch.StartNew();
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    if (_failure == null && clock.Elapsed.TotalSeconds > seconds)
                        _failure = new TimeoutException(_steps.Count > 0
                            ? "the step '" + _steps.Peek().Key + "' was not reached; on top: " + Describe(Top())
                            : "the call did not return; on top: " + Describe(Top()));
                    if (_failure != null)
                    {
                        Abort();
                        return;
                    }
                    if (_busy || _steps.Count == 0)
                        return;
                    Action act;
                    try
                    {
                        act = _steps.Peek().Value();
                    }
                    catch (Exception ex)
                    {
                        _failure = ex;
                        return;
                    }
                    if (act == null)
                        return;
                    string what = _steps.Dequeue().Key;
                    _busy = true;
                    Form owner = Top() ?? Application.OpenForms.Cast<Form>().LastOrDefault();
                    Action step = () =>
                    {
                        // The next step may run while this one waits in a dialog it opened.
                        _busy = false;
                        try
                        {
                            act();
                        }
                        catch (Exception ex)
                        {
                            _failure = _failure ?? new InvalidOperationException("step '" + what + "' failed", ex);
                        }
                    };
                    if (owner != null)
                        owner.BeginInvoke(step);
                    else
                        step();
                };
                timer.Start();
                T result = call();
                timer.Stop();
                if (_failure != null)
                    throw new InvalidOperationException("the script failed", _failure);
                Assert.True(_steps.Count == 0, "steps left: " + string.Join(", ", _steps.Select(s => s.Key)));
                return result;
            }
        }

        private static void Abort()
        {
            Form top = Top();
            if (top == null)
                return;
            if (top.GetType().Name == "MessageBoxForm")
            {
                Button no = Controls(top).OfType<Button>().FirstOrDefault(b => b.Text == "No" || b.Text == "Cancel" || b.Text == "OK");
                if (no != null)
                    top.BeginInvoke((Action)no.PerformClick);
            }
            else
                top.DialogResult = DialogResult.Cancel;
        }

        /// <summary>The newest visible modal form.</summary>
        public static Form Top()
        {
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
        }

        public static string MessageText(Form box)
        {
            FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return text == null ? "" : (string)text.GetValue(box);
        }

        private static string Describe(Form form)
        {
            return form == null ? "nothing" : form.GetType().Name + " \"" + form.Text + "\" " + MessageText(form);
        }

        public static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Controls(child))
                    yield return grandChild;
            }
        }

        public static T Find<T>(Control parent, string text) where T : Control
        {
            return Controls(parent).OfType<T>().Single(c => c.Text == text);
        }

        /// <summary>Clicks the button with that text, which must be enabled.</summary>
        public static void Click(Control parent, string text)
        {
            Button button = Find<Button>(parent, text);
            Assert.True(button.Enabled, "'" + text + "' is disabled");
            button.PerformClick();
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>Raises a control's protected mouse handler, as the control's window does for a click.</summary>
        public static void Mouse(Control control, string handler, MouseButtons button, System.Drawing.Point at)
        {
            control.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(MouseEventArgs) }, null)
                .Invoke(control, new object[] { new MouseEventArgs(button, 1, at.X, at.Y, 0) });
        }
    }
}
