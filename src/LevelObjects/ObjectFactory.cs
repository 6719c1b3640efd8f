/*
 * Maps level object type names to their classes. Objs lists each placeable type with its type key,
 * display label and toolbar image, built once by the static constructor. Create(XmlElement) picks
 * the class by the element's tag name and lets that class's constructor read the element; the
 * Create(type, name, loc) overload builds a throwaway element holding only name, x and y, so
 * callers without XML go through the same constructors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Globalization;
using Res = Buildistic.Properties.Resources;

namespace Buildistic.LevelObjects
{
	internal static class ObjectFactory
	{
        /// <summary>
        /// The order here sets the order of the buttons in the objects toolbar, and the first entry
        /// becomes its default choice.
        /// </summary>
        public static List<ObjInfo> Objs;

		static ObjectFactory()
		{
            Objs = new List<ObjInfo>();
            Objs.Add(new ObjInfo("Ball", "Ball", Res.Ball));
            Objs.Add(new ObjInfo("Bumper", "Bumper", Res.DeadBall));
            Objs.Add(new ObjInfo("DeadBall", "Dead Ball", Res.DeadBall));
            Objs.Add(new ObjInfo("FreeTurbine", "Free Turbine", Res.FreeTurbine));
            Objs.Add(new ObjInfo("Goal", "Goal", Res.Goal));
            Objs.Add(new ObjInfo("HingedDoor", "Hinged Door", Res.HingedDoor));
            Objs.Add(new ObjInfo("Peg", "Peg", Res.Peg));
            Objs.Add(new ObjInfo("RevGravBumper", "Reverse-Gravity Bumper", Res.RevGravBumper));
            Objs.Add(new ObjInfo("SpawnerBumper", "Spawner Bumper", Res.SpawnerBumper));
            Objs.Add(new ObjInfo("TeleportEntrance", "Teleport Entrance", Res.TeleportEntrance));
            Objs.Add(new ObjInfo("TeleportExit", "Teleport Exit", Res.TeleportExit));
            Objs.Add(new ObjInfo("Turbine", "Turbine", Res.Turbine));
		}

		/// <summary>
		/// Tag names match in any letter case, so "Peg" and "PEG" both give a Peg; a tag with no
		/// matching class gives null, which the loaders report instead of failing.
		/// </summary>
		public static LevelObject Create(XmlElement elem)
		{
			string lower = elem.Name.ToLower();
            if (lower == "ball")
            {
                return new Ball(elem);
            }
            if (lower == "bumper")
            {
                return new Bumper(elem);
            }
            if (lower == "deadball")
            {
                return new DeadBall(elem);
            }
            if (lower == "freeturbine")
            {
                return new FreeTurbine(elem);
            }
            if (lower == "goal")
            {
                return new Goal(elem);
            }
            if (lower == "hingeddoor")
            {
                return new HingedDoor(elem);
            }
            if (lower == "peg")
            {
                return new Peg(elem);
            }
            if (lower == "revgravbumper")
            {
                return new RevGravBumper(elem);
            }
            if (lower == "spawnerbumper")
            {
                return new SpawnerBumper(elem);
            }
            if (lower == "teleportentrance")
            {
                return new TeleportEntrance(elem);
            }
            if (lower == "teleportexit")
            {
                return new TeleportExit(elem);
            }
            if (lower == "turbine")
            {
                return new Turbine(elem);
            }
			return null;
		}

		/// <summary>
		/// type must be a valid XML element name or CreateElement throws; coordinates are written
		/// in the invariant culture, as the loaders write them.
		/// </summary>
		public static LevelObject Create(string type, string name, PointF loc)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement xmlElement = doc.CreateElement(type);
			xmlElement.SetAttribute("name", name);
			xmlElement.SetAttribute("x", loc.X.ToString(CultureInfo.InvariantCulture));
			xmlElement.SetAttribute("y", loc.Y.ToString(CultureInfo.InvariantCulture));
			return ObjectFactory.Create(xmlElement);
		}
	}

	/// <summary>
	/// One toolbar entry: type is the key passed to Create and reported by the toolbar, desc is the
	/// button label.
	/// </summary>
	struct ObjInfo
	{
		public string type;

		public string desc;

		public Bitmap bmp;

		public ObjInfo(string _type, string _desc, Bitmap _bmp)
		{
			type = _type;
			desc = _desc;
			bmp = _bmp;
		}
	}
}
