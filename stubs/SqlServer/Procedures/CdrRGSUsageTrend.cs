// Stand-in for SQL Server: procedure lcsCDR.dbo.CdrRGSUsageTrend — the Response Group calls of [@StartTime, @EndTime),
// hour by hour (UTC): received, offered to no agent, answered, abandoned, agent offers answered and missed, average
// duration in seconds, and calls answered or abandoned after an agent had missed them. Read by RP_RGSUsage_Trend and
// RP_RGSUsage_Trend_Range; both pass '', 1, 1 for the last three parameters, which are not used here.
namespace SqlServerStandIn;

public sealed class CdrRGSUsageTrend : StoredProcedure
{
    public override string Name => "CdrRGSUsageTrend";
    public override ProcedureParameter[] Parameters { get; } =
    {
        new("@StartTime", SqlType.DateTime), new("@EndTime", SqlType.DateTime),
        new("@P3", SqlType.NVarChar(256)), new("@P4", SqlType.Int), new("@P5", SqlType.Int),
    };

    public override IEnumerable<ResultSet> Run(ProcedureContext context, object[] args)
    {
        DateTime start = (DateTime)args[0], end = (DateTime)args[1];
        var set = new ResultSet(new Column("Hour", SqlType.DateTime), new Column("Received", SqlType.Int),
            new Column("NotOffered", SqlType.Int), new Column("Answered", SqlType.Int), new Column("Abandoned", SqlType.Int),
            new Column("OffersAnswered", SqlType.Int), new Column("OffersMissed", SqlType.Int), new Column("AvgDuration", SqlType.BigInt),
            new Column("AnsweredAfterMiss", SqlType.Int), new Column("AbandonedAfterMiss", SqlType.Int));
        // One row per call: start, duration in seconds, agents offered to, agents who answered.
        var calls = context.Query(
            "SELECT c.SessionIdTime, CAST(round((julianday(c.EndTime) - julianday(c.SessionIdTime)) * 86400) AS integer), " +
            "count(a.SessionIdSeq), count(a.ResponseTime) " +
            "FROM lcscdr.VoipDetailsView c LEFT JOIN lcscdr.VoipDetailsView a ON a.CorrelationId = c.CorrelationId AND a.FromUri = c.ToUri " +
            "WHERE c.ToClientCategory = 'RGS' AND c.SessionIdTime >= @p0 AND c.SessionIdTime < @p1 " +
            "GROUP BY c.SessionIdTime, c.SessionIdSeq", start, end)
            .Select(r => (Time: Dates.Parse((string)r[0]).DateTime, Seconds: (long?)r[1], Offers: (long)r[2], Answers: (long)r[3])).ToList();
        for (DateTime hour = start.Date.AddHours(start.Hour); hour < end; hour = hour.AddHours(1))
        {
            var c = calls.Where(x => x.Time >= hour && x.Time < hour.AddHours(1)).ToList();
            var timed = c.Where(x => x.Seconds.HasValue).ToList();
            set.Add(hour, c.Count, c.Count(x => x.Offers == 0), c.Count(x => x.Answers > 0), c.Count(x => x.Answers == 0),
                c.Sum(x => x.Answers), c.Sum(x => x.Offers - x.Answers), timed.Count == 0 ? (object)null : timed.Sum(x => x.Seconds.Value) / timed.Count,
                c.Count(x => x.Answers > 0 && x.Offers > x.Answers), c.Count(x => x.Answers == 0 && x.Offers > 0));
        }
        yield return set;
    }
}
