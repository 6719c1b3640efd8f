/*
 * Keeps an editable level: its name and description, a list of tracks, and a list of level objects
 * mirrored in an R-tree for region searches. Levels are read from XML rooted at BallisticLevel, or
 * from an older whitespace-separated text format when the path ends in ".old", and are saved only
 * as XML. Both loaders clear the current contents before reading entries and route every track and
 * object through addTrack and addObject. Objects must enter, move and leave through addObject,
 * updateObject and deleteObject so the list, the R-tree and each object's ownerLevel stay in step,
 * and draw renders tracks first, then objects in two height passes, over the whole level or one
 * view rectangle.
 */
using Buildistic.LevelObjects;
using Buildistic.R_Tree;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Buildistic
{
    public class Level
    {
        public levelAttributes attrib;

        /// <summary>
        /// Holds only tracks that addTrack accepted; they are drawn and saved in this order.
        /// </summary>
        private List<Track> tracks;
        
        /// <summary>
        /// Every object here is also in rTree; this list gives the order for saving, for name
        /// lookups and for drawing the whole level.
        /// </summary>
        private List<LevelObject> objects;
        
        /// <summary>
        /// Spatial index over the same objects as the list, used by findObjects and by draw when a
        /// view region is given.
        /// </summary>
        private RTree rTree;
        
        /// <summary>
        /// Starts as an empty level named "UnnamedLevel"; the loaders repeat the same reset before
        /// reading a file.
        /// </summary>
        public Level()
        {
            this.tracks = new List<Track>();
            this.objects = new List<LevelObject>();
            this.rTree = new RTree();
            this.attrib.name = "UnnamedLevel";
            this.attrib.desc = "";
        }
        
        public void loadFromFile(string levelFile)
        {
            // The extension check ignores case, so "Level.OLD" also goes to the text loader.
            if (levelFile.ToLower().EndsWith(".old"))
            {
                this.loadFromFileOLD(levelFile);
                return;
            }
            // Parsing and the root check both happen before the reset below, so a file that cannot
            // be parsed or lacks a BallisticLevel root throws and leaves the current level
            // untouched.
            XmlDocument xml = new XmlDocument();
            xml.Load(levelFile);
            XmlElement levelElem = (XmlElement)xml.SelectSingleNode("BallisticLevel");
            if (levelElem == null)
            {
                throw new Exception("Not a valid level file! <BallisticLevel> tag not found!");
            }
            this.tracks = new List<Track>();
            this.objects = new List<LevelObject>();
            this.rTree = new RTree();
            this.attrib.name = "UnnamedLevel";
            this.attrib.desc = "";
            // LevelInfo is optional, but when it is present GetAttribute returns an empty string
            // for a missing attribute, so a LevelInfo without a name gives the name "" rather than
            // "UnnamedLevel".
            XmlElement infoElem = (XmlElement)levelElem.SelectSingleNode("LevelInfo");
            if (infoElem != null)
            {
                this.attrib.name = infoElem.GetAttribute("name");
                this.attrib.desc = infoElem.GetAttribute("description");
            }
            XmlElement tracksElem = (XmlElement)levelElem.SelectSingleNode("Tracks");
            if (tracksElem != null)
            {
                TrackAttributes trackAttribute = new TrackAttributes();
                foreach (XmlNode trackNode in tracksElem.SelectNodes("Track"))
                {
                    XmlElement trackElem = (XmlElement)trackNode;
                    trackAttribute.name = trackElem.GetAttribute("name");
                    // A missing or non-numeric coordinate loads as 0 instead of failing the whole
                    // file. Numbers are read and written in the invariant culture, so a file
                    // reads the same on every machine.
                    if (!Single.TryParse(trackElem.GetAttribute("x"), NumberStyles.Float, CultureInfo.InvariantCulture, out trackAttribute.x))
                    {
                        trackAttribute.x = 0f;
                    }
                    if (!Single.TryParse(trackElem.GetAttribute("y"), NumberStyles.Float, CultureInfo.InvariantCulture, out trackAttribute.y))
                    {
                        trackAttribute.y = 0f;
                    }
                    trackAttribute.collision_model = trackElem.GetAttribute("collisionModel");
                    trackAttribute.render_model = trackElem.GetAttribute("renderModel");
                    // addTrack keeps the track only when trackLoaded is set, so any other track is
                    // dropped here without a message and will not be saved again.
                    this.addTrack(new Track(trackAttribute));
                }
            }
            XmlElement objectsElem = (XmlElement)levelElem.SelectSingleNode("Objects");
            if (objectsElem != null)
            {
                // Only the element children of Objects are read, so a comment or text node there
                // is skipped.
                foreach (XmlNode childNode in objectsElem.SelectNodes("*"))
                {
                    // The element's tag name, in any letter case, picks the object class, whose
                    // constructor reads its own attributes; an unknown tag gives null, is reported
                    // in a message box, and loading goes on with the next element.
                    LevelObject levelObject = ObjectFactory.Create((XmlElement)childNode);
                    if (levelObject != null)
                    {
                        this.addObject(levelObject);
                    }
                    else
                    {
                        MessageBox.Show(String.Concat("Unrecognized object type '", childNode.Name, "' while loading level."));
                    }
                }
            }
        }

        /// <summary>
        /// Writes the layout loadFromFile reads: a LevelInfo element, then Tracks with one Track
        /// per list entry in order, then Objects. Tracks and Objects are written even when empty,
        /// and Save replaces any existing file at the path.
        /// </summary>
        public void saveToFile(string levelFile)
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement levelElem = xmlDocument.CreateElement("BallisticLevel");
            xmlDocument.AppendChild(levelElem);
            XmlElement infoElem = xmlDocument.CreateElement("LevelInfo");
            infoElem.SetAttribute("name", this.attrib.name);
            infoElem.SetAttribute("description", this.attrib.desc);
            levelElem.AppendChild(infoElem);
            XmlElement tracksElem = xmlDocument.CreateElement("Tracks");
            levelElem.AppendChild(tracksElem);
            foreach (Track track in this.tracks)
            {
                XmlElement trackElem = xmlDocument.CreateElement("Track");
                trackElem.SetAttribute("name", track.Name);
                // Coordinates use the invariant culture, matching the parse in loadFromFile, so
                // 1.5 is written as "1.5" even where the system uses a decimal comma.
                trackElem.SetAttribute("x", track.Offset_X.ToString(CultureInfo.InvariantCulture));
                trackElem.SetAttribute("y", track.Offset_Y.ToString(CultureInfo.InvariantCulture));
                trackElem.SetAttribute("renderModel", track.Render_model);
                trackElem.SetAttribute("collisionModel", track.Collision_Model);
                tracksElem.AppendChild(trackElem);
            }
            XmlElement objectsElem = xmlDocument.CreateElement("Objects");
            levelElem.AppendChild(objectsElem);
            // Each object appends its own element and attributes, so the object classes, not this
            // method, decide the per-type format.
            foreach (LevelObject levelObject in this.objects)
            {
                levelObject.WriteXML(objectsElem);
            }
            xmlDocument.Save(levelFile);
        }
        
        /// <summary>
        /// Reads the older line format: one record per line, fields split on spaces or tabs, the
        /// first field naming the record kind in any case. "lvlinfo" sets the level name, "track"
        /// takes name, x, y, collision model and render model, and anything else goes to
        /// createObjectOLD. An error on any line ends the load, leaving the records read before it
        /// in the level.
        /// </summary>
        public void loadFromFileOLD(string levelFile)
        {
            // The reader is closed on normal completion and before a parse error is thrown.
            StreamReader streamReader = new StreamReader(levelFile);
            this.tracks = new List<Track>();
            this.objects = new List<LevelObject>();
            this.rTree = new RTree();
            this.attrib.name = "UnnamedLevel";
            this.attrib.desc = "";
            // lineNum counts physical lines, including skipped ones, so error messages match the
            // line a text editor shows.
            int lineNum = 0;
            while (!streamReader.EndOfStream)
            {
                // Lines are trimmed first, so an indented "//" line is also skipped as a comment,
                // and so is a line of only whitespace.
                string line = streamReader.ReadLine().Trim();
                lineNum++;
                if (!(line == "") && !line.StartsWith("//"))
                {
                    try
                    {
                        string[] fields = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        string lower = fields[0].ToLower();
                        if (lower == "lvlinfo")
                        {
                            // The name is everything after the keyword on the trimmed line, so
                            // "lvlinfo My Level" gives " My Level", with its leading space and
                            // inner spaces kept.
                            this.attrib.name = line.Substring(lower.Length);
                        }
                        else if (lower == "track")
                        {
                            TrackAttributes trackAttribute = new TrackAttributes();
                            // fields[1] through fields[5] must exist; a shorter track line throws
                            // and is reported with its line number.
                            trackAttribute.name = fields[1];
                            trackAttribute.x = Single.Parse(fields[2], CultureInfo.InvariantCulture);
                            trackAttribute.y = Single.Parse(fields[3], CultureInfo.InvariantCulture);
                            trackAttribute.collision_model = fields[4];
                            trackAttribute.render_model = fields[5];
                            Track track = new Track(trackAttribute);
                            this.addTrack(track);
                        }
                        else
                        {
                            LevelObject levelObject = this.createObjectOLD(line);
                            if (levelObject != null)
                            {
                                this.addObject(levelObject);
                            }
                            else
                            {
                                // An unknown object type is reported, and loading goes on with the
                                // next line.
                                MessageBox.Show(String.Concat("BallisticLevel.loadFromFile(): Unrecognized object type '", lower, "'!"));
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        streamReader.Close();
                        throw new Exception(String.Concat(new object[] { "Line ", lineNum, " of '", levelFile, "': ", exception.Message }));
                    }
                }
            }
            streamReader.Close();
        }

        /// <summary>
        /// Builds one object from a legacy line "type name x y extra...": the first four fields go
        /// through ObjectFactory.Create, which leaves every other property to that class's
        /// constructor, and the remaining positional fields then overwrite the properties given for
        /// that type. An unknown type returns null, but a line with fewer than four fields, or an x
        /// or y that is not a number, throws first.
        /// </summary>
        public LevelObject createObjectOLD(string line)
        {
            string[] fields = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string lower = fields[0].ToLower();
            // Long legacy type names are mapped to the short names that ObjectFactory and the
            // checks below use; for example "TeleporterExit" becomes "teleportexit".
            if (lower == "reversegravitybumper")
            {
                lower = "revgravbumper";
            }
            else if (lower == "teleporterentrance")
            {
                lower = "teleportentrance";
            }
            else if (lower == "teleporterexit")
            {
                lower = "teleportexit";
            }
            LevelObject obj = ObjectFactory.Create(lower, fields[1], new PointF(Single.Parse(fields[2], CultureInfo.InvariantCulture), Single.Parse(fields[3], CultureInfo.InvariantCulture)));
            if (obj == null)
            {
                return null;
            }
            // Each cast below holds because ObjectFactory maps the same lower-case name to that
            // class. For example "ball b1 10 20 100 2 5" gives health 100, mass 2 and radius 5.
            if (lower == "ball")
            {
                Ball ball = (Ball)obj;
                ball.Health = Single.Parse(fields[4], CultureInfo.InvariantCulture);
                ball.Mass = Single.Parse(fields[5], CultureInfo.InvariantCulture);
                ball.Radius = Single.Parse(fields[6], CultureInfo.InvariantCulture);
                return ball;
            }
            if (lower == "deadball")
            {
                DeadBall deadBall = (DeadBall)obj;
                deadBall.Mass = Single.Parse(fields[4], CultureInfo.InvariantCulture);
                deadBall.Radius = Single.Parse(fields[5], CultureInfo.InvariantCulture);
                return deadBall;
            }
            if (lower == "bumper")
            {
                Bumper bumper = (Bumper)obj;
                bumper.Force = Single.Parse(fields[4], CultureInfo.InvariantCulture);
                bumper.Radius = Single.Parse(fields[5], CultureInfo.InvariantCulture);
                return bumper;
            }
            if (lower == "revgravbumper")
            {
                RevGravBumper revGravBumper = (RevGravBumper)obj;
                revGravBumper.Force = Single.Parse(fields[4], CultureInfo.InvariantCulture);
                revGravBumper.Radius = Single.Parse(fields[5], CultureInfo.InvariantCulture);
                return revGravBumper;
            }
            if (lower == "spawnerbumper")
            {
                SpawnerBumper spawnerBumper = (SpawnerBumper)obj;
                spawnerBumper.Force = Single.Parse(fields[4], CultureInfo.InvariantCulture);
                spawnerBumper.Radius = Single.Parse(fields[5], CultureInfo.InvariantCulture);
                spawnerBumper.SpawnCount = Int32.Parse(fields[6]);
                return spawnerBumper;
            }
            if (lower == "teleportentrance")
            {
                TeleportEntrance teleportEntrance = (TeleportEntrance)obj;
                teleportEntrance.Radius = Single.Parse(fields[4], CultureInfo.InvariantCulture);
                // Every field from index 5 on names one exit, so "teleportentrance t1 0 0 4 e1 e2"
                // gets radius 4 and exits e1 and e2; with no trailing fields, no exits are added.
                for (int i = 5; i < fields.Length; i++)
                {
                    teleportEntrance.Exits.Add(new ExitLocator(fields[i]));
                }
                return teleportEntrance;
            }
            if (lower == "teleportexit")
            {
                return obj;
            }
            if (lower == "goal")
            {
                Goal goal = (Goal)obj;
                goal.quota = Single.Parse(fields[4], CultureInfo.InvariantCulture);
                goal.Radius = Single.Parse(fields[5], CultureInfo.InvariantCulture);
                return goal;
            }
            if (lower == "peg")
            {
                Peg peg = (Peg)obj;
                peg.Radius = Single.Parse(fields[4], CultureInfo.InvariantCulture);
                return peg;
            }
            if (lower == "turbine")
            {
                Turbine turbine = (Turbine)obj;
                turbine.speed = Single.Parse(fields[4], CultureInfo.InvariantCulture);
                turbine.Radius = Single.Parse(fields[5], CultureInfo.InvariantCulture);
                return turbine;
            }
            if (lower == "freeturbine")
            {
                FreeTurbine freeTurbine = (FreeTurbine)obj;
                freeTurbine.Mass = Single.Parse(fields[4], CultureInfo.InvariantCulture);
                freeTurbine.Radius = Single.Parse(fields[5], CultureInfo.InvariantCulture);
                return freeTurbine;
            }
            // Only "hingeddoor" is left at this point; its extra fields are mass, initial angle
            // and radius, in that order.
            if (lower != "hingeddoor")
            {
                return null;
            }
            HingedDoor hingedDoor = (HingedDoor)obj;
            hingedDoor.Mass = Single.Parse(fields[4], CultureInfo.InvariantCulture);
            hingedDoor.initialAng = Single.Parse(fields[5], CultureInfo.InvariantCulture);
            hingedDoor.Radius = Single.Parse(fields[6], CultureInfo.InvariantCulture);
            return hingedDoor;
        }
        
        /// <summary>
        /// Returns every object whose bounds intersect r, in the order the tree yields them rather
        /// than list order.
        /// </summary>
        public List<RElement> findObjects(Rect r)
        {
            List<RElement> found = new List<RElement>();
            this.rTree.find(found, r);
            return found;
        }
        
        /// <summary>
        /// Linear scan comparing names exactly and case-sensitively; it returns all matches in list
        /// order, or an empty list when none match.
        /// </summary>
        public List<LevelObject> findObjectsByName(string name)
        {
            List<LevelObject> found = new List<LevelObject>();
            foreach (LevelObject obj in this.objects)
            {
                if (obj.Name != name)
                {
                    continue;
                }
                found.Add(obj);
            }
            return found;
        }
        
        /// <summary>
        /// A track without trackLoaded is dropped without notice, so it is neither drawn nor saved.
        /// </summary>
        public void addTrack(Track track)
        {
            if (track.trackLoaded)
            {
                this.tracks.Add(track);
            }
        }
        
        /// <summary>
        /// The object's rect must already be set, because the tree stores and unions the bounds as
        /// they are at insertion time.
        /// </summary>
        public void addObject(LevelObject newObj)
        {
            newObj.ownerLevel = this;
            this.objects.Add(newObj);
            this.rTree.insert(newObj);
        }
        
        /// <summary>
        /// Undoes addObject: the object leaves the list and the tree and is detached from this
        /// level.
        /// </summary>
        public void deleteObject(LevelObject obj)
        {
            this.objects.Remove(obj);
            this.rTree.delete(obj);
            obj.ownerLevel = null;
        }
        
        public void updateObject(LevelObject obj, Rect newRect)
        {
            // The object leaves the tree before its rect changes and is reinserted after, because
            // tree nodes keep bounds unioned from their entries' rects at insertion; changing rect
            // in place would leave those bounds stale and region searches could miss the object.
            this.rTree.delete(obj);
            obj.rect = newRect;
            this.rTree.insert(obj);
            // Requests a repaint of the shared canvas so the moved or resized object is redrawn.
            Global.canvas.Invalidate();
        }
        
        /// <summary>
        /// Tracks are drawn first, under every object; objects at Z_BELOW come next and objects
        /// with a higher height value last, so raised objects overlap low ones.
        /// </summary>
        public void draw(System.Drawing.Graphics gfx, Rect viewRegion)
        {
            foreach (Track track in this.tracks)
            {
                track.Draw(gfx);
            }
            // An empty view region draws every object from the list; otherwise only objects whose
            // bounds intersect the region are drawn, taken from one R-tree query that both passes
            // reuse.
            if (viewRegion.isEmpty)
            {
                foreach (LevelObject levelObject in this.objects)
                {
                    if (levelObject.height != LevelObject.HeightEnum.Z_BELOW)
                    {
                        continue;
                    }
                    levelObject.draw(gfx);
                }
                foreach (LevelObject levelObject in this.objects)
                {
                    if (levelObject.height <= LevelObject.HeightEnum.Z_BELOW)
                    {
                        continue;
                    }
                    levelObject.draw(gfx);
                }
            }
            else
            {
                List<RElement> found = this.findObjects(viewRegion);
                foreach (RElement element in found)
                {
                    // rTree is private and only receives LevelObject instances, from addObject and
                    // updateObject, so this cast holds.
                    LevelObject levelObject = (LevelObject)element;
                    if (levelObject.height != LevelObject.HeightEnum.Z_BELOW)
                    {
                        continue;
                    }
                    levelObject.draw(gfx);
                }
                foreach (RElement element in found)
                {
                    LevelObject levelObject = (LevelObject)element;
                    if (levelObject.height <= LevelObject.HeightEnum.Z_BELOW)
                    {
                        continue;
                    }
                    levelObject.draw(gfx);
                }
            }
        }
        /// <summary>
        /// Builds a default name from the lower-cased type and the current object count, e.g. "Peg"
        /// with 7 objects gives "peg7"; the result is not checked against existing names.
        /// </summary>
        public string nameNewObject(string type)
        {
            return String.Concat(type.ToLower(), this.objects.Count.ToString());
        }
        
        public int trackCount()
        {
            return this.tracks.Count;
        }

        [Description("Level name")]
        [DisplayName(".Name")]
        public string Name
        {
            get { return attrib.name; }
            set { attrib.name = value; }
        }

        [Description("Level description")]
        public string Description
        {
            get { return attrib.desc; }
            set { attrib.desc = value; }
        }

        [Description("Edit tracks in this level")]
        public List<Track> Tracks
        {
            // Returns the list itself, so edits through this property change the level directly;
            // the setter replaces the whole list.
            get { return tracks; }
            set { tracks = value; }
        }
    }
}
