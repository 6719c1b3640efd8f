/*
 * Peg adds nothing to RadiusObject but HeightEnum.Z_ABOVE, the value 1f and its own element name,
 * so it keeps no fields of its own.
 */
using System.Xml;
using Buildistic.Properties;

namespace Buildistic.LevelObjects
{
    public class Peg : RadiusObject, ISerializableToXml
    {
        public Peg(XmlElement elem)
            : base(elem, HeightEnum.Z_ABOVE, Resources.Peg, 1f)
        {
        }

        public override void WriteXML(XmlNode node)
        {
            XmlElement elem = node.OwnerDocument.CreateElement("Peg");
            base.WriteXmlAttributes(elem);
            node.AppendChild(elem);
        }
    }

}
