/*
 * A teleport entrance's XML holds a nested Exits element with Exit children, each naming one exit
 * in its name attribute. The constructor wraps each name in an ExitLocator, WriteXML writes the
 * same nesting back, and the Exits property exposes the list to the property grid.
 */
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using Buildistic.Properties;

namespace Buildistic.LevelObjects
{
    public class TeleportEntrance : RadiusObject, ISerializableToXml
    {
        protected List<ExitLocator> exits;

        public TeleportEntrance(XmlElement elem)
            : base(elem, HeightEnum.Z_BELOW, Resources.TeleportEntrance, 3f)
        {
            exits = new List<ExitLocator>();
            // The XPath "Exits/Exit" matches Exit elements under direct Exits children; without an
            // Exits element the list stays empty rather than failing.
            XmlNodeList nodes = elem.SelectNodes("Exits/Exit");
            foreach (XmlNode node in nodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement subElem = (XmlElement)node;
                    // An Exit whose name is absent or empty is skipped, so it is gone from the
                    // file after the next save.
                    if (subElem.GetAttribute("name") != "")
                    {
                        exits.Add(new ExitLocator(subElem.GetAttribute("name")));
                    }
                }
            }
        }

        public override void WriteXML(XmlNode node)
        {
            XmlElement elem = node.OwnerDocument.CreateElement("TeleportEntrance");
            base.WriteXmlAttributes(elem);
            // Exits is written even for an empty list, which reads back as an empty list.
            XmlElement subelem = node.OwnerDocument.CreateElement("Exits");
            foreach (ExitLocator exit in exits)
            {
                XmlElement subsubelem = node.OwnerDocument.CreateElement("Exit");
                subsubelem.SetAttribute("name", exit.Name);
                subelem.AppendChild(subsubelem);
            }
            elem.AppendChild(subelem);
            node.AppendChild(elem);
        }

        [Description("List of associated teleporter exits")]
        public List<ExitLocator> Exits
        {
            get
            {
                return exits;
            }
            // The setter keeps the caller's list object itself, so later changes to that list show
            // up in WriteXML.
            set
            {
                exits = value;
            }
        }
    }
}
