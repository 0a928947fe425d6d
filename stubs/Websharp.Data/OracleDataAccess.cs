// Stand-in for Websharp.Data's Oracle access: the examination database is PostgreSQL here, so
// before a statement runs, the Oracle forms that PostgreSQL refuses are turned into its own.
using System.Text.RegularExpressions;

namespace Websharp.Data
{
    public class OracleDataAccess : DataAccess
    {
        public OracleDataAccess() : base("OracleDataAccess") { }

        protected override string ToPostgreSql(string sql)
        {
            // "= 5and" -> "= 5 and"
            sql = Regex.Replace(sql, @"(?<=[\s=(,]\d+)(?=(and|or)\b)", " ", RegexOptions.IgnoreCase);
            // "from dual" goes; sysdate is the local time
            sql = Regex.Replace(sql, @"\s+from\s+dual\b", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bsysdate\b", "localtimestamp", RegexOptions.IgnoreCase);
            // "update t x set x.c = 1" -> "update t x set c = 1"
            Match update = Regex.Match(sql, @"^\s*update\s+\w+\s+(?!set\b)(\w+)\s+set\b(.*?)(?=\bwhere\b|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (update.Success)
            {
                Group set = update.Groups[2];
                string columns = Regex.Replace(set.Value, @"\b" + update.Groups[1].Value + @"\.(?=\w+\s*=)", "", RegexOptions.IgnoreCase);
                sql = sql.Substring(0, set.Index) + columns + sql.Substring(set.Index + set.Length);
            }
            return sql;
        }
    }
}
