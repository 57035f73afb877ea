/*
 * Checks the SQL builders. A Select is assembled in a callback with joins, cast columns,
 * aggregates, filters, sorting and a row window, and a Select can also serve as a CTE for another.
 * SQLStatementBuilder numbers positional and named parameters and can render them as placeholders
 * or as literals, and the literals do not depend on the current culture. Flat collapses all
 * whitespace so whole statements compare as one line.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Evmedex.Data;

namespace Evmedex.Tests.Data;

public class SqlTests
{
    private static string Flat(string sql) => Regex.Replace(sql, @"\s+", " ").Trim();

    [Fact]
    public void Select_JoinsFiltersGroupsSortsAndPages()
    {
        // The callback gets the Select and the handle o of its first table, and tables added
        // inside it are joined through AddCross.
        var select = Select.CreateFromTable("orders", null, "o", (s, o) =>
        {
            s.AddColumn(o.Column("id"), "order_id");
            var c = s.GetOrAddTable("customers", null, "c");
            // == on Columns builds the join condition.
            s.AddCross("LEFT", o.Columns("customer_id") == c.Columns("id"));
            // The type argument int becomes the cast (c.name)::int, and Alias.Auto names the
            // column c1.
            s.AddColumn(c.Column("name"), "int", Alias.Auto);
            // The aggregate makes the plain columns, the cast one included, the GROUP BY list.
            s.AddAggregation("SUM", o.Column("qty"), "total");
            s.AddFilter(o.Column("amount") > SelectExpression.Literal(10));
            // Build keeps $name as a placeholder, while LiteralString writes O'Neil with the quote
            // doubled.
            s.AddFilter(SelectExpression.ParameterRef("name", e => e.AddParameter("$name", "O'Neil")) == c.Column("name"));
            s.AddSort(o.Column("id"), "DESC");
            // The window is given offset first, then count, so it renders as LIMIT 10 OFFSET 20.
            s.SetWindow(SelectExpression.Literal(20), SelectExpression.Literal(10));
        });

        var sql = select.Build();

        // WHERE comes before GROUP BY; the parameter stays a placeholder until rendered as literal.
        Assert.Equal("SELECT o.id AS order_id, (c.name)::int AS c1, SUM(o.qty) AS total FROM orders AS o "
            + "LEFT JOIN customers AS c ON o.customer_id = c.id WHERE (o.amount > 10) AND ($name = c.name) "
            + "GROUP BY o.id, (c.name)::int ORDER BY o.id DESC LIMIT 10 OFFSET 20;", Flat(sql.ToString()));
        Assert.Contains("AND ('O''Neil' = c.name)", Flat(sql.LiteralString()));
    }

    [Fact]
    public void Select_ChainsAJoinOntoAJoinedTable()
    {
        var select = Select.CreateFromTable("orders", null, "o", (s, o) =>
        {
            var c = s.GetOrAddTable("customers", null, "c");
            var r = s.GetOrAddTable("regions", null, "r");
            s.AddCross("INNER", o.Columns("customer_id") == c.Columns("id"));
            // Joins follow the AddCross order, so the second join's condition can refer to c.
            s.AddCross("LEFT", c.Columns("region_id") == r.Columns("id"));
            s.AddColumn(r.Column("name"), "region");
        });

        Assert.Equal("SELECT r.name AS region FROM orders AS o INNER JOIN customers AS c ON o.customer_id = c.id "
            + "LEFT JOIN regions AS r ON c.region_id = r.id;", Flat(select.Build().ToString()));
    }

    [Fact]
    public void Select_FromCTE_WritesTheBodyInWith()
    {
        // With Alias.Auto as the only table alias, columns stay unqualified and FROM orders has no
        // AS.
        var inner = Select.CreateFromTable("orders", null, Alias.Auto, (s, o) => { s.AddColumn(o.Column("id"), "oid"); });
        var outer = inner.FromCTE("recent", null, "r", (s, r) =>
        {
            s.AddColumn(r.Column("oid"), "id");
            SelectExpression oid = r.Column("oid");
            // Comparing a column with null renders IS NOT NULL.
            s.AddFilter(oid != null!);
        });

        // The inner select goes into WITH recent AS ( ... ), and the outer select reads recent
        // with no alias written.
        Assert.Equal("WITH recent AS ( SELECT id AS oid FROM orders ) SELECT oid AS id FROM recent WHERE (oid IS NOT NULL);",
            Flat(outer.Build().ToString()));
    }

    [Fact]
    public void StatementBuilder_RendersPositionalAndNamedParametersAsLiterals()
    {
        // Placeholders number the actions, so the actions that add positional values come first.
        var b = new SQLStatementBuilder()
            .Append("SELECT * FROM t WHERE a = {{{0}}} AND b = {{{1}}}", e => e.AddParameter(5), e => e.AddParameter("x'y"))
            .AppendNamed("more", " AND c IN (")
            .Append(" AND n = ").Append(e => e.AddParameter((string?)null));
        // AppendTo fills the part reserved under the name more, so its text lands before " AND n =
        // " although added later, while its value gets number 3 because it was added after the
        // null.
        b.AppendTo("more", "{{{0}}})", e => e.AddParameter(new[] { 1, 2 }));
        b.Append(" AND d = @d AND g = @g", e => e.AddParameter("@d", new DateTime(2024, 1, 2, 3, 4, 5)), e => e.AddParameter("@g", Guid.Empty));

        // Each {{{n}}} yields a brace-wrapped parameter number, and named parameters keep their @
        // names.
        Assert.Equal("SELECT * FROM t WHERE a = {0} AND b = {1} AND c IN ({3}) AND n = {2} AND d = @d AND g = @g", b.ToString());
        // Strings are quoted with inner quotes doubled, null becomes NULL and an array becomes a
        // comma list. A DateTime is written as 'yyyy-MM-dd HH:mm:ss' and a Guid as quoted text.
        Assert.Equal("SELECT * FROM t WHERE a = 5 AND b = 'x''y' AND c IN (1,2) AND n = NULL AND d = '2024-01-02 03:04:05'"
            + " AND g = '00000000-0000-0000-0000-000000000000'", b.LiteralString());

        var culture = CultureInfo.CurrentCulture;
        // The German culture uses a decimal comma, so the expected 1.5 and 2.25 show that literals
        // are formatted invariantly; the finally block restores the culture for other tests.
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        try
        {
            // The object array mixes a double, a Guid and a DateOnly, and each item is formatted
            // by its own type, the DateOnly as 'yyyy-MM-dd'.
            var values = new SQLStatementBuilder()
                .Append("VALUES ({{{0}}}, @m, {{{1}}})", e => e.AddParameter(1.5), e => e.AddParameter("@m", 2.25m), e => e.AddParameter(new object[] { 0.5, Guid.Empty, new DateOnly(2024, 1, 2) }));
            Assert.Equal("VALUES (1.5, 2.25, 0.5,'00000000-0000-0000-0000-000000000000','2024-01-02')", values.LiteralString());
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
