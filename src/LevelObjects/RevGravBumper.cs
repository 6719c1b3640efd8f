/*
 * A bumper drawn at height Z_BELOW with its own image, adding a repulsive force that is read from
 * and saved to the force attribute.
 */
using System.ComponentModel;
using System.Xml;
using System.Globalization;
using Res = Buildistic.Properties.Resources;

namespace Buildistic.LevelObjects
{
    public class RevGravBumper : RadiusObject
    {
        [Description("Repulsive force")]
        public float Force
        {
            get { return force; }
            set { force = value; }
        }

        protected float force;

        public RevGravBumper(XmlElement elem) :
            base(elem, LevelObject.HeightEnum.Z_BELOW, Res.RevGravBumper, 3.0f)
        {
            // A missing or non-numeric force attribute falls back to 100, as when the bumper is
            // built from only name, x and y.
            if (!float.TryParse(elem.GetAttribute("force"), NumberStyles.Float, CultureInfo.InvariantCulture, out force))
            {
                force = 100;
            }
        }

        public override void WriteXML(XmlNode node)
        {
            XmlElement elem = node.OwnerDocument.CreateElement("RevGravBumper");
            
            base.WriteXmlAttributes(elem);
            
            elem.SetAttribute("force", force.ToString(CultureInfo.InvariantCulture));

            node.AppendChild(elem);
        }
    }
}
