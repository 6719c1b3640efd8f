/*
 * Reads a Ball's health and mass, or a DeadBall's mass, from a level's XML element and writes them
 * back as an element named after the class. Missing or unparsable attributes fall back to
 * defaults. Numbers are parsed and written in the invariant culture, so saved text reloads the
 * same under any locale. Saving lets the base class write its shared attributes before adding the
 * class's own.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Globalization;


namespace Buildistic.LevelObjects
{
    public class Ball : RadiusObject
    {
		protected float health = 100;
		protected float mass = 1;
        public Ball(XmlElement elem): base(elem, HeightEnum.Z_ABOVE, Buildistic.Properties.Resources.Ball, 1.0f)
        {
            // GetAttribute yields an empty string for a missing attribute, so TryParse fails and
            // sets health to 0; the explicit reset restores 100 instead.
            if (!Single.TryParse(elem.GetAttribute("health"), NumberStyles.Float, CultureInfo.InvariantCulture, out health)) health = 100.0f;
            if (!Single.TryParse(elem.GetAttribute("mass"), NumberStyles.Float, CultureInfo.InvariantCulture, out mass)) mass = 1.0f;
        }
		
        public override void WriteXML(XmlNode node)
        {
            XmlElement elem = node.OwnerDocument.CreateElement("Ball");
            base.WriteXmlAttributes(elem);
            elem.SetAttribute("health", health.ToString(CultureInfo.InvariantCulture));
            elem.SetAttribute("mass", mass.ToString(CultureInfo.InvariantCulture));
            node.AppendChild(elem);
        }
		
        [Description("Object's health")]
        public float Health
        { 
            get { return health; }
            set { health = value; }
        }
        [Description("Object's mass")]
        public float Mass
        { 
            get { return mass; }
            set { mass = value; }
        }
	}
	
    public class DeadBall : RadiusObject
    {
		protected float mass = 1;
        public DeadBall(XmlElement elem): base(elem, HeightEnum.Z_ABOVE, Buildistic.Properties.Resources.DeadBall, 3.0f)
        {
            // As with Ball, a failed parse would leave mass at 0 without this reset to 1.
            if (!Single.TryParse(elem.GetAttribute("mass"), NumberStyles.Float, CultureInfo.InvariantCulture, out mass)) mass = 1.0f;
        }
		
        public override void WriteXML(XmlNode node)
        {
            XmlElement elem = node.OwnerDocument.CreateElement("DeadBall");
            base.WriteXmlAttributes(elem);
            elem.SetAttribute("mass", mass.ToString(CultureInfo.InvariantCulture));
            node.AppendChild(elem);
        }
		
        [Description("Object's mass")]
        public float Mass
        { 
            get { return mass; }
            set { mass = value; }
        }
	}
}
