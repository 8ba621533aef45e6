using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Reaches the private parts of a form and answers the modal windows it opens, as a user
    /// would click them.
    /// </summary>
    internal static class UiDriver
    {
        public static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>
        /// Once a window that fits opens, acts on it; call before the action that opens it.
        /// </summary>
        public static void Answer(Func<Form, bool> fits, Action<Form> act)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && fits(f));
                if (form != null)
                {
                    timer.Stop();
                    act(form);
                }
            };
            timer.Start();
        }

        /// <summary>Answers the next message box with the button of that text.</summary>
        public static void AnswerMessageBox(string button)
        {
            Answer(f => f.GetType().Name == "MessageBoxForm", f => Click(f, button));
        }

        public static void Click(Control parent, string text)
        {
            Controls(parent).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
        }

        public static TextBox TextBox(Control parent)
        {
            return Controls(parent).OfType<TextBox>().First();
        }

        private static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in Controls(c))
                    yield return d;
            }
        }

        public static string NewDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pcm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("PCMDATADIR", folder);
            return folder;
        }
    }
}
