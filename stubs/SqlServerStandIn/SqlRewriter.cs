// Stand-in for SQL Server, which cannot be had here: runs the project's commands on PostgreSQL.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// Rewrites the T-SQL that EF's SQL Server generator and the project's own SqlQuery calls
    /// produce into PostgreSQL. Only the forms that occur are handled.
    /// </summary>
    public static class SqlRewriter
    {
        /// <summary>
        /// Rewrites one command. A stored procedure (an EF function import) becomes a call of the
        /// set-returning function of the same name with <paramref name="argumentNames"/> in order.
        /// </summary>
        public static string Rewrite(string sql, CommandType commandType, IEnumerable<string> argumentNames)
        {
            if (commandType == CommandType.StoredProcedure)
            {
                return "SELECT * FROM " + Quote(sql) + "(" + string.Join(", ", argumentNames.Select(n => "@" + n)) + ")";
            }

            // EXEC Name @a, @b OUT, ...: OUT parameters are read from the result, not passed.
            var exec = Regex.Match(sql, @"\A\s*EXEC\s+(\w+)\s*(.*)\z", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (exec.Success)
            {
                var args = exec.Groups[2].Value.Split(',').Select(a => a.Trim())
                    .Where(a => a.Length > 0 && !Regex.IsMatch(a, @"\sOUT(PUT)?\z", RegexOptions.IgnoreCase));
                return "SELECT * FROM \"dbo\".\"" + exec.Groups[1].Value + "\"(" + string.Join(", ", args) + ")";
            }

            sql = Quote(sql);

            // SELECT TOP (n) ... becomes SELECT ... LIMIT n at the end of that SELECT.
            Match top;
            while ((top = Regex.Match(sql, @"\bTOP \(([^)]+)\) ")).Success)
            {
                sql = sql.Remove(top.Index, top.Length);
                sql = sql.Insert(EndOfSelect(sql, top.Index), " LIMIT " + top.Groups[1].Value);
            }

            // Bits: cast(1 as bit) is a boolean, and a column compared with 0 or 1 is compared as int.
            sql = Regex.Replace(sql, @"(?i)\bas bit\)", "as boolean)");
            sql = Regex.Replace(sql, @"(?<![\w.@])([01]) (=|<>) (""\w+""\.""\w+"")", "$1 $2 $3::int");
            sql = Regex.Replace(sql, @"(""\w+""\.""\w+"") (=|<>) ([01])(?![\w.])", "$1::int $2 $3");

            // INSERT [t](...) VALUES (...) SELECT [Id] FROM [t] WHERE @@ROWCOUNT > 0 AND [Id] = scope_identity()
            sql = Regex.Replace(sql, @"\A(\s*)INSERT (?!INTO )", "$1INSERT INTO ");
            sql = Regex.Replace(sql, @"\s*SELECT (.+?)\s+FROM \S+\s+WHERE @@ROWCOUNT > 0 AND .+? = scope_identity\(\)", " RETURNING $1", RegexOptions.Singleline);
            return Regex.Replace(sql, @"\A(\s*)DELETE (?!FROM )", "$1DELETE FROM ");
        }

        /// <summary>[name] becomes "name" and N'text' becomes 'text'; string literals are kept.</summary>
        static string Quote(string sql)
        {
            return Regex.Replace(sql, @"'(?:[^']|'')*'|\[([^\]]*)\]|\bN(?=')",
                m => m.Value.StartsWith("[") ? "\"" + m.Groups[1].Value + "\"" : m.Value.StartsWith("'") ? m.Value : "");
        }

        /// <summary>The position where the SELECT around <paramref name="i"/> ends: its closing parenthesis or the end.</summary>
        static int EndOfSelect(string sql, int i)
        {
            for (int depth = 0; i < sql.Length; i++)
            {
                if (sql[i] == '\'') i = sql.IndexOf('\'', i + 1);
                else if (sql[i] == '(') depth++;
                else if (sql[i] == ')' && depth-- == 0) return i;
            }
            return sql.Length;
        }
    }
}
