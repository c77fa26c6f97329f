// Stand-in for Rhino's RhinoCommon (the Rhino host can't run here): geometry objects with user
// dictionaries, curves held as polylines, and meshes, doing the geometry for real.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;
using Rhino.Geometry.Collections;

namespace Rhino.Collections
{
    /// <summary>
    /// UserDictionary values are stored by key, and a TryGet succeeds only when the stored value
    /// has exactly the requested type; otherwise it gives a fixed missing value. Curves are vertex
    /// lists paired with one parameter per vertex and are evaluated by linear interpolation between
    /// vertices. Split, ClosestPoint and GetBoundingBox work segment by segment or vertex by vertex
    /// on those lists. Meshes keep float vertices and faces whose D equals C for triangles.
    /// Topology vertices merge vertices with identical coordinates, and GetNakedEdges counts how
    /// many faces use each topology edge, then chains the edges used once into polylines.
    /// </summary>
    public class ArchivableDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();
        public int Count { get { return items.Count; } }
        public bool Set(string key, double value) { items[key] = value; return true; }
        public bool Set(string key, int value) { items[key] = value; return true; }
        public bool Set(string key, bool value) { items[key] = value; return true; }
        public bool Set(string key, string value) { items[key] = value; return true; }
        public bool Set(string key, Rhino.Geometry.Vector3d value) { items[key] = value; return true; }
        public bool Set(string key, IEnumerable<double> value) { items[key] = new List<double>(value); return true; }
        bool TryGet<T>(string key, out T value, T missing)
        {
            object o;
            bool found = items.TryGetValue(key, out o) && o is T;
            value = found ? (T)o : missing;
            return found;
        }
        public bool TryGetDouble(string key, out double value) { return TryGet(key, out value, 0.0); }
        public bool TryGetInteger(string key, out int value) { return TryGet(key, out value, 0); }
        public bool TryGetBool(string key, out bool value) { return TryGet(key, out value, false); }
        public bool TryGetString(string key, out string value) { return TryGet(key, out value, null); }
        public bool TryGetVector3d(string key, out Rhino.Geometry.Vector3d value) { return TryGet(key, out value, Rhino.Geometry.Vector3d.Unset); }
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { return items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace Rhino.Geometry
{
    public abstract class GeometryBase
    {
        public ArchivableDictionary UserDictionary { get; private set; } = new ArchivableDictionary();
        internal void NewUserDictionary() { UserDictionary = new ArchivableDictionary(); }
    }

    public class Point : GeometryBase
    {
        public Point3d Location;
        public Point(Point3d location) { Location = location; }
    }

    public class Polyline : List<Point3d>
    {
        public Polyline() { }
        public Polyline(IEnumerable<Point3d> points) : base(points) { }
        public bool IsClosed { get { return Count >= 4 && this[0].DistanceTo(this[Count - 1]) == 0; } }
    }

    /// <summary>A curve made of straight segments, with the parameter of each vertex.</summary>
    public abstract class Curve : GeometryBase
    {
        protected List<Point3d> pts;
        protected List<double> ts;
        protected Curve(List<Point3d> points, List<double> parameters) { pts = points; ts = parameters; }

        public Interval Domain { get { return new Interval(ts[0], ts[ts.Count - 1]); } }

        public Point3d PointAt(double t)
        {
            int k = 0;
            while (k < ts.Count - 2 && t > ts[k + 1]) k++;
            double s = ts[k + 1] == ts[k] ? 0 : (t - ts[k]) / (ts[k + 1] - ts[k]);
            return pts[k] + (pts[k + 1] - pts[k]) * s;
        }

        public Curve[] Split(IEnumerable<double> t)
        {
            List<double> ends = t.Where(c => c > ts[0] && c < ts[ts.Count - 1]).OrderBy(c => c).ToList();
            ends.Insert(0, ts[0]);
            ends.Add(ts[ts.Count - 1]);
            List<Curve> pieces = new List<Curve>();
            for (int i = 0; i < ends.Count - 1; i++)
            {
                Curve piece = (Curve)MemberwiseClone();
                piece.NewUserDictionary();
                piece.pts = new List<Point3d> { PointAt(ends[i]) };
                piece.ts = new List<double> { ends[i] };
                for (int k = 0; k < ts.Count; k++)
                    if (ts[k] > ends[i] && ts[k] < ends[i + 1]) { piece.pts.Add(pts[k]); piece.ts.Add(ts[k]); }
                piece.pts.Add(PointAt(ends[i + 1]));
                piece.ts.Add(ends[i + 1]);
                pieces.Add(piece);
            }
            return pieces.ToArray();
        }

        /// <summary>False when the curve is farther than maximumDistance (0 or less: no limit).</summary>
        public bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
        {
            double best = double.MaxValue;
            t = ts[0];
            for (int k = 0; k < pts.Count - 1; k++)
            {
                Vector3d seg = pts[k + 1] - pts[k];
                double len2 = seg * seg;
                double s = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((testPoint - pts[k]) * seg) / len2));
                double d = testPoint.DistanceTo(pts[k] + seg * s);
                if (d < best) { best = d; t = ts[k] + s * (ts[k + 1] - ts[k]); }
            }
            return maximumDistance <= 0 || best <= maximumDistance;
        }

        /// <summary>The box in the plane's coordinates; returns the world-aligned box.</summary>
        public BoundingBox GetBoundingBox(Plane plane, out Box worldBox)
        {
            BoundingBox local = new BoundingBox(pts.Select(p => { Vector3d v = p - plane.Origin; return new Point3d(v * plane.XAxis, v * plane.YAxis, v * plane.ZAxis); }));
            worldBox = new Box(plane, new Interval(local.Min.X, local.Max.X), new Interval(local.Min.Y, local.Max.Y), new Interval(local.Min.Z, local.Max.Z));
            return new BoundingBox(pts);
        }
    }

