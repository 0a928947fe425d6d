/*
 * Runs test SQL against the two databases named in the library's config, opening a fresh
 * connection for each call and disposing it afterwards. Every public method passes its SQL and
 * values through Command, which turns the {n} placeholders into bound parameters, so values are
 * never spliced into the SQL text.
 */
using System.Configuration;
using System.Data;
using Npgsql;

namespace CheckUpInterFace.Tests
{
    /// <summary>
    /// The examination database ("OracleDataAccess") and the HIS's ("MSSqlDataAccess"), as the
    /// library's config names them; {0}, {1}… in the SQL are the values given.
    /// </summary>
    static class Db
    {
        static NpgsqlCommand Command(NpgsqlConnection connection, string sql, object[] values)
        {
            for (int i = 0; i < values.Length; i++)
                sql = sql.Replace("{" + i + "}", "@p" + i);
            NpgsqlCommand command = new NpgsqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("p" + i, values[i]);
            return command;
        }

        static NpgsqlConnection Open(string name)
        {
            NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings[name].ConnectionString);
            connection.Open();
            return connection;
        }

        public static void Exam(string sql, params object[] values)
        {
            using (NpgsqlConnection c = Open("OracleDataAccess"))
                Command(c, sql, values).ExecuteNonQuery();
        }

        public static DataTable ExamTable(string sql, params object[] values)
        {
            using (NpgsqlConnection c = Open("OracleDataAccess"))
            {
                DataTable dt = new DataTable();
                new NpgsqlDataAdapter(Command(c, sql, values)).Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when no row matches; callers rely on
        /// that null to detect a missing order.
        /// </summary>
        public static object His(string sql, params object[] values)
        {
            using (NpgsqlConnection c = Open("MSSqlDataAccess"))
                return Command(c, sql, values).ExecuteScalar();
        }
    }
}
