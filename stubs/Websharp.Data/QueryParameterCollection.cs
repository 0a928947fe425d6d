// Stand-in for Websharp.Data's parameter list: named parameters with a direction, a size and a
// value, handed on to Npgsql by the data-access classes.
using System.Collections.Generic;
using System.Data;

namespace Websharp.Data
{
    public class QueryParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
        public DbType? DbType { get; set; }
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public int Size { get; set; }
    }

    public class QueryParameterCollection : List<QueryParameter>
    {
        public QueryParameter this[string name]
        {
            get { return Find(p => p.ParameterName == name); }
        }

        public QueryParameter Add(string name, object value)
        {
            QueryParameter p = new QueryParameter { ParameterName = name, Value = value };
            Add(p);
            return p;
        }

        public QueryParameter Add(string name, object value, DbType dbType)
        {
            QueryParameter p = Add(name, value);
            p.DbType = dbType;
            return p;
        }
    }
}
