using System;
using System.Data;
using Websharp.Data;

namespace CheckUpInterFace
{
    /// <summary>
    /// 体检库查询: plain SQL on the examination database.
    /// </summary>
    public class OracleQueryBF
    {
        public DataTable GetTable(string sql)
        {
            OracleDataAccess data = new OracleDataAccess();
            try
            {
                data.Open();
                return data.ExecuteDataset(CommandType.Text, sql).Tables[0];
            }
            finally
            {
                data.Close();
            }
        }

        /// <summary>
        /// The first column of the first row as text, "" when there is no row.
        /// </summary>
        public string GetScalar(string sql)
        {
            DataTable dt = GetTable(sql);
            return dt.Rows.Count == 0 ? "" : dt.Rows[0][0].ToString();
        }

        public int GetInt(string sql)
        {
            return Convert.ToInt32(GetScalar(sql));
        }

        public int execSql(string sql, QueryParameterCollection parameters = null)
        {
            OracleDataAccess data = new OracleDataAccess();
            try
            {
                data.Open();
                return data.ExecuteNonQuery(CommandType.Text, sql, parameters);
            }
            finally
            {
                data.Close();
            }
        }

        /// <summary>
        /// The database's date as yyyyMMdd.
        /// </summary>
        public string GetSysDateShortString()
        {
            return GetScalar("select to_char(sysdate,'yyyymmdd') from dual");
        }
    }
}
