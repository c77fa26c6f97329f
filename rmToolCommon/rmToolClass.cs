/*
 * Form-finds nets of membranes, cables, trusses and beams by the force density method, with all
 * state held in one instance between Begin and End. Nodes handed in by makeNodes or makeGlobNodes
 * are welded into shared global nodes kept in pos and restraints. Each object, opened with
 * beginObject and closed with endObject, keeps its local-to-global node map plus its faces and
 * line elements. formFind checks restraints and the licensed degrees of freedom, then on each step
 * turns prescribed stresses and forces into edge force densities, adds pressure loads and solves
 * one linear system per coordinate. GetNodes, getFaces and getCables copy results back per object
 * id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using rmLicenseServer;

namespace rmToolCommon
{
    /// <summary>A node: its position and restraint bits (1 fixes x, 2 fixes y, 4 fixes z).</summary>
    public struct fpoint
    {
        public double x, y, z;
        public int restraint;
    }

    /// <summary>A membrane face; index[3] == index[2] is a triangle.</summary>
    public class faceData
    {
        /// <summary>
        /// Indices are positions in the owning object's makeNodes order, not global nodes;
        /// makeFaces rejects any that are out of range.
        /// </summary>
        public int[] index = new int[4];
        /// <summary>
        /// Qwarp and Qweft are prescribed stresses, multiplied by triangle area when densities are
        /// derived, and pressure acts per area along the face normal. getFaces fills cauchy_x,
        /// cauchy_y and warp_angle.
        /// </summary>
        public double Qwarp, Qweft, pressure, warp_angle, cauchy_x, cauchy_y;
    }

    /// <summary>A line element: type 0 cable, 2 beam, 3 truss; mflags bit 1: force density (FDM).</summary>
    public class cableData
    {
        public int[] index = new int[2];
        public int type;
        /// <summary>
        /// For a type 0 element with mflags bit 1, Qwarp is a force density; otherwise it is a
        /// force, divided by length to get the density. E adds axial stiffness only for types 2 and
        /// 3, and getCables overwrites Qwarp with the final force.
        /// </summary>
        public double Qwarp, E;
        public uint mflags;
    }

    /// <summary>
    /// One form-finding session by the force density method: nodes welded into global nodes, membrane
    /// faces whose prescribed stresses become edge force densities, cables, trusses, beams and pressure.
    /// </summary>
    public class rmToolClass
    {
        /// <summary>
        /// Free degrees of freedom allowed when the licence server gives no usable answer.
        /// </summary>
        const int DemoDofs = 3000;
        /// <summary>
        /// Marks a direction component as not given in setWarpWeftDirs; it is matched by exact
        /// equality.
        /// </summary>
        const double Unset = -1.23432101234321E+308;

        /// <summary>
        /// tris holds global node triples, one for a triangle and two for a quad. q[k][j] is the
        /// density of edge j of triangle k, running from node j to node (j+1) mod 3.
        /// </summary>
        class Face
        {
            public faceData data;
            public int[][] tris;
            public double[][] q;
        }

        /// <summary>
        /// a and b are global nodes. L0 is the length when formFind starts, the reference for beam
        /// and truss strain, and q is the current force density.
        /// </summary>
        class Cable
        {
            public cableData data;
            public int a, b;
            public double L0, q;
        }

        /// <summary>
        /// nodes maps an object's local index to a global node, so welded nodes are shared between
        /// objects; warp and weft stay null when not given.
        /// </summary>
        class Obj
        {
            public List<int> nodes = new List<int>();
            public List<Face> faces = new List<Face>();
            public List<Cable> cables = new List<Cable>();
            public double[] warp, weft;
        }

        /// <summary>
        /// Set by Begin and cleared by End; makeGlobNodes and beginObject refuse to work while it
        /// is false.
        /// </summary>
        bool running;
        double eps = 1e-3;
        /// <summary>
        /// ffsteps is the number of solve steps; force densities are re-derived at step 0 and at
        /// every step below ffback.
        /// </summary>
        int ffsteps = 1, ffback = 1;
        double tolerance = 1e-3;
        bool oneStep;
        /// <summary>
        /// Global node positions, one xyz array per welded node; restraints runs parallel with the
        /// same index.
        /// </summary>
        List<double[]> pos = new List<double[]>();
        List<int> restraints = new List<int>();
        Dictionary<Guid, Obj> objects = new Dictionary<Guid, Obj>();
        /// <summary>
        /// Object under construction between beginObject and endObject; makeNodes, makeFaces,
        /// makeCables and setWarpWeftDirs need it.
        /// </summary>
        Obj current;

        /// <summary>
        /// Calls End first, so a second Begin discards every node and object of the previous
        /// session.
        /// </summary>
        public int Begin()
        {
            End();
            running = true;
            return 0;
        }

        public int End()
        {
            running = false;
            pos.Clear();
            restraints.Clear();
            objects.Clear();
            current = null;
            return 0;
        }

        public void setEpsilon(double epsilon) { eps = epsilon; }

        /// <summary>
        /// Steps below 1 become 1. back is kept as given, and any value of 1 or less means
        /// densities are derived only once.
        /// </summary>
        public void setFFSteps(int steps, int back, double tol, bool oneStepLoad)
        {
            ffsteps = Math.Max(1, steps);
            ffback = back;
            tolerance = tol;
            oneStep = oneStepLoad;
        }

        /// <summary>
        /// Returns the first global node within eps of p (distance ≤ eps), or appends a new one. On
        /// a match the first position is kept and the restraint bits are ORed, so a free node
        /// welded onto a fixed one stays fixed. With eps 1e-3, (0, 0, 0.0005) welds to (0, 0, 0).
        /// Only bits 1, 2 and 4 are kept.
        /// </summary>
        int Weld(fpoint p)
        {
            for (int g = 0; g < pos.Count; g++)
            {
                double dx = pos[g][0] - p.x, dy = pos[g][1] - p.y, dz = pos[g][2] - p.z;
                if (Math.Sqrt(dx * dx + dy * dy + dz * dz) <= eps)
                {
                    restraints[g] |= p.restraint & 7;
                    return g;
                }
            }
            pos.Add(new[] { p.x, p.y, p.z });
            restraints.Add(p.restraint & 7);
            return pos.Count - 1;
        }

        /// <summary>Nodes of no object; their restraints go to the nodes welded to them.</summary>
        public int makeGlobNodes(fpoint[] nodes)
        {
            if (!running) return 1;
            foreach (fpoint p in nodes) Weld(p);
            return 0;
        }

        public int beginObject(Guid id)
        {
            // Nesting is refused. Reusing an id replaces that object's entry, while the global
            // nodes it made remain in pos.
            if (!running || current != null) return 1;
            current = objects[id] = new Obj();
            return 0;
        }

        public int endObject()
        {
            if (current == null) return 1;
            current = null;
            return 0;
        }

        /// <summary>Warp and weft; a direction with an unset component is not given.</summary>
        public int setWarpWeftDirs(fpoint[] dirs)
        {
            if (current == null || dirs.Length < 2) return 1;
            // Only the first two directions are read; one with Unset in any component becomes
            // null, which Frame treats as not given.
            double[][] d = dirs.Take(2).Select(f => new[] { f.x, f.y, f.z }).Select(v => v.Contains(Unset) ? null : v).ToArray();
            current.warp = d[0];
            current.weft = d[1];
            return 0;
        }

        public int makeNodes(fpoint[] nodes)
        {
            if (current == null) return 1;
            // Local indices continue across calls on the same object, so a second call's first
            // node gets the index after the first call's last node.
            foreach (fpoint p in nodes) current.nodes.Add(Weld(p));
            return 0;
        }

        bool Local(IEnumerable<int> index) { return index.All(i => i >= 0 && i < current.nodes.Count); }

        public int makeFaces(faceData[] faces)
        {
            // The whole batch is checked first, so a null face or an index outside the object's
            // nodes adds none of them.
            if (current == null || !faces.All(f => f != null && Local(f.index))) return 1;
            foreach (faceData f in faces)
            {
                int[] g = f.index.Select(i => current.nodes[i]).ToArray();
                // A quad is split along its 0–2 diagonal into (0, 1, 2) and (0, 2, 3); for index
                // {5, 6, 7, 7} only one triangle is made.
                int[][] tris = f.index[3] == f.index[2] ? new[] { new[] { g[0], g[1], g[2] } } : new[] { new[] { g[0], g[1], g[2] }, new[] { g[0], g[2], g[3] } };
                // Stored as a copy, so later edits to the caller's array do not change the
                // session.
                faceData copy = new faceData { index = (int[])f.index.Clone(), Qwarp = f.Qwarp, Qweft = f.Qweft, pressure = f.pressure, warp_angle = f.warp_angle };
                // Edge densities start at zero and are filled by DeriveForceDensities inside
                // formFind.
                current.faces.Add(new Face { data = copy, tris = tris, q = tris.Select(t => new double[3]).ToArray() });
            }
            return 0;
        }

        public int makeCables(cableData[] cables)
        {
            if (current == null || !cables.All(c => c != null && Local(c.index))) return 1;
            foreach (cableData c in cables)
            {
                cableData copy = new cableData { type = c.type, Qwarp = c.Qwarp, E = c.E, mflags = c.mflags, index = (int[])c.index.Clone() };
                current.cables.Add(new Cable { data = copy, a = current.nodes[c.index[0]], b = current.nodes[c.index[1]] });
            }
            return 0;
        }

        static double[] Sub(double[] a, double[] b) { return new[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] }; }
        static double Dot(double[] a, double[] b) { return a[0] * b[0] + a[1] * b[1] + a[2] * b[2]; }
        static double[] Cross(double[] a, double[] b) { return new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] }; }
        static double[] Scale(double[] a, double s) { return new[] { a[0] * s, a[1] * s, a[2] * s }; }
        static double Distance(double[] a, double[] b) { double[] d = Sub(a, b); return Math.Sqrt(Dot(d, d)); }
        /// <summary>
        /// Null marks a vector too short to normalize; callers use it to fall back to another
        /// direction.
        /// </summary>
        static double[] Unit(double[] a) { double l = Math.Sqrt(Dot(a, a)); return l > 1e-12 ? Scale(a, 1 / l) : null; }

        /// <summary>
        /// Removes the part of d along the unit normal n and normalizes the rest; the result is
        /// null when d is not given or lies along n.
        /// </summary>
        static double[] Project(double[] d, double[] n) { return d == null ? null : Unit(Sub(d, Scale(n, Dot(d, n)))); }

        /// <summary>
        /// Triangle k of a face: its edges AB, BC, CA, area, and in-plane warp u (the object's warp; else
        /// the weft's perpendicular; else the face's edge AB) and weft v.
        /// </summary>
        void Frame(Obj o, Face f, int k, out double[][] e, out double area, out double[] u, out double[] v)
        {
            int[] t = f.tris[k];
            // The edges are e[0] = AB, e[1] = BC and e[2] = CA, so AB × (−CA) = AB × AC, whose
            // length is twice the triangle's area. A degenerate triangle gets a zero normal.
            e = new[] { Sub(pos[t[1]], pos[t[0]]), Sub(pos[t[2]], pos[t[1]]), Sub(pos[t[0]], pos[t[2]]) };
            double[] nv = Cross(e[0], Scale(e[2], -1));
            area = Math.Sqrt(Dot(nv, nv)) / 2;
            double[] n = Unit(nv) ?? new double[3];
            u = Project(o.warp, n);
            double[] w = Project(o.weft, n);
            // Without a usable warp, weft × n gives a warp perpendicular to the weft in the face
            // plane.
            if (u == null && w != null) u = Cross(w, n);
            // The last fallback is edge AB of the face's first triangle, so both halves of a quad
            // get the same warp.
            if (u == null) u = Project(Sub(pos[f.tris[0][1]], pos[f.tris[0][0]]), n) ?? new double[3];
            v = Cross(n, u);
        }

        /// <summary>Force densities from the current geometry, so that stresses take their prescribed values.</summary>
        void DeriveForceDensities()
        {
            foreach (Obj o in objects.Values)
            {
                foreach (Face f in o.faces)
                {
                    for (int k = 0; k < f.tris.Length; k++)
                    {
                        double[][] e;
                        double area;
                        double[] u, v;
                        Frame(o, f, k, out e, out area, out u, out v);
                        // Columns: one edge each; rows: the uu, uv and vv parts of A·S = Σ q e⊗e.
                        double[,] m = new double[3, 3];
                        for (int j = 0; j < 3; j++)
                        {
                            double eu = Dot(e[j], u), ev = Dot(e[j], v);
                            m[0, j] = eu * eu;
                            m[1, j] = eu * ev;
                            m[2, j] = ev * ev;
                        }
                        // Solves for edge densities whose Σ q (e·u)², Σ q (e·u)(e·v) and Σ q
                        // (e·v)² equal area·Qwarp, 0 and area·Qweft. For A(0,0), B(1,0), C(0,1)
                        // with u = x, v = y and area 0.5, the rows are [1, 1, 0], [0, −1, 0] and
                        // [0, 1, 1]. That gives q = 0.5·Qwarp on AB, 0 on BC and 0.5·Qweft on CA.
                        f.q[k] = Solve3(m, new[] { area * f.data.Qwarp, 0, area * f.data.Qweft });
                    }
                }
                foreach (Cable c in o.cables)
                {
                    double L = Distance(pos[c.b], pos[c.a]);
                    double force = c.data.Qwarp;
                    // Beams and trusses add E times strain against L0. With E 100, L0 2 and L 2.2,
                    // the force grows by 100·0.2/2 = 10, giving q = 10/2.2 ≈ 4.55 when Qwarp is 0.
                    if ((c.data.type == 2 || c.data.type == 3) && c.L0 > 0)
                        force += c.data.E * (L - c.L0) / c.L0;
                    // Zero length gives density 0. A force-density cable takes Qwarp as q
                    // unchanged, and every other element divides its force by the current length.
                    c.q = L == 0 ? 0 : c.data.type == 0 && (c.data.mflags & 1) != 0 ? c.data.Qwarp : force / L;
                }
            }
        }

        /// <summary>
        /// Cramer's rule on the 3×3 system; a determinant below 1e-300 in magnitude, as from a
        /// degenerate triangle, yields all-zero densities.
        /// </summary>
        static double[] Solve3(double[,] m, double[] r)
        {
            Func<double[,], double> det = a => a[0, 0] * (a[1, 1] * a[2, 2] - a[1, 2] * a[2, 1]) - a[0, 1] * (a[1, 0] * a[2, 2] - a[1, 2] * a[2, 0]) + a[0, 2] * (a[1, 0] * a[2, 1] - a[1, 1] * a[2, 0]);
            double d = det(m);
            double[] q = new double[3];
            if (Math.Abs(d) < 1e-300) return q;
            for (int j = 0; j < 3; j++)
            {
                double[,] mj = (double[,])m.Clone();
                for (int i = 0; i < 3; i++) mj[i, j] = r[i];
                q[j] = det(mj) / d;
            }
            return q;
        }

        /// <summary>
        /// 1 no nodes; 200 no restraint; 100 no free degree of freedom; 300 more free degrees of freedom
        /// than the licence allows; 0 solved.
        /// </summary>
        public int formFind()
        {
            if (pos.Count == 0) return 1;
            if (restraints.All(r => r == 0)) return 200;
            // Free degrees of freedom are the unset bits among x, y and z; restraint 5 (x and z
            // fixed) leaves one.
            int free = restraints.Sum(r => 3 - ((r & 1) + (r >> 1 & 1) + (r >> 2 & 1)));
            if (free == 0) return 100;
            string customer = string.Empty, soft = string.Empty, info = string.Empty;
            // The licence server is asked on every call; more free degrees of freedom than
            // licensed stops the run before any node moves.
            if (free > mk_askLicenseInfo(ref customer, ref soft, ref info)) return 300;

            foreach (Cable c in objects.Values.SelectMany(o => o.cables))
                c.L0 = Distance(pos[c.b], pos[c.a]);
            for (int step = 0; step < ffsteps; step++)
            {
                // Later steps reuse the densities from the last derivation on the moved geometry.
                if (step == 0 || step < ffback) DeriveForceDensities();
                // Pressure is ramped linearly: with 4 steps it is scaled by 0.25, 0.5, 0.75 and 1,
                // unless oneStep applies it fully from the first step.
                double ramp = oneStep ? 1 : (step + 1.0) / ffsteps;
                List<Tuple<int, int, double>> edges = new List<Tuple<int, int, double>>();
                double[][] load = pos.Select(p => new double[3]).ToArray();
                foreach (Obj o in objects.Values)
                {
                    foreach (Face f in o.faces)
                    {
                        for (int k = 0; k < f.tris.Length; k++)
                        {
                            int[] t = f.tris[k];
                            // Each triangle adds its own three edges. An edge shared by two
                            // triangles, or also carried by a cable, appears several times, and
                            // its densities add up in SolveCoordinate.
                            for (int j = 0; j < 3; j++) edges.Add(Tuple.Create(t[j], t[(j + 1) % 3], f.q[k][j]));
                            // AB × AC has length twice the area, so dividing by 6 gives each of
                            // the three vertices a third of pressure × area along the normal.
                            double[] force = Scale(Cross(Sub(pos[t[1]], pos[t[0]]), Sub(pos[t[2]], pos[t[0]])), f.data.pressure * ramp / 6);
                            foreach (int a in t) for (int c = 0; c < 3; c++) load[a][c] += force[c];
                        }
                    }
                    foreach (Cable c in o.cables) edges.Add(Tuple.Create(c.a, c.b, c.q));
                }
                // Starts from copies of the current positions so that restrained coordinates keep
                // their values.
                double[][] next = pos.Select(p => (double[])p.Clone()).ToArray();
                // Edges whose two ends were welded into one node carry no coupling and are
                // dropped.
                edges.RemoveAll(e => e.Item1 == e.Item2);
                // x, y and z are solved separately because restraint bits differ per coordinate;
                // all three read the old positions still in pos.
                for (int c = 0; c < 3; c++) SolveCoordinate(c, edges, load, next);
                double moved = 0;
                for (int g = 0; g < pos.Count; g++) moved = Math.Max(moved, Distance(next[g], pos[g]));
                pos = next.ToList();
                // Stops early once the largest node displacement of the step is within tolerance.
                if (moved <= tolerance) break;
            }
            return 0;
        }

        /// <summary>Σ q_ab (x_a − x_b) = load_a for the free coordinates; one with no stiffness stays.</summary>
        void SolveCoordinate(int c, List<Tuple<int, int, double>> edges, double[][] load, double[][] next)
        {
            double[] diag = new double[pos.Count];
            // Sums the incident densities per node; a free coordinate whose sum is zero has no
            // stiffness and is left out of the system.
            foreach (Tuple<int, int, double> e in edges) { diag[e.Item1] += e.Item3; diag[e.Item2] += e.Item3; }
            int[] index = new int[pos.Count];
            List<int> vars = new List<int>();
            for (int g = 0; g < pos.Count; g++)
            {
                index[g] = (restraints[g] >> c & 1) == 0 && diag[g] != 0 ? vars.Count : -1;
                if (index[g] >= 0) vars.Add(g);
            }
            int m = vars.Count;
            double[,] A = new double[m, m];
            double[] b = vars.Select(g => load[g][c]).ToArray();
            foreach (Tuple<int, int, double> e in edges)
            {
                int[] ends = { e.Item1, e.Item2 };
                for (int s = 0; s < 2; s++)
                {
                    // Row a gains q on the diagonal. A free neighbour enters its column with −q,
                    // and a fixed one moves to the right-hand side as q times its coordinate.
                    int a = index[ends[s]], o = index[ends[1 - s]];
                    if (a < 0) continue;
                    A[a, a] += e.Item3;
                    if (o >= 0) A[a, o] -= e.Item3;
                    else b[a] += e.Item3 * pos[ends[1 - s]][c];
                }
            }
            // Unknowns start from the current positions, so any unknown whose row ends with a zero
            // pivot keeps its old value.
            double[] x = vars.Select(g => pos[g][c]).ToArray();
            for (int k = 0; k < m; k++)
            {
                int p = k;
                // Gaussian elimination with partial pivoting: the row with the largest entry in
                // column k is swapped up, and a column that is all zero from k down is skipped.
                for (int i = k + 1; i < m; i++) if (Math.Abs(A[i, k]) > Math.Abs(A[p, k])) p = i;
                if (A[p, k] == 0) continue;
                for (int j = k; j < m; j++) { double t = A[k, j]; A[k, j] = A[p, j]; A[p, j] = t; }
                double tb = b[k]; b[k] = b[p]; b[p] = tb;
                for (int i = k + 1; i < m; i++)
                {
                    double f = A[i, k] / A[k, k];
                    if (f == 0) continue;
                    for (int j = k; j < m; j++) A[i, j] -= f * A[k, j];
                    b[i] -= f * b[k];
                }
            }
            for (int k = m - 1; k >= 0; k--)
            {
                // A zero diagonal skips the row during back substitution, leaving x[k] at its
                // current position.
                if (A[k, k] == 0) continue;
                double s = b[k];
                for (int j = k + 1; j < m; j++) s -= A[k, j] * x[j];
                x[k] = s / A[k, k];
            }
            for (int k = 0; k < m; k++) next[vars[k]][c] = x[k];
        }

        /// <summary>The object's node positions and restraints, in the order it made them.</summary>
        public int GetNodes(Guid id, fpoint[] nodes)
        {
            Obj o;
            if (!objects.TryGetValue(id, out o)) return 1;
            // Copies as many nodes as both the array and the object hold; the restraint returned
            // is the merged bit set of the welded global node.
            for (int i = 0; i < Math.Min(nodes.Length, o.nodes.Count); i++)
            {
                double[] p = pos[o.nodes[i]];
                nodes[i].x = p[0];
                nodes[i].y = p[1];
                nodes[i].z = p[2];
                nodes[i].restraint = restraints[o.nodes[i]];
            }
            return 0;
        }

        /// <summary>The prescribed values, and the warp angle and Cauchy stresses on the final geometry.</summary>
        public int getFaces(Guid id, faceData[] faces)
        {
            Obj o;
            if (!objects.TryGetValue(id, out o)) return 1;
            for (int i = 0; i < Math.Min(faces.Length, o.faces.Count); i++)
            {
                Face f = o.faces[i];
                double[,] S = new double[3, 3];
                double total = 0;
                double[] u = null, v = null, ab = null;
                for (int k = 0; k < f.tris.Length; k++)
                {
                    double[][] e;
                    double area;
                    double[] tu, tv;
                    Frame(o, f, k, out e, out area, out tu, out tv);
                    if (k == 0) { u = tu; v = tv; ab = e[0]; }
                    total += area;
                    for (int j = 0; j < 3; j++)
                        for (int r = 0; r < 3; r++)
                            for (int s = 0; s < 3; s++) S[r, s] += f.q[k][j] * e[j][r] * e[j][s];
                }
                // Gives the normal stress along unit direction w as wᵀSw divided by the face's
                // total area, or zero when that area is zero.
                Func<double[], double> along = w => total == 0 ? 0 : Enumerable.Range(0, 9).Sum(rs => w[rs / 3] * S[rs / 3, rs % 3] * w[rs % 3]) / total;
                faceData r0 = faces[i];
                r0.index = (int[])f.data.index.Clone();
                r0.Qwarp = f.data.Qwarp;
                r0.Qweft = f.data.Qweft;
                r0.pressure = f.data.pressure;
                double[] abu = Unit(ab);
                // Angle in degrees between the warp and the first triangle's edge AB; the cosine
                // is clamped to [−1, 1] because rounding can push it just outside Acos's domain.
                r0.warp_angle = abu == null ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, Dot(u, abu)))) * 180 / Math.PI;
                r0.cauchy_x = along(u);
                r0.cauchy_y = along(v);
            }
            return 0;
        }

        /// <summary>The object's elements, with Qwarp the final force.</summary>
        public int getCables(Guid id, cableData[] cables)
        {
            Obj o;
            if (!objects.TryGetValue(id, out o)) return 1;
            for (int i = 0; i < Math.Min(cables.Length, o.cables.Count); i++)
            {
                Cable c = o.cables[i];
                cables[i].index = (int[])c.data.index.Clone();
                cables[i].type = c.data.type;
                cables[i].E = c.data.E;
                cables[i].mflags = c.data.mflags;
                // Final force is density times current length; a force-density cable with q 10 and
                // length 1.5 gives 15.
                cables[i].Qwarp = c.q * Distance(pos[c.b], pos[c.a]);
            }
            return 0;
        }

        /// <summary>0 valid; 1 no licence; 2 past its date.</summary>
        public int mk_expired()
        {
            string answer;
            if (!LicenseServer.Request("expiry", out answer)) return 1;
            DateTime until;
            // Valid only when the server answers with text that parses in invariant culture to a
            // date no earlier than today; an unparsable answer counts as past its date.
            return DateTime.TryParse(answer, CultureInfo.InvariantCulture, DateTimeStyles.None, out until) && until >= DateTime.Today ? 0 : 2;
        }

        /// <summary>Asks for the licence code and hands it to the licence server; its answer is shown.</summary>
        public int mk_askey()
        {
            using (Form f = new Form { Text = "Enter License code", Width = 360, Height = 120, FormBorderStyle = FormBorderStyle.FixedDialog })
            {
                TextBox code = new TextBox { Left = 10, Top = 10, Width = 320 };
                Button ok = new Button { Text = "OK", Left = 255, Top = 40, DialogResult = DialogResult.OK };
                f.Controls.AddRange(new Control[] { code, ok });
                f.AcceptButton = ok;
                // Closing the dialog without OK returns 1 and sends nothing to the server.
                if (f.ShowDialog() != DialogResult.OK) return 1;
                string answer;
                bool accepted = LicenseServer.Request("key " + code.Text, out answer);
                // The server's answer is shown whether or not the key was accepted.
                MessageBox.Show(answer, "License");
                return accepted ? 0 : 1;
            }
        }

        /// <summary>The licensed degrees of freedom; without a licence, the demo's.</summary>
        public int mk_askLicenseInfo(ref string customer, ref string soft, ref string info)
        {
            string answer;
            soft = "rmToolCommon";
            // A usable answer has three '|'-separated fields: customer, licence text and the
            // allowed degrees of freedom, with the text Unlimited meaning no limit. Any other
            // shape, or no answer, falls back to the demo limit.
            string[] fields = LicenseServer.Request("info", out answer) ? answer.Split('|') : new string[0];
            if (fields.Length == 3)
            {
                customer = fields[0];
                info = fields[1];
                return info == "Unlimited" ? int.MaxValue : int.Parse(fields[2], CultureInfo.InvariantCulture);
            }
            customer = "No license";
            info = "Demo";
            return DemoDofs;
        }
    }
}
