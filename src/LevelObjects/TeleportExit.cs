/*
 * A level object with no settings of its own, saved as a TeleportExit element carrying only the
 * attributes the base class writes.
 */
using System.Xml;


namespace Buildistic.LevelObjects
{
    public class TeleportExit : RadiusObject
    {
        public TeleportExit(XmlElement elem): base(elem, HeightEnum.Z_BELOW, Buildistic.Properties.Resources.TeleportExit, 3.0f)
        {
		}
		
        public override void WriteXML(XmlNode node)
        {
            XmlElement elem = node.OwnerDocument.CreateElement("TeleportExit");
            base.WriteXmlAttributes(elem);
            node.AppendChild(elem);
        }
	}
}
