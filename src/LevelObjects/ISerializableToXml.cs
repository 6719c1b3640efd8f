using System.Xml;

namespace Buildistic.LevelObjects
{
    /// <summary>
    /// An object that appends its own element, under the given node, for a level file or the
    /// clipboard.
    /// </summary>
    public interface ISerializableToXml
    {
        void WriteXML(XmlNode node);
    }
}
