using System;
using System.IO;
using System.Linq;
using ixcube_4_10Lib;
using rmSolve;
using Xunit;

public class IxCubeTests
{
    static string Db(params string[] lines)
    {
        string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        File.WriteAllLines(db, lines);
        Environment.SetEnvironmentVariable("IXCUBE_DB", db);
        return db;
    }

    static readonly string[] model = { "seed\tPVC", "group\t1\t0\tGH_Curves", "node\t2\t1\t0\t0\t0\t0", "node\t3\t1\t1\t0\t0\t0", "elem\t4\t1\tlink\t2\t3", "prop\t4\tpretension\tdouble\t5", "seed\tSteel" };

    [Fact]
    public void IxCubeDBListsTheSeedsOfTheDatabase()
    {
        Db(model);
        Assert.Equal(new object[] { "PVC", "Steel" }, new rmIxFortenDB().Solve()[0]);
        Db();
        Assert.Empty(new rmIxFortenDB().Solve()[0]);
        Db("node\tnot a number");
        rmIxFortenDB broken = new rmIxFortenDB();
        Assert.Null(broken.Solve()[0]);
        Assert.Single(broken.RuntimeMessages(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void ResetClearsGroupsNodesAndElementsAndKeepsSeedsOnlyWhenAsked()
    {
        string db = Db(model);
        new rmFortenReset().Solve(false);
        Assert.Equal(model, File.ReadAllLines(db));
        new rmFortenReset().Solve();
        Assert.Equal(new[] { "seed\tPVC", "seed\tSteel" }, File.ReadAllLines(db));
    }

    [Fact]
    public void GroupWritesAreKeptAndWrittenAtTheEndOfTheOuterTransaction()
    {
        string db = Db("seed\tPVC");
        ixFortenComModel mdl = new ixFortenComModel();
        mdl.TransactionBegin();
        ixFortenGroup grp = mdl.addGroup("GH_Tenso_0");
        grp.TransactionBegin();
        ixFortenGroup mesh = grp.addOrGetMeshGroup("Mesh");
        int[] ids = Enumerable.Range(0, 4).Select(i => mesh.makeNode(i, 0.5, 0, 7).ID()).ToArray();
        Assert.Equal(4, ids.Distinct().Count());
        mesh.makeQuad(ids[0], ids[1], ids[2], ids[3]).setProperty("urm_pre_stress", new[] { 5.0, 1.0 });
        mesh.makeTriangle(ids[0], ids[1], ids[2]).setProperty("urm_pressure", 0.25);
        grp.addOrGetMeshGroup("Mesh").makeLink(ids[0], ids[3]).setProperty("seed", "PVC");
        grp.TransactionEnd();
        Assert.Equal(new[] { "seed\tPVC" }, File.ReadAllLines(db));
        mdl.TransactionEnd();

        string[][] records = File.ReadAllLines(db).Select(l => l.Split('\t')).ToArray();
        Assert.Equal(new[] { "GH_Tenso_0", "Mesh" }, records.Where(r => r[0] == "group").Select(r => r[3]));
        Assert.Equal(new[] { "3", "0.5", "0", "7" }, records.Single(r => r[0] == "node" && r[1] == ids[3].ToString()).Skip(3));
        Assert.Equal(new[] { "quad", "triangle", "link" }, records.Where(r => r[0] == "elem").Select(r => r[3]));
        Assert.Equal(new[] { "urm_pre_stress doubles 5 1", "urm_pressure double 0.25", "seed string PVC" },
            records.Where(r => r[0] == "prop").Select(r => string.Join(" ", r.Skip(2))));
        Assert.True(new ixFortenComModel().addGroup("next").makeNode(0, 0, 0, 0).ID() > ids.Max());
    }
}