    public class LineCurve : Curve
    {
        public LineCurve(Point3d from, Point3d to) : base(new List<Point3d> { from, to }, new List<double> { 0, from.DistanceTo(to) }) { }
        public LineCurve(Line line) : this(line.From, line.To) { }
        public Line Line { get { return new Line(pts[0], pts[pts.Count - 1]); } }
    }

    public class PolylineCurve : Curve
    {
        public PolylineCurve(IEnumerable<Point3d> points) : base(points.ToList(), points.Select((p, i) => (double)i).ToList()) { }
        public int PointCount { get { return pts.Count; } }
        public Point3d Point(int index) { return pts[index]; }
    }

    public struct MeshFace
    {
        public int A, B, C, D;
        public MeshFace(int a, int b, int c) : this(a, b, c, c) { }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public bool IsQuad { get { return C != D; } }
        public bool IsTriangle { get { return C == D; } }
    }

    public class Mesh : GeometryBase
    {
        public MeshVertexList Vertices { get; private set; } = new MeshVertexList();
        public MeshFaceList Faces { get; private set; } = new MeshFaceList();

        /// <summary>Coincident vertices merged into one, in the order of their first vertex.</summary>
        public MeshTopologyVertexList TopologyVertices { get { return new MeshTopologyVertexList(Vertices); } }

        public bool IsValid
        {
            get
            {
                return Vertices.Count > 0 && Faces.Count > 0
                    && Vertices.All(v => !float.IsNaN(v.X + v.Y + v.Z) && !float.IsInfinity(v.X + v.Y + v.Z))
                    && Faces.All(f => new[] { f.A, f.B, f.C, f.D }.All(i => i >= 0 && i < Vertices.Count));
            }
        }

        public void CopyFrom(Mesh other)
        {
            Vertices = new MeshVertexList();
            Vertices.AddRange(other.Vertices);
            Faces = new MeshFaceList();
            Faces.AddRange(other.Faces);
        }

