/*
 * SpawnerBumper elements carry a float force and an int count on top of the RadiusObject
 * attributes. The constructor fills in defaults for absent values, and WriteXML writes both in
 * forms the constructor parses back.
 */
using System.Xml;
using System.ComponentModel;
using Buildistic.Properties;
using System.Windows.Forms.Design;
using System.Globalization;

namespace Buildistic.LevelObjects
{
    /// <summary>
    /// A bumper like structure which spawns balls instead of bouncing.
    /// </summary>
    public class SpawnerBumper : RadiusObject, ISerializableToXml
    {
        // Parameters
        protected float force;
        /// <summary>
        /// The setter stores any value, including zero or a negative number, and WriteXML writes it
        /// unchanged.
        /// </summary>
        protected int count;

        public SpawnerBumper(XmlElement elem)
            : base(elem, HeightEnum.Z_BELOW, Resources.SpawnerBumper, 3f)
        {
            if (!float.TryParse(elem.GetAttribute("force"), NumberStyles.Float, CultureInfo.InvariantCulture, out force))
            {
                force = 100f;
            }
            
            // An empty or non-integer count attribute yields 3; unlike force, this parse uses
            // int.TryParse's current-culture rules.
            if (!int.TryParse(elem.GetAttribute("count"), out count))
            {
                count = 3;
            }
        }

        public override void WriteXML(XmlNode node)
        {
            XmlElement elem = node.OwnerDocument.CreateElement("SpawnerBumper");
            base.WriteXmlAttributes(elem);
            elem.SetAttribute("force", force.ToString(CultureInfo.InvariantCulture));
            // Written with int.ToString, which the int.TryParse in the constructor reads back.
            elem.SetAttribute("count", count.ToString());
            node.AppendChild(elem);
        }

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

        [Description("Number of balls to spawn")]
        public int SpawnCount
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
            }
        }
    }
}
