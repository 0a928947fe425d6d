// Stand-in for Websharp.Data's data-access classes: each runs its statements on a PostgreSQL
// database through Npgsql, with the connection string of its own name in the host's config.
// A stored-procedure call runs the function of that name on the input parameters and puts its
// result into the output or return-value parameter.
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using Npgsql;

namespace Websharp.Data
{
    public abstract class DataAccess
    {
        private readonly NpgsqlConnection connection;

        protected DataAccess(string connectionName)
        {
            connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings[connectionName].ConnectionString);
        }

        public void Open()
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
        }

        public void Close()
        {
            connection.Close();
        }

        protected virtual string ToPostgreSql(string sql)
        {
            return sql;
        }

        private static string Bare(string name)
        {
            return name.TrimStart('@', ':');
        }

        private NpgsqlCommand Command(CommandType commandType, string commandText, QueryParameterCollection parameters)
        {
            NpgsqlCommand command = connection.CreateCommand();
            var inputs = (parameters ?? new QueryParameterCollection()).Where(p => p.Direction == ParameterDirection.Input).ToList();
            command.CommandText = commandType == CommandType.StoredProcedure
                ? "select " + commandText + "(" + string.Join(", ", inputs.Select(p => ":" + Bare(p.ParameterName))) + ")"
                : ToPostgreSql(commandText);
            foreach (QueryParameter p in inputs)
            {
                NpgsqlParameter np = new NpgsqlParameter(Bare(p.ParameterName), p.Value ?? DBNull.Value);
                if (p.DbType.HasValue)
                    np.DbType = p.DbType.Value;
                command.Parameters.Add(np);
            }
            return command;
        }

        public int ExecuteNonQuery(CommandType commandType, string commandText, QueryParameterCollection parameters)
        {
            using (NpgsqlCommand command = Command(commandType, commandText, parameters))
            {
                if (commandType != CommandType.StoredProcedure)
                    return command.ExecuteNonQuery();
                object result = command.ExecuteScalar();
                foreach (QueryParameter p in parameters.Where(p => p.Direction != ParameterDirection.Input))
                    p.Value = result;
                return -1;
            }
        }

        public DataSet ExecuteDataset(CommandType commandType, string commandText, QueryParameterCollection parameters)
        {
            DataSet ds = new DataSet();
            using (NpgsqlCommand command = Command(commandType, commandText, parameters))
            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
            {
                adapter.Fill(ds);
            }
            return ds;
        }

        public DataSet ExecuteDataset(CommandType commandType, string commandText)
        {
            return ExecuteDataset(commandType, commandText, null);
        }
    }

    /// <summary>The HIS's order database (SQL Server at the hospital).</summary>
    public class MSSqlDataAccess : DataAccess
    {
        public MSSqlDataAccess() : base("MSSqlDataAccess") { }
    }
}
