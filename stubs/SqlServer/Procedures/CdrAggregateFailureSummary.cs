// Stand-in for SQL Server: procedure lcsCDR.dbo.CdrAggregateFailureSummary — for the sessions that began in
// [@StartTime, @EndTime), pairs of (all, failed) counts: peer-to-peer sessions (ConferenceUri NULL) in all, IM, audio
// and application sharing, then conferences (distinct ConferenceUri; failed when one of its legs failed) in all, IM,
// audio/video and application sharing. Failed means ResponseCode <> 200. One row, every count bigint.
namespace SqlServerStandIn;

public sealed class CdrAggregateFailureSummary : StoredProcedure
{
    public override string Name => "CdrAggregateFailureSummary";
    public override ProcedureParameter[] Parameters { get; } =
        { new("@StartTime", SqlType.DateTime), new("@EndTime", SqlType.DateTime), new("@P3", SqlType.Int, true, 10) };

    // (column name, condition on a leg's media bits)
    static readonly (string Name, string Media)[] Sessions =
        { ("Sessions", "1"), ("IMSessions", "MediaTypes & 1"), ("AudioSessions", "MediaTypes & 16"), ("AppSharingSessions", "MediaTypes & 8") };
    static readonly (string Name, string Media)[] Conferences =
        { ("Conferences", "1"), ("IMConferences", "MediaTypes & 1"), ("AVConferences", "MediaTypes & 48"), ("AppSharingConferences", "MediaTypes & 8") };

    public override IEnumerable<ResultSet> Run(ProcedureContext context, object[] args)
    {
        var set = new ResultSet(new Column("StartTime", SqlType.DateTime), new Column("EndTime", SqlType.DateTime));
        var sql = new List<string>();
        foreach (var (_, media) in Sessions)
            foreach (string failed in new[] { "", " AND ResponseCode <> 200" })
                sql.Add($"coalesce(sum(ConferenceUri IS NULL AND {media} <> 0{failed}), 0)");
        foreach (var (_, media) in Conferences)
            foreach (string failed in new[] { "", " AND ResponseCode <> 200" })
                sql.Add($"count(DISTINCT CASE WHEN {media} <> 0{failed} THEN ConferenceUri END)");
        foreach (var (name, _) in Sessions.Concat(Conferences))
            set.Columns.AddRange(new[] { new Column(name, SqlType.BigInt), new Column("Failed" + name, SqlType.BigInt) });
        var row = context.Query($"SELECT {string.Join(", ", sql)} FROM lcscdr.SessionDetails WHERE SessionIdTime >= @p0 AND SessionIdTime < @p1",
            args[0], args[1])[0];
        set.Add(new[] { args[0], args[1] }.Concat(row).ToArray());
        yield return set;
    }
}
