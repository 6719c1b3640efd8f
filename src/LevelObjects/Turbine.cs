/*
 * Builds a turbine from an XML element and writes it back. The speed is read from an optional
 * attribute, defaulting to 1 when missing or unparsable, and kept in radians per second. The
 * property grid shows and edits it in degrees.
 */
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Globalization;

namespace Buildistic
{
    namespace LevelObjects
    {
        // \brief A top-down turbine
        public class Turbine : RadiusObject
        {
            public Turbine(XmlElement elem) : base(elem, LevelObject.HeightEnum.Z_BELOW, Properties.Resources.Turbine, 10.0f)
            {
                // The invariant culture keeps the decimal point format fixed whatever the user's
                // locale.
                if (float.TryParse(elem.GetAttribute("speed"), NumberStyles.Float, CultureInfo.InvariantCulture, out speed) == false)
                {
                    speed = 1.0f;
                }
            }
            public override void WriteXML(XmlNode node)
            {
                // Written as a child element named Turbine under the given node.
                XmlElement objNode = node.OwnerDocument.CreateElement("Turbine");
                this.WriteXmlAttributes(objNode);

                // Write specialized properties
                objNode.SetAttribute("speed", speed.ToString(CultureInfo.InvariantCulture));
                
                node.AppendChild(objNode);
            }

            // Turbine speed in radians/second
            public float speed;

            
            // This is what to display in the property grid
            [DisplayName("Speed")]
            [Description("Rotational speed in degrees/sec")]
            public float Speed_deg { get { return speed * 180.0f / 3.14159f; } set { speed = value * 3.14159f / 180.0f; } }
        }
    }
}
