/*
 * Checks the database components against tab-separated text files written by Db, which also points
 * the IXCUBE_DB environment variable at the new file so that components built afterwards are
 * expected to read it.
 */
using System;
using System.IO;
using rmSolve;
using Xunit;

public class IxCubeTests
{
    static string Db(params string[] lines)
    {
        string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        File.WriteAllLines(db, lines);
        // The variable is process-wide, so only the latest Db call counts.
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
        // With false the file must come back unchanged; the default call keeps only the seed
        // lines, in their order.
        new rmFortenReset().Solve(false);
        Assert.Equal(model, File.ReadAllLines(db));
        new rmFortenReset().Solve();
        Assert.Equal(new[] { "seed\tPVC", "seed\tSteel" }, File.ReadAllLines(db));
    }
}
