// Stand-in for SQL Server: procedure lcsCDR.dbo.CdrRGSCallList — the Response Group calls started in [@StartTime, @EndTime),
// optionally of one workflow (@GroupUri, without 'sip:'), one row per agent the call was offered to, and one row with no
// agent for a call offered to none. Read by Wallboard1 (4 arguments; its fourth, 1, is not used here) and
// RP_RGS_MissedCalls_Range (2 arguments).
namespace SqlServerStandIn;

public sealed class CdrRGSCallList : StoredProcedure
{
    public override string Name => "CdrRGSCallList";
    public override ProcedureParameter[] Parameters { get; } =
    {
        new("@StartTime", SqlType.DateTime), new("@EndTime", SqlType.DateTime),
        new("@GroupUri", SqlType.NVarChar(256), true, null), new("@P4", SqlType.Int, true, 1),
    };

    public override IEnumerable<ResultSet> Run(ProcedureContext context, object[] args)
    {
        // NotAnswered is NULL on the leg that answered; Answered is 1 there and 0 elsewhere.
        var set = new ResultSet(new Column("CallId", SqlType.NVarChar(36)), new Column("CallSeq", SqlType.Int),
            new Column("NotAnswered", SqlType.Int), new Column("Caller", SqlType.NVarChar(450)),
            new Column("WorkflowUri", SqlType.NVarChar(450)), new Column("AgentUri", SqlType.NVarChar(450)),
            new Column("AgentSeq", SqlType.Int), new Column("Answered", SqlType.Int), new Column("OfferTime", SqlType.DateTime),
            new Column("StartTime", SqlType.DateTime), new Column("OfferEndTime", SqlType.DateTime),
            new Column("AnswerTime", SqlType.DateTime), new Column("EndTime", SqlType.DateTime));
        foreach (var r in context.Query(
            "SELECT c.CorrelationId, c.SessionIdSeq, CASE WHEN a.ResponseTime IS NULL THEN 1 END, coalesce(c.FromPhone, c.FromUri), " +
            "c.ToUri, a.ToUri, a.SessionIdSeq, a.ResponseTime IS NOT NULL, a.SessionIdTime, c.SessionIdTime, a.EndTime, a.ResponseTime, c.EndTime " +
            "FROM lcscdr.VoipDetailsView c LEFT JOIN lcscdr.VoipDetailsView a ON a.CorrelationId = c.CorrelationId AND a.FromUri = c.ToUri " +
            "WHERE c.ToClientCategory = 'RGS' AND c.SessionIdTime >= @p0 AND c.SessionIdTime < @p1 AND (@p2 IS NULL OR c.ToUri = @p2) " +
            "ORDER BY c.SessionIdTime, a.SessionIdTime", args[0], args[1], args[2]))
            set.Add(r);
        yield return set;
    }
}
