// Stand-in for SQL Server: translates parsed T-SQL (ScriptDom) into SQLite SQL and infers each result column's T-SQL type.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

/// <summary>What one T-SQL statement becomes.</summary>
public abstract record Plan;
/// <summary>A SELECT (into a temp table when IntoTemp is set), as SQLite SQL with the T-SQL types of its columns.</summary>
public sealed record QueryPlan(string Sql, List<Column> Columns, string IntoTemp) : Plan;
public sealed record DropPlan(List<string> Tables) : Plan;
/// <summary>exec Name args: each argument is a literal value or a parameter's value.</summary>
public sealed record ExecPlan(string Name, List<object> Args) : Plan;

public sealed class Translator
{
    /// <summary>One table source of a FROM clause: its alias and columns.</summary>
    sealed record Source(string Alias, List<Column> Columns);

    sealed class Scope
    {
        public readonly List<Source> Sources = new();
        public Scope Parent;
    }

    readonly SqliteConnection db;
    readonly string catalog;
    readonly IReadOnlyDictionary<string, (object Value, SqlType Type)> parameters;

    /// <param name="parameters">keyed by lower-case name without '@'</param>
    public Translator(SqliteConnection db, string catalog, IReadOnlyDictionary<string, (object Value, SqlType Type)> parameters)
    {
        this.db = db; this.catalog = catalog; this.parameters = parameters;
    }

    /// <summary>Parses a batch into statements; a syntax error becomes SQL Server's error 102.</summary>
    public static IList<TSqlStatement> Parse(string text)
    {
        var parser = new TSql170Parser(true);
        var fragment = parser.Parse(new StringReader(text), out IList<ParseError> errors);
        // Every parse error becomes error 102 with ScriptDom's message for the first error. SQL
        // Server uses other numbers for some syntax errors, such as 156 for incorrect syntax near
        // a keyword.
        if (errors.Count > 0)
            throw new SqlError(102, errors[0].Message, 15);
        return ((TSqlScript)fragment).Batches.SelectMany(b => b.Statements).ToList();
    }

    public Plan Translate(TSqlStatement statement)
    {
        switch (statement)
        {
            case SelectStatement select:
                // A statement with a common table expression is refused here, although SQL Server
                // runs it.
                if (select.ComputeClauses.Count > 0 || select.WithCtesAndXmlNamespaces != null) throw Unsupported(statement);
                var (sql, columns) = Query(select.QueryExpression, null);
                string into = null;
                if (select.Into != null)
                {
                    into = select.Into.BaseIdentifier.Value;
                    // SQL Server can also create a permanent table with SELECT INTO. Here only a
                    // name starting with '#' is accepted.
                    if (!into.StartsWith('#')) throw new SqlError(40000, "SELECT INTO is supported for temp tables (#name) only.");
                }
                return new QueryPlan(sql, columns, into);
            case DropTableStatement drop:
                return new DropPlan(drop.Objects.Select(o => o.BaseIdentifier.Value).ToList());
            case ExecuteStatement exec when exec.ExecuteSpecification.ExecutableEntity is ExecutableProcedureReference proc
                                            && proc.ProcedureReference?.ProcedureReference != null:
                var args = new List<object>();
                foreach (var p in proc.Parameters)
                {
                    // Named arguments (@p = value) and OUTPUT arguments are refused here, though
                    // SQL Server accepts both.
                    if (p.Variable != null || p.IsOutput) throw new SqlError(40000, "Only positional procedure arguments are supported.");
                    args.Add(ArgumentValue(p.ParameterValue));
                }
                return new ExecPlan(proc.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value, args);
            default:
                throw Unsupported(statement);
        }
    }

    static SqlError Unsupported(TSqlFragment f) =>
        new(40000, $"The stand-in SQL Server does not support {f.GetType().Name} (near line {f.StartLine}).");

