// The one short host: loads an adapter or a card reader the way the desk program does, sets its
// properties, calls its methods and prints what comes back.
// Example <ClassName> [Name=value ...] [<Method> [arg ...] [+ <Method> [arg ...]] ...]
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CheckUpInterFace;
using Websharp.Data;

/// <summary>
/// Each step works on the loaded object through reflection, so any adapter or card class can be
/// driven without code written for it.
/// </summary>
static class Program
{
    /// <summary>
    /// Returns 2 with no arguments, 1 when Load gives null, and 0 after all calls. A failing
    /// lookup, conversion or call throws out of Main instead.
    /// </summary>
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: Example <ClassName> [Name=value ...] [<Method> [arg ...] [+ <Method> [arg ...]] ...]");
            return 2;
        }
        object target = Load(args[0]);
        Console.WriteLine(target == null ? "none" : "loaded " + target.GetType().FullName);
        if (target == null)
            return 1;

        int i = 1;
        // Only leading arguments count as settings. The first argument without '=' is taken as a
        // method name, and any later argument containing '=' is passed to a method.
        for (; i < args.Length && args[i].Contains("="); i++)
            Set(target, args[i]);
        while (i < args.Length)
        {
            string method = args[i++];
            List<string> values = new List<string>();
            for (; i < args.Length && args[i] != "+"; i++)
                values.Add(args[i].Replace("\\r", "\r"));
            // Steps over the '+' that ended this method's arguments; after the last method it
            // simply moves past the end.
            i++;
            Call(target, method, values);
        }

        Print(target.GetType().Name, target);
        foreach (string part in new[] { "Kh_client", "Kh_client_info" })
        {
            // Only these two parts are printed, and only when the object has the property and it
            // holds a value.
            PropertyInfo p = target.GetType().GetProperty(part);
            if (p != null && p.GetValue(target) != null)
                Print(part, p.GetValue(target));
        }
        return 0;
    }

    static object Load(string className)
    {
        if (className == "CardInfo") return new CardInfo();
        if (className == "MoneyInfo") return new MoneyInfo();
        try
        {
            // When CheckUpConfig throws InvalidCastException, the name is tried again through
            // CardConfig. Other exceptions are not caught.
            return new InterFaceConfig().CheckUpConfig(className);
        }
        catch (InvalidCastException)
        {
            return new InterFaceConfig().CardConfig(className);
        }
    }

    // Name=value on the object, Part.Name=value on its Kh_client, Kh_client_info or Tj_regist.
    static void Set(object target, string setting)
    {
        // The name ends at the first '=', so the value may itself contain '='.
        string name = setting.Substring(0, setting.IndexOf('='));
        string value = setting.Substring(name.Length + 1);
        if (name.Contains("."))
        {
            PropertyInfo part = target.GetType().GetProperty(name.Split('.')[0]);
            // A missing part is created with its parameterless constructor and stored first, so
            // later settings on the same part all land on one object.
            if (part.GetValue(target) == null)
                part.SetValue(target, Activator.CreateInstance(part.PropertyType));
            target = part.GetValue(target);
            // Only one dot is followed: for A.B.C, property B of part A is set.
            name = name.Split('.')[1];
        }
        PropertyInfo p = target.GetType().GetProperty(name);
        p.SetValue(target, Convert(value, p.PropertyType));
    }

    static void Call(object target, string name, List<string> values)
    {
        // Takes the first public method with this name and exactly this many arguments. When two
        // overloads match, the choice depends on the order GetMethods returns. When none matches,
        // First throws.
        MethodInfo method = target.GetType().GetMethods().First(m => m.Name == name && m.GetParameters().Length == values.Count);
        ParameterInfo[] ps = method.GetParameters();
        object[] arguments = new object[ps.Length];
        for (int k = 0; k < ps.Length; k++)
        {
            // A ref parameter is converted to its element type. Invoke writes the value the method
            // leaves there back into the arguments array, which the loop below prints.
            Type t = ps[k].ParameterType.IsByRef ? ps[k].ParameterType.GetElementType() : ps[k].ParameterType;
            arguments[k] = Convert(values[k], t);
        }
        object result = method.Invoke(target, arguments);
        Console.WriteLine(name + " returned: " + Show(result));
        for (int k = 0; k < ps.Length; k++)
            if (ps[k].ParameterType.IsByRef)
                Console.WriteLine("  ref " + ps[k].Name + " = " + Show(arguments[k]));
    }

    /// <summary>
    /// A string passes through unchanged, and a DateTime or number is parsed with the invariant
    /// culture. Any other type is read as the integer id of a stored entity.
    /// </summary>
    static object Convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        if (type == typeof(DateTime)) return DateTime.Parse(value, CultureInfo.InvariantCulture);
        if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        // An entity comes from its stored row: table <Name less BE>, key <table>_id.
        string table = type.Name.Substring(0, type.Name.Length - 2);
        QueryParameterCollection key = new QueryParameterCollection();
        key.Add("id", int.Parse(value), DbType.Int32);
        OracleDataAccess data = new OracleDataAccess();
        data.Open();
        // For Tj_registBE the table is Tj_regist, and the query runs select * from Tj_regist where
        // Tj_regist_id = :id, with the id bound as an Int32.
        DataTable dt = data.ExecuteDataset(CommandType.Text, "select * from " + table + " where " + table + "_id = :id", key).Tables[0];
        data.Close();
        object entity = Activator.CreateInstance(type);
        // Each property whose name matches a column is filled from the first row through
        // ChangeType. Null columns and unmatched properties keep their defaults, and with no row
        // Rows[0] throws.
        foreach (PropertyInfo p in type.GetProperties())
            if (dt.Columns.Contains(p.Name) && dt.Rows[0][p.Name] != DBNull.Value)
                p.SetValue(entity, System.Convert.ChangeType(dt.Rows[0][p.Name], p.PropertyType, CultureInfo.InvariantCulture));
        return entity;
    }

    static string Show(object value)
    {
        // Quotes the value and shows each carriage return as a backslash and r, so a multi-segment
        // reply prints on one line.
        return value == null ? "(null)" : "\"" + value.ToString().Replace("\r", "\\r") + "\"";
    }

    static void Print(string title, object o)
    {
        Console.WriteLine(title + ":");
        // Indexers are skipped because GetValue would need an index. Only null, string and
        // value-type values are printed, so nested entities appear only through the parts Main
        // prints separately.
        foreach (PropertyInfo p in o.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
        {
            object v = p.GetValue(o);
            if (v == null || v is string || v.GetType().IsValueType)
                Console.WriteLine("  " + p.Name + " = " + Show(v));
        }
    }
}
