/*
 * Drives the plug-in inside a running Rhino session: the class constructor loads it once, and each
 * test runs commands by script on the active document, then reads the properties panel's child
 * controls or the objects the commands add. Objects stay in the document between tests, so counts
 * are compared with a count taken just before the command.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using rm50_ui;
using Xunit;

public class RhinoTests
{
    /// <summary>
    /// Kept so that a failed load fails the first test's assertion instead of the class
    /// constructor.
    /// </summary>
    static readonly Rhino.PlugIns.LoadReturnCode loaded;
    static RhinoTests()
    {
        string error;
        loaded = Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(rm50uiPlugIn).Assembly, out error);
    }

    static RhinoDoc Doc { get { return RhinoDoc.ActiveDoc; } }

    static string[] Panel()
    {
        // Control texts in order, compared with labels such as "Nodes: 1".
        return rm50uiPlugIn.Instance.UserControl.Controls.Cast<Control>().Select(c => c.Text).ToArray();
    }

    [Fact]
    public void LoadingRegistersThePanelWhichRmPropertiesOpensOnce()
    {
        Assert.Equal(Rhino.PlugIns.LoadReturnCode.Success, loaded);
        Assert.True(RhinoApp.RunScript("rmProperties", false));
        Assert.True(Rhino.UI.Panels.IsPanelVisible(rmproperty.PanelId));
        rmproperty panel = rm50uiPlugIn.Instance.UserControl;
        Assert.True(RhinoApp.RunScript("rmProperties", false));
        Assert.Same(panel, rm50uiPlugIn.Instance.UserControl);
    }

    [Fact]
    public void ThePanelCountsTheSelectedNodesCablesAndFabric()
    {
        RhinoApp.RunScript("rmProperties", false);
        Guid mesh = Doc.Objects.Add(Shapes.Grid(2, 2));
        Guid[] curves = { Doc.Objects.AddCurve(Shapes.Line(0, 0, 0, 1, 0, 0)), Doc.Objects.AddCurve(Shapes.Line(0, 1, 0, 1, 1, 0)) };
        Guid point = Doc.Objects.AddPoint(new Point3d(1, 1, 1));
        RhinoApp.RunScript("SelID " + mesh + " " + curves[0] + " " + curves[1] + " " + point, false);
        Assert.Equal(new[] { "Nodes: 1", "Cables: 2", "Fabric: 1" }, Panel());
        RhinoApp.RunScript("SelNone", false);
        Assert.Equal(new[] { "Nodes:", "Cables:", "Fabric:" }, Panel());

        RhinoObject m = Doc.Objects.Find(mesh);
        // Sub-object picks of three faces and one vertex must count as three fabric faces and one
        // node, with no cables.
        foreach (int face in new[] { 0, 1, 3 })
            m.SelectSubObject(new ComponentIndex(ComponentIndexType.MeshFace, face), true, true);
        m.SelectSubObject(new ComponentIndex(ComponentIndexType.MeshVertex, 4), true, true);
        Assert.Equal(new[] { "Nodes: 1", "Cables: 0", "Fabric: 3" }, Panel());
        RhinoApp.RunScript("SelNone", false);
    }

    static bool RunTooltest(params string[] answers)
    {
        TextReader console = Console.In;
        // One answer per line plus a final newline, so each prompt reads a whole line; finally
        // restores the previous reader even if the script throws.
        Console.SetIn(new StringReader(string.Join("\n", answers) + "\n"));
        try
        {
            return RhinoApp.RunScript("rmTooltest", false);
        }
        finally
        {
            Console.SetIn(console);
        }
    }

    [Fact]
    public void RmTooltestRelaxesACopyOfThePickedMeshIntoASaddle()
    {
        Mesh m = Shapes.Grid(2, 2);
        // Raising two vertices gives pinned heights 0, 1, 0, 1 at indices 0, 2, 8, 6, so the free
        // vertices must settle strictly between those heights.
        m.Vertices[2] = new Point3f(2, 0, 1);
        m.Vertices[6] = new Point3f(0, 2, 1);
        Guid id = Doc.Objects.Add(m);
        int before = Doc.Objects.Count();
        Assert.True(RunTooltest(id.ToString(), "0,0,0", "1,0,0", id + ":0 " + id + ":2 " + id + ":6 " + id + ":8"));
        Assert.Equal(before + 1, Doc.Objects.Count());
        RhinoObject copy = Doc.Objects.Last();
        // The copy goes to layer 3; the picked object stays on layer 0 and the local mesh keeps
        // vertex 4 at Z 0.
        Assert.Equal(3, copy.Attributes.LayerIndex);
        Mesh relaxed = (Mesh)copy.Geometry;
        Assert.Equal(new[] { 0, 1, 0, 1f }, new[] { 0, 2, 8, 6 }.Select(i => relaxed.Vertices[i].Z));
        Assert.All(new[] { 1, 3, 4, 5, 7 }, i => Assert.InRange(relaxed.Vertices[i].Z, 0.01f, 0.99f));
        Assert.Equal(0, m.Vertices[4].Z);
        Assert.Equal(0, Doc.Objects.Find(id).Attributes.LayerIndex);

        // Picks are mesh vertex indices, also where each face has vertices of its own.
        Mesh split = new Mesh();
        foreach (MeshFace f in m.Faces)
        {
            foreach (int v in new[] { f.A, f.B, f.C, f.D })
                split.Vertices.Add(m.Vertices[v]);
            // Indices n - 4 to n - 1 are the four vertices just added for this face, so picks 0,
            // 5, 11 and 14 name one vertex from each of the first four faces.
            int n = split.Vertices.Count;
            split.Faces.AddFace(n - 4, n - 3, n - 2, n - 1);
        }
        id = Doc.Objects.Add(split);
        Assert.True(RunTooltest(id.ToString(), "0,0,0", "1,0,0", id + ":0 " + id + ":5 " + id + ":11 " + id + ":14"));
        relaxed = (Mesh)Doc.Objects.Last().Geometry;
        Assert.Equal(new[] { 0, 1, 1, 0f }, new[] { 0, 5, 11, 14 }.Select(i => relaxed.Vertices[i].Z));
        Assert.InRange(relaxed.Vertices[2].Z, 0.01f, 0.99f);
    }

    [Fact]
    public void RmTooltestWithNoVertexOfThePickedMeshAddsNothing()
    {
        Guid id = Doc.Objects.Add(Shapes.Grid(2, 2)), other = Doc.Objects.Add(Shapes.Grid(1, 1));
        int before = Doc.Objects.Count();
        // Picks on another mesh leave the command succeeding but adding nothing; an empty pick
        // answer makes RunScript return false.
        Assert.True(RunTooltest(id.ToString(), "0,0,0", "1,0,0", other + ":0"));
        Assert.False(RunTooltest(id.ToString(), "0,0,0", ""));
        Assert.Equal(before, Doc.Objects.Count());
    }
}
