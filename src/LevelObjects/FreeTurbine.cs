/*
 * FreeTurbine elements become radius objects with HeightEnum.Z_BELOW, their resource image and the
 * value 6f passed to RadiusObject, plus a mass that the constructor reads and WriteXML writes back
 * under the same element name.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using Buildistic.Properties;

namespace Buildistic.LevelObjects
{
    public class FreeTurbine : RadiusObject, ISerializableToXml
    {
        protected float mass;

        public FreeTurbine(XmlElement elem)
            : base(elem, HeightEnum.Z_BELOW, Resources.FreeTurbine, 6f)
        {
            // An absent or unparsable mass attribute gives 3; a value such as "2.5" parses only
            // with a dot separator, as the invariant culture requires.
            if (!float.TryParse(elem.GetAttribute("mass"), NumberStyles.Float, CultureInfo.InvariantCulture, out mass))
            {
                mass = 3f;
            }
        }

        public override void WriteXML(XmlNode node)
        {
            XmlElement elem = node.OwnerDocument.CreateElement("FreeTurbine");
            // Base attributes go on first, so RadiusObject writes every attribute of the element
            // except mass.
            base.WriteXmlAttributes(elem);
            // Written in the invariant culture, which the constructor's TryParse also uses.
            elem.SetAttribute("mass", mass.ToString(CultureInfo.InvariantCulture));
            node.AppendChild(elem);
        }

        [Description("Object's mass")]
        public float Mass
        {
            get
            {
                return mass;
            }
            set
            {
                mass = value;
            }
        }
    }

}
