/*
 * Drives the editor window through its own handlers, such as toolbar clicks, mouse and key events
 * and property descriptors, and then checks the level, the grid's selection, the active tool and
 * the canvas view. The base fixture's helpers place objects, send mouse events at world
 * coordinates and answer any dialogs an action opens, returning the texts the asserts compare. The
 * tests cover loading the XML and the older line format, saving, track import, placing, selecting,
 * moving, deleting, copy and paste, grid edits, the drawing of a teleport entrance's exits, and
 * pan and zoom.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Buildistic.LevelObjects;
using Xunit;

namespace Buildistic.Tests
{
    /// <summary>
    /// The editing jobs, each through the window as a user drives it.
    /// </summary>
    public class EditingTests : EditorTest
    {
        /// <summary>
        /// string.Format puts the collision model path into {0}, so any literal brace here would
        /// need doubling. The Rocket is a type the loader can't map, so a load should report it
        /// once and keep the other three objects.
        /// </summary>
        const string LevelXml = @"<BallisticLevel>
  <LevelInfo name=""Hills"" description=""Two goals"" />
  <Tracks><Track name=""t"" x=""1.5"" y=""2"" collisionModel=""{0}"" renderModel=""t.obj"" /></Tracks>
  <Objects>
    <Ball name=""b"" x=""10"" y=""20"" health=""50"" />
    <TeleportEntrance name=""in"" x=""0"" y=""0"">
      <Messages><Message event=""hit"" target=""out"" content=""go"" /></Messages>
      <Exits><Exit name=""out"" /></Exits>
    </TeleportEntrance>
    <TeleportExit name=""out"" x=""40"" y=""0"" />
    <Rocket name=""r"" />
  </Objects>
</BallisticLevel>";

        /// <summary>
        /// Writes the level under the name l.lvl with the given track as its collision model, and
        /// returns what File returns, which loadLevel is then given as a path.
        /// </summary>
        string LevelFile(string track)
        {
            return File("l.lvl", string.Format(LevelXml, track));
        }

        /// <summary>
        /// Casts the i-th object that findObjectsByName returns. The index tells apart duplicate
        /// names: after a paste, goal0 exists twice, and index 1 is the pasted copy.
        /// </summary>
        T Named<T>(string name, int i = 0) where T : LevelObject
        {
            return (T)level.findObjectsByName(name)[i];
        }

        /// <summary>
        /// Goes through the form's key handlers with ShiftKey as the key code and Shift as the
        /// modifier, so the clicks between a down and an up are seen as shift-clicks.
        /// </summary>
        void Shift(bool down)
        {
            Call(form, down ? "OnKeyDown" : "OnKeyUp", new KeyEventArgs(Keys.ShiftKey | Keys.Shift));
        }

        /// <summary>
        /// Allows 0.6 world units either way on each axis, so a drag ending at 20, 10 still passes
        /// for a location of 20.4, 9.5.
        /// </summary>
        static void AssertAt(float x, float y, LevelObject o)
        {
            Assert.InRange(o.Location.X, x - 0.6f, x + 0.6f);
            Assert.InRange(o.Location.Y, y - 0.6f, y + 0.6f);
        }

        [Fact]
        public void NewAsksBeforeStartingAnEmptyLevel()
        {
            Place("Ball", 0, 0);
            // With Cancel the level is kept, so the one placed object must still be there.
            Assert.Equal(new List<string> { "New Level?" }, Answer(DialogResult.Cancel, () => Item("btnNewLevel").PerformClick()));
            Assert.Single(Objects());

            Answer(DialogResult.OK, () => Item("btnNewLevel").PerformClick());
            // OK replaces the level, and the grid then shows the new one, so the test's level
            // field is re-read from the grid before it is checked.
            level = (Level)Global.propertyGrid.SelectedObject;
            Assert.Empty(Objects());
            Assert.Equal("UnnamedLevel", level.Name);
            Assert.Equal(ToolEnum.PAN, Global.toolGroup.selected);
        }

        [Fact]
        public void LoadReadsAnXmlLevelAndSkipsAnUnknownType()
        {
            string lvl = LevelFile(File("t.txt", "0 0 1 1\n"));
            // loadLevel still returns true although a dialog was shown for the unknown type.
            List<string> seen = Answer(DialogResult.OK, () => Assert.True(Global.levelEditor.loadLevel(lvl)));

            Assert.Single(seen); // the Rocket
            Assert.Equal("Hills", level.Name);
            Assert.Equal("Two goals", level.Description);
            Assert.Equal(1.5f, level.Tracks[0].Offset_X);
            Assert.Equal(3, Objects().Count);
            Assert.Equal(50, Named<Ball>("b").Health);
            Assert.Equal("out", Named<TeleportEntrance>("in").Messages[0].sTargetObj);
            Assert.Equal("out", Named<TeleportEntrance>("in").Exits[0].Name);
            // After a load, the tool switches from pan to Select / Move.
            Assert.Equal(ToolEnum.SELECT_AND_MOVE, Global.toolGroup.selected);
        }

        [Fact]
        public void LoadReadsAnOldLevel()
        {
            // In the old format the comment line and the blank line are passed over, and each
            // later line gives a type word, a name and then fields by position.
            string old = File("l.old", "// old format\n\nlvlinfo Old Hills\ntrack t 1 2 " + File("t.txt", "0 0 1 1") + " t.obj\n" +
                "ball b 1 2 50 2 1.5\nreversegravitybumper r 5 5 80 4\nspawnerbumper s 0 9 70 2 5\n" +
                "teleporterentrance in 0 0 3 out1 out2\nteleporterexit out1 9 9\ngoal g 20 0 0.5 4\n" +
                "turbine tu 0 30 2 5\nhingeddoor d 0 10 2 1.5 6\n");

            Assert.True(Global.levelEditor.loadLevel(old));

            // The name keeps the space after lvlinfo, because the rest of the line is taken as it
            // stands.
            Assert.Equal(" Old Hills", level.Name);
            Assert.Equal(2, level.Tracks[0].Offset_Y);
            Assert.Equal(8, Objects().Count);
            Ball b = Named<Ball>("b");
            Assert.Equal(new[] { 50f, 2f, 1.5f }, new[] { b.Health, b.Mass, b.Radius });
            Assert.Equal(80, Named<RevGravBumper>("r").Force);
            Assert.Equal(5, Named<SpawnerBumper>("s").SpawnCount);
            Assert.Equal(2, Named<TeleportEntrance>("in").Exits.Count);
            // The old file gives the quota as 0.5, and Quota_Percent shows it as 50.
            Assert.Equal(50, Named<Goal>("g").Quota_Percent);
            Assert.Equal(2, Named<LevelObjects.Turbine>("tu").speed);
            // 1.5 is stored in initialAng as it stands, without the degree conversion that the
            // grid's InitialAng_deg applies.
            Assert.Equal(1.5f, Named<HingedDoor>("d").initialAng);
        }

        [Fact]
        public void SaveWritesTheLevelAndAsksBeforeOverwriting()
        {
            Global.levelEditor.addTrack(File("t.txt", "0 0 1 1"));
            Place("Spawner Bumper", 10, 20);
            string path = Path.Combine(dir, "s.lvl");

            Global.levelEditor.saveLevel(path);
            string xml = System.IO.File.ReadAllText(path);
            Assert.Contains("<LevelInfo name=\"UnnamedLevel\" description=\"\" />", xml);
            Assert.Contains("<Track name=\"t\" x=\"0\" y=\"0\" renderModel=\"t.txt\" collisionModel=\"t.txt\" />", xml);
            // The name is the lowercase type plus a counter, 0 for the first object. Radius 3,
            // force 100 and count 3 are the defaults of a placed Spawner Bumper.
            Assert.Contains("<SpawnerBumper name=\"spawnerbumper0\" x=\"10\" y=\"20\" z-height=\"0\" radius=\"3\" force=\"100\" count=\"3\" />", xml);

            level.Name = "Changed";
            // Cancel on the overwrite prompt must leave the file exactly as the first save wrote
            // it.
            Assert.Equal(new List<string> { "Overwrite?" }, Answer(DialogResult.Cancel, () => Global.levelEditor.saveLevel(path)));
            Assert.Equal(xml, System.IO.File.ReadAllText(path));
            Answer(DialogResult.OK, () => Global.levelEditor.saveLevel(path));
            Assert.Contains("Changed", System.IO.File.ReadAllText(path));
        }

        [Fact]
        public void TextTrackLinesAreChainedIntoPolylines()
        {
            // Each line is one segment x0 y0 x1 y1. The second segment starts at 1 0, where the
            // first ends, so the two form one three-point chain. After the blank line, 5 5 6 6
            // starts a second chain.
            Global.levelEditor.addTrack(File("t.txt", "0 0 1 0\n1 0 1 1\n\n5 5 6 6\n"));

            Assert.Equal(new[] {
                new[] { new PointF(0, 0), new PointF(1, 0), new PointF(1, 1) },
                new[] { new PointF(5, 5), new PointF(6, 6) } }, Segments(level.Tracks[0]));

            // A bad number is reported, and the track is not added.
            Assert.Single(Answer(DialogResult.OK, () => Global.levelEditor.addTrack(File("bad.txt", "0 0 x 1\n"))));
            Assert.Single(level.Tracks);
        }

        [Fact]
        public void MissingTrackCanBeSkipped()
        {
            string lvl = LevelFile(Path.Combine(dir, "gone.txt"));
            // Cancel on the missing-track prompt drops the track, but loading goes on, so all
            // three objects still arrive.
            List<string> seen = Answer(DialogResult.Cancel, () => Assert.True(Global.levelEditor.loadLevel(lvl)));

            Assert.Equal("Requested track file not found", seen[0]);
            Assert.Empty(level.Tracks);
            Assert.Equal(3, Objects().Count);
            // Painting into a bitmap checks that a level with no tracks draws without throwing.
            using (Bitmap bmp = new Bitmap(Global.canvas.Width, Global.canvas.Height))
                Global.canvas.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
        }

        [Fact]
        public void PlacingNamesDragsAndCancels()
        {
            Item("Bumper").PerformClick();
            Assert.Equal(ToolEnum.OBJECT, Global.toolGroup.selected);

            // Placed, named, and dragged while the button is held.
            Drag(MouseButtons.Left, 0, 0, 20, 10);
            // The first Bumper is bumper0, and it follows the drag while the button is held.
            // Placing leaves the level, not the new object, in the grid.
            AssertAt(20, 10, Named<Bumper>("bumper0"));
            Assert.Same(level, Global.propertyGrid.SelectedObject);

            // Shift places without selecting, so the drag leaves it where it was clicked.
            Shift(true);
            // With Shift held, bumper1 stays at the press point 50, 50 and does not follow the
            // drag to 70, 70.
            Drag(MouseButtons.Left, 50, 50, 70, 70);
            Shift(false);
            AssertAt(50, 50, Named<Bumper>("bumper1"));

            // A right click while placing takes the new object away; Mono reports both buttons.
            Mouse("MouseDown", MouseButtons.Left, 100, 0);
            // The second press reports Left and Right together, which is a right press while the
            // left button is down. The object placed by the first press is removed, so the count
            // stays at 2.
            Mouse("MouseDown", MouseButtons.Left | MouseButtons.Right, 100, 0);
            Assert.Equal(2, Objects().Count);
            Mouse("MouseUp", MouseButtons.Left | MouseButtons.Right, 100, 0);
            Mouse("MouseUp", MouseButtons.Left, 100, 0);

            // With no placement in progress, a right click switches to Select / Move.
            Click(MouseButtons.Right, 0, 0);
            Assert.Equal(ToolEnum.SELECT_AND_MOVE, Global.toolGroup.selected);
        }

        [Fact]
        public void SelectingAndMoving()
        {
            Place("Bumper", 0, 0, 20, 0);
            Place("Ball", 0, 0);
            Item("btnSelectMove").PerformClick();
            // The counter runs over all objects, not over each type: after bumper0 and bumper1,
            // the ball is ball2.
            Ball ball = Named<Ball>("ball2");
            Bumper right = Named<Bumper>("bumper1");

            // The click picks the object drawn on top; shift-click adds.
            Click(MouseButtons.Left, 0, 0);
            Assert.Same(ball, Global.propertyGrid.SelectedObject);
            Shift(true);
            Click(MouseButtons.Left, 20, 0);
            Shift(false);
            Assert.Equal(2, Global.propertyGrid.SelectedObjects.Length);

            // Dragging a selected object moves the whole selection.
            Drag(MouseButtons.Left, 20, 0, 30, 10);
            AssertAt(10, 10, ball);
            AssertAt(30, 10, right);
            // The spatial query at the ball's new place returns the ball, so the level's search
            // index follows the move.
            Assert.Same(ball, level.findObjects(new R_Tree.Rect(10, 10, 10, 10))[0]);

            // A right click during a move puts them back; Mono reports both buttons.
            Mouse("MouseDown", MouseButtons.Left, 30, 10);
            Mouse("MouseMove", MouseButtons.Left, 50, 10);
            // The right press comes before any release and undoes the move to 50, 10.
            Mouse("MouseDown", MouseButtons.Left | MouseButtons.Right, 50, 10);
            AssertAt(30, 10, right);
            AssertAt(10, 10, ball);
            Mouse("MouseUp", MouseButtons.Left | MouseButtons.Right, 50, 10);
            Mouse("MouseUp", MouseButtons.Left, 50, 10);

            // A drag on empty space selects what it covers.
            Drag(MouseButtons.Left, -20, -20, 40, 15);
            Assert.Equal(3, Global.propertyGrid.SelectedObjects.Length);

            // With Select / Move active, a right click switches to placing objects.
            Click(MouseButtons.Right, 100, 100);
            Assert.Equal(ToolEnum.OBJECT, Global.toolGroup.selected);
        }

        [Fact]
        public void DeleteKeyDeletesTheSelection()
        {
            Place("Peg", 0, 0, 10, 0, 50, 50);
            Item("btnSelectMove").PerformClick();
            // The box from -5, -5 to 15, 5 covers peg0 and peg1 but not peg2 at 50, 50.
            Drag(MouseButtons.Left, -5, -5, 15, 5);

            Key(Keys.Delete);

            Assert.Equal("peg2", Objects()[0].Name);
            Assert.Single(Objects());
            Assert.Same(level, Global.propertyGrid.SelectedObject);
        }

        [Fact]
        public void CopyAndPasteAroundTheMouse()
        {
            Place("Goal", 10, 0, 30, 0);
            Item("btnSelectMove").PerformClick();
            Drag(MouseButtons.Left, 0, -5, 40, 5);

            Key(Keys.Control | Keys.C);
            // Copy puts the selection on the clipboard as XML with an Objects root, holding the
            // goals in order.
            Assert.StartsWith("<Objects><Goal name=\"goal0\"", Clipboard.GetText());
            // The enter and move events give the canvas a mouse position of 100, 50.
            Call(Global.canvas, "OnMouseEnter", EventArgs.Empty);
            Mouse("MouseMove", MouseButtons.None, 100, 50);
            Key(Keys.Control | Keys.V);

            // The copied goals sit at 10, 0 and 30, 0, with their centre at 20, 0. The paste
            // centres them on 100, 50, so the copies land at 90, 50 and 110, 50 and keep the names
            // goal0 and goal1.
            Assert.Equal(4, Objects().Count);
            AssertAt(90, 50, Named<Goal>("goal0", 1));
            AssertAt(110, 50, Named<Goal>("goal1", 1));

            // Text that is not XML, XML without an Objects root, and a list holding only an
            // unknown type each add nothing.
            foreach (string bad in new[] { "not xml", "<Things />", "<Objects><Rocket /></Objects>" })
            {
                Clipboard.SetText(bad);
                Key(Keys.Control | Keys.V);
                Assert.Equal(4, Objects().Count);
            }
        }

        [Fact]
        public void GridEditsTheLevelAndTheSelectedObjects()
        {
            // With nothing selected the grid holds the level, so these descriptors edit the level
            // itself.
            PropertyDescriptorCollection levelProps = TypeDescriptor.GetProperties(Global.propertyGrid.SelectedObject);
            levelProps["Name"].SetValue(level, "Valley");
            Assert.Equal("Valley", level.Name);

            Place("Turbine", 0, 0);
            Place("Hinged Door", 20, 0);
            Place("Goal", 40, 0);
            Item("btnSelectMove").PerformClick();
            Click(MouseButtons.Left, 0, 0);
            LevelObjects.Turbine turbine = (LevelObjects.Turbine)Global.propertyGrid.SelectedObject;
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(turbine);

            // Location is shown and typed as "x, y"; the object is found at its new place.
            TypeConverter location = props["Location"].Converter;
            Assert.True(location.CanConvertTo(typeof(string)));
            Assert.Equal("0, 0", location.ConvertToString(turbine.Location));
            props["Location"].SetValue(turbine, location.ConvertFromString("100, 20"));
            // The query finds the turbine at its new place 100, 20, so a grid edit also updates
            // the search index.
            Assert.Same(turbine, level.findObjects(new R_Tree.Rect(109, 109, 20, 20))[0]);

            props["Radius"].SetValue(turbine, 2f);
            // With radius 2 the same query misses the turbine, so its indexed bounds follow the
            // radius as well as the location.
            Assert.Empty(level.findObjects(new R_Tree.Rect(109, 109, 20, 20)));
            props["Z_Above"].SetValue(turbine, true);
            Assert.Equal(LevelObject.HeightEnum.Z_ABOVE, turbine.height);
            props["Speed_deg"].SetValue(turbine, 180f);
            // Speed_deg takes degrees and stores radians in speed, so 180 becomes about 3.14159.
            Assert.Equal(3.14159f, turbine.speed, 4);

            HingedDoor door = Named<HingedDoor>("hingeddoor1");
            TypeDescriptor.GetProperties(door)["InitialAng_deg"].SetValue(door, 90f);
            // 90 degrees is stored in initialAng as about 1.5708.
            Assert.Equal(3.14159f / 2, door.initialAng, 4);
            Goal goal = Named<Goal>("goal2");
            TypeDescriptor.GetProperties(goal)["Quota_Percent"].SetValue(goal, 50f);
            // Quota_Percent 50 is stored in quota as 0.5.
            Assert.Equal(0.5f, goal.quota);

            Drag(MouseButtons.Left, 10, -10, 50, 10);
            // The box from 10, -10 to 50, 10 covers the door at 20, 0 and the goal at 40, 0. It
            // misses the turbine, which now sits at 100, 20.
            Assert.Equal(new object[] { door, goal }, Global.propertyGrid.SelectedObjects);
        }

        [Fact]
        public void SelectedEntranceDrawsItsExitsAndRingsAMissingOne()
        {
            Answer(DialogResult.OK, () => Global.levelEditor.loadLevel(LevelFile(File("t.txt", "0 0 1 1"))));
            TeleportEntrance entrance = Named<TeleportEntrance>("in");
            Click(MouseButtons.Left, 0, 0);
            Global.canvas.showGrid = false;
            CanvasControl c = Global.canvas;
            // Paints the whole canvas into a bitmap and reads the pixel at world x, 0. The grid is
            // off, so empty space reads white.
            Func<float, Color> pixel = x =>
            {
                using (Bitmap bmp = new Bitmap(c.Width, c.Height))
                {
                    c.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                    return bmp.GetPixel((int)c.worldToScreenX(x), (int)c.worldToScreenY(0));
                }
            };

            // x = 20 is the midpoint of the line from the entrance at 0, 0 to its exit at 40, 0.
            // The line is drawn light gray while the entrance is selected. At x = -5 nothing is
            // drawn yet.
            Assert.Equal(Color.LightGray.ToArgb(), pixel(20).ToArgb());
            Assert.Equal(Color.White.ToArgb(), pixel(-5).ToArgb());

            // Adding an exit whose target is not in the level makes the entrance draw a red ring,
            // which reaches x = -5.
            entrance.Exits.Add(new ExitLocator());
            Color ring = pixel(-5);
            Assert.True(ring.R > 200 && ring.G < 100, ring.ToString());
        }

        [Fact]
        public void ViewPansAndZooms()
        {
            CanvasControl c = Global.canvas;
            // The starting tool pans, and a drag of 10, 5 sets the view offsets to 10, 5.
            Drag(MouseButtons.Left, 0, 0, 10, 5);
            Assert.Equal(new[] { 10f, 5f }, new[] { c.offsetX, c.offsetY });

            Item("btnSelectMove").PerformClick();
            // A middle drag pans with any tool, and the opposite drag brings the offsets back to
            // 0, 0.
            Drag(MouseButtons.Middle, 0, 0, -10, -5);
            Assert.Equal(new[] { 0f, 0f }, new[] { c.offsetX, c.offsetY });

            // The zoom keeps the world point under the cursor where it is.
            Item("btnZoomTool").PerformClick();
            float x = c.screenToWorldX(100), y = c.screenToWorldY(100);
            Click(MouseButtons.Left, x, y);
            // A left click doubles the zoom, and the world point under screen 100, 100 stays
            // there.
            Assert.Equal(2, c.zoomFactor);
            Assert.Equal(x, c.screenToWorldX(100), 3);
            Assert.Equal(y, c.screenToWorldY(100), 3);
            Click(MouseButtons.Right, x, y);
            Click(MouseButtons.Right, x, y);
            // Two right clicks halve the zoom twice, from 2 to 1 and then to 0.5.
            Assert.Equal(0.5f, c.zoomFactor);
            Assert.Equal(x, c.screenToWorldX(100), 3);

            Call(form, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
            Call(form, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
            // Each wheel step of +120 doubles the zoom, so 0.5 goes to 1 and then to 2. A step of
            // -120 then halves it back to 1.
            Assert.Equal(2, c.zoomFactor);
            Call(form, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
            Assert.Equal(1, c.zoomFactor);

            Item("btnDefaultView").PerformClick();
            // The default view resets the zoom to 1 and both offsets to 0.
            Assert.Equal(new[] { 1f, 0f, 0f }, new[] { c.zoomFactor, c.offsetX, c.offsetY });

            Item("btnGridOnOff").PerformClick();
            Assert.False(c.showGrid);
            Item("btnGridOnOff").PerformClick();
            Assert.True(c.showGrid);
        }
    }
}
