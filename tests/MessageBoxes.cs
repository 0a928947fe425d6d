using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CheckUpInterFace.Tests
{
    /// <summary>
    /// Closes each message box that a call shows, as an operator's click would, and counts them.
    /// </summary>
    static class MessageBoxes
    {
        public static T Close<T>(Func<T> call, out int shown)
        {
            int count = 0;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                    {
                        count++;
                        box.Close();
                    }
                };
                timer.Start();
                T result = call();
                shown = count;
                return result;
            }
        }
    }
}
