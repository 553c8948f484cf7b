// Stand-in for SQL Server: procedure lcsCDR.dbo.P2PFailureSummary — outcomes of the peer-to-peer sessions
// (ConferenceUri NULL) of one pool that began in [@StartTime, @EndTime): one row per media id (n for MediaTypes bit
// 2^(n-1): 1 IM, 4 application sharing, 5 audio, 6 video, ...) and error category (0 success = 200; 1 expected failure =
// 408, 480, 486, 487, 603; 2 unexpected failure = any other code), with the media's session and failed-session counts,
// the category's response codes and the category's session count.
namespace SqlServerStandIn;

public sealed class P2PFailureSummary : StoredProcedure
{
    public override string Name => "P2PFailureSummary";
    public override ProcedureParameter[] Parameters { get; } =
        { new("@StartTime", SqlType.DateTime), new("@EndTime", SqlType.DateTime), new("@PoolFqdn", SqlType.NVarChar(256)) };

    public override IEnumerable<ResultSet> Run(ProcedureContext context, object[] args)
    {
        var set = new ResultSet(new Column("SessionCount", SqlType.Int), new Column("FailedCount", SqlType.Int),
            new Column("MediaId", SqlType.TinyInt), new Column("ErrorCategory", SqlType.Int),
            new Column("ResponseCodes", SqlType.NVarChar(256)), new Column("Count", SqlType.Int));
        const string sessions = "WITH m(Id) AS (SELECT 1 UNION ALL SELECT Id + 1 FROM m WHERE Id < 7), " +
            "s AS (SELECT m.Id AS MediaId, ResponseCode, CASE WHEN ResponseCode = 200 THEN 0 WHEN ResponseCode IN (408, 480, 486, 487, 603) THEN 1 ELSE 2 END AS Category " +
            "FROM lcscdr.SessionDetails d JOIN lcscdr.Pools p ON p.PoolId = d.PoolId JOIN m ON d.MediaTypes & (1 << (m.Id - 1)) <> 0 " +
            "WHERE d.SessionIdTime >= @p0 AND d.SessionIdTime < @p1 AND p.PoolFQDN = @p2 AND d.ConferenceUri IS NULL) " +
            "SELECT (SELECT count(*) FROM s a WHERE a.MediaId = s.MediaId), (SELECT count(*) FROM s a WHERE a.MediaId = s.MediaId AND a.Category > 0), " +
            "MediaId, Category, group_concat(DISTINCT ResponseCode), count(*) FROM s GROUP BY MediaId, Category ORDER BY MediaId, Category";
        foreach (var row in context.Query(sessions, args[0], args[1], args[2])) set.Add(row);
        yield return set;
    }
}