    object ArgumentValue(ScalarExpression e) => e switch
    {
        VariableReference v => Parameter(v.Name).Value,
        IntegerLiteral i => long.Parse(i.Value, CultureInfo.InvariantCulture) is long l && l is >= int.MinValue and <= int.MaxValue ? (int)l : l,
        NumericLiteral n => decimal.Parse(n.Value, CultureInfo.InvariantCulture),
        StringLiteral s => s.Value,
        NullLiteral => null,
        UnaryExpression { UnaryExpressionType: UnaryExpressionType.Negative } u => ArgumentValue(u.Expression) switch
        {
            int i => -i, long l => -l, decimal d => -d, _ => throw Unsupported(u),
        },
        ParenthesisExpression p => ArgumentValue(p.Expression),
        _ => throw Unsupported(e),
    };

    (object Value, SqlType Type) Parameter(string name)
    {
        string key = name.TrimStart('@').ToLowerInvariant();
        if (!parameters.TryGetValue(key, out var p)) throw new SqlError(137, $"Must declare the scalar variable \"{name}\".", 15);
        return p;
    }

    static string Quote(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";
    static string Literal(string text) => "'" + text.Replace("'", "''") + "'";

    // ---- queries ----

    (string Sql, List<Column> Columns) Query(QueryExpression q, Scope parent)
    {
        switch (q)
        {
            case QuerySpecification spec:
                return Specification(spec, parent);
            case QueryParenthesisExpression paren:
            {
                var (sql, cols) = Query(paren.QueryExpression, parent);
                if (paren.OrderByClause == null) return (sql, cols);
                return ($"SELECT * FROM ({sql}){OrderBy(paren.OrderByClause, ResultScope(cols, parent))}", cols);
            }
            case BinaryQueryExpression binary:
            {
                var (left, lcols) = Query(binary.FirstQueryExpression, parent);
                var (right, rcols) = Query(binary.SecondQueryExpression, parent);
                if (lcols.Count != rcols.Count)
                    throw new SqlError(205, "All queries combined using a UNION, INTERSECT or EXCEPT operator must have an equal number of expressions in their target lists.");
                string op = binary.BinaryQueryExpressionType switch
                {
                    BinaryQueryExpressionType.Union => binary.All ? "UNION ALL" : "UNION",
                    BinaryQueryExpressionType.Except => "EXCEPT",
                    _ => "INTERSECT",
                };
                var cols = lcols.Select((c, i) => c with { Type = SqlType.Higher(c.Type, rcols[i].Type) }).ToList();
                string sql = $"{Member(binary.FirstQueryExpression, left)} {op} {Member(binary.SecondQueryExpression, right)}";
                if (binary.OrderByClause != null) sql += OrderBy(binary.OrderByClause, ResultScope(cols, parent));
                return (sql, cols);
            }
            default:
                throw Unsupported(q);
        }
    }

    /// <summary>SQLite allows neither ORDER BY/LIMIT nor parentheses on the members of a compound SELECT.</summary>
    static string Member(QueryExpression q, string sql) =>
        q is QuerySpecification { TopRowFilter: null, OrderByClause: null } ? sql : $"SELECT * FROM ({sql})";

    static Scope ResultScope(List<Column> cols, Scope parent)
    {
        var scope = new Scope { Parent = parent };
        scope.Sources.Add(new Source(null, cols));
        return scope;
    }

    (string Sql, List<Column> Columns) Specification(QuerySpecification spec, Scope parent)
    {
        var scope = new Scope { Parent = parent };
        var sb = new StringBuilder("SELECT ");
        string from = spec.FromClause == null ? null : string.Join(", ", spec.FromClause.TableReferences.Select(t => TableSource(t, scope)));
        if (spec.UniqueRowFilter == UniqueRowFilter.Distinct) sb.Append("DISTINCT ");

        var columns = new List<Column>();
        var items = new List<string>();
        foreach (var element in spec.SelectElements)
        {
            switch (element)
            {
                case SelectStarExpression star:
                {
                    string qualifier = star.Qualifier?.Identifiers.Last().Value;
                    var sources = scope.Sources.Where(s => qualifier == null || string.Equals(s.Alias, qualifier, StringComparison.OrdinalIgnoreCase)).ToList();
                    if (sources.Count == 0) throw new SqlError(107, $"The column prefix '{qualifier}' does not match with a table name or alias name used in the query.");
                    foreach (var source in sources)
                        foreach (var c in source.Columns)
                        {
                            items.Add($"{Quote(source.Alias)}.{Quote(c.Name)} AS {Quote(c.Name)}");
                            columns.Add(c);
                        }
                    break;
                }
                case SelectScalarExpression scalar:
                {
                    var (sql, type) = Expr(scalar.Expression, scope);
                    string name = scalar.ColumnName?.Value
                                  ?? (scalar.Expression is ColumnReferenceExpression cr && cr.ColumnType == ColumnType.Regular
                                      ? cr.MultiPartIdentifier.Identifiers.Last().Value : "");
                    items.Add($"{sql} AS {Quote(name.Length > 0 ? name : "_c" + (columns.Count + 1))}");
                    columns.Add(new Column(name, type));
                    break;
                }
                default:
                    throw Unsupported(element);
            }
        }
        sb.Append(string.Join(", ", items));
        if (from != null) sb.Append(" FROM ").Append(from);
        if (spec.WhereClause != null) sb.Append(" WHERE ").Append(Bool(spec.WhereClause.SearchCondition, scope));
        // A select-list column left out of GROUP BY passes through to SQLite, which allows it. SQL
        // Server raises error 8120 for it.
        if (spec.GroupByClause != null)
        {
            var groups = spec.GroupByClause.GroupingSpecifications.Select(g => g is ExpressionGroupingSpecification eg
                ? Expr(eg.Expression, scope).Sql : throw Unsupported(g));
            sb.Append(" GROUP BY ").Append(string.Join(", ", groups));
        }
        if (spec.HavingClause != null) sb.Append(" HAVING ").Append(Bool(spec.HavingClause.SearchCondition, scope));
        // An ORDER BY in a derived table or subquery without TOP is passed on here, where SQL
        // Server raises error 1033.
        if (spec.OrderByClause != null) sb.Append(OrderBy(spec.OrderByClause, scope));
        // WITH TIES is ignored. TOP 3 WITH TIES gives exactly three rows here, while SQL Server
        // also returns the rows tied with the third.
        if (spec.TopRowFilter != null)
        {
            if (spec.TopRowFilter.Percent) throw Unsupported(spec.TopRowFilter);
            sb.Append(" LIMIT ").Append(Expr(spec.TopRowFilter.Expression, scope).Sql);
        }
        return (sb.ToString(), columns);
    }

    string OrderBy(OrderByClause order, Scope scope) =>
        " ORDER BY " + string.Join(", ", order.OrderByElements.Select(e =>
            Expr(e.Expression, scope).Sql + (e.SortOrder == SortOrder.Descending ? " DESC" : "")));

    string TableSource(TableReference t, Scope scope)
    {
        switch (t)
        {
            case NamedTableReference named:
            {
                var name = named.SchemaObject;
                string table = name.BaseIdentifier.Value;
                string alias = named.Alias?.Value ?? table;
                if (name.SchemaIdentifier?.Value.Equals("information_schema", StringComparison.OrdinalIgnoreCase) == true
                    && table.Equals("tables", StringComparison.OrdinalIgnoreCase))
                {
                    string cat = CatalogOf(name);
                    var cols = new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" }
                        .Select(c => new Column(c, SqlType.NVarChar(128))).ToList();
                    scope.Sources.Add(new Source(alias, cols));
                    // TABLE_SCHEMA is always 'dbo' here, whatever schema the table has.
                    return $"(SELECT {Literal(cat)} AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, "
                           + "CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE "
                           + $"FROM {Quote(Catalogs.Schema(cat))}.sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%') AS {Quote(alias)}";
                }
                string schema = table.StartsWith('#') ? "temp" : Catalogs.Schema(CatalogOf(name));
                var columns = Catalogs.TableColumns(db, schema, table);
                if (columns.Count == 0) throw new SqlError(208, $"Invalid object name '{string.Join(".", name.Identifiers.Select(i => i.Value))}'.");
                scope.Sources.Add(new Source(alias, columns));
                return $"{Quote(schema)}.{Quote(table)} AS {Quote(alias)}";
            }
            case QueryDerivedTable derived:
            {
                // Column aliases on a derived table, as in AS t(a, b), are refused here, though
                // SQL Server allows them.
                if (derived.Columns.Count > 0) throw Unsupported(derived);
                var (sql, cols) = Query(derived.QueryExpression, scope.Parent);
                scope.Sources.Add(new Source(derived.Alias.Value, cols));
                return $"({sql}) AS {Quote(derived.Alias.Value)}";
            }
            case QualifiedJoin join:
            {
                string left = TableSource(join.FirstTableReference, scope);
                string right = TableSource(join.SecondTableReference, scope);
                string kind = join.QualifiedJoinType switch
                {
                    QualifiedJoinType.Inner => "INNER JOIN",
                    QualifiedJoinType.LeftOuter => "LEFT JOIN",
                    QualifiedJoinType.RightOuter => "RIGHT JOIN",
                    _ => "FULL JOIN",
                };
                return $"{left} {kind} {right} ON {Bool(join.SearchCondition, scope)}";
            }
            case UnqualifiedJoin { UnqualifiedJoinType: UnqualifiedJoinType.CrossJoin } cross:
                return $"{TableSource(cross.FirstTableReference, scope)} CROSS JOIN {TableSource(cross.SecondTableReference, scope)}";
            case JoinParenthesisTableReference paren:
                return "(" + TableSource(paren.Join, scope) + ")";
            default:
                throw Unsupported(t);
        }
    }

    string CatalogOf(SchemaObjectName name)
    {
        if (name.DatabaseIdentifier == null) return catalog;
        return Catalogs.Canonical(name.DatabaseIdentifier.Value)
               ?? throw new SqlError(208, $"Invalid object name '{string.Join(".", name.Identifiers.Select(i => i.Value))}'.");
    }

    // ---- scalar expressions ----

    (string Sql, SqlType Type) Expr(ScalarExpression e, Scope scope)
    {
        switch (e)
        {
            case ColumnReferenceExpression c:
                return ColumnReference(c, scope);
            case IntegerLiteral i:
                // An integer literal beyond int's range is typed bigint here. SQL Server types it
                // as decimal, so 3000000000 is numeric(10,0) there.
                return (i.Value, long.Parse(i.Value, CultureInfo.InvariantCulture) > int.MaxValue ? SqlType.BigInt : SqlType.Int);
            case NumericLiteral n:
            {
                string digits = n.Value.TrimStart('-', '+');
                int dot = digits.IndexOf('.');
                int scale = dot < 0 ? 0 : digits.Length - dot - 1;
                return (n.Value, SqlType.Decimal(Math.Max(digits.Replace(".", "").TrimStart('0').Length, Math.Max(scale, 1)), scale));
            }
            case RealLiteral r:
                return (r.Value, SqlType.Float);
            case StringLiteral s:
                return (Literal(s.Value), s.IsNational ? SqlType.NVarChar(Math.Max(1, s.Value.Length)) : SqlType.VarChar(Math.Max(1, s.Value.Length)));
            case NullLiteral:
                return ("NULL", SqlType.Unknown);
            case VariableReference v:
                return ("@" + v.Name.TrimStart('@').ToLowerInvariant(), Parameter(v.Name).Type);
            case ParenthesisExpression p:
            {
                var (sql, type) = Expr(p.Expression, scope);
                return ("(" + sql + ")", type);
            }
            case UnaryExpression u:
            {
                var (sql, type) = Expr(u.Expression, scope);
                return (u.UnaryExpressionType switch
                {
                    UnaryExpressionType.Negative => "-" + sql,
                    UnaryExpressionType.Positive => sql,
                    _ => "~" + sql,
                }, type);
            }
            case BinaryExpression b:
                return Binary(b, scope);
            case FunctionCall f:
                return Function(f, scope);
            case CastCall cast:
                return Cast(cast.DataType, cast.Parameter, scope);
            case ConvertCall convert:
                return Cast(convert.DataType, convert.Parameter, scope);
            case SearchedCaseExpression sc:
            {
                var sb = new StringBuilder("CASE");
                SqlType type = SqlType.Unknown;
                foreach (var w in sc.WhenClauses)
                {
                    var (then, tt) = Expr(w.ThenExpression, scope);
                    sb.Append(" WHEN ").Append(Bool(w.WhenExpression, scope)).Append(" THEN ").Append(then);
                    type = SqlType.Higher(type, tt);
                }
                return (CaseEnd(sb, sc.ElseExpression, scope, ref type), type);
            }
            case SimpleCaseExpression sc:
            {
                var sb = new StringBuilder("CASE ").Append(Expr(sc.InputExpression, scope).Sql);
                SqlType type = SqlType.Unknown;
                foreach (var w in sc.WhenClauses)
                {
                    var (then, tt) = Expr(w.ThenExpression, scope);
                    sb.Append(" WHEN ").Append(Expr(w.WhenExpression, scope).Sql).Append(" THEN ").Append(then);
                    type = SqlType.Higher(type, tt);
                }
                return (CaseEnd(sb, sc.ElseExpression, scope, ref type), type);
            }
            case CoalesceExpression co:
            {
                var parts = co.Expressions.Select(x => Expr(x, scope)).ToList();
                return ($"coalesce({string.Join(", ", parts.Select(p => p.Sql))})", parts.Select(p => p.Type).Aggregate(SqlType.Higher));
            }
            case ScalarSubquery sq:
            {
                var (sql, cols) = Query(sq.QueryExpression, scope);
                // When the subquery yields several rows, SQLite uses the first one, where SQL
                // Server raises error 512.
                return ("(" + sql + ")", cols[0].Type);
            }
            default:
                throw Unsupported(e);
        }
    }

    string CaseEnd(StringBuilder sb, ScalarExpression elseExpression, Scope scope, ref SqlType type)
    {
        if (elseExpression != null)
        {
            var (sql, t) = Expr(elseExpression, scope);
            sb.Append(" ELSE ").Append(sql);
            type = SqlType.Higher(type, t);
        }
        return sb.Append(" END").ToString();
    }

    (string Sql, SqlType Type) ColumnReference(ColumnReferenceExpression c, Scope scope)
    {
        if (c.ColumnType == ColumnType.Wildcard) return ("*", SqlType.Unknown);
        var parts = c.MultiPartIdentifier.Identifiers;
        string name = parts[^1].Value;
        string qualifier = parts.Count >= 2 ? parts[^2].Value : null;
        string sql = qualifier == null ? Quote(name) : Quote(qualifier) + "." + Quote(name);
        for (var s = scope; s != null; s = s.Parent)
        {
            var found = s.Sources
                .Where(src => qualifier == null || string.Equals(src.Alias, qualifier, StringComparison.OrdinalIgnoreCase))
                .SelectMany(src => src.Columns.Where(col => col.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                .ToList();
            if (found.Count > 1 && qualifier == null) throw new SqlError(209, $"Ambiguous column name '{name}'.");
            if (found.Count > 0) return (sql, found[0].Type);
        }
        return (sql, SqlType.Unknown); // a select-list alias (ORDER BY) or an error SQLite will report
    }

    (string Sql, SqlType Type) Binary(BinaryExpression b, Scope scope)
    {
        var (l, lt) = Expr(b.FirstExpression, scope);
        var (r, rt) = Expr(b.SecondExpression, scope);
        // A string on either side makes + a concatenation. So '1' + 2 gives '12' here but 3 in SQL
        // Server, which converts the string to int by type precedence.
        if (b.BinaryExpressionType == BinaryExpressionType.Add && (lt.IsString || rt.IsString))
        {
            // The 4000 cap is also applied to varchar, whose limit in SQL Server is 8000.
            // varchar(5000) + varchar(5000) is varchar(8000) there but max here.
            int length = lt.Length < 0 || rt.Length < 0 || lt.Length + rt.Length > 4000 ? -1 : Math.Max(1, lt.Length + rt.Length);
            var type = lt.Kind == SqlKind.NVarChar || rt.Kind == SqlKind.NVarChar ? SqlType.NVarChar(length) : SqlType.VarChar(length);
            return ($"({l} || {r})", type);
        }
        var result = SqlType.Higher(lt, rt);
        string op = b.BinaryExpressionType switch
        {
            BinaryExpressionType.Add => "+",
            BinaryExpressionType.Subtract => "-",
            BinaryExpressionType.Multiply => "*",
            BinaryExpressionType.Divide => "/",
            BinaryExpressionType.Modulo => "%",
            BinaryExpressionType.BitwiseAnd => "&",
            BinaryExpressionType.BitwiseOr => "|",
            _ => throw Unsupported(b),
        };
        // T-SQL divides integers as integers and everything else exactly; SQLite decides by the stored values.
        if (op == "/" && !result.IsInteger) l = $"CAST({l} AS REAL)";
        // Division by zero yields NULL in SQLite, where SQL Server raises error 8134. The REAL
        // cast makes decimal division floating-point here, not exact.
        return ($"({l} {op} {r})", result);
    }

    (string Sql, SqlType Type) Function(FunctionCall f, Scope scope)
    {
        // Windowed calls with OVER are refused here, though SQL Server supports them.
        if (f.CallTarget != null || f.OverClause != null) throw Unsupported(f);
        string name = f.FunctionName.Value.ToLowerInvariant();
        var args = f.Parameters;
        string distinct = f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "";
        (string Sql, SqlType Type) Arg(int i) => i < args.Count ? Expr(args[i], scope)
            : throw new SqlError(174, $"The {name} function requires {i + 1} argument(s).", 15);
        string Unit(int i)
        {
            string text = args.Count > i ? args[i] switch
            {
                IdentifierLiteral il => il.Value,
                ColumnReferenceExpression cr when cr.MultiPartIdentifier.Count == 1 => cr.MultiPartIdentifier.Identifiers[0].Value,
                _ => null,
            } : null;
            return Dates.Unit(text) ?? throw new SqlError(155, $"'{text}' is not a recognized datepart option.", 15);
        }

        switch (name)
        {
            case "count":
            case "count_big":
            {
                string inner = args.Count == 1 && args[0] is ColumnReferenceExpression { ColumnType: ColumnType.Wildcard } ? "*" : Arg(0).Sql;
                return ($"count({distinct}{inner})", name == "count" ? SqlType.Int : SqlType.BigInt);
            }
            case "sum":
            {
                var (sql, t) = Arg(0);
                var type = t.Kind switch
                {
                    SqlKind.Bit or SqlKind.TinyInt or SqlKind.Int => SqlType.Int,
                    SqlKind.Decimal => SqlType.Decimal(38, t.Scale),
                    _ => t,
                };
                return ($"sum({distinct}{sql})", type);
            }
            case "avg":
            {
                var (sql, t) = Arg(0);
                if (t.IsInteger) return ($"CAST(avg({distinct}{sql}) AS INTEGER)", t.Kind == SqlKind.BigInt ? SqlType.BigInt : SqlType.Int);
                if (t.Kind == SqlKind.Decimal) return ($"avg({distinct}{sql})", SqlType.Decimal(38, Math.Max(6, (int)t.Scale)));
                return ($"avg({distinct}{sql})", t);
            }
            case "min":
            case "max":
            {
                var (sql, t) = Arg(0);
                return ($"{name}({sql})", t);
            }
            case "year":
            case "month":
            case "day":
                return ($"tsql_datepart('{name}', {Arg(0).Sql})", SqlType.Int);
            case "datepart":
                return ($"tsql_datepart('{Unit(0)}', {Arg(1).Sql})", SqlType.Int);
            case "datename":
                return ($"tsql_datename('{Unit(0)}', {Arg(1).Sql})", SqlType.NVarChar(30));
            case "datediff":
                return ($"tsql_datediff('{Unit(0)}', {Arg(1).Sql}, {Arg(2).Sql})", SqlType.Int);
            case "getdate":
                return ("tsql_getdate()", SqlType.DateTime);
            case "sysdatetimeoffset":
                return ("tsql_sysdatetimeoffset()", SqlType.DateTimeOffset);
            case "switchoffset":
                return ($"tsql_switchoffset({Arg(0).Sql}, {Arg(1).Sql})", SqlType.DateTimeOffset);
            case "isnull":
            {
                var (a, at) = Arg(0);
                var (b, bt) = Arg(1);
                return ($"ifnull({a}, {b})", at.Kind == SqlKind.Unknown ? bt : at);
            }
            default:
                // Only the names above are known, so built-ins such as len or upper give error 195
                // here.
                throw new SqlError(195, $"'{f.FunctionName.Value}' is not a recognized built-in function name.", 15);
        }
    }

    (string Sql, SqlType Type) Cast(DataTypeReference dataType, ScalarExpression value, Scope scope)
    {
        if (dataType is not SqlDataTypeReference target) throw Unsupported(dataType);
        // Without a length, CAST and CONVERT give character types 30 characters.
        string declared = target.Name.BaseIdentifier.Value
                          + (target.Parameters.Count > 0 ? "(" + string.Join(",", target.Parameters.Select(p => p.Value)) + ")"
                             : target.SqlDataTypeOption is SqlDataTypeOption.Char or SqlDataTypeOption.VarChar or SqlDataTypeOption.NChar
                                 or SqlDataTypeOption.NVarChar ? "(30)" : "");
        var type = SqlType.Parse(declared);
        var (sql, from) = Expr(value, scope);
        // Range and format are not checked here. CAST(5 AS bit) stays 5, where SQL Server gives 1.
        // Non-numeric text cast to an integer becomes 0 in SQLite, where SQL Server raises error
        // 245. A value too large for an int or for the decimal's precision passes, where SQL
        // Server raises error 8115.
        return type.Kind switch
        {
            SqlKind.DateTime => ($"tsql_datetime({sql})", type),
            SqlKind.DateTimeOffset => ($"tsql_datetimeoffset({sql})", type),
            SqlKind.VarChar or SqlKind.NVarChar when from.Kind == SqlKind.Guid => ($"upper(CAST({sql} AS TEXT))", type),
            SqlKind.VarChar or SqlKind.NVarChar => (type.Length > 0 ? $"substr(CAST({sql} AS TEXT), 1, {type.Length})" : $"CAST({sql} AS TEXT)", type),
            SqlKind.Bit or SqlKind.TinyInt or SqlKind.Int or SqlKind.BigInt => ($"CAST({sql} AS INTEGER)", type),
            SqlKind.Decimal => ($"round(CAST({sql} AS REAL), {type.Scale})", type),
            SqlKind.Float => ($"CAST({sql} AS REAL)", type),
            SqlKind.Guid => ($"upper(CAST({sql} AS TEXT))", type),
            _ => throw new SqlError(243, $"Type {declared} is not a defined system type.", 15),
        };
    }

    // ---- search conditions ----

    string Bool(BooleanExpression b, Scope scope)
    {
        switch (b)
        {
            case BooleanBinaryExpression bin:
                return $"{Bool(bin.FirstExpression, scope)} {(bin.BinaryExpressionType == BooleanBinaryExpressionType.And ? "AND" : "OR")} {Bool(bin.SecondExpression, scope)}";
            case BooleanParenthesisExpression p:
                return "(" + Bool(p.Expression, scope) + ")";
            case BooleanNotExpression not:
                return "NOT (" + Bool(not.Expression, scope) + ")";
            case BooleanIsNullExpression isNull:
                return $"{Expr(isNull.Expression, scope).Sql} IS {(isNull.IsNot ? "NOT " : "")}NULL";
            case BooleanComparisonExpression cmp:
            {
                var (l, r) = Comparable(cmp.FirstExpression, cmp.SecondExpression, scope);
                string op = cmp.ComparisonType switch
                {
                    BooleanComparisonType.Equals => "=",
                    BooleanComparisonType.GreaterThan => ">",
                    BooleanComparisonType.LessThan => "<",
                    BooleanComparisonType.GreaterThanOrEqualTo or BooleanComparisonType.NotLessThan => ">=",
                    BooleanComparisonType.LessThanOrEqualTo or BooleanComparisonType.NotGreaterThan => "<=",
                    BooleanComparisonType.NotEqualToBrackets or BooleanComparisonType.NotEqualToExclamation => "<>",
                    _ => throw Unsupported(cmp),
                };
                return $"{l} {op} {r}";
            }
            case LikePredicate like:
            {
                string escape = like.EscapeExpression == null ? "" : " ESCAPE " + Expr(like.EscapeExpression, scope).Sql;
                // SQLite's LIKE has no [...] character classes and folds case only for ASCII
                // letters. A pattern such as '[ab]%' therefore matches a literal bracket here, but
                // a class in SQL Server.
                return $"{Expr(like.FirstExpression, scope).Sql} {(like.NotDefined ? "NOT " : "")}LIKE {Expr(like.SecondExpression, scope).Sql}{escape}";
            }
            case InPredicate inPredicate:
            {
                var (x, xt) = Expr(inPredicate.Expression, scope);
                if (xt.IsTextLike) x = $"({x}) COLLATE NOCASE";
                string list = inPredicate.Subquery != null
                    ? Query(inPredicate.Subquery.QueryExpression, scope).Sql
                    : string.Join(", ", inPredicate.Values.Select(v => Expr(v, scope).Sql));
                return $"{x} {(inPredicate.NotDefined ? "NOT " : "")}IN ({list})";
            }
            case BooleanTernaryExpression ternary:
            {
                var (x, lo) = Comparable(ternary.FirstExpression, ternary.SecondExpression, scope);
                var (_, hi) = Comparable(ternary.FirstExpression, ternary.ThirdExpression, scope);
                return $"{x} {(ternary.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? "NOT " : "")}BETWEEN {lo} AND {hi}";
            }
            case ExistsPredicate exists:
                return $"EXISTS ({Query(exists.Subquery.QueryExpression, scope).Sql})";
            default:
                throw Unsupported(b);
        }
    }

    /// <summary>Both sides of a comparison as SQL Server compares them: text ignoring case (the default collation),
    /// and text compared with a datetime converted to the stored datetime form.</summary>
    (string Left, string Right) Comparable(ScalarExpression first, ScalarExpression second, Scope scope)
    {
        var (l, lt) = Expr(first, scope);
        var (r, rt) = Expr(second, scope);
        // NOCASE folds only ASCII letters and keeps trailing spaces significant. SQL Server's
        // default collation folds other letters too and ignores trailing spaces, so 'a' = 'a ' is
        // false here and true there.
        if (lt.Kind == SqlKind.DateTime && rt.IsString) r = $"tsql_datetime({r})";
        else if (rt.Kind == SqlKind.DateTime && lt.IsString) l = $"tsql_datetime({l})";
        else if (lt.IsTextLike || rt.IsTextLike) r = $"({r}) COLLATE NOCASE";
        return (l, r);
    }
}
