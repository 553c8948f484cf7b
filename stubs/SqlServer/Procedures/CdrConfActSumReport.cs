// Stand-in for SQL Server: procedure lcsCDR.dbo.CdrConfActSumReport — conference activity on one pool, one row per
// whole interval of @Interval minutes from @StartTime to @EndTime, computed from the conference legs in SessionDetails.
namespace SqlServerStandIn;

public sealed class CdrConfActSumReport : StoredProcedure
{
    public override string Name => "CdrConfActSumReport";
    public override ProcedureParameter[] Parameters { get; } =
    {
        new("@StartTime", SqlType.DateTime), new("@EndTime", SqlType.DateTime), new("@PoolFqdn", SqlType.NVarChar(256)),
        new("@Interval", SqlType.Int, true, 60), new("@P5", SqlType.Int, true, 0),
    };

    public override IEnumerable<ResultSet> Run(ProcedureContext context, object[] args)
    {
        var set = new ResultSet(new Column("IntervalStart", SqlType.DateTime), new Column("Conferences", SqlType.Int),
            new Column("AVConferences", SqlType.Int), new Column("IMLegs", SqlType.BigInt), new Column("ConferenceMinutes", SqlType.BigInt),
            new Column("UserMinutes", SqlType.BigInt), new Column("Participants", SqlType.BigInt), new Column("Organizers", SqlType.Int));
        if (args[0] is DateTime start && args[1] is DateTime end)
        {
            static DateTime? T(object v) => v == null ? null : Dates.Parse((string)v).DateTime;
            // datediff as T-SQL counts it: unit boundaries crossed.
            static long Diff(DateTime a, DateTime b, long unit) => b.Ticks / unit - a.Ticks / unit;
            var legs = context.Query("SELECT s.SessionIdTime, s.InviteTime, s.SessionEndTime, s.User1Id, s.MediaTypes, s.ConferenceUri " +
                    "FROM lcscdr.SessionDetails s JOIN lcscdr.Pools p ON p.PoolId = s.PoolId WHERE p.PoolFQDN = @p0 " +
                    "AND s.ConferenceUri IS NOT NULL AND s.SessionIdTime >= @p1 AND s.SessionIdTime < @p2 ORDER BY s.SessionIdTime",
                    args[2], start, end)
                .Select(r => (Time: T(r[0]).Value, Invite: T(r[1]).Value, End: T(r[2]), User: (long)r[3], Media: (long)r[4], Uri: ((string)r[5]).ToLowerInvariant()))
                .ToList();
            var step = TimeSpan.FromMinutes(Math.Max(1, (int)args[3]));
            for (DateTime t = start; t + step <= end; t += step)
            {
                var inBucket = legs.Where(l => l.Time >= t && l.Time < t + step).ToList();
                var confs = inBucket.GroupBy(l => l.Uri).ToList();
                set.Add(t, confs.Count, confs.Count(c => c.Any(l => (l.Media & 48) != 0)), inBucket.Count(l => (l.Media & 1) != 0),
                    confs.Where(c => c.Any(l => l.End != null)).Sum(c => Diff(c.Min(l => l.Time), c.Max(l => l.End).Value, TimeSpan.TicksPerMinute)),
                    inBucket.Where(l => l.End != null).Sum(l => Diff(l.Invite, l.End.Value, TimeSpan.TicksPerSecond)) / 60,
                    inBucket.Select(l => l.User).Distinct().Count(), confs.Select(c => c.First().User).Distinct().Count());
            }
        }
        yield return set;
    }
}
