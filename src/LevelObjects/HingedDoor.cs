/*
 * Loads and saves a hinged door's mass and starting angle from level XML. The angle is held and
 * saved in radians, while the editor property works in degrees.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Globalization;


namespace Buildistic.LevelObjects
{
    public class HingedDoor : RadiusObject
    {
        protected float mass = 3.0f;
		public float initialAng = 0;
        public HingedDoor(XmlElement elem): base(elem, HeightEnum.Z_BELOW, Buildistic.Properties.Resources.HingedDoor, 6.0f)
        {
            // TryParse sets mass to 0 on failure, so the reset is what keeps the 3.0 default for a
            // missing attribute.
            if (!Single.TryParse(elem.GetAttribute("mass"), NumberStyles.Float, CultureInfo.InvariantCulture, out mass)) mass = 3.0f;
			if (!Single.TryParse(elem.GetAttribute("initialAngle"), NumberStyles.Float, CultureInfo.InvariantCulture, out initialAng)) initialAng = 0;
        }
        public override void WriteXML(XmlNode node)
        {
            XmlElement elem = node.OwnerDocument.CreateElement("HingedDoor");
            base.WriteXmlAttributes(elem);
            // Written in the invariant culture, which the TryParse on load also uses.
            elem.SetAttribute("mass", mass.ToString(CultureInfo.InvariantCulture));
			elem.SetAttribute("initialAngle", initialAng.ToString(CultureInfo.InvariantCulture));
            node.AppendChild(elem);
        }
		
        [Description("Object's mass")]
        public float Mass
        { 
            get { return mass; }
            set { mass = value; }
        }

		[Description("Initial angle in degrees (0=up)")]
		[DisplayName("InitialAng")]
		public float InitialAng_deg
        { 
            // Converts using 3.14159 as pi: a stored 1.570795 reads as 90, and setting 90 stores
            // 1.570795, so a round trip returns the value up to float rounding.
            get { return initialAng * 180 / 3.14159f; }
            set { initialAng = value * 3.14159f / 180; }
        }
    }
}
