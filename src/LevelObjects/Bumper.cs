/*
 * Bumper elements are read by the constructor and written back by WriteXML, with the shared
 * attributes left to RadiusObject and one float force value stored in invariant-culture form.
 */
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using Buildistic.Properties;

namespace Buildistic.LevelObjects
{
    public class Bumper : RadiusObject, ISerializableToXml
    {
        protected float force;

        public Bumper(XmlElement elem)
            : base(elem, HeightEnum.Z_BELOW, Resources.Bumper, 3f)
        {
            // A missing, empty or unparsable force attribute falls back to 100, so an element
            // without it still loads.
            if (!float.TryParse(elem.GetAttribute("force"), NumberStyles.Float, CultureInfo.InvariantCulture, out force))
            {
                force = 100f;
            }
        }

        public override void WriteXML(XmlNode node)
        {
            XmlElement elem = node.OwnerDocument.CreateElement("Bumper");
            base.WriteXmlAttributes(elem);
            // Written in the invariant culture, the same culture TryParse uses when the
            // constructor reads it back.
            elem.SetAttribute("force", force.ToString(CultureInfo.InvariantCulture));
            node.AppendChild(elem);
        }

        /// <summary>
        /// The property grid shows Force with this description; the setter only changes the field,
        /// which reaches the file on the next WriteXML.
        /// </summary>
        [Description("Repulsive force")]
        public float Force
        {
            get
            {
                return force;
            }
            set
            {
                force = value;
            }
        }
    }

}
