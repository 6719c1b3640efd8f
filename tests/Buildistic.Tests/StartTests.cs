/*
 * Checks that the started window holds the canvas, the property grid and the object strip in their
 * starting state, and that the help menu opens its two dialogs. It also checks that a message
 * entered through the Messages property editor ends up in the saved file. EditorService lets that
 * editor run its dialog without a modal loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

namespace Buildistic.Tests
{
    public class StartTests : EditorTest
    {
        [Fact]
        public void MainWindowJoinsItsParts()
        {
            Assert.Same(form, Global.canvas.FindForm());
            Assert.Same(form, Global.propertyGrid.FindForm());
            Assert.Same(form, Global.objectsStrip.FindForm());
            Assert.Equal(12, Global.objectsStrip.Items.Count);
            Assert.Equal(ToolEnum.PAN, Global.toolGroup.selected);
            Assert.True(((ToolStripButton)Item("btnPanTool")).Checked);
            Assert.Equal("UnnamedLevel", level.Name);
            Assert.True(Global.canvas.showGrid);
            Assert.Contains("W e l c o m e", Global.statusBar.Text);
        }

        [Fact]
        public void HelpMenuOpensUsefulCommandsAndAbout()
        {
            // Each help entry opens exactly one modal dialog, named by its title.
            Assert.Equal(new List<string> { "Useful Commands" }, Answer(DialogResult.OK, () => Item("mnuHelp").PerformClick()));
            Assert.Equal(new List<string> { "About" }, Answer(DialogResult.OK, () => Item("mnuAbout").PerformClick()));
        }

        class EditorService : IServiceProvider, IWindowsFormsEditorService
        {
            /// <summary>
            /// Answers every service request with itself, which gives the type editor this object
            /// as its editor service.
            /// </summary>
            public object GetService(Type t) { return this; }
            public void CloseDropDown() { }
            public void DropDownControl(Control c) { }

            public DialogResult ShowDialog(Form dlg)
            {
                // The dialog is shown modelessly so the lines below can fill it without blocking;
                // Controls[name] searches direct children only, so the boxes and the button must
                // sit directly on the dialog.
                dlg.Show();
                dlg.Controls["txtEvent"].Text = "OnHit";
                dlg.Controls["txtTarget"].Text = "door";
                dlg.Controls["txtContent"].Text = "open";
                ((Button)dlg.Controls["btnAdd"]).PerformClick();
                dlg.Close();
                return DialogResult.OK;
            }
        }

        [Fact]
        public void MessageAddedInTheEditorIsSaved()
        {
            Place("Goal", 20, 20);
            LevelObjects.LevelObject goal = Objects()[0];

            PropertyDescriptor messages = TypeDescriptor.GetProperties(goal)["Messages"];
            var editor = (System.Drawing.Design.UITypeEditor)messages.GetEditor(typeof(System.Drawing.Design.UITypeEditor));
            // The editor gets no context and the goal's own list; its return value is ignored, so
            // the test depends on the message being added to that list.
            editor.EditValue(null, new EditorService(), goal.Messages);

            string path = System.IO.Path.Combine(dir, "m.lvl");
            Global.levelEditor.saveLevel(path);
            string xml = System.IO.File.ReadAllText(path);
            // The saved message must carry exactly the event, target and content typed into the
            // dialog.
            Assert.Contains("<Message event=\"OnHit\" target=\"door\" content=\"open\" />", xml);
        }
    }
}
