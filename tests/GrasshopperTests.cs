/*
 * Runs the Grasshopper components' Solve methods directly on geometry built by Shapes and checks
 * the first output list of each. The checks cover the user-dictionary keys the Ext components
 * write, curve filtering against a slab or a pipe, equal-parameter splitting, splitting naked mesh
 * edges at corners, and face centres. The assembly attribute turns off parallel test runs, so the
 * process-wide IXCUBE_DB set by the licence test can't reach tests running beside it.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using rmSolve;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Shapes
{
    /// <summary>An n by n grid of quads over a square of the given size, in the XY plane.</summary>
    public static Mesh Grid(int n, double size)
    {
        // Vertices go row by row, index j(n+1)+i at (i·size/n, j·size/n); for n = 2 and size 2,
        // vertex 4 is the centre (1, 1).
        Mesh m = new Mesh();
        for (int j = 0; j <= n; j++)
            for (int i = 0; i <= n; i++)
                m.Vertices.Add(i * size / n, j * size / n, 0);
        // Each quad runs counter-clockwise from its lower-left corner: n = 2, j = 0, i = 1 gives
        // 1, 2, 5, 4.
        for (int j = 0; j < n; j++)
            for (int i = 0; i < n; i++)
                m.Faces.AddFace(j * (n + 1) + i, j * (n + 1) + i + 1, (j + 1) * (n + 1) + i + 1, (j + 1) * (n + 1) + i);
        return m;
    }

    public static LineCurve Line(double x0, double y0, double z0, double x1, double y1, double z1)
    {
        return new LineCurve(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1));
    }
}

public class GrasshopperTests
{
    [Fact]
    public void ExtLinkTagsLinesAndPolylines()
    {
        Curve[] curves = { Shapes.Line(0, 0, 0, 1, 0, 0), new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(1, 1, 0), new Point3d(2, 0, 0) }) };
        // Arguments map in order to the keys checked below; the first output list holds the tagged
        // curves, one per input.
        List<object> outs = new ExtLink().Solve(curves, 2.5, 1, true, 7.0, "S1")[0];
        Assert.Equal(2, outs.Count);
        foreach (Curve c in outs)
        {
            Dictionary<string, object> d = c.UserDictionary.ToDictionary(kv => kv.Key, kv => kv.Value);
            Assert.Equal(new object[] { 2.5, 1, true, 7.0, "S1" }, new[] { "ixq_", "ixt_", "ixfdm_", "ixE_", "ixSeed_" }.Select(k => d[k]));
        }
    }

    [Fact]
    public void ExtMeshStoresWarpAndWeftUnderTheirOwnKeysAndFlips()
    {
        Plane warp = new Plane(new Point3d(0, 0, 0), new Vector3d(1, 0, 0));
        Plane weft = new Plane(new Point3d(0, 0, 0), new Vector3d(0, 1, 0));
        // A plane's normal is stored as the direction, so the warp plane with normal (1, 0, 0)
        // yields ixWarp_ with X = 1. The true flag reverses the face, turning 0, 1, 3, 2 into 0,
        // 2, 3, 1.
        Mesh m = (Mesh)new ExtMesh().Solve(Shapes.Grid(1, 1), 3.0, 2.0, 0.5, warp, weft, true, "PVC")[0][0];
        Dictionary<string, object> d = m.UserDictionary.ToDictionary(kv => kv.Key, kv => kv.Value);
        Assert.Equal(1, ((Vector3d)d["ixWarp_"]).X, 9);
        Assert.Equal(1, ((Vector3d)d["ixWeft_"]).Y, 9);
        Assert.Equal(new object[] { 3.0, 2.0, 0.5, "PVC" }, new[] { "ixSx_", "ixSy_", "ixP_", "ixSeed_" }.Select(k => d[k]));
        Assert.Equal(new[] { 0, 2, 3, 1 }, new[] { m.Faces[0].A, m.Faces[0].B, m.Faces[0].C, m.Faces[0].D });

        // Without planes or flip, no direction keys are written and the face keeps B = 1; an empty
        // mesh gives a null output.
        Mesh plain = (Mesh)new ExtMesh().Solve(Shapes.Grid(1, 1))[0][0];
        Assert.DoesNotContain(plain.UserDictionary, kv => kv.Key == "ixWarp_" || kv.Key == "ixWeft_");
        Assert.Equal(1, plain.Faces[0].B);
        Assert.Null(new ExtMesh().Solve(new Mesh())[0]);
    }

    [Fact]
    public void ExtMeshVarStoresPerFaceTensionsAndWeft()
    {
        Plane weft = new Plane(new Point3d(0, 0, 0), new Vector3d(0, 1, 0));
        // The per-face lists are stored under warp_P and weft_P as given, even when shorter than
        // the four faces; ixSx_ still reads 1.0, and only the given weft plane is stored.
        Mesh m = (Mesh)new ExtMeshVar().Solve(Shapes.Grid(2, 2), null, null, null, null, weft, null, "PVC", new List<double> { 4, 5 }, new List<double> { 1 })[0][0];
        Dictionary<string, object> d = m.UserDictionary.ToDictionary(kv => kv.Key, kv => kv.Value);
        Assert.Equal(new List<double> { 4, 5 }, d["warp_P"]);
        Assert.Equal(new List<double> { 1 }, d["weft_P"]);
        Assert.Equal(1.0, d["ixSx_"]);
        Assert.False(d.ContainsKey("ixWarp_"));
        Assert.Equal(1, ((Vector3d)d["ixWeft_"]).Y, 9);
    }

    [Fact]
    public void FilterGeometryKeepsCurvesWithinTheSlab()
    {
        // Against WorldXY, the kept line spans z -0.2 to 0.4, while the others reach z 0.6 and
        // -0.6.
        Curve inside = Shapes.Line(0, 0, -0.2, 3, 1, 0.4), above = Shapes.Line(0, 0, 0.3, 1, 0, 0.6), below = Shapes.Line(0, 0, -0.6, 1, 0, 0);
        List<object> kept = new FilterGeometry().Solve(new[] { inside, above, below }, Plane.WorldXY)[0];
        Assert.Equal(new object[] { inside }, kept);
        // Without a plane the output is null.
        Assert.Null(new FilterGeometry().Solve((object)new[] { inside })[0]);
    }

    [Fact]
    public void SplitCurveMakesEqualParameterPieces()
    {
        // A 10-long line in four equal parameter pieces gives pieces of 10 / 4 = 2.5.
        List<object> pieces = new SplitCurve().Solve(new Curve[] { Shapes.Line(0, 0, 0, 10, 0, 0) }, 4)[0];
        Assert.Equal(new[] { 0, 2.5, 5, 7.5 }, pieces.Select(c => ((LineCurve)c).Line.From.X));
        Assert.Equal(new[] { 2.5, 5, 7.5, 10 }, pieces.Select(c => ((LineCurve)c).Line.To.X));

        PolylineCurve pl = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 2, 0) });
        // With no count, the two-segment polyline halves at its middle vertex (4, 0, 0), each half
        // keeping 2 points; a count of 1 returns the input curve itself.
        PolylineCurve[] halves = new SplitCurve().Solve((object)new Curve[] { pl })[0].Cast<PolylineCurve>().ToArray();
        Assert.Equal(new[] { 2, 2 }, halves.Select(h => h.PointCount));
        Assert.Equal(4, halves[0].Point(1).X);
        Assert.Equal(new object[] { pl }, new SplitCurve().Solve(new Curve[] { pl }, 1)[0]);
    }

    [Fact]
    public void FilterPipeKeepsCurvesWhosePointsLieWithinTheRadius()
    {
        Curve pipe = Shapes.Line(0, 0, 0, 10, 0, 0);
        Curve near = Shapes.Line(1, 0.2, 0, 4, -0.3, 0), far = Shapes.Line(1, 0, 0, 4, 2, 0);
        Curve polyIn = new PolylineCurve(new[] { new Point3d(5, 0, 0.4), new Point3d(6, 0, 0), new Point3d(7, 0.1, 0) });
        Curve polyOut = new PolylineCurve(new[] { new Point3d(5, 0, 0), new Point3d(6, 0, 0.9), new Point3d(7, 0, 0) });
        Curve beyondEnd = Shapes.Line(10.2, 0, 0, 10.6, 0, 0);
        // With no radius given, near (at most 0.3 off the axis) and polyIn (at most 0.4) are kept.
        // far, polyOut (0.9 up at its middle) and beyondEnd, past the pipe's end at x 10, are
        // dropped.
        Assert.Equal(new object[] { near, polyIn }, new rmFilterPipe().Solve(new[] { pipe }, null, new[] { near, far, polyIn, polyOut, beyondEnd })[0]);
        // A curve near two pipes is output once per pipe.
        Assert.Equal(new object[] { near, near }, new rmFilterPipe().Solve(new[] { pipe, Shapes.Line(0, 0.1, 0, 10, 0.1, 0) }, 0.5, new[] { near })[0]);
    }

    [Fact]
    public void MeshEdgeSplitsNakedLoopsAtCornersWithinTheAngles()
    {
        // With default angles, the 2 by 2 grid's boundary splits at its four right-angle corners
        // into four sides of three points, each 2 long end to end.
        List<Polyline> sides = new rmMeshEdge().Solve((object)new[] { Shapes.Grid(2, 2) })[0].Cast<Polyline>().ToList();
        Assert.Equal(4, sides.Count);
        Assert.All(sides, s => Assert.Equal(3, s.Count));
        Assert.All(sides, s => Assert.Equal(2, s[0].DistanceTo(s[2]), 9));

        // Angles 100 to 170 exclude the 90-degree corners, so the loop stays whole: eight boundary
        // vertices plus the repeated start make 9 points.
        Polyline loop = (Polyline)Assert.Single(new rmMeshEdge().Solve(new[] { Shapes.Grid(2, 2) }, 100.0, 170.0)[0]);
        Assert.True(loop.IsClosed);
        Assert.Equal(9, loop.Count);
    }

    [Fact]
    public void MeshEdgeSplitsOpenNakedChains()
    {
        // Three faces on one edge leave it clothed and make open naked chains between its ends.
        Mesh m = new Mesh();
        m.Vertices.AddRange(new[] { new Point3f(0, 0, 0), new Point3f(0, 0, 1), new Point3f(1, 0, 0), new Point3f(0, 1, 0), new Point3f(-1, 0, 0) });
        m.Faces.AddFace(0, 1, 2);
        m.Faces.AddFace(0, 1, 3);
        m.Faces.AddFace(0, 1, 4);
        Polyline[] naked = m.GetNakedEdges();
        Assert.Equal(3, naked.Length);
        Assert.All(naked, p => Assert.False(p.IsClosed));
        // Each chain runs 1, outer vertex, 0. At (1,0,0) the edges towards (0,0,1) and (0,0,0)
        // meet at 45 degrees, inside 40 to 50, so each chain splits into two 2-point pieces.
        List<Polyline> pieces = new rmMeshEdge().Solve(new[] { m }, 40.0, 50.0)[0].Cast<Polyline>().ToList();
        Assert.Equal(6, pieces.Count);
        Assert.All(pieces, p => Assert.Equal(2, p.Count));
    }

    [Fact]
    public void MeshFaceCenterAveragesEachFacesVertices()
    {
        Mesh m = Shapes.Grid(1, 2);
        m.Vertices.Add(3, 0, 0);
        // The added triangle 1, 4, 3 has corners (2,0), (3,0) and (2,2), so its centre is (7/3,
        // 2/3); the grid's single face centres at (1, 1).
        m.Faces.AddFace(1, 4, 3);
        Point3d[] centres = new rmMeshFaceCenter().Solve((object)new[] { m })[0].Cast<Point3d>().ToArray();
        Assert.Equal(new Point3d(1, 1, 0), centres[0]);
        Assert.Equal(7 / 3.0, centres[1].X, 6);
        Assert.Equal(2 / 3.0, centres[1].Y, 6);
    }
}
