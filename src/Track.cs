using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

namespace Buildistic
{
    /// <summary>
    /// The track outline, read from a .3ds model through an external converter or from a text file,
    /// and kept as polylines for drawing.
    /// </summary>
    public class Track
    {
        public TrackAttributes attrib;
        private List<PointF[]> segments;
        private Pen myPen;
        /// <summary>
        /// Stays false if the user cancels the file search or any load step fails. segments and
        /// myPen are then never set, so Draw depends on this being true.
        /// </summary>
        public bool trackLoaded;

        public Track(TrackAttributes Attrib)
        {
            trackLoaded = false;
            attrib = Attrib;

            string trackfile = attrib.collision_model;
            // A relative collision_model is looked up against the current directory.
            if (!File.Exists(trackfile))
            {
                MessageBox.Show("Track collision file '" + attrib.collision_model + "' not found in current directory." + 
                    "Please locate it manually.", "Requested track file not found");
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.CheckFileExists = true;
                dlg.Title = "Locate track '" + attrib.collision_model + "'";
                dlg.Filter = "3DS model file (*.3DS)|*.3DS|Text track files (*.txt)|*.txt|All files (*.*)|*.*";
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return; // Abort track load
                }
                // Only the local path changes, and attrib.collision_model keeps the name stored in
                // the level.
                trackfile = dlg.FileName;
            }

            // Convert 3ds point set to tracks
            if (Path.GetExtension(trackfile).ToLower() == ".3ds")
            {
                Process converter = new Process();
                converter.EnableRaisingEvents = false;
                converter.StartInfo.FileName = Global._3DMAXLINES_EXE();
                // The path is quoted so that a path with spaces stays one argument.
                converter.StartInfo.Arguments = "\"" + trackfile + "\"";
                converter.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
                converter.StartInfo.RedirectStandardOutput = true;
                // Shell execute must be off for standard output to be redirected and parsed
                // directly.
                converter.StartInfo.UseShellExecute = false;
                converter.StartInfo.CreateNoWindow = true;

                try
                {
                    converter.Start();
                }
                catch (Exception e)
                {
                    MessageBox.Show("ERROR converting track file to text: " + e.Message, "ERROR Starting '3dmaxlines.exe'");
                    return;
                }
                
                try
                {
                    // All output is read before waiting, so the converter cannot stall on a full
                    // output pipe while this side waits for it to exit.
                    readTrackFile(converter.StandardOutput);
                    converter.StandardOutput.Close();
                    // Kill the converter after giving it a chance to end.
                    if (!converter.HasExited)
                    {
                        // The converter gets up to 5 seconds to exit and is then killed.
                        if (!converter.WaitForExit(5000))
                        {
                            converter.Kill();
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show("FAILED reading 3DS track file: " + e.Message);
                    return;
                }
                finally
                {
                    // Disposing also closes this side of the output pipe, so a converter still
                    // writing after a read error stops.
                    converter.Dispose();
                }

                // An empty result is only warned about and still counts as loaded.
                if (segments.Count == 0)
                {
                    MessageBox.Show("WARNING: 3dmaxlines returned an empty track!  (Is it missing DLLs?)", "Empty Track Loaded!");
                }
            }
            // Or just parse a text file
            else
            {
                if (Path.GetExtension(trackfile).ToLower() != ".txt")
                {
                    // An unknown extension is parsed as text anyway.
                    MessageBox.Show("Unrecognozed extension on track filename: '" + trackfile + "'. Assuming it is text.", "Warning Loading Track File");
                }

                try
                {
                    using (StreamReader reader = new StreamReader(trackfile))
                    {
                        readTrackFile(reader);
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show("FAILED reading text track file: " + e.Message);
                    return;
                }
            }
            trackLoaded = true;

            myPen = new Pen(Color.Coral, 1.0f);
        }

        public void Draw(Graphics gfx)
        {
            foreach (PointF[] poly in segments)
            {
                gfx.DrawLines(myPen, poly);
            }
        }

        /// <summary>
        /// Each nonblank line holds "x0 y0 x1 y1", a line from (x0,y0) to (x1,y1). Lines that start
        /// where the previous one ended are chained into one polyline. For example, "0 0 1 0" then
        /// "1 0 1 1" give (0,0),(1,0),(1,1), and a following "5 5 6 6" starts a new polyline. A bad
        /// number throws to the caller. Numbers are read in the invariant culture, with a dot
        /// as the decimal separator.
        /// </summary>
        protected void readTrackFile(StreamReader sr)
        {
            segments = new List<PointF[]>();
            List<PointF> curSeg = new List<PointF>();

            while (!sr.EndOfStream)
            {
                string buffer = sr.ReadLine();
                if (buffer.Trim() == "")
                    continue;

                // Numbers must be separated by single spaces, because the split keeps empty parts.
                string[] parts = buffer.Trim().Split(' ');

                // Read in each pair of coordinates.
                PointF c0 = new PointF(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
                PointF c1 = new PointF(float.Parse(parts[2], CultureInfo.InvariantCulture), float.Parse(parts[3], CultureInfo.InvariantCulture));

                if (curSeg.Count == 0)
                {
                    // Add the first two points of the segment
                    curSeg.Add(c0);
                    curSeg.Add(c1);
                }
                else
                {
                    // If the first point of this line is the same as the last point of the previous, add the second point to the current segment
                    if (curSeg[curSeg.Count - 1].Equals(c0))
                    {
                        curSeg.Add(c1);
                    }
                    // otherwise, add the current segment to the segments list and start a new segment.
                    else
                    {
                        segments.Add(curSeg.ToArray());
                        curSeg = new List<PointF>();
                        curSeg.Add(c0);
                        curSeg.Add(c1);
                    }
                }
            }

            // Add the current segment if there are any last lines left.
            if (curSeg.Count > 0)
            {
                segments.Add(curSeg.ToArray());
            }
        }

        public String Name
        {
            get
            {
                return attrib.name;
            }
            set
            {
                attrib.name = value;
            }
        }

        public float Offset_X
        {
            get
            {
                return attrib.x;
            }
            set
            {
                attrib.x = value;
            }
        }

        public float Offset_Y
        {
            get
            {
                return attrib.y;
            }
            set
            {
                attrib.y = value;
            }
        }

        public String Collision_Model
        {
            get
            {
                // Only the file name is shown, and the property has no setter.
                return Path.GetFileName(attrib.collision_model);
            }
        }

        public String Render_model
        {
            get
            {
                return Path.GetFileName(attrib.render_model);
            }
            set
            {
                // Replaces the file name and keeps the existing directory.
                attrib.render_model = Path.Combine(Path.GetDirectoryName(attrib.render_model), value);
            }
        }
    }
}
