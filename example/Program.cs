// The start: does the hosts' part, no more. It loads rmSolve as Grasshopper does and solves each
// component once on small inputs, then loads rm50ui as Rhino does and runs the commands typed on
// its standard input against a small document.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using rmToolCommon;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        // Invariant culture makes every number printed below use a dot as decimal separator, and
        // lets double.Parse in ReadObj read OBJ values such as 1.5 whatever the machine's regional
        // settings are.
        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Grasshopper();
        FormFinding();
        Rhino(args);
    }

    /// <summary>
    /// Builds an n-by-n grid of quads over a square of side size in the XY plane: (n+1)² vertices
    /// stored row by row, vertex (i, j) at index j*(n+1)+i, each face counter-clockwise seen from
    /// +Z. For Grid(2, 2) that gives nine vertices one unit apart and face 0 = (0, 1, 4, 3).
    /// </summary>
    static Mesh Grid(int n, double size)
    {
        Mesh m = new Mesh();
        for (int j = 0; j <= n; j++)
            for (int i = 0; i <= n; i++)
                m.Vertices.Add(i * size / n, j * size / n, 0);
        for (int j = 0; j < n; j++)
            for (int i = 0; i < n; i++)
                m.Faces.AddFace(j * (n + 1) + i, j * (n + 1) + i + 1, (j + 1) * (n + 1) + i + 1, (j + 1) * (n + 1) + i);
        return m;
    }

    /// <summary>
    /// Lists of doubles are spelled out element by element, since Convert.ToString on a List gives
    /// only its type name; anything else is formatted in invariant culture.
    /// </summary>
    static string Value(object v)
    {
        List<double> list = v as List<double>;
        return list != null ? "[" + string.Join(", ", list) + "]" : Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Each output item becomes one line: curves and meshes show their points or faces plus any
    /// user-dictionary entries as {key=value}. A Polyline is not a GeometryBase, so it never shows
    /// a dictionary, and unknown objects fall back to Value.
    /// </summary>
    static string Describe(object o)
    {
        GeometryBase g = o as GeometryBase;
        string dict = g == null || g.UserDictionary.Count == 0 ? "" : " {" + string.Join(", ", g.UserDictionary.Select(kv => kv.Key + "=" + Value(kv.Value))) + "}";
        if (o is LineCurve)
            return "LineCurve " + ((LineCurve)o).Line.From + " -> " + ((LineCurve)o).Line.To + dict;
        if (o is PolylineCurve)
            return "PolylineCurve " + string.Join(" ", Enumerable.Range(0, ((PolylineCurve)o).PointCount).Select(i => ((PolylineCurve)o).Point(i))) + dict;
        if (o is Polyline)
            return "Polyline " + string.Join(" ", (Polyline)o);
        if (o is Mesh)
            return "Mesh " + ((Mesh)o).Vertices.Count + " vertices, faces " + string.Join(" ", ((Mesh)o).Faces.Select(f => "(" + f.A + "," + f.B + "," + f.C + "," + f.D + ")")) + dict;
        return Value(o);
    }

    static void Grasshopper()
    {
        rmSolve.rmSolveInfo info = new rmSolve.rmSolveInfo();
        Console.WriteLine("Grasshopper loads " + info.Name + " " + info.Version + " " + info.Id);

        // Writes four tab-separated records to a file in the temp folder and publishes its path in
        // IXCUBE_DB before any component is created; the rmixCubeReset case prints the file again
        // afterwards.
        string db = Path.Combine(Path.GetTempPath(), "example-ixcube.db");
        File.WriteAllLines(db, new[] { "seed\tPVC type II", "seed\tSteel cable 12mm", "group\t1\t0\tGH_FixP", "node\t2\t1\t0\t0\t0\t7" });
        Environment.SetEnvironmentVariable("IXCUBE_DB", db);

        // Planes whose normals are the X and Y axes, passed as warp and weft planes to the mesh
        // components; rmExtMeshVar gets a null weft instead.
        Plane warp = new Plane(new Point3d(0, 0, 0), new Vector3d(1, 0, 0));
        Plane weft = new Plane(new Point3d(0, 0, 0), new Vector3d(0, 1, 0));
        // Inputs are keyed by component Name, with values in input order. Every concrete
        // GH_Component in rmSolve needs an entry, because inputs[c.Name] throws
        // KeyNotFoundException for a missing one.
        Dictionary<string, object[]> inputs = new Dictionary<string, object[]>
        {
            { "rmExtLink", new object[] { new Curve[] { new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)), new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(1, 1, 0), new Point3d(2, 0, 0) }) }, 2.5, 1, true, 210000.0, "Steel cable 12mm" } },
            { "rmExtMesh", new object[] { Grid(1, 2), 3.0, 2.0, 0.1, warp, weft, true, "PVC type II" } },
            { "rmExtMeshVar", new object[] { Grid(2, 2), 3.0, 2.0, 0.0, warp, null, false, "PVC type II", new List<double> { 4, 5 }, new List<double> { 1 } } },
            { "rmFilterGeometry", new object[] { new Curve[] { new LineCurve(new Point3d(0, 0, 0.1), new Point3d(3, 1, -0.2)), new LineCurve(new Point3d(0, 0, 0), new Point3d(0, 0, 2)) }, Plane.WorldXY, 0.5 } },
            { "SplitCurve", new object[] { new Curve[] { new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0)) }, 4 } },
            { "rmFilterPipe", new object[] { new Curve[] { new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0) }) }, 0.5,
                new Curve[] { new LineCurve(new Point3d(1, 0.2, 0), new Point3d(4, -0.3, 0)), new LineCurve(new Point3d(1, 0, 0), new Point3d(4, 2, 0)), new PolylineCurve(new[] { new Point3d(5, 0, 0.4), new Point3d(6, 0, 0), new Point3d(7, 0.1, 0) }) } } },
            { "rmMeshEdge", new object[] { new[] { Grid(2, 2) } } },
            { "rmMeshFaceCenter", new object[] { new[] { Grid(2, 2) } } },
            { "rmIxCubeDB", new object[0] },
            { "rmixCubeReset", new object[] { true } },
            { "rmRelaxCube", new object[] { 3, 1e-3, new[] { Grid(2, 2) }, new Curve[0], new List<Point3d> { new Point3d(0, 0, 0) } } },
        };
        // Reflection finds every non-abstract GH_Component subclass in the rmSolve assembly;
        // Activator.CreateInstance needs each to have a public parameterless constructor.
        foreach (Type t in typeof(rmSolve.rmSolveInfo).Assembly.GetTypes().Where(t => typeof(GH_Component).IsAssignableFrom(t) && !t.IsAbstract))
        {
            GH_Component c = (GH_Component)Activator.CreateInstance(t);
            Console.WriteLine();
            Console.WriteLine(c.Name + " (" + c.Category + "/" + c.SubCategory + ", icon " + c.Icon_24x24.Width + "x" + c.Icon_24x24.Height + ")");
            // Solve returns one list per output parameter, matched to Outputs.Params by position;
            // a null list prints nothing.
            List<object>[] outputs = c.Solve(inputs[c.Name]);
            for (int i = 0; i < outputs.Length; i++)
                foreach (object o in outputs[i] ?? new List<object>())
                    Console.WriteLine("  " + c.Outputs.Params[i].Name + ": " + Describe(o));
            // Only warnings and errors are printed; other message levels are left out.
            foreach (GH_RuntimeMessageLevel level in new[] { GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Error })
                foreach (string m in c.RuntimeMessages(level))
                    Console.WriteLine("  " + level + ": " + m);
            if (c.Name == "rmixCubeReset")
                Console.WriteLine("  database after reset: " + string.Join(" | ", File.ReadAllLines(db)));
            if (c.Name == "rmRelaxCube")
            {
                // Builds the component's context menu as Grasshopper would and clicks its License
                // info item; First throws InvalidOperationException if no item has exactly that
                // text.
                ToolStripDropDownMenu menu = new ToolStripDropDownMenu();
                c.AppendAdditionalMenuItems(menu);
                menu.Items.Cast<ToolStripItem>().First(item => item.Text == "License info...").PerformClick();
                // Any LicenseInfo windows the click left open are read and closed. ToList copies
                // Application.OpenForms first because Close removes forms from that collection
                // during the loop.
                foreach (rmSolve.LicenseInfo form in Application.OpenForms.OfType<rmSolve.LicenseInfo>().ToList())
                {
                    Console.WriteLine("  License info: " + string.Join(" / ", form.Controls.Cast<Control>().Select(l => l.Text)));
                    form.Close();
                }
            }
        }
    }

    /// <summary>
    /// Drives rmToolClass in the order it needs: Begin, beginObject, then makeNodes before
    /// makeCables because cable indices point into the nodes just made, then endObject, setFFSteps
    /// and formFind. Results are read back before End clears everything.
    /// </summary>
    static void FormFinding()
    {
        Console.WriteLine();
        Console.WriteLine("rmToolClass: a free node tied by four force-density cables to fixed corners lands on their centroid");
        double[][] xyz = { new double[] { 0, 0, 0 }, new double[] { 2, 0, 0 }, new double[] { 2, 2, 1 }, new double[] { 0, 2, 1 }, new[] { 0.3, 0.2, 3 } };
        // Nodes 0 to 3 get restraint 7 (x, y and z fixed) and node 4 is free. Cable i runs from
        // corner i to node 4 with mflags bit 1 set, so its Qwarp of 10 is used directly as force
        // density.
        fpoint[] nodes = xyz.Select((p, i) => new fpoint { x = p[0], y = p[1], z = p[2], restraint = i < 4 ? 7 : 0 }).ToArray();
        cableData[] cables = Enumerable.Range(0, 4).Select(i => new cableData { index = new[] { i, 4 }, Qwarp = 10, mflags = 1 }).ToArray();
        rmToolClass tool = new rmToolClass();
        Guid id = Guid.NewGuid();
        tool.Begin();
        tool.beginObject(id);
        tool.makeNodes(nodes);
        tool.makeCables(cables);
        tool.endObject();
        tool.setFFSteps(1, 1, 1e-3, false);
        // With four equal densities and no load, node 4 moves to the corner centroid (1, 1, 0.5)
        // in one step; formFind prints 0 when the licence allows its three free degrees of
        // freedom.
        Console.WriteLine("  formFind: " + tool.formFind());
        // GetNodes writes into this same array; since fpoint is a struct, it sets the elements in
        // place.
        tool.GetNodes(id, nodes);
        // getCables turns density back into force as q times length: each cable is sqrt(1 + 1 +
        // 0.25) = 1.5 long, so each prints 15.
        tool.getCables(id, cables);
        foreach (fpoint p in nodes)
            Console.WriteLine("  node " + new Point3d(p.x, p.y, p.z) + " restraint " + p.restraint);
        Console.WriteLine("  cable forces: " + string.Join(", ", cables.Select(c => c.Qwarp.ToString("0.###"))));
        tool.End();
    }

    /// <summary>
    /// Reads a minimal Wavefront OBJ. Lines 'v x y z' become vertices, and 'f' lines with three or
    /// four entries become faces, each entry's part before '/' taken as a 1-based index. Every
    /// other line, and faces of other sizes, are ignored.
    /// </summary>
    static Mesh ReadObj(string path)
    {
        Mesh m = new Mesh();
        foreach (string[] w in File.ReadAllLines(path).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Where(w => w.Length > 0))
        {
            if (w[0] == "v")
                m.Vertices.Add(double.Parse(w[1]), double.Parse(w[2]), double.Parse(w[3]));
            // A vertex line reaches this test too and is skipped here because it is not a face.
            if (w[0] != "f")
                continue;
            int[] f = w.Skip(1).Select(s => int.Parse(s.Split('/')[0]) - 1).ToArray();
            if (f.Length == 3)
                m.Faces.AddFace(f[0], f[1], f[2]);
            if (f.Length == 4)
                m.Faces.AddFace(f[0], f[1], f[2], f[3]);
        }
        return m;
    }

    static void Rhino(string[] args)
    {
        Console.WriteLine();
        string error;
        // Loads the plug-in from the already referenced assembly; error carries the host's message
        // and is printed next to the result.
        Console.WriteLine("Rhino loads rm50ui: " + global::Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(rm50_ui.rm50uiPlugIn).Assembly, out error) + " " + error);
        RhinoDoc doc = RhinoDoc.ActiveDoc;
        // In Grid(2, 2) the index j*3+i puts vertex 2 at corner (2, 0) and vertex 6 at corner (0,
        // 2), the two set to z = 1 below.
        Mesh mesh = Grid(2, 2);
        // Two opposite corners raised: fixing the four corners gives rmTooltest a saddle.
        mesh.Vertices[2] = new Point3f(2, 0, 1);
        mesh.Vertices[6] = new Point3f(0, 2, 1);
        // An OBJ path as first argument replaces the built-in grid; the curve and point are added
        // either way.
        Console.WriteLine("mesh  " + doc.Objects.Add(args.Length > 0 ? ReadObj(args[0]) : mesh));
        Console.WriteLine("curve " + doc.Objects.AddCurve(new LineCurve(new Point3d(0, 3, 0), new Point3d(2, 3, 0))));
        Console.WriteLine("point " + doc.Objects.AddPoint(new Point3d(1, 1, 2)));
        Console.WriteLine("Type commands (rmProperties, rmTooltest, SelID <id>, SelNone); end with an empty input (Ctrl-D).");
        string line;
        // Each line runs as a Rhino script until end of input. Blank lines run nothing but still
        // pump the message queue and print the panel.
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
                RhinoApp.RunScript(line, true);
            // Pending window messages are processed before the panel labels are read, so the
            // labels show what the command just did.
            Application.DoEvents();
            PrintPanel();
        }
        // Final dump: type, id and layer of every object, with vertex coordinates for meshes so
        // form-finding results can be checked.
        Console.WriteLine("Document:");
        foreach (global::Rhino.DocObjects.RhinoObject o in doc.Objects)
        {
            Console.WriteLine("  " + o.ObjectType + " " + o.Id + " layer " + o.Attributes.LayerIndex);
            Mesh m = o.Geometry as Mesh;
            if (m != null)
                Console.WriteLine("    vertices " + string.Join(" ", m.Vertices.Select(v => "(" + v + ")")));
        }
    }

    static void PrintPanel()
    {
        // UserControl stays null until an rmproperty panel is constructed, because its constructor
        // registers itself with the plug-in; before that nothing is printed.
        rm50_ui.rmproperty panel = rm50_ui.rm50uiPlugIn.Instance.UserControl;
        if (panel != null)
            Console.WriteLine("Panel: " + string.Join("  ", panel.Controls.Cast<Control>().Select(l => l.Text)));
    }
}
