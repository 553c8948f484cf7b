// Stand-in for SQL Server: procedure lcsCDR.dbo.GetJoinLauncherSummary — meeting join requests through the web app
// join launcher between @StartTime and @EndTime, per client: requests and successful joins (DiagnosticId 0).
namespace SqlServerStandIn;

public sealed class GetJoinLauncherSummary : StoredProcedure
{
    public override string Name => "GetJoinLauncherSummary";
    public override ProcedureParameter[] Parameters { get; } = { new("@StartTime", SqlType.DateTime), new("@EndTime", SqlType.DateTime) };

    public override IEnumerable<ResultSet> Run(ProcedureContext context, object[] args)
    {
        var set = new ResultSet(new Column("Client", SqlType.NVarChar(128)), new Column("Requests", SqlType.Int), new Column("Joins", SqlType.Int));
        foreach (var row in context.Query("SELECT Client, count(*), sum(DiagnosticId = 0) FROM lcscdr.JoinLauncherEvents " +
                                          "WHERE EventTime >= @p0 AND EventTime < @p1 GROUP BY Client ORDER BY Client", args[0], args[1]))
            set.Add(row);
        yield return set;
    }
}
