// Small replacement for 3dmaxlines.exe, the outside converter that Track starts on a .3DS track
// model. It reads the model's chunks (main 0x4D4D > editor 0x3D3D > object 0x4000 > triangle mesh
// 0x4100 > vertex list 0x4110 and face list 0x4120; every other chunk is skipped by its length)
// and prints each edge of each face once as "x0 y0 x1 y1", with a dot as the decimal separator,
// the line format Track.readTrackFile reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

static class Program
{
    // x, y of each vertex of the mesh being read
    static float[,] verts;

    // Edges already written for that mesh, as lower index * 65536 + higher index
    static HashSet<int> written;

    static int Main(string[] args)
    {
        try
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(args[0])))
            {
                readChunks(r, r.BaseStream.Length);
            }
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Cannot read the 3DS file: " + e.Message);
            return 1;
        }
    }

    static void readChunks(BinaryReader r, long end)
    {
        while (r.BaseStream.Position + 6 <= end)
        {
            long start = r.BaseStream.Position;
            ushort id = r.ReadUInt16();
            long next = start + r.ReadUInt32();
            if (next < start + 6 || next > end)
            {
                throw new Exception("bad chunk length at " + start);
            }

            if (id == 0x4D4D || id == 0x3D3D || id == 0x4100)
            {
                readChunks(r, next);
            }
            else if (id == 0x4000)
            {
                // The object's name, ended by a zero byte, comes before its sub-chunks.
                while (r.ReadByte() != 0)
                {
                }
                readChunks(r, next);
            }
            else if (id == 0x4110)
            {
                int n = r.ReadUInt16();
                verts = new float[n, 2];
                written = new HashSet<int>();
                for (int i = 0; i < n; i++)
                {
                    verts[i, 0] = r.ReadSingle();
                    verts[i, 1] = r.ReadSingle();
                    r.ReadSingle(); // z
                }
            }
            else if (id == 0x4120)
            {
                int n = r.ReadUInt16();
                for (int i = 0; i < n; i++)
                {
                    int a = r.ReadUInt16(), b = r.ReadUInt16(), c = r.ReadUInt16();
                    r.ReadUInt16(); // face flags
                    writeEdge(a, b);
                    writeEdge(b, c);
                    writeEdge(c, a);
                }
            }
            r.BaseStream.Position = next;
        }
    }

    static void writeEdge(int a, int b)
    {
        if (written.Add(Math.Min(a, b) * 65536 + Math.Max(a, b)))
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", verts[a, 0], verts[a, 1], verts[b, 0], verts[b, 1]));
        }
    }
}
