/*
 * Checks that Play Level saves the level, runs the game found in the working folder and cleans up
 * afterwards. It also checks that a game which fails to start is reported, and that a model file
 * of nested binary chunks becomes a track. Chunk and Data build that model file byte by byte.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Buildistic.Tests
{
    public class PlayAndModelTests : EditorTest
    {
        /// <summary>
        /// The file the tests expect Play Level to have removed afterwards; deleting it first keeps
        /// an earlier run from deciding the result.
        /// </summary>
        static readonly string tempLevel = Path.Combine(Path.GetTempPath(), "buildistic.temp.lvl");

        [Fact]
        public void PlayLevelRunsTheGameOnTheSavedLevel()
        {
            // Here ballistic.exe is a script that runs the built stand-in and keeps what it prints.
            string output = Path.Combine(dir, "out.txt");
            // WorkingDir still names the test binaries' folder here, so the script runs the
            // ballistic.exe beside them under mono, passes on every argument and writes the output
            // to out.txt.
            string game = File("ballistic.exe", "#!/bin/sh\nmono '" + Path.Combine(Global.WorkingDir, "ballistic.exe") + "' \"$@\" > '" + output + "'\n");
            // Needs chmod; waiting makes the script executable before the editor tries it.
            Process.Start("chmod", "+x " + game).WaitForExit();
            // The editor now looks for its game in the test folder.
            Global.WorkingDir = dir;
            System.IO.File.Delete(tempLevel);

            level.Name = "Demo";
            Place("Ball", 0, 0, 10, 10);
            Place("Goal", 30, 0);
            Item("btnPlayLevel").PerformClick();

            Assert.Equal("Level: Demo\nTracks: 0\nBall: 2\nGoal: 1\n", System.IO.File.ReadAllText(output));
            Assert.False(System.IO.File.Exists(tempLevel));
            Assert.Equal(FormWindowState.Normal, form.WindowState);
        }

        [Fact]
        public void PlayLevelReportsAGameThatCannotStart()
        {
            // The fresh folder holds no game, so starting it fails.
            Global.WorkingDir = dir;
            System.IO.File.Delete(tempLevel);

            Assert.Equal(new List<string> { "Unable to start Ballistic" }, Answer(DialogResult.OK, () => Item("btnPlayLevel").PerformClick()));
            Assert.False(System.IO.File.Exists(tempLevel));
        }

        /// <summary>
        /// Writes a 2-byte id, a 4-byte length placeholder and the bodies, then goes back to fill
        /// in the total length including the header; Chunk(0x0002, Data(3, 0)) is 2 + 4 + 4 = 10
        /// bytes.
        /// </summary>
        static byte[] Chunk(ushort id, params byte[][] body)
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(id);
            w.Write(0);
            foreach (byte[] b in body)
                w.Write(b);
            w.Seek(2, SeekOrigin.Begin);
            w.Write((int)m.Length);
            return m.ToArray();
        }

        /// <summary>
        /// Floats take 4 bytes, strings their ASCII bytes plus a terminating zero, and anything
        /// else 2 bytes; that last case unboxes to int first, so only int values may be passed.
        /// </summary>
        static byte[] Data(params object[] values)
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            foreach (object v in values)
            {
                if (v is float) w.Write((float)v);
                else if (v is string) w.Write(System.Text.Encoding.ASCII.GetBytes((string)v + "\0"));
                else w.Write((ushort)(int)v);
            }
            return m.ToArray();
        }

        [Fact]
        public void ThreeDsTrackIsConvertedToItsEdges()
        {
            // One square of two triangles, after a chunk that the converter skips.
            byte[] vertices = Data(4, 0f, 0f, 0f, 10f, 0f, 0f, 10f, 10f, 0f, 0f, 10f, 0f);
            // A face count of 2, then per face three vertex indices and a trailing 0; the vertices
            // hold a count of 4 and x, y, z for each corner.
            byte[] faces = Data(2, 0, 1, 2, 0, 0, 2, 3, 0);
            // The named object sits two levels inside the outer chunk, with its vertex and face
            // lists one level deeper.
            byte[] model = Chunk(0x4D4D, Chunk(0x0002, Data(3, 0)), Chunk(0x3D3D,
                Chunk(0x4000, Data("square"), Chunk(0x4100, Chunk(0x4110, vertices), Chunk(0x4120, faces)))));
            string path = Path.Combine(dir, "square.3DS");
            System.IO.File.WriteAllBytes(path, model);

            Global.levelEditor.addTrack(path);

            // The track is named after the zero-terminated string at the start of the object
            // chunk.
            Assert.Equal("square", level.Tracks[0].Name);
            // The first triangle gives the closed run 0, 1, 2, 0; the second adds only the two
            // edges the first lacks, from corner 2 through 3 to 0, so the shared diagonal appears
            // once.
            Assert.Equal(new[] {
                new[] { new PointF(0, 0), new PointF(10, 0), new PointF(10, 10), new PointF(0, 0) },
                new[] { new PointF(10, 10), new PointF(0, 10), new PointF(0, 0) } }, Segments(level.Tracks[0]));
        }
    }
}
