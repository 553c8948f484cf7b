// Stand-in for SQL Server: procedure lcsCDR.dbo.GetJoinLauncherDiagnosticSummary — web app join launcher requests
// between @StartTime and @EndTime, counted per diagnostic (0 = joined).
namespace SqlServerStandIn;

public sealed class GetJoinLauncherDiagnosticSummary : StoredProcedure
{
    public override string Name => "GetJoinLauncherDiagnosticSummary";
    public override ProcedureParameter[] Parameters { get; } = { new("@StartTime", SqlType.DateTime), new("@EndTime", SqlType.DateTime) };

    public override IEnumerable<ResultSet> Run(ProcedureContext context, object[] args)
    {
        var set = new ResultSet(new Column("DiagnosticId", SqlType.Int), new Column("Description", SqlType.NVarChar(256)), new Column("Count", SqlType.Int));
        foreach (var row in context.Query("SELECT DiagnosticId, Description, count(*) FROM lcscdr.JoinLauncherEvents " +
                                          "WHERE EventTime >= @p0 AND EventTime < @p1 GROUP BY DiagnosticId, Description ORDER BY DiagnosticId", args[0], args[1]))
            set.Add(row);
        yield return set;
    }
}
