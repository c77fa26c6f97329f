/*
 * Exercises the form-finding tool end to end. Most tests make a fresh rmToolClass and call Begin,
 * then define each object between beginObject and endObject with nodes, cables and faces. They set
 * the steps with setFFSteps, run formFind, and read results back per object id through GetNodes,
 * getCables or getFaces. P, Cable, Membrane and Nodes build the inputs and read node arrays, and
 * return codes of 0 mark success. The last test drives the relax component through its licence
 * check, with IXCUBE_DB pointing at a fresh temp file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rhino.Geometry;
using rmSolve;
using rmToolCommon;
using Xunit;

public class FormFindingTests
{
    /// <summary>
    /// restraint is a bit mask: 7 is used for supports, and the welding test shows 4 alone holding
    /// z, since its node 4 keeps z = 5 while moving to x = y = 1.
    /// </summary>
    static fpoint P(double x, double y, double z, int restraint = 0)
    {
        return new fpoint { x = x, y = y, z = z, restraint = restraint };
    }

    /// <summary>
    /// index holds two node indices within the current object. Qwarp is a force unless flags is 1,
    /// when it is a force density; getCables reads back a force in both cases, as the last cable
    /// test checks.
    /// </summary>
    static cableData Cable(int a, int b, double q, uint flags = 0)
    {
        return new cableData { index = new[] { a, b }, Qwarp = q, mflags = flags };
    }

    /// <summary>A 2 by 2 grid of unit quads (nodes row by row) as one object; boundary nodes get the restraint given.</summary>
    static Guid Membrane(rmToolClass tool, int boundaryRestraint, double pressure, double qwarp = 5, double qweft = 1)
    {
        Guid id = Guid.NewGuid();
        tool.beginObject(id);
        // Node i sits at (i % 3, i / 3, 0), so i = 5 lands at (2, 1, 0); only the centre node 4 is
        // left free of the boundary restraint.
        tool.makeNodes(Enumerable.Range(0, 9).Select(i => P(i % 3, i / 3, 0, i == 4 ? 0 : boundaryRestraint)).ToArray());
        // Each quad lists its corners counter-clockwise in the grid; the second face, for example,
        // is 1, 2, 5, 4.
        tool.makeFaces(new[] { new[] { 0, 1, 4, 3 }, new[] { 1, 2, 5, 4 }, new[] { 3, 4, 7, 6 }, new[] { 4, 5, 8, 7 } }
            .Select(f => new faceData { index = f, Qwarp = qwarp, Qweft = qweft, pressure = pressure }).ToArray());
        tool.endObject();
        return id;
    }

    static fpoint[] Nodes(rmToolClass tool, Guid id, int count)
    {
        fpoint[] nodes = new fpoint[count];
        // GetNodes fills the caller-sized array for that object id and returns 0 on success.
        Assert.Equal(0, tool.GetNodes(id, nodes));
        return nodes;
    }

    [Fact]
    public void FreeNodeTiedByEqualForceDensityCablesLandsOnTheCentroid()
    {
        rmToolClass tool = new rmToolClass();
        Assert.Equal(0, tool.Begin());
        Guid id = Guid.NewGuid();
        tool.beginObject(id);
        // Four supports with restraint 7 and one free node well off the centre; flags 1 on the
        // cables makes 10 a force density.
        tool.makeNodes(new[] { P(0, 0, 0, 7), P(2, 0, 0, 7), P(2, 2, 1, 7), P(0, 2, 1, 7), P(0.3, 0.2, 3) });
        tool.makeCables(Enumerable.Range(0, 4).Select(i => Cable(i, 4, 10, 1)).ToArray());
        tool.endObject();
        tool.setFFSteps(1, 1, 1e-3, false);
        Assert.Equal(0, tool.formFind());
        fpoint centre = Nodes(tool, id, 5)[4];
        // Equal force densities put the free node at the mean of its anchors, wherever it starts:
        // x (0+2+2+0)/4 = 1, y 1, z (0+0+1+1)/4 = 0.5.
        Assert.Equal(new[] { 1, 1, 0.5 }, new[] { centre.x, centre.y, centre.z }.Select(v => Math.Round(v, 9)));
        cableData[] cables = Enumerable.Range(0, 4).Select(i => new cableData()).ToArray();
        tool.getCables(id, cables);
        // Read back as force: each cable runs from a corner to (1, 1, 0.5), a length of
        // sqrt(1+1+0.25) = 1.5, and 10 × 1.5 = 15.
        Assert.All(cables, c => Assert.Equal(15, c.Qwarp, 9));
        Assert.Equal(0, tool.End());
    }

    [Fact]
    public void FlatSquareMembraneStaysFlatAndItsBoundaryCablesPullInward()
    {
        rmToolClass tool = new rmToolClass();
        tool.Begin();
        // Global nodes with restraint 7 at the square's corners weld onto the membrane's corner
        // nodes 0, 2, 8 and 6, whose own restraint is 0.
        tool.makeGlobNodes(new[] { P(0, 0, 0, 7), P(2, 0, 0, 7), P(2, 2, 0, 7), P(0, 2, 0, 7) });
        Guid mesh = Membrane(tool, 0, 0);
        Guid edge = Guid.NewGuid();
        tool.beginObject(edge);
        // The edge object repeats the boundary nodes in loop order and closes on node 0, so eight
        // cables from i to i+1 ring the square and weld onto the membrane's boundary.
        tool.makeNodes(new[] { 0, 1, 2, 5, 8, 7, 6, 3, 0 }.Select(i => P(i % 3, i / 3, 0)).ToArray());
        tool.makeCables(Enumerable.Range(0, 8).Select(i => Cable(i, i + 1, 100)).ToArray());
        tool.endObject();
        tool.setFFSteps(3, 3, 1e-9, false);
        Assert.Equal(0, tool.formFind());
        fpoint[] n = Nodes(tool, mesh, 9);
        Assert.All(n, p => Assert.Equal(0, p.z, 12));
        Assert.Equal(new[] { 0.0, 2, 2, 0 }, new[] { 0, 2, 8, 6 }.Select(i => n[i].x));
        // Mid-side nodes 1, 7, 3 and 5 are pulled inside the square by the boundary cables, while
        // the corners hold.
        Assert.True(n[1].y > 0.001 && n[7].y < 1.999 && n[3].x > 0.001 && n[5].x < 1.999);
        // Symmetry about x = 1 keeps the centre node there.
        Assert.Equal(1, n[4].x, 4);
        cableData[] cables = Enumerable.Range(0, 8).Select(i => new cableData()).ToArray();
        tool.getCables(edge, cables);
        // With flags 0 the 100 is a force, so the cables report it unchanged.
        Assert.All(cables, c => Assert.Equal(100, c.Qwarp, 2));
    }

    [Fact]
    public void PressureLiftsAMembraneAndRampsOverTheStepsUnlessOneStep()
    {
        // lift[0] holds the one-step run and lift[1] the ramped run.
        double[] lift = new double[2];
        foreach (bool oneStep in new[] { true, false })
        {
            rmToolClass tool = new rmToolClass();
            tool.Begin();
            Guid id = Membrane(tool, 7, 0.5, 1, 1);
            // A tolerance this large stops after the first of the four steps.
            tool.setFFSteps(4, 4, 100, oneStep);
            Assert.Equal(0, tool.formFind());
            lift[oneStep ? 0 : 1] = Nodes(tool, id, 9)[4].z;
        }
        Assert.True(lift[0] > 0.01);
        // A ramped run stopped after step one of four has applied a quarter of the pressure, and
        // it lifts the centre a quarter as much to nine places.
        Assert.Equal(lift[0] / 4, lift[1], 9);
    }

    [Fact]
    public void FormFindReturnCodesAndBadCalls()
    {
        rmToolClass tool = new rmToolClass();
        // Calls made before Begin are refused with a nonzero code.
        Assert.NotEqual(0, tool.beginObject(Guid.NewGuid()));
        tool.Begin();
        Assert.Equal(1, tool.formFind());
        // makeNodes outside beginObject/endObject is refused, and so is a nested beginObject
        // below.
        Assert.NotEqual(0, tool.makeNodes(new[] { P(0, 0, 0) }));
        tool.beginObject(Guid.NewGuid());
        Assert.NotEqual(0, tool.beginObject(Guid.NewGuid()));
        tool.makeNodes(new[] { P(0, 0, 0), P(1, 0, 0) });
        // Index 2 is out of range for this object's two nodes, as is the face's index 5.
        Assert.NotEqual(0, tool.makeCables(new[] { Cable(0, 2, 1) }));
        Assert.NotEqual(0, tool.makeFaces(new[] { new faceData { index = new[] { 0, 1, 5, 5 } } }));
        tool.makeCables(new[] { Cable(0, 1, 1) });
        tool.endObject();
        // The return code changes as the model grows: 200 for one cable between two free nodes,
        // 100 once fixed global nodes sit on both its ends, and 300 after 1001 more free global
        // nodes.
        Assert.Equal(200, tool.formFind());
        tool.makeGlobNodes(new[] { P(0, 0, 0, 7), P(1, 0, 0, 7) });
        Assert.Equal(100, tool.formFind());
        tool.makeGlobNodes(Enumerable.Range(0, 1001).Select(i => P(i, 5, 0)).ToArray());
        Assert.Equal(300, tool.formFind());
    }

    [Fact]
    public void NodesWeldAcrossObjectsWithinEpsilonAndRestraintBitsFixTheirCoordinates()
    {
        rmToolClass tool = new rmToolClass();
        tool.Begin();
        // Nodes within 0.01 of each other weld, across objects too, and the welded node carries
        // both restraints' bits: 1 and 6 give 7 at the origin, and 0 and 7 give 7 at the other
        // corners.
        tool.setEpsilon(0.01);
        Guid net = Guid.NewGuid(), supports = Guid.NewGuid();
        tool.beginObject(net);
        tool.makeNodes(new[] { P(0, 0, 0, 1), P(2, 0, 0), P(2, 2, 0), P(0, 2, 0), P(0.3, 0.2, 5, 4) });
        tool.makeCables(Enumerable.Range(0, 4).Select(i => Cable(i, 4, 1, 1)).ToArray());
        tool.endObject();
        tool.beginObject(supports);
        tool.makeNodes(new[] { P(0.005, 0, 0, 6), P(2, 0.005, 0, 7), P(2, 2, 0.005, 7), P(0, 2, 0, 7) });
        tool.endObject();
        Assert.Equal(0, tool.formFind());
        fpoint[] n = Nodes(tool, net, 5);
        Assert.Equal(new[] { 7, 7, 7, 7, 4 }, n.Select(p => p.restraint));
        // Node 4, with restraint 4, moves to the corners' mean in x and y but keeps its starting z
        // = 5.
        Assert.Equal(new[] { 1, 1, 5.0 }, new[] { n[4].x, n[4].y, n[4].z }.Select(v => Math.Round(v, 9)));

        // A second Begin rebuilds net with two nodes 0.005 apart; they weld within the same
        // object, so both report 7.
        tool.Begin();
        tool.beginObject(net);
        tool.makeNodes(new[] { P(0, 0, 0, 7), P(0.005, 0, 0) });
        tool.endObject();
        Assert.Equal(new[] { 7, 7 }, Nodes(tool, net, 2).Select(p => p.restraint));
        // After the epsilon is lowered to 1e-3, the supports node at x 0.005 comes back with
        // restraint 0, taking nothing from net.
        tool.setEpsilon(1e-3);
        tool.beginObject(supports);
        tool.makeNodes(new[] { P(0.005, 0, 0) });
        tool.endObject();
        Assert.Equal(0, Nodes(tool, supports, 1)[0].restraint);
    }

    [Fact]
    public void FacesReportTheirPrescribedStressAlongTheGivenWarpOrWeft()
    {
        // Vector3d.Unset.X is RhinoCommon's unset coordinate, used here for a direction that isn't
        // given.
        double unset = Vector3d.Unset.X;
        // Three cases: no directions, warp along y only, and weft along x only.
        foreach (fpoint[] dirs in new[] { new[] { P(unset, unset, unset), P(unset, unset, unset) }, new[] { P(0, 1, 0), P(unset, unset, unset) }, new[] { P(unset, unset, unset), P(1, 0, 0) } })
        {
            rmToolClass tool = new rmToolClass();
            tool.Begin();
            Guid id = Guid.NewGuid();
            tool.beginObject(id);
            Assert.Equal(0, tool.setWarpWeftDirs(dirs));
            tool.endObject();
            tool.Begin();
            tool.beginObject(id);
            tool.setWarpWeftDirs(dirs);
            tool.makeNodes(Enumerable.Range(0, 9).Select(i => P(i % 3, i / 3, 0, i == 4 ? 0 : 7)).ToArray());
            tool.makeFaces(new[] { new[] { 0, 1, 4, 3 }, new[] { 1, 2, 5, 4 }, new[] { 3, 4, 7, 6 }, new[] { 4, 5, 8, 7 } }
                .Select(f => new faceData { index = f, Qwarp = 5, Qweft = 1, pressure = 0 }).ToArray());
            tool.endObject();
            tool.setFFSteps(1, 1, 1e-3, true);
            Assert.Equal(0, tool.formFind());
            faceData[] faces = Enumerable.Range(0, 4).Select(i => new faceData()).ToArray();
            tool.getFaces(id, faces);
            // With no direction the warp angle is 0; either given direction gives 90.
            double angle = dirs[0].x == unset && dirs[1].x == unset ? 0 : 90;
            // On the flat square with fixed edges, each face reports Cauchy stresses equal to its
            // prescribed Qwarp 5 and Qweft 1.
            Assert.All(faces, f => Assert.Equal(new[] { 5, 1, angle, 5, 1 }, new[] { f.Qwarp, f.Qweft, f.warp_angle, f.cauchy_x, f.cauchy_y }.Select(x => Math.Round(x, 6))));
        }
    }

    [Fact]
    public void StepsThatDeriveForceDensitiesAgainBringEachFaceToItsOwnStress()
    {
        foreach (int back in new[] { 1, 60 })
        {
            rmToolClass tool = new rmToolClass();
            tool.Begin();
            Guid id = Guid.NewGuid();
            tool.beginObject(id);
            // Restraint 4 keeps the centre node in the plane, and face 0 asks for a warp stress of
            // 8 against 5 elsewhere.
            tool.makeNodes(Enumerable.Range(0, 9).Select(i => P(i % 3, i / 3, 0, i == 4 ? 4 : 7)).ToArray());
            tool.makeFaces(new[] { new[] { 0, 1, 4, 3 }, new[] { 1, 2, 5, 4 }, new[] { 3, 4, 7, 6 }, new[] { 4, 5, 8, 7 } }
                .Select((f, i) => new faceData { index = f, Qwarp = i == 0 ? 8 : 5, Qweft = 1 }).ToArray());
            tool.endObject();
            // back is the second setFFSteps argument. With 1, face 0 ends more than 0.1 off its 8;
            // with 60 of 60 steps, every face meets its own Qwarp and Qweft to four places.
            tool.setFFSteps(60, back, 1e-12, false);
            Assert.Equal(0, tool.formFind());
            faceData[] faces = Enumerable.Range(0, 4).Select(i => new faceData()).ToArray();
            tool.getFaces(id, faces);
            if (back == 1)
                Assert.True(Math.Abs(faces[0].cauchy_x - 8) > 0.1);
            else
                Assert.All(faces, f => Assert.Equal(new[] { f.Qwarp, 1 }, new[] { f.cauchy_x, f.cauchy_y }.Select(x => Math.Round(x, 4))));
        }
    }

    [Fact]
    public void FdmFlagTakesQwarpAsForceDensityInsteadOfForce()
    {
        foreach (uint flags in new uint[] { 0, 1 })
        {
            rmToolClass tool = new rmToolClass();
            tool.Begin();
            Guid id = Guid.NewGuid();
            tool.beginObject(id);
            // Nodes 0 and 2 are fixed at x 0 and 4 and node 1 is free at x 2, so each cable is 2
            // long.
            tool.makeNodes(new[] { P(0, 0, 0, 7), P(2, 0, 0), P(4, 0, 0, 7) });
            tool.makeCables(new[] { Cable(0, 1, 10, flags), Cable(1, 2, 10, flags) });
            tool.endObject();
            Assert.Equal(0, tool.formFind());
            cableData[] cables = { new cableData(), new cableData() };
            tool.getCables(id, cables);
            // Read back as force: 10 stays unchanged with flags 0, and becomes 10 × 2 = 20 when 10
            // is a force density.
            Assert.All(cables, c => Assert.Equal(flags == 1 ? 20 : 10, c.Qwarp, 9));
        }
    }

    [Fact]
    public void RelaxCubeStopsAtTheLicenceCheckAndShowsTheDemoLicence()
    {
        // IXCUBE_DB is process-wide, so it points at a fresh temp path; the file's absence
        // afterwards shows that Solve stopped before any model record was saved.
        string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        Environment.SetEnvironmentVariable("IXCUBE_DB", db);
        rmRelaxMultiPipe cube = new rmRelaxMultiPipe();
        Mesh m = Shapes.Grid(2, 2);
        cube.Solve(1, 1e-3, new[] { m }, new Curve[0], new[] { new Point3d(0, 0, 0), new Point3d(2, 2, 0) });
        // The refusal surfaces as a single Grasshopper error message and leaves the grid's centre
        // vertex at z 0.
        Assert.Equal(new[] { "Expired license" }, cube.RuntimeMessages(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error));
        Assert.False(File.Exists(db));
        Assert.Equal(0, m.Vertices[4].Z);

        ToolStripDropDownMenu menu = new ToolStripDropDownMenu();
        cube.AppendAdditionalMenuItems(menu);
        // Clicking the menu item opens a LicenseInfo form; the newest open one is taken and closed
        // at the end.
        menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "License info...").PerformClick();
        LicenseInfo info = Application.OpenForms.OfType<LicenseInfo>().Last();
        Assert.Equal(new[] { "No license", "Demo :3000 Dofs" }, info.Controls.Cast<Control>().Select(c => c.Text));
        info.Close();
    }
}
