// Stand-in for SQL Server: procedure lcsCDR.dbo.CdrRegistrationSummary — registrations on one pool, one row per
// interval of @IntervalHours hours from @StartTime to @EndTime: all, distinct users, internal, external.
namespace SqlServerStandIn;

public sealed class CdrRegistrationSummary : StoredProcedure
{
    public override string Name => "CdrRegistrationSummary";
    public override ProcedureParameter[] Parameters { get; } =
    {
        new("@StartTime", SqlType.DateTime), new("@EndTime", SqlType.DateTime), new("@PoolFqdn", SqlType.NVarChar(256)),
        new("@IntervalHours", SqlType.Int, true, 1), new("@P5", SqlType.Int, true, 0),
    };

    public override IEnumerable<ResultSet> Run(ProcedureContext context, object[] args)
    {
        var set = new ResultSet(new Column("IntervalStart", SqlType.DateTime), new Column("Registrations", SqlType.Int),
            new Column("Users", SqlType.Int), new Column("Internal", SqlType.Int), new Column("External", SqlType.Int));
        if (args[0] is DateTime start && args[1] is DateTime end)
        {
            var regs = context.Query("SELECT r.RegisterTime, r.UserId, r.IsInternal FROM lcscdr.Registration r " +
                    "JOIN lcscdr.Pools p ON p.PoolId = r.PoolId WHERE p.PoolFQDN = @p0 AND r.RegisterTime >= @p1 AND r.RegisterTime < @p2",
                    args[2], start, end)
                .Select(r => (Time: Dates.Parse((string)r[0]).DateTime, User: (long)r[1], Internal: (long)r[2] != 0)).ToList();
            var step = TimeSpan.FromHours(Math.Max(1, (int)args[3]));
            for (DateTime t = start; t < end; t += step)
            {
                var inBucket = regs.Where(r => r.Time >= t && r.Time < t + step).ToList();
                set.Add(t, inBucket.Count, inBucket.Select(r => r.User).Distinct().Count(), inBucket.Count(r => r.Internal), inBucket.Count(r => !r.Internal));
            }
        }
        yield return set;
    }
}
