// Stand-in for the ixCube 4-10 COM server's interop library (the server can't be had here, and
// there is no COM): its model database kept in a plain text file, one tab-separated record a line
// (seed, group, node, element, property), named by the environment variable IXCUBE_DB (default
// ixcube.db in the current folder). The file is read when a model is created and written at the
// end of its outer transaction and after reset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ixcube_4_10Lib
{
    public class ixFortenComModel
    {
        internal readonly List<string[]> records = new List<string[]>();
        int depth;
        int lastId;

        public ixFortenComModel()
        {
            if (File.Exists(DbPath))
                records.AddRange(File.ReadAllLines(DbPath).Where(l => l.Length > 0).Select(l => l.Split('\t')));
            lastId = records.Where(r => r[0] != "seed" && r[0] != "prop").Select(r => int.Parse(r[1])).DefaultIfEmpty(0).Max();
        }

        public static string DbPath
        {
            get { return Environment.GetEnvironmentVariable("IXCUBE_DB") ?? "ixcube.db"; }
        }

        /// <summary>The seed names: profiles and materials that elements may refer to.</summary>
        public Array getSeedList()
        {
            return records.Where(r => r[0] == "seed").Select(r => r[1]).ToArray();
        }

        /// <summary>Clears the groups with the nodes and/or the elements (and their properties); seeds stay.</summary>
        public void reset(bool nodes, bool elements)
        {
            records.RemoveAll(r => r[0] == "group" || (nodes && r[0] == "node") || (elements && (r[0] == "elem" || r[0] == "prop")));
            Save();
        }

        public void TransactionBegin() { depth++; }

        public void TransactionEnd()
        {
            if (depth > 0 && --depth == 0) Save();
        }

        public ixFortenGroup addGroup(string name) { return new ixFortenGroup(this, Add("group", "0", name)); }

        internal int Add(string kind, params string[] fields)
        {
            records.Add(new[] { kind, (++lastId).ToString() }.Concat(fields).ToArray());
            if (depth == 0) Save();
            return lastId;
        }

        internal void AddProperty(int element, string name, string type, string value)
        {
            records.Add(new[] { "prop", element.ToString(), name, type, value });
            if (depth == 0) Save();
        }

        void Save()
        {
            File.WriteAllLines(DbPath, records.Select(r => string.Join("\t", r)));
        }

        internal static string Number(double v) { return v.ToString("R", CultureInfo.InvariantCulture); }
    }

    public class ixFortenGroup
    {
        readonly ixFortenComModel model;
        readonly int id;
        internal ixFortenGroup(ixFortenComModel model, int id) { this.model = model; this.id = id; }

        public void TransactionBegin() { model.TransactionBegin(); }
        public void TransactionEnd() { model.TransactionEnd(); }

        /// <summary>A sub-group of this group with that name, made when it is not there yet.</summary>
        public ixFortenGroup addOrGetMeshGroup(string name)
        {
            string[] found = model.records.FirstOrDefault(r => r[0] == "group" && r[2] == id.ToString() && r[3] == name);
            return new ixFortenGroup(model, found != null ? int.Parse(found[1]) : model.Add("group", id.ToString(), name));
        }

        public ixFortenNode makeNode(double x, double y, double z, int restraint)
        {
            return new ixFortenNode(model.Add("node", id.ToString(), ixFortenComModel.Number(x), ixFortenComModel.Number(y), ixFortenComModel.Number(z), restraint.ToString()));
        }

        public ixFortenElement makeTriangle(int n1, int n2, int n3) { return Element("triangle", n1, n2, n3); }
        public ixFortenElement makeQuad(int n1, int n2, int n3, int n4) { return Element("quad", n1, n2, n3, n4); }
        public ixFortenElement makeLink(int n1, int n2) { return Element("link", n1, n2); }

        ixFortenElement Element(string kind, params int[] nodes)
        {
            string[] fields = new[] { id.ToString(), kind }.Concat(nodes.Select(n => n.ToString())).ToArray();
            return new ixFortenElement(model, model.Add("elem", fields));
        }
    }

    public class ixFortenNode
    {
        readonly int id;
        internal ixFortenNode(int id) { this.id = id; }
        public int ID() { return id; }
    }

    public class ixFortenElement
    {
        readonly ixFortenComModel model;
        readonly int id;
        internal ixFortenElement(ixFortenComModel model, int id) { this.model = model; this.id = id; }

        /// <summary>A double, an array of doubles, or a string.</summary>
        public void setProperty(string name, object value)
        {
            if (value is double[])
                model.AddProperty(id, name, "doubles", string.Join(" ", ((double[])value).Select(ixFortenComModel.Number)));
            else if (value is double)
                model.AddProperty(id, name, "double", ixFortenComModel.Number((double)value));
            else
                model.AddProperty(id, name, "string", Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
