// Stand-in for ballistic.exe, the game that the editor's "Play Level" starts. The game itself is
// not part of this project: this program only reads the level file it is given, in the XML that
// Level.saveToFile writes, prints the level's name, its number of tracks and its number of objects
// of each type, and exits.
using System;
using System.Collections.Generic;
using System.Xml;

static class Program
{
    static int Main(string[] args)
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(args[0]);
            XmlElement level = (XmlElement)doc.SelectSingleNode("BallisticLevel");
            if (level == null)
            {
                throw new Exception("<BallisticLevel> tag not found");
            }

            XmlElement info = (XmlElement)level.SelectSingleNode("LevelInfo");
            Console.WriteLine("Level: " + (info == null ? "" : info.GetAttribute("name")));
            Console.WriteLine("Tracks: " + level.SelectNodes("Tracks/Track").Count);

            SortedDictionary<string, int> counts = new SortedDictionary<string, int>();
            foreach (XmlNode node in level.SelectNodes("Objects/*"))
            {
                int n;
                counts.TryGetValue(node.Name, out n);
                counts[node.Name] = n + 1;
            }
            foreach (KeyValuePair<string, int> count in counts)
            {
                Console.WriteLine(count.Key + ": " + count.Value);
            }
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Cannot read the level: " + e.Message);
            return 1;
        }
    }
}