        /// <summary>This mesh keeps no normals: only the face orientation is reversed.</summary>
        public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation)
        {
            if (!faceOrientation) return;
            for (int i = 0; i < Faces.Count; i++)
            {
                MeshFace f = Faces[i];
                Faces[i] = f.IsQuad ? new MeshFace(f.A, f.D, f.C, f.B) : new MeshFace(f.A, f.C, f.B);
            }
        }

        /// <summary>Edges used by one face only, chained between branching vertices, then closed loops; null if none.</summary>
        public Polyline[] GetNakedEdges()
        {
            MeshTopologyVertexList topo = TopologyVertices;
            Dictionary<Tuple<int, int>, int> uses = new Dictionary<Tuple<int, int>, int>();
            foreach (MeshFace f in Faces)
            {
                int[] c = (f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C }).Select(i => topo.vertexToTopology[i]).ToArray();
                for (int i = 0; i < c.Length; i++)
                {
                    Tuple<int, int> e = Tuple.Create(Math.Min(c[i], c[(i + 1) % c.Length]), Math.Max(c[i], c[(i + 1) % c.Length]));
                    int n;
                    uses.TryGetValue(e, out n);
                    uses[e] = n + 1;
                }
            }
            Dictionary<int, List<int>> next = new Dictionary<int, List<int>>();
            foreach (Tuple<int, int> e in uses.Where(u => u.Value == 1).Select(u => u.Key))
            {
                if (!next.ContainsKey(e.Item1)) next[e.Item1] = new List<int>();
                if (!next.ContainsKey(e.Item2)) next[e.Item2] = new List<int>();
                next[e.Item1].Add(e.Item2);
                next[e.Item2].Add(e.Item1);
            }
            if (next.Count == 0) return null;
            List<Polyline> result = new List<Polyline>();
            List<int> keys = next.Keys.OrderBy(k => k).ToList();
            Dictionary<int, int> degree = keys.ToDictionary(k => k, k => next[k].Count);
            foreach (int start in keys.Where(k => next[k].Count != 2).Concat(keys).ToList())
            {
                while (next[start].Count > 0)
                {
                    Polyline pl = new Polyline { topo[start] };
                    int cur = start;
                    do
                    {
                        int n = next[cur][0];
                        next[cur].Remove(n);
                        next[n].Remove(cur);
                        pl.Add(topo[cur = n]);
                    } while (cur != start && degree[cur] == 2);
                    result.Add(pl);
                }
            }
            return result.ToArray();
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList : List<Point3f>
    {
        public int Add(double x, double y, double z) { Add(new Point3f((float)x, (float)y, (float)z)); return Count - 1; }
    }

    public class MeshFaceList : List<MeshFace>
    {
        public int AddFace(int a, int b, int c) { Add(new MeshFace(a, b, c)); return Count - 1; }
        public int AddFace(int a, int b, int c, int d) { Add(new MeshFace(a, b, c, d)); return Count - 1; }
    }

    public class MeshTopologyVertexList : List<Point3f>
    {
        internal readonly int[] vertexToTopology;
        internal MeshTopologyVertexList(MeshVertexList vertices)
        {
            Dictionary<Tuple<float, float, float>, int> seen = new Dictionary<Tuple<float, float, float>, int>();
            vertexToTopology = new int[vertices.Count];
            for (int i = 0; i < vertices.Count; i++)
            {
                Tuple<float, float, float> key = Tuple.Create(vertices[i].X, vertices[i].Y, vertices[i].Z);
                int t;
                if (!seen.TryGetValue(key, out t)) { t = Count; seen[key] = t; Add(vertices[i]); }
                vertexToTopology[i] = t;
            }
        }
        public int TopologyVertexIndex(int vertexIndex) { return vertexToTopology[vertexIndex]; }
    }
}
