/*
 * Gives every editor test a fresh main window, its own temporary folder, and helpers that act on
 * the window as a user would. The constructor shows the window and keeps the level it starts with.
 * Mouse, Click, Drag, Place and Key call the protected event handlers directly by reflection
 * through Call, so each step finishes before the next line runs. Item finds tool strip and menu
 * entries by name or text, and Answer closes the modal dialogs a step opens. Dispose closes the
 * window and deletes the folder after each test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Buildistic.R_Tree;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Buildistic.Tests
{
    /// <summary>
    /// Builds and shows the main window as Program.Main does for each test, and drives it with the
    /// mouse and key events that Windows Forms delivers to it.
    /// </summary>
    public abstract class EditorTest : IDisposable
    {
        internal frmEditor form;
        /// <summary>
        /// Taken from the property grid once the window is up; tests keep reading it after loading
        /// files, so they expect the editor to go on showing this same object.
        /// </summary>
        internal Level level;
        /// <summary>
        /// A new folder under the system temp path for each test, removed with its contents by
        /// Dispose.
        /// </summary>
        protected string dir;

        protected EditorTest()
        {
            // The folder the test binaries run from; some tests later point it at dir instead.
            Global.WorkingDir = AppDomain.CurrentDomain.BaseDirectory;
            dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            form = new frmEditor();
            form.Show();
            // An even canvas puts whole world units on whole pixels at the default view.
            form.Width += Global.canvas.Width % 2;
            form.Height += Global.canvas.Height % 2;
            // Lets the window handle its pending messages, such as the resize, before the level is
            // read.
            Application.DoEvents();
            level = (Level)Global.propertyGrid.SelectedObject;
        }

        /// <summary>
        /// xUnit calls this after each test; the window is disposed before its folder is deleted.
        /// </summary>
        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Writes the text into the test folder, replacing any file of the same name, and returns
        /// the full path. Because this method is called File, the classes name the IO type as
        /// System.IO.File.
        /// </summary>
        protected string File(string name, string text)
        {
            string path = Path.Combine(dir, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Asks the level for everything inside a square reaching a million units each way from the
        /// origin, so objects beyond it are left out.
        /// </summary>
        internal List<LevelObjects.LevelObject> Objects()
        {
            List<LevelObjects.LevelObject> all = new List<LevelObjects.LevelObject>();
            foreach (RElement e in level.findObjects(new Rect(-1e6, 1e6, -1e6, 1e6)))
                all.Add((LevelObjects.LevelObject)e);
            return all;
        }

        internal static List<PointF[]> Segments(Track track)
        {
            return (List<PointF[]>)typeof(Track).GetField("segments", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(track);
        }

        /// <summary>
        /// Invokes a non-public instance method whose parameter types match the runtime types of
        /// args exactly, climbing from the target's type through its base types until one declares
        /// it. No argument may be null, since its type is read, and exceptions arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        protected static void Call(object target, string method, params object[] args)
        {
            Type t = target.GetType();
            MethodInfo m = null;
            for (; m == null; t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, Array.ConvertAll(args, a => a.GetType()), null);
            m.Invoke(target, args);
        }

        /// <summary>A mouse event on the canvas at a world point.</summary>
        protected void Mouse(string evt, MouseButtons button, float x, float y)
        {
            CanvasControl c = Global.canvas;
            // World coordinates go through the canvas's own transform and are rounded to the
            // nearest pixel, so 12.5 becomes 13 and 12.4 becomes 12.
            Call(c, "On" + evt, new MouseEventArgs(button, 1, (int)Math.Floor(c.worldToScreenX(x) + 0.5), (int)Math.Floor(c.worldToScreenY(y) + 0.5), 0));
        }

        protected void Click(MouseButtons button, float x, float y)
        {
            Mouse("MouseDown", button, x, y);
            Mouse("MouseUp", button, x, y);
        }

        /// <summary>Picks the type in the object strip and clicks it onto each world point.</summary>
        protected void Place(string type, params float[] xy)
        {
            // The tool is chosen once, so every click after the first relies on it staying
            // selected; xy holds x, y pairs, and an odd count fails on the last index.
            Item(type).PerformClick();
            for (int i = 0; i < xy.Length; i += 2)
                Click(MouseButtons.Left, xy[i], xy[i + 1]);
        }

        protected void Drag(MouseButtons button, float x0, float y0, float x1, float y1)
        {
            Mouse("MouseDown", button, x0, y0);
            // A single move straight to the end point, so the handlers see one jump rather than a
            // path.
            Mouse("MouseMove", button, x1, y1);
            Mouse("MouseUp", button, x1, y1);
        }

        protected void Key(Keys key)
        {
            Call(form, "OnKeyDown", new KeyEventArgs(key));
            Call(form, "OnKeyUp", new KeyEventArgs(key));
        }

        /// <summary>A tool strip item of the window, by name or text.</summary>
        protected ToolStripItem Item(string name)
        {
            return Find(form, name);
        }

        static ToolStripItem Find(Control parent, string name)
        {
            // Depth first over child controls; a tool strip is searched through its items rather
            // than its controls, and the first match wins.
            foreach (Control c in parent.Controls)
            {
                ToolStripItem i = c is ToolStrip ? Find(((ToolStrip)c).Items, name) : Find(c, name);
                if (i != null)
                    return i;
            }
            return null;
        }

        static ToolStripItem Find(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripItem i in items)
            {
                // Drop-down items such as menus are searched below before their later siblings,
                // which is how an entry inside a menu is found.
                ToolStripItem found = (i.Name == name || i.Text == name) ? i : null;
                if (found == null && i is ToolStripDropDownItem)
                    found = Find(((ToolStripDropDownItem)i).DropDownItems, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Runs the action and answers every modal dialog it opens with the result; returns the
        /// dialogs' titles.
        /// </summary>
        protected static List<string> Answer(DialogResult result, Action action)
        {
            List<string> seen = new List<string>();
            // The Windows Forms timer ticks on the UI thread, and a dialog's modal loop keeps
            // delivering those ticks, so they fire while action is blocked in ShowDialog.
            Timer t = new Timer();
            t.Interval = 50;
            t.Tick += delegate
            {
                // Each tick answers at most one dialog; one already given a result is skipped so
                // it is not counted twice while it closes.
                foreach (Form f in Application.OpenForms)
                    if (f.Modal && f.DialogResult == DialogResult.None)
                    {
                        seen.Add(f.Text);
                        f.DialogResult = result;
                        break;
                    }
            };
            t.Start();
            try
            {
                action();
            }
            finally
            {
                // Disposing stops the timer even when action throws, so it cannot answer dialogs
                // of a later step; with no dialog opened the list is empty.
                t.Dispose();
            }
            return seen;
        }
    }
}
