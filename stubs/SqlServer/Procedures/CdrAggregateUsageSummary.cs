// Stand-in for SQL Server: procedure lcsCDR.dbo.CdrAggregateUsageSummary — usage totals of the sessions that began in
// [@StartTime, @EndTime): peer-to-peer sessions (ConferenceUri NULL) by media and their minutes, then conferences
// (distinct ConferenceUri) by the media of their legs and their minutes. One row, every count bigint.
namespace SqlServerStandIn;

public sealed class CdrAggregateUsageSummary : StoredProcedure
{
    public override string Name => "CdrAggregateUsageSummary";
    public override ProcedureParameter[] Parameters { get; } =
        { new("@StartTime", SqlType.DateTime), new("@EndTime", SqlType.DateTime), new("@P3", SqlType.Int, true, 10) };

    // Seconds of a session as datediff(second, InviteTime, SessionEndTime) counts them, when the media bit is set.
    static string Seconds(string bit) =>
        $"coalesce(sum(CASE WHEN MediaTypes & {bit} <> 0 THEN strftime('%s', SessionEndTime) - strftime('%s', InviteTime) END), 0) / 60";

    public override IEnumerable<ResultSet> Run(ProcedureContext context, object[] args)
    {
        var set = new ResultSet(new Column("StartTime", SqlType.DateTime), new Column("EndTime", SqlType.DateTime),
            new Column("Sessions", SqlType.BigInt), new Column("IMSessions", SqlType.BigInt), new Column("AudioSessions", SqlType.BigInt),
            new Column("AppSharingSessions", SqlType.BigInt), new Column("VideoSessions", SqlType.BigInt),
            new Column("AudioMinutes", SqlType.BigInt), new Column("VideoMinutes", SqlType.BigInt),
            new Column("Conferences", SqlType.BigInt), new Column("IMConferences", SqlType.BigInt), new Column("AVConferences", SqlType.BigInt),
            new Column("AppSharingConferences", SqlType.BigInt), new Column("ConferenceVideoMinutes", SqlType.BigInt),
            new Column("ConferenceAudioMinutes", SqlType.BigInt));
        string sessions = "FROM lcscdr.SessionDetails WHERE SessionIdTime >= @p0 AND SessionIdTime < @p1 AND ConferenceUri IS ";
        var p2p = context.Query("SELECT count(*), coalesce(sum(MediaTypes & 1 <> 0), 0), coalesce(sum(MediaTypes & 16 <> 0), 0), " +
            $"coalesce(sum(MediaTypes & 8 <> 0), 0), coalesce(sum(MediaTypes & 32 <> 0), 0), {Seconds("16")}, {Seconds("32")} " + sessions + "NULL",
            args[0], args[1])[0];
        var conf = context.Query("SELECT count(DISTINCT ConferenceUri), count(DISTINCT CASE WHEN MediaTypes & 1 <> 0 THEN ConferenceUri END), " +
            "count(DISTINCT CASE WHEN MediaTypes & 48 <> 0 THEN ConferenceUri END), count(DISTINCT CASE WHEN MediaTypes & 8 <> 0 THEN ConferenceUri END), " +
            $"{Seconds("32")}, {Seconds("16")} " + sessions + "NOT NULL", args[0], args[1])[0];
        set.Add(new[] { args[0], args[1] }.Concat(p2p).Concat(conf).ToArray());
        yield return set;
    }
}
