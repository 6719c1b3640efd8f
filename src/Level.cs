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
    /// <summary>
    /// Holds a level's tracks and objects; every object in objects is also in rTree, and addObject,
    /// deleteObject and updateObject keep the two in step.
    /// </summary>
    public class Level
    {
        public levelAttributes attrib;

        private List<Track> tracks;
        
        private List<Buildistic.LevelObjects.LevelObject> objects;
        
        private RTree rTree;
        
        public Level()
        {
            this.tracks = new List<Track>();
            this.objects = new List<Buildistic.LevelObjects.LevelObject>();
            this.rTree = new RTree();
            this.attrib.name = "UnnamedLevel";
            this.attrib.desc = "";
        }
        
        /// <summary>
        /// Files ending in ".old", in any letter case, go to the line-based reader; anything else
        /// must be XML with a BallisticLevel root.
        /// </summary>
        public void loadFromFile(string levelFile)
        {
            if (levelFile.ToLower().EndsWith(".old"))
            {
                this.loadFromFileOLD(levelFile);
                return;
            }
            XmlDocument xml = new XmlDocument();
            xml.Load(levelFile);
            // Parsing happens before any state is reset, so a malformed file or a wrong root
            // element leaves the current level untouched.
            XmlElement xmlElement = (XmlElement)xml.SelectSingleNode("BallisticLevel");
            if (xmlElement == null)
            {
                throw new Exception("Not a valid level file! <BallisticLevel> tag not found!");
            }
            // From here the current contents are replaced; a later exception leaves a partly
            // loaded level.
            this.tracks = new List<Track>();
            this.objects = new List<Buildistic.LevelObjects.LevelObject>();
            this.rTree = new RTree();
            this.attrib.name = "UnnamedLevel";
            this.attrib.desc = "";
            XmlElement xmlElement1 = (XmlElement)xmlElement.SelectSingleNode("LevelInfo");
            if (xmlElement1 != null)
            {
                this.attrib.name = xmlElement1.GetAttribute("name");
                this.attrib.desc = xmlElement1.GetAttribute("description");
            }
            XmlElement xmlElement2 = (XmlElement)xmlElement.SelectSingleNode("Tracks");
            if (xmlElement2 != null)
            {
                // One struct is reused for every track; Track receives a struct copy, so
                // overwriting the fields for the next track does not affect earlier ones.
                TrackAttributes trackAttribute = new TrackAttributes();
                XmlNodeList xmlNodeLists = xmlElement2.SelectNodes("Track");
                foreach (XmlNode xmlNode in xmlNodeLists)
                {
                    XmlElement xmlElement3 = (XmlElement)xmlNode;
                    trackAttribute.name = xmlElement3.GetAttribute("name");
                    // A missing or non-numeric coordinate loads as 0 instead of failing the whole
                    // file. Numbers are read and written in the invariant culture, so a file
                    // reads the same on every machine.
                    if (!Single.TryParse(xmlElement3.GetAttribute("x"), NumberStyles.Float, CultureInfo.InvariantCulture, out trackAttribute.x))
                    {
                        trackAttribute.x = 0f;
                    }
                    if (!Single.TryParse(xmlElement3.GetAttribute("y"), NumberStyles.Float, CultureInfo.InvariantCulture, out trackAttribute.y))
                    {
                        trackAttribute.y = 0f;
                    }
                    trackAttribute.collision_model = xmlElement3.GetAttribute("collisionModel");
                    trackAttribute.render_model = xmlElement3.GetAttribute("renderModel");
                    this.addTrack(new Track(trackAttribute));
                }
            }
            XmlElement xmlElement4 = (XmlElement)xmlElement.SelectSingleNode("Objects");
            if (xmlElement4 != null)
            {
                // Only the element children of Objects are read, so a comment or text node there
                // is skipped.
                foreach (XmlNode childNode in xmlElement4.SelectNodes("*"))
                {
                    Buildistic.LevelObjects.LevelObject levelObject = Buildistic.LevelObjects.ObjectFactory.Create((XmlElement)childNode);
                    // Unknown element names are reported and skipped, and loading continues with
                    // the next object.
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
        /// Output mirrors loadFromFile: LevelInfo, then Tracks, then Objects, each object writing
        /// its own element.
        /// </summary>
        public void saveToFile(string levelFile)
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement xmlElement = xmlDocument.CreateElement("BallisticLevel");
            xmlDocument.AppendChild(xmlElement);
            XmlElement xmlElement1 = xmlDocument.CreateElement("LevelInfo");
            xmlElement1.SetAttribute("name", this.attrib.name);
            xmlElement1.SetAttribute("description", this.attrib.desc);
            xmlElement.AppendChild(xmlElement1);
            XmlElement xmlElement2 = xmlDocument.CreateElement("Tracks");
            xmlElement.AppendChild(xmlElement2);
            foreach (Track track in this.tracks)
            {
                XmlElement xmlElement3 = xmlDocument.CreateElement("Track");
                xmlElement3.SetAttribute("name", track.Name);
                xmlElement3.SetAttribute("x", track.Offset_X.ToString(CultureInfo.InvariantCulture));
                xmlElement3.SetAttribute("y", track.Offset_Y.ToString(CultureInfo.InvariantCulture));
                xmlElement3.SetAttribute("renderModel", track.Render_model);
                xmlElement3.SetAttribute("collisionModel", track.Collision_Model);
                xmlElement2.AppendChild(xmlElement3);
            }
            XmlElement xmlElement4 = xmlDocument.CreateElement("Objects");
            xmlElement.AppendChild(xmlElement4);
            foreach (Buildistic.LevelObjects.LevelObject levelObject in this.objects)
            {
                levelObject.WriteXML(xmlElement4);
            }
            xmlDocument.Save(levelFile);
        }
        
        /// <summary>
        /// Line format: a type keyword followed by space- or tab-separated fields; blank lines and
        /// "//" lines are ignored.
        /// </summary>
        public void loadFromFileOLD(string levelFile)
        {
            // The reader is closed on normal completion and before a parse error is thrown.
            StreamReader streamReader = new StreamReader(levelFile);
            this.tracks = new List<Track>();
            this.objects = new List<Buildistic.LevelObjects.LevelObject>();
            this.rTree = new RTree();
            this.attrib.name = "UnnamedLevel";
            this.attrib.desc = "";
            // num counts physical lines, including skipped ones, so error messages match the line
            // a text editor shows.
            int num = 0;
            while (!streamReader.EndOfStream)
            {
                string str = streamReader.ReadLine().Trim();
                num++;
                if (!(str == "") && !str.StartsWith("//"))
                {
                    try
                    {
                        string[] ws = str.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        string lower = ws[0].ToLower();
                        if (lower == "lvlinfo")
                        {
                            // The name is everything after the keyword, leading whitespace
                            // included, so it may hold spaces.
                            this.attrib.name = str.Substring(lower.Length);
                        }
                        else if (lower == "track")
                        {
                            TrackAttributes trackAttribute = new TrackAttributes();
                            trackAttribute.name = ws[1];
                            // Unlike the XML path, a missing or bad field here throws and aborts
                            // the load with the line number.
                            trackAttribute.x = Single.Parse(ws[2], CultureInfo.InvariantCulture);
                            trackAttribute.y = Single.Parse(ws[3], CultureInfo.InvariantCulture);
                            trackAttribute.collision_model = ws[4];
                            trackAttribute.render_model = ws[5];
                            Track track = new Track(trackAttribute);
                            this.addTrack(track);
                        }
                        else
                        {
                            Buildistic.LevelObjects.LevelObject levelObject = this.createObjectOLD(str);
                            if (levelObject != null)
                            {
                                this.addObject(levelObject);
                            }
                            else
                            {
                                MessageBox.Show(String.Concat("BallisticLevel.loadFromFile(): Unrecognized object type '", lower, "'!"));
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Wraps any parse or index error with the file name and line number; the
                        // original exception type is lost.
                        streamReader.Close();
                        throw new Exception(String.Concat(new object[] { "Line ", num, " of '", levelFile, "': ", exception.Message }));
                    }
                }
            }
            streamReader.Close();
        }

        /// <summary>
        /// Field layout: type, name, x, y, then type-specific values starting at index 4.
        /// </summary>
        public Buildistic.LevelObjects.LevelObject createObjectOLD(string line)
        {
            string[] strArrays = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string lower = strArrays[0].ToLower();
            // Old type names are mapped to the current factory names before creation.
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
            // The factory builds the object from name and position only; the remaining fields are
            // set below from their fixed positions.
            Buildistic.LevelObjects.LevelObject pointF = Buildistic.LevelObjects.ObjectFactory.Create(lower, strArrays[1], new PointF(Single.Parse(strArrays[2], CultureInfo.InvariantCulture), Single.Parse(strArrays[3], CultureInfo.InvariantCulture)));
            if (pointF == null)
            {
                return null;
            }
            if (lower == "ball")
            {
                Buildistic.LevelObjects.Ball ball = (Buildistic.LevelObjects.Ball)pointF;
                ball.Health = Single.Parse(strArrays[4], CultureInfo.InvariantCulture);
                ball.Mass = Single.Parse(strArrays[5], CultureInfo.InvariantCulture);
                ball.Radius = Single.Parse(strArrays[6], CultureInfo.InvariantCulture);
                return ball;
            }
            if (lower == "deadball")
            {
                Buildistic.LevelObjects.DeadBall deadBall = (Buildistic.LevelObjects.DeadBall)pointF;
                deadBall.Mass = Single.Parse(strArrays[4], CultureInfo.InvariantCulture);
                deadBall.Radius = Single.Parse(strArrays[5], CultureInfo.InvariantCulture);
                return deadBall;
            }
            if (lower == "bumper")
            {
                Buildistic.LevelObjects.Bumper bumper = (Buildistic.LevelObjects.Bumper)pointF;
                bumper.Force = Single.Parse(strArrays[4], CultureInfo.InvariantCulture);
                bumper.Radius = Single.Parse(strArrays[5], CultureInfo.InvariantCulture);
                return bumper;
            }
            if (lower == "revgravbumper")
            {
                Buildistic.LevelObjects.RevGravBumper revGravBumper = (Buildistic.LevelObjects.RevGravBumper)pointF;
                revGravBumper.Force = Single.Parse(strArrays[4], CultureInfo.InvariantCulture);
                revGravBumper.Radius = Single.Parse(strArrays[5], CultureInfo.InvariantCulture);
                return revGravBumper;
            }
            if (lower == "spawnerbumper")
            {
                Buildistic.LevelObjects.SpawnerBumper spawnerBumper = (Buildistic.LevelObjects.SpawnerBumper)pointF;
                spawnerBumper.Force = Single.Parse(strArrays[4], CultureInfo.InvariantCulture);
                spawnerBumper.Radius = Single.Parse(strArrays[5], CultureInfo.InvariantCulture);
                spawnerBumper.SpawnCount = Int32.Parse(strArrays[6]);
                return spawnerBumper;
            }
            if (lower == "teleportentrance")
            {
                Buildistic.LevelObjects.TeleportEntrance teleportEntrance = (Buildistic.LevelObjects.TeleportEntrance)pointF;
                teleportEntrance.Radius = Single.Parse(strArrays[4], CultureInfo.InvariantCulture);
                // Every token after the radius is an exit name, so an entrance may list zero or
                // more exits.
                for (int i = 5; i < (int)strArrays.Length; i++)
                {
                    teleportEntrance.Exits.Add(new ExitLocator(strArrays[i]));
                }
                return teleportEntrance;
            }
            if (lower == "teleportexit")
            {
                Buildistic.LevelObjects.TeleportExit teleportExit = (Buildistic.LevelObjects.TeleportExit)pointF;
                return teleportExit;
            }
            if (lower == "goal")
            {
                Buildistic.LevelObjects.Goal goal = (Buildistic.LevelObjects.Goal)pointF;
                goal.quota = Single.Parse(strArrays[4], CultureInfo.InvariantCulture);
                goal.Radius = Single.Parse(strArrays[5], CultureInfo.InvariantCulture);
                return goal;
            }
            if (lower == "peg")
            {
                Buildistic.LevelObjects.Peg peg = (Buildistic.LevelObjects.Peg)pointF;
                peg.Radius = Single.Parse(strArrays[4], CultureInfo.InvariantCulture);
                return peg;
            }
            if (lower == "turbine")
            {
                Buildistic.LevelObjects.Turbine turbine = (Buildistic.LevelObjects.Turbine)pointF;
                turbine.speed = Single.Parse(strArrays[4], CultureInfo.InvariantCulture);
                turbine.Radius = Single.Parse(strArrays[5], CultureInfo.InvariantCulture);
                return turbine;
            }
            if (lower == "freeturbine")
            {
                Buildistic.LevelObjects.FreeTurbine freeTurbine = (Buildistic.LevelObjects.FreeTurbine)pointF;
                freeTurbine.Mass = Single.Parse(strArrays[4], CultureInfo.InvariantCulture);
                freeTurbine.Radius = Single.Parse(strArrays[5], CultureInfo.InvariantCulture);
                return freeTurbine;
            }
            // Types the factory knows but this reader does not list return null, so the caller
            // reports them as unrecognized.
            if (lower != "hingeddoor")
            {
                return null;
            }
            Buildistic.LevelObjects.HingedDoor hingedDoor = (Buildistic.LevelObjects.HingedDoor)pointF;
            hingedDoor.Mass = Single.Parse(strArrays[4], CultureInfo.InvariantCulture);
            hingedDoor.initialAng = Single.Parse(strArrays[5], CultureInfo.InvariantCulture);
            hingedDoor.Radius = Single.Parse(strArrays[6], CultureInfo.InvariantCulture);
            return hingedDoor;
        }
        
        /// <summary>
        /// Returns every indexed element whose rect intersects r.
        /// </summary>
        public List<RElement> findObjects(Rect r)
        {
            List<RElement> RElements = new List<RElement>();
            this.rTree.find(RElements, r);
            return RElements;
        }
        
        public List<Buildistic.LevelObjects.LevelObject> findObjectsByName(string name)
        {
            List<Buildistic.LevelObjects.LevelObject> LevelObjects = new List<Buildistic.LevelObjects.LevelObject>();
            foreach (Buildistic.LevelObjects.LevelObject @object in this.objects)
            {
                if (@object.Name != name)
                {
                    continue;
                }
                LevelObjects.Add(@object);
            }
            return LevelObjects;
        }
        
        /// <summary>
        /// Tracks that failed to load are silently ignored.
        /// </summary>
        public void addTrack(Track track)
        {
            if (track.trackLoaded)
            {
                this.tracks.Add(track);
            }
        }
        
        /// <summary>
        /// The object must not already be in this level, since the list and the tree would then
        /// each hold it twice.
        /// </summary>
        public void addObject(Buildistic.LevelObjects.LevelObject newObj)
        {
            newObj.ownerLevel = this;
            this.objects.Add(newObj);
            this.rTree.insert(newObj);
        }
        
        public void deleteObject(Buildistic.LevelObjects.LevelObject obj)
        {
            this.objects.Remove(obj);
            this.rTree.delete(obj);
            obj.ownerLevel = null;
        }
        
        /// <summary>
        /// The tree entry must be removed before rect changes, because deletion walks nodes using
        /// the old bounds.
        /// </summary>
        public void updateObject(Buildistic.LevelObjects.LevelObject obj, Rect newRect)
        {
            this.rTree.delete(obj);
            obj.rect = newRect;
            this.rTree.insert(obj);
            Global.canvas.Invalidate();
        }
        
        /// <summary>
        /// Tracks are drawn first, then Z_BELOW objects, then all higher objects, so higher objects
        /// paint on top.
        /// </summary>
        public void draw(System.Drawing.Graphics gfx, Rect viewRegion)
        {
            foreach (Track @object in this.tracks)
            {
                @object.Draw(gfx);
            }
            // An empty view region draws every object without querying the index.
            if (viewRegion.isEmpty)
            {
                foreach (Buildistic.LevelObjects.LevelObject levelObject in this.objects)
                {
                    if (levelObject.height != Buildistic.LevelObjects.LevelObject.HeightEnum.Z_BELOW)
                    {
                        continue;
                    }
                    levelObject.draw(gfx);
                }
                foreach (Buildistic.LevelObjects.LevelObject levelObject1 in this.objects)
                {
                    if (levelObject1.height <= Buildistic.LevelObjects.LevelObject.HeightEnum.Z_BELOW)
                    {
                        continue;
                    }
                    levelObject1.draw(gfx);
                }
            }
            else
            {
                List<RElement> RElements = this.findObjects(viewRegion);
                foreach (RElement RElement in RElements)
                {
                    Buildistic.LevelObjects.LevelObject levelObject2 = (Buildistic.LevelObjects.LevelObject)RElement;
                    if (levelObject2.height != Buildistic.LevelObjects.LevelObject.HeightEnum.Z_BELOW)
                    {
                        continue;
                    }
                    levelObject2.draw(gfx);
                }
                foreach (RElement RElement1 in RElements)
                {
                    Buildistic.LevelObjects.LevelObject levelObject3 = (Buildistic.LevelObjects.LevelObject)RElement1;
                    if (levelObject3.height <= Buildistic.LevelObjects.LevelObject.HeightEnum.Z_BELOW)
                    {
                        continue;
                    }
                    levelObject3.draw(gfx);
                }
            }
        }
        /// <summary>
        /// Names are type plus current object count, e.g. "Ball" with 7 objects gives "ball7";
        /// after deletions the same name can be produced twice.
        /// </summary>
        public string nameNewObject(string type)
        {
            return String.Concat(type.ToString().ToLower(), this.objects.Count.ToString());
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
            get { return tracks; }
            set { tracks = value; }
        }
    }
}
