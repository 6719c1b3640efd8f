/*
 * Tests the rules beneath the editing jobs: the R-tree's search, delete and split, and Rect's
 * ordering and geometry. It also covers the XML and older text level readers with their defaults
 * and errors, the point converter, and numbers read and written under a decimal-comma culture. It
 * ends with the tool group keeping one tool checked. The R-tree tests use Box elements built here,
 * and the split test fills nodes by hand and reaches the private doSplit by reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Buildistic.LevelObjects;
using Buildistic.R_Tree;
using Xunit;

namespace Buildistic.Tests
{
    /// <summary>
    /// The rules the editing jobs rest on.
    /// </summary>
    public class RuleTests : EditorTest
    {
        /// <summary>
        /// A 2 by 2 square centred on (x, y); Rect takes left, right, top, bottom.
        /// </summary>
        class Box : RElement
        {
            public Box(double x, double y)
            {
                rect = new Rect(x - 1, x + 1, y - 1, y + 1);
            }
        }

        [Fact]
        public void RTreeFindsAndDeletesAcrossNodeSplits()
        {
            RTree tree = new RTree();
            List<Box> boxes = new List<Box>();
            for (int i = 0; i < 200; i++)
            {
                // A 20 by 10 grid with 10 units between centres, so no two boxes touch; box 37 is
                // centred at (170, 30).
                boxes.Add(new Box(i % 20 * 10, i / 20 * 10));
                tree.insert(boxes[i]);
            }

            foreach (Box b in boxes)
            {
                List<RElement> found = new List<RElement>();
                // A zero-size query at the box's centre must return that box and nothing else.
                tree.find(found, new Rect(b.rect.left + 1, b.rect.left + 1, b.rect.top + 1, b.rect.top + 1));
                Assert.Equal(new RElement[] { b }, found);
            }

            // Deletes the 100 even-numbered boxes; deleting box 0 a second time reports false.
            for (int i = 0; i < 200; i += 2)
                Assert.True(tree.delete(boxes[i]));
            Assert.False(tree.delete(boxes[0]));

            List<RElement> rest = new List<RElement>();
            // The boxes reach from -1 to 191 across and -1 to 91 down, all inside this window, so
            // exactly the 100 odd boxes remain.
            tree.find(rest, new Rect(-10, 300, -10, 300));
            Assert.Equal(100, rest.Count);
            Assert.DoesNotContain(boxes[0], rest);
            Assert.Contains(boxes[199], rest);

            // A split leaves each half at least half full, even where area growth favours one.
            RTreeLeaf leaf = new RTreeLeaf();
            RTreeNode node = new RTreeNode();
            // Leaf and node get the same eight entries, one box at x 0 and seven at 11 to 17; the
            // node's children are set by hand, one single-box leaf each.
            for (int i = 0; i < 8; i++)
            {
                leaf.insert(new Box(i == 0 ? 0 : 10 + i, 0));
                node.children[node.size++] = new RTreeLeaf();
                node.children[i].insert(new Box(i == 0 ? 0 : 10 + i, 0));
            }
            GenericNode far = new RTreeLeaf();
            far.insert(new Box(1000, 0));
            // A ninth box overflows the leaf, and insert hands back the new sibling.
            GenericNode newLeaf = leaf.insert(new Box(1000, 0));
            // Given the extra leaf, doSplit returns the node's new sibling.
            GenericNode newNode = (GenericNode)typeof(RTreeNode).GetMethod("doSplit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(node, new object[] { far });
            // The seven near boxes lie far closer to 0 than to 1000, so growth alone would leave
            // the far box by itself; splits of four and five show that the minimum fill wins.
            Assert.Equal(new[] { 4, 5, 4, 5 }, new[] { leaf.size, newLeaf.size, node.size, newNode.size });
        }

        [Fact]
        public void RectRules()
        {
            Rect r = new Rect(4, 0, 3, 1);
            // The constructor orders each pair: (4, 0, 3, 1) becomes left 0, right 4, top 1,
            // bottom 3, with area 4 × 2 = 8.
            Assert.Equal(new double[] { 0, 4, 1, 3 }, new[] { r.left, r.right, r.top, r.bottom });
            Assert.Equal(8, r.area());

            // A default Rect behaves as empty: union leaves the other side unchanged either way,
            // it has no area, meets nothing and lies infinitely far away.
            Rect empty = new Rect();
            Assert.Equal(8, empty.unionWith(r).area());
            Assert.Equal(8, r.unionWith(empty).area());
            // The union spans 0 to 6 across and 0 to 3 down: 6 × 3 = 18.
            Assert.Equal(18, r.unionWith(new Rect(5, 6, 0, 1)).area());
            Assert.Equal(0, empty.area());

            // Sharing only the corner (4, 3) counts as meeting, so edges are inclusive; a rect
            // starting at x 5 lies past the right edge at 4.
            Assert.True(r.intersectsWith(new Rect(4, 6, 3, 5)));
            Assert.False(r.intersectsWith(new Rect(5, 6, 1, 3)));
            Assert.False(r.intersectsWith(empty));

            Assert.True(r.contains(new Rect(1, 2, 1, 2)));
            Assert.False(r.contains(new Rect(1, 5, 1, 2)));

            // The gaps are 4 - 1 = 3 across and 5 - 1 = 4 down, giving 5; overlapping rects are 0
            // apart.
            Assert.Equal(5, new Rect(0, 1, 0, 1).distanceFrom(new Rect(4, 5, 5, 6)));
            Assert.Equal(0, r.distanceFrom(new Rect(1, 2, 0, 9)));
            Assert.Equal(double.PositiveInfinity, r.distanceFrom(empty));
        }

        [Fact]
        public void XmlReaderDefaultsAndErrors()
        {
            // A failed load must leave the current level as it was, shown here by its name.
            level.Name = "Kept";
            foreach (string bad in new[] { "<Level />", "<BallisticLevel>" })
            {
                // The wrong root and the unclosed element each open one dialog, return false and
                // put a failure message in the status bar.
                Assert.Single(Answer(DialogResult.OK, () => Assert.False(Global.levelEditor.loadLevel(File("bad.lvl", bad)))));
                Assert.StartsWith(":.  FAILED to load", Global.statusBar.Text);
                Assert.Equal("Kept", level.Name);
            }

            // Elements with no attributes take the defaults checked below; the unreadable turbine
            // speed falls back to 1, and a z-height of 0 gives the peg the lower height.
            Global.levelEditor.loadLevel(File("d.lvl", "<BallisticLevel><Objects><Ball /><Bumper /><SpawnerBumper />" +
                "<Goal /><HingedDoor /><FreeTurbine /><Turbine speed='x' /><Peg z-height='0' /></Objects></BallisticLevel>"));
            Assert.Equal("UnnamedLevel", level.Name);
            Dictionary<string, LevelObject> o = new Dictionary<string, LevelObject>();
            foreach (LevelObject obj in Objects())
                o[obj.Type] = obj;
            Assert.Equal(new[] { 100f, 1f, 1f }, new[] { ((Ball)o["Ball"]).Health, ((Ball)o["Ball"]).Mass, ((Ball)o["Ball"]).Radius });
            Assert.Equal(LevelObject.HeightEnum.Z_ABOVE, o["Ball"].height);
            Assert.Equal(100, ((Bumper)o["Bumper"]).Force);
            Assert.Equal(3, ((SpawnerBumper)o["SpawnerBumper"]).SpawnCount);
            Assert.Equal(0.8f, ((Goal)o["Goal"]).quota);
            Assert.Equal(new[] { 3f, 0f, 6f }, new[] { ((HingedDoor)o["HingedDoor"]).Mass, ((HingedDoor)o["HingedDoor"]).initialAng, ((HingedDoor)o["HingedDoor"]).Radius });
            Assert.Equal(3, ((FreeTurbine)o["FreeTurbine"]).Mass);
            Assert.Equal(1, ((LevelObjects.Turbine)o["Turbine"]).speed);
            Assert.Equal(LevelObject.HeightEnum.Z_BELOW, o["Peg"].height);
        }

        [Fact]
        public void OldReaderErrors()
        {
            // A good peg line and then an unknown type: one dialog, and the peg is still loaded.
            Assert.Single(Answer(DialogResult.OK, () => Global.levelEditor.loadLevel(File("a.old", "peg p 1 2 3\nrocket r 0 0\n"))));
            Assert.Single(Objects());

            Answer(DialogResult.OK, () => Assert.False(Global.levelEditor.loadLevel(File("b.old", "// bad\nball b 1 2 x 2 1\n"))));
            Assert.Contains("Line 2 of", Global.statusBar.Text);
            Answer(DialogResult.OK, () => Assert.False(Global.levelEditor.loadLevel(File("c.old", "bumper b 1 2 3\n"))));
            Assert.Contains("Line 1 of", Global.statusBar.Text);
        }

        [Fact]
        public void PointFConverterParsing()
        {
            PointFConverter c = new PointFConverter();
            // Commas or spaces separate the numbers, leading space is ignored and a third value is
            // dropped.
            foreach (string text in new[] { "3, 4", " 3 4 9" })
                Assert.Equal(new PointF(3, 4), c.ConvertFrom(text));
            Assert.Equal("3.5, -4", c.ConvertTo(new PointF(3.5f, -4), typeof(string)));
            // Assert.Throws checks the exact type, so bad text and a target other than string must
            // raise Exception itself.
            Assert.Throws<Exception>(() => c.ConvertFrom("3"));
            Assert.Throws<Exception>(() => c.ConvertFrom("a, b"));
            Assert.Throws<Exception>(() => c.ConvertTo(new PointF(), typeof(PointF)));
        }

        [Fact]
        public void LevelNumbersReadTheSameUnderADecimalCommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German formatting uses a comma as the decimal mark, so culture-dependent parsing
            // would misread 1.5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The collision model file holds one segment from (0, 0) to (0.5, 0).
                Global.levelEditor.loadLevel(File("c.lvl", "<BallisticLevel><Tracks><Track name='t' x='1.5' collisionModel='" +
                    File("t.txt", "0 0 0.5 0") + "' /></Tracks><Objects><Turbine x='2.5' speed='0.5' /></Objects></BallisticLevel>"));
                LevelObjects.Turbine turbine = (LevelObjects.Turbine)Objects()[0];
                Assert.Equal(new[] { 1.5f, 0.5f, 2.5f, 0.5f }, new[] { level.Tracks[0].Offset_X, Segments(level.Tracks[0])[0][1].X, turbine.Location.X, turbine.speed });

                string path = System.IO.Path.Combine(dir, "c2.lvl");
                Global.levelEditor.saveLevel(path);
                // Saving writes dots as well, with the turbine's default radius of 10.
                Assert.Contains("<Turbine name=\"\" x=\"2.5\" y=\"0\" z-height=\"0\" radius=\"10\" speed=\"0.5\" />", System.IO.File.ReadAllText(path));

                Global.levelEditor.loadLevel(File("c.old", "peg p 1.5 2 3\n"));
                Assert.Equal(1.5f, Objects()[0].Location.X);

                PointFConverter c = new PointFConverter();
                Assert.Equal("3.5, -4", c.ConvertTo(new PointF(3.5f, -4), typeof(string)));
                Assert.Equal(new PointF(3.5f, 4), c.ConvertFrom("3.5, 4"));
            }
            finally
            {
                // Put back even on failure so the German culture does not stay on this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ToolGroupKeepsOneToolChecked()
        {
            ToolStripButton pan = (ToolStripButton)Item("btnPanTool");
            ToolStripButton select = (ToolStripButton)Item("btnSelectMove");
            ToolStripButton goal = (ToolStripButton)Item("Goal");
            List<ToolEnum> changes = new List<ToolEnum>();
            Global.toolGroup.OnToolChanged += t => changes.Add(t);

            goal.PerformClick();
            Assert.True(goal.Checked);
            Assert.False(pan.Checked);
            Item("Peg").PerformClick();
            Assert.False(goal.Checked);

            // A right click on the canvas with an object tool active switches to select-and-move.
            Click(MouseButtons.Right, 0, 0);
            Assert.True(select.Checked);
            Assert.False(((ToolStripButton)Item("Peg")).Checked);
            select.PerformClick();
            // A right click while selecting returns to the last object tool, Peg.
            Click(MouseButtons.Right, 0, 0);
            Assert.True(((ToolStripButton)Item("Peg")).Checked);
            Assert.False(select.Checked);

            pan.PerformClick();
            // Moving from Goal to Peg and clicking the already checked select tool add nothing, so
            // the event fires only when the kind of tool changes.
            Assert.Equal(new List<ToolEnum> { ToolEnum.OBJECT, ToolEnum.SELECT_AND_MOVE, ToolEnum.OBJECT, ToolEnum.PAN }, changes);
        }
    }
}
