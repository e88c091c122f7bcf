// Part of the SQL Server stand-in: the tables, held in memory, and the stored procedures that the
// data objects and the maps and cities controller call, worked out from those callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SqlServer
{
    /// <summary>
    /// A result column. Type: s nvarchar, i bigint, f float, d datetime, b bit, x varbinary(max).
    /// </summary>
    public class Column
    {
        public string Name;
        public char Type;
    }

    public class Result
    {
        public List<Column> Columns = new List<Column>();
        public List<object[]> Rows = new List<object[]>();
    }

    class Table
    {
        public string Name;
        /// <summary>The columns a save sets, in the order of its arguments between id and valid.</summary>
        public List<Column> Fields;
        public List<Column> Columns;
        public List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
        public long NextId = 1;
    }

    public class Database
    {
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        /// <summary>SQL Server's datetime epoch.</summary>
        internal static readonly DateTime Zero = new DateTime(1900, 1, 1);

        readonly Dictionary<string, Table> tables = new Dictionary<string, Table>();
        readonly Dictionary<string, long> updateMarks = new Dictionary<string, long>();

        public Database()
        {
            Define("users", "login:s Surname:s Name:s Title:s Street:s HouseNo:i City:s PostCode:i PhoneNo:s Email:s BirthNo:s DrivingLicenceCategories:s Administrator:b Dispatcher:b Driver:b Password:s Picture:x");
            Define("vehiclecategory", "category:s description:s technicalcontrolfirst:i technicalcontrolperiod:i");
            Define("vehicle", "mark:s type:s vehiclecategoryid:i registrationmark:s drivinglicencecategory:s kilometerreading:i lasttechnicalcontroldate:d insurance:s year:i");
            Define("vehiclemaintainance", "vehicleid:i maintainancemanid:i maintainancedate:d kilometerreading:i notes:s");
            Define("point", "name:s latitude:f longitude:f circle:f");
            Define("map", "name:s maxlatitude:f maxlongitude:f minlatitude:f minlongitude:f picture:x");
            Define("trip", "vehicleid:i userid:i purpose:s approximatedistance:i approved:b approvedbyid:i approveddatetime:d planneddatetimebegin:d planneddatetimeend:d finished:b finishdatetime:d finalkilometerreading:i validated:b validatedatetime:d validatedbyid:i");
            Define("trippoints", "tripid:i pointid:i seqno:i throughfaredatetime:d");
            Define("pathlog", "tripid:i latitude:f longitude:f throughfaredatetime:d");

            // One valid administrator, so that a first save has a saving user.
            Save(tables["users"], new List<object> { "NEW", 0L, "admin", "Administrator", "", "", "", 0L, "", 0L, "", "", "", "", 1L, 0L, 0L, "", new byte[0], 1L, 1L });
        }

        void Define(string name, string fields)
        {
            Table table = new Table { Name = name };
            table.Fields = Columns(fields).ToList();
            table.Columns = Columns("id:i").Concat(table.Fields).Concat(Columns("createby:i createdate:d lasteditby:i lasteditdate:d valid:b")).ToList();
            tables[name] = table;
        }

        /// <summary>
        /// Columns written as "name:type name:type".
        /// </summary>
        static IEnumerable<Column> Columns(string columns)
        {
            return columns.Split(' ').Select(c => new Column { Name = c.Substring(0, c.Length - 2), Type = c[c.Length - 1] });
        }

        /// <summary>
        /// Runs one "exec procedure arguments" statement; the arguments may be literals, bare words,
        /// null, "@name = value" pairs (taken in order) or @0, @1... from parameters.
        /// </summary>
        public Result Execute(string sql, IDictionary<string, object> parameters)
        {
            List<object> args;
            string procedure = Parse(sql, parameters, out args);
            Table table;
            if (procedure == "updatemarks_sel_sp" || procedure == "updatemarks_save_sp")
                return UpdateMark(procedure, args);
            if (procedure.EndsWith("_save_sp") && tables.TryGetValue(procedure.Substring(0, procedure.Length - 8), out table))
                return Save(table, args);
            if (procedure.EndsWith("_sel_sp") && tables.TryGetValue(procedure.Substring(0, procedure.Length - 7), out table))
                return Select(table, args);
            throw new Exception("Could not find stored procedure '" + procedure + "'.");
        }

        Result Save(Table table, List<object> args)
        {
            string trantype = Text(args, 0);
            DateTime now = DateTime.Now;
            if (trantype == "DELETE" && table.Name == "map")
            {
                Dictionary<string, object> deleted = Find(table, args);
                table.Rows.Remove(deleted);
                return Rows(table, new[] { deleted }, null);
            }
            bool insert = trantype == "NEW" || (trantype == "NEW_MOB" && table.Name == "users");
            bool update = trantype == "EDIT" || (trantype == "EDIT_MOB" && table.Name == "users");
            if (!insert && !update)
                throw new Exception("Unknown trantype '" + trantype + "' for " + table.Name + "_save_sp.");
            if (args.Count != table.Fields.Count + 4)
                throw new Exception(table.Name + "_save_sp expects " + (table.Fields.Count + 4) + " arguments, got " + args.Count + ".");

            object user = Store(args[args.Count - 1], 'i');
            Dictionary<string, object> row;
            if (insert)
            {
                row = new Dictionary<string, object> { { "id", table.NextId++ }, { "createby", user }, { "createdate", now } };
                table.Rows.Add(row);
            }
            else
                row = Find(table, args);
            for (int i = 0; i < table.Fields.Count; i++)
            {
                // EDIT_MOB keeps the stored picture: a user loaded on the mobile side holds none to send back.
                if (trantype != "EDIT_MOB" || table.Fields[i].Name != "Picture")
                    row[table.Fields[i].Name] = Store(args[i + 2], table.Fields[i].Type);
            }
            row["valid"] = Store(args[args.Count - 2], 'b');
            row["lasteditby"] = user;
            row["lasteditdate"] = now;
            return Rows(table, new[] { row }, null);
        }

        Result Select(Table table, List<object> args)
        {
            string trantype = Text(args, 0);
            IEnumerable<Dictionary<string, object>> valid = table.Rows.Where(r => (bool)r["valid"]);
            switch (trantype)
            {
                case "ONE":
                    return Rows(table, table.Rows.Where(r => (long)r["id"] == Number(args, 1)), null);
                case "ONE_MOB" when table.Name == "users":
                    return Rows(table, table.Rows.Where(r => (long)r["id"] == Number(args, 1)), "Picture");
                case "ONE_WITHOUT_PICTURE" when table.Name == "map":
                    return Rows(table, table.Rows.Where(r => (long)r["id"] == Number(args, 1)), "picture");
                case "ALL_ID":
                    return Ids(valid);
                case "ALL_ID_ONMAP" when table.Name == "point":
                    Dictionary<string, object> map = Find(tables["map"], new List<object> { null, args.ElementAtOrDefault(3) });
                    return Ids(valid.Where(r =>
                        (double)r["latitude"] >= (double)map["minlatitude"] && (double)r["latitude"] <= (double)map["maxlatitude"] &&
                        (double)r["longitude"] >= (double)map["minlongitude"] && (double)r["longitude"] <= (double)map["maxlongitude"]));
                case "ONE_POINT_ID" when table.Name == "point":
                    return Ids(valid.Where(r => Equals(r["name"], Text(args, 2))));
                case "ALL_ID_FORTRIP" when table.Name == "trippoints":
                    return Ids(table.Rows.Where(r => (long)r["tripid"] == Number(args, 2)).OrderBy(r => r["seqno"]));
                case "ALL_ID_FORTRIP" when table.Name == "pathlog":
                    return Ids(table.Rows.Where(r => (long)r["tripid"] == Number(args, 2)).OrderBy(r => r["throughfaredatetime"]));
                case "ALLFORVEHICLE_ID" when table.Name == "vehiclemaintainance":
                    return Ids(table.Rows.Where(r => (long)r["vehicleid"] == Number(args, 2)));
            }
            throw new Exception("Unknown trantype '" + trantype + "' for " + table.Name + "_sel_sp.");
        }

        /// <summary>
        /// The marks that tell the maps and cities module that a table changed: "ONE, table" reads
        /// it (no row before the first mark), "UPDATE_MARK, table" raises it by one.
        /// </summary>
        Result UpdateMark(string procedure, List<object> args)
        {
            string trantype = Text(args, 0);
            string table = Text(args, 1);
            long mark;
            bool marked = updateMarks.TryGetValue(table, out mark);
            if (procedure == "updatemarks_save_sp" && trantype == "UPDATE_MARK")
            {
                updateMarks[table] = ++mark;
                marked = true;
            }
            else if (procedure != "updatemarks_sel_sp" || trantype != "ONE")
                throw new Exception("Unknown trantype '" + trantype + "' for " + procedure + ".");
            Result result = new Result();
            result.Columns.Add(new Column { Name = "updatemark", Type = 'i' });
            if (marked)
                result.Rows.Add(new object[] { mark });
            return result;
        }

        static Dictionary<string, object> Find(Table table, List<object> args)
        {
            long id = Number(args, 1);
            Dictionary<string, object> row = table.Rows.FirstOrDefault(r => (long)r["id"] == id);
            if (row == null)
                throw new Exception("There is no " + table.Name + " row with id " + id + ".");
            return row;
        }

        static Result Rows(Table table, IEnumerable<Dictionary<string, object>> rows, string leftOut)
        {
            Result result = new Result();
            result.Columns.AddRange(table.Columns.Where(c => c.Name != leftOut));
            foreach (Dictionary<string, object> row in rows)
                result.Rows.Add(result.Columns.Select(c => row[c.Name]).ToArray());
            return result;
        }

        static Result Ids(IEnumerable<Dictionary<string, object>> rows)
        {
            Result result = new Result();
            result.Columns.Add(new Column { Name = "id", Type = 'i' });
            result.Rows.AddRange(rows.Select(r => new object[] { r["id"] }));
            return result;
        }

        /// <summary>
        /// Converts an argument to the column's type as SQL Server does; an empty string sent for
        /// a datetime is 1900-01-01 00:00.
        /// </summary>
        static object Store(object value, char type)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            switch (type)
            {
                case 'd':
                    if (value is DateTime)
                        return value;
                    string text = Convert.ToString(value, Invariant);
                    return text.Length == 0 ? Zero : DateTime.Parse(text, Invariant);
                case 'i':
                    return Convert.ToInt64(value, Invariant);
                case 'f':
                    return Convert.ToDouble(value, Invariant);
                case 'b':
                    return Convert.ToInt64(value, Invariant) != 0;
                case 'x':
                    return (byte[])value;
                default:
                    return Convert.ToString(value, Invariant);
            }
        }

        static object Arg(List<object> args, int index)
        {
            if (index >= args.Count)
                throw new Exception("The procedure expects argument " + (index + 1) + ", which was not supplied.");
            return args[index];
        }

        static string Text(List<object> args, int index)
        {
            return Convert.ToString(Arg(args, index), Invariant);
        }

        static long Number(List<object> args, int index)
        {
            return Convert.ToInt64(Arg(args, index), Invariant);
        }

        static string Parse(string sql, IDictionary<string, object> parameters, out List<object> args)
        {
            int i = 0;
            string exec = Word(sql, ref i);
            // Only an exec or execute statement is run and anything else throws, whereas SQL
            // Server also runs a batch that starts with the bare procedure name and accepts any
            // other T-SQL.
            if (!exec.Equals("exec", StringComparison.OrdinalIgnoreCase) && !exec.Equals("execute", StringComparison.OrdinalIgnoreCase))
                throw new Exception("Incorrect syntax near '" + exec + "'.");
            // A schema-qualified name such as dbo.trip_save_sp is read as one word and then
            // matches no table, so it throws, where SQL Server would run the procedure.
            string procedure = Word(sql, ref i);
            args = new List<object>();
            for (Space(sql, ref i); i < sql.Length; Space(sql, ref i))
            {
                if (args.Count > 0)
                {
                    if (sql[i] != ',')
                        throw new Exception("Incorrect syntax near '" + sql.Substring(i) + "'.");
                    i++;
                    Space(sql, ref i);
                }
                int start = i;
                if (i < sql.Length && sql[i] == '@')
                {
                    // The parameter name before '=' is read and dropped, so named arguments bind
                    // by position here; SQL Server binds them by name and in any order.
                    Word(sql, ref i);
                    Space(sql, ref i);
                    if (i < sql.Length && sql[i] == '=')
                        i++;
                    else
                        i = start;
                    Space(sql, ref i);
                }
                args.Add(Value(sql, ref i, parameters));
            }
            return procedure;
        }

        static object Value(string sql, ref int i, IDictionary<string, object> parameters)
        {
            if (i < sql.Length - 1 && (sql[i] == 'N' || sql[i] == 'n') && sql[i + 1] == '\'')
                i++;
            if (i < sql.Length && sql[i] == '\'')
            {
                System.Text.StringBuilder text = new System.Text.StringBuilder();
                for (i++; ; i++)
                {
                    if (i >= sql.Length)
                        throw new Exception("Unclosed quotation mark in " + sql);
                    if (sql[i] == '\'' && (i + 1 >= sql.Length || sql[i + 1] != '\''))
                        break;
                    if (sql[i] == '\'')
                        i++;
                    text.Append(sql[i]);
                }
                i++;
                return text.ToString();
            }
            int start = i;
            while (i < sql.Length && sql[i] != ',')
                i++;
            string token = sql.Substring(start, i - start).Trim();
            object value;
            long number;
            double real;
            if (token.StartsWith("@"))
            {
                if (parameters == null || !parameters.TryGetValue(token, out value))
                    throw new Exception("Must declare the scalar variable \"" + token + "\".");
                return value;
            }
            if (token.Equals("null", StringComparison.OrdinalIgnoreCase))
                return DBNull.Value;
            if (long.TryParse(token, NumberStyles.Integer, Invariant, out number))
                return number;
            // A literal with a decimal point becomes a double here, while SQL Server types it as
            // decimal and makes it float only with an exponent.
            if (double.TryParse(token, NumberStyles.Float, Invariant, out real))
                return real;
            return token;
        }

        static string Word(string sql, ref int i)
        {
            Space(sql, ref i);
            int start = i;
            while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '.'))
                i++;
            return sql.Substring(start, i - start);
        }

        static void Space(string sql, ref int i)
        {
            while (i < sql.Length && char.IsWhiteSpace(sql[i]))
                i++;
        }
    }
}
