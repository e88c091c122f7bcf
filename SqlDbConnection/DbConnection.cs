/*
 * Runs SQL text or stored procedures against SQL Server and returns the rows as a DataTable, a
 * list of value lists, or a list of column-to-value dictionaries. One SqlConnection, SqlCommand
 * and SqlDataAdapter per instance are reused by every call. The procedure helpers build an "exec"
 * string with numbered parameters on a fresh command, then hand it to the matching command method.
 * That method fills a table named RESULT and reshapes it as needed. Any failure closes the
 * connection and is rethrown with a localized message plus the command text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Resources;
using System.Text;

namespace SqlDbConnection
{
   public class DbConnection
    {
        /// <summary>
        /// Shared across the process; every constructor call overwrites it, so the most recently
        /// built instance is what GetInstance returns.
        /// </summary>
        static DbConnection ConnectionInstance;
        /// <summary>
        /// Static, so constructing an instance with a new string also changes the string the
        /// parameterless GetInstance uses later.
        /// </summary>
        public static string ConnectionString { get; set; }

        private CultureInfo culture = CultureInfo.CurrentCulture;
        /// <summary>
        /// Looks up localized error text from the SqlDbConnection.Language resources; only the
        /// ErroinInProcessingCommand key is read here.
        /// </summary>
        private ResourceManager rm = new ResourceManager("SqlDbConnection.Language", typeof(DbConnection).Assembly);

        /// <summary>
        /// These three objects are per-instance state reused by every call, so one instance runs
        /// one command at a time.
        /// </summary>
        SqlConnection Connection = new SqlConnection();
        SqlCommand Command = new SqlCommand();
        SqlDataAdapter Adapter = new SqlDataAdapter();

        public DbConnection( string connectionString)
        {
            ConnectionString = connectionString;
            Connection.ConnectionString = ConnectionString;
           
            ConnectionInstance = this;

        }

        /// <summary>
        /// Creates an instance from the static ConnectionString only when none exists; the
        /// constructor registers it, so later calls get the same object.
        /// </summary>
        public static DbConnection GetInstance() {

            if (ConnectionInstance == null) {
                return new DbConnection(ConnectionString);
            }
            return ConnectionInstance;
        }

        /// <summary>
        /// The argument is used only when no instance exists yet; otherwise it is ignored and the
        /// existing instance is returned.
        /// </summary>
        public static DbConnection GetInstance(string connectionString) {

            if (ConnectionInstance == null)
            {
                return new DbConnection(connectionString);
            }
            return ConnectionInstance;
        }

        /// <summary>
        /// Runs the text on the shared Command, so any parameters already attached by a procedure
        /// helper are sent along with it.
        /// </summary>
        public DataTable DoCommand(string command)
        {
            try
            {
               
                    Command.CommandText = command;
                    Command.Connection = Connection;

                    Adapter.SelectCommand = Command;
                    SqlCommandBuilder cb = new SqlCommandBuilder(Adapter);


                    // Opened explicitly and closed after Fill on both paths, so the next call can
                    // open it again.
                    Connection.Open();

                    DataTable resultTable = new DataTable();

                    resultTable.TableName = "RESULT";

                    Adapter.Fill(resultTable);

                    Connection.Close();

                    return resultTable;
                
            }
            catch (Exception Ex)
            {
                // Closes before rethrowing so a failed call does not leave the connection open,
                // which would make the next Open throw.
                Connection.Close();
                // The message is the resource text, the command in quotes, a newline, and the
                // original error message; the original exception object is not attached.
                throw new Exception(rm.GetString("ErroinInProcessingCommand", culture) + " '" + command + "'.\n" + Ex.Message);

            }

        }

        /// <summary>
        /// Builds the call text from numbered placeholders and binds each string argument to its
        /// placeholder before delegating to DoCommand.
        /// </summary>
        public DataTable DoExecProcedure(string procedure, params string[] parameters) {

            string command = "exec " + procedure;
            // A fresh command keeps parameters from earlier calls from piling up on the shared
            // one.
            Command = new SqlCommand();

            // For procedure "p" with arguments "a" and "b", the text becomes "exec p @0, @1", with
            // @0 bound to "a" and @1 to "b". With no arguments it is just "exec p".
            for (int i = 0; i < parameters.Length;i++ ) {

                if (i > 0) {
                    command += ",";
                }

                command += " @" + i.ToString();
                Command.Parameters.AddWithValue("@" + i.ToString(), parameters[i]);
            }

            return DoCommand(command);
        }

        /// <summary>
        /// Same query flow as DoCommand, but each row is copied into a list of values in column
        /// order.
        /// </summary>
        public List<List<object>> DoCommandList(string command)
        {
            try
            {
                List<List<object>> resultList = new List<List<object>>();

                Command.CommandText = command;
                Command.Connection = Connection;

                Adapter.SelectCommand = Command;
                SqlCommandBuilder cb = new SqlCommandBuilder(Adapter);


                Connection.Open();

                DataTable resultTable = new DataTable();

                resultTable.TableName = "RESULT";

                Adapter.Fill(resultTable);

                Connection.Close();

                // Values are copied as they come from the table, so database nulls appear as
                // DBNull.Value rather than null.
                for (int i = 0; i < resultTable.Rows.Count; i++)
                {
                    List<object> row = new List<object>();
                    for (int j = 0; j < resultTable.Columns.Count; j++)
                    {
                        row.Add(resultTable.Rows[i][j]);
                    }
                    resultList.Add(row);
                }

                return resultList;

            }
            catch (Exception Ex)
            {
                Connection.Close();
                throw new Exception(rm.GetString("ErroinInProcessingCommand", culture) + " '" + command + "'.\n" + Ex.Message);

            }
        }

        public List<List<object>> DoExecProcedureList(string procedure, params string[] parameters)
        {
            string command = "exec " + procedure;
            Command = new SqlCommand();

            for (int i = 0; i < parameters.Length; i++)
            {

                if (i > 0)
                {
                    command += ",";
                }

                command += " @" + i.ToString();
                Command.Parameters.AddWithValue("@" + i.ToString(), parameters[i]);
            }

            return DoCommandList(command);
        }

        /// <summary>
        /// Each row becomes a dictionary keyed by column caption, which defaults to the column
        /// name.
        /// </summary>
        public List<Dictionary<string, object>> DoCommandDict(string command)
        {
            try
            {
                List<Dictionary<string, object>> resultDict = new List<Dictionary<string, object>>();

                Command.CommandText = command;
                Command.Connection = Connection;

                Adapter.SelectCommand = Command;
                SqlCommandBuilder cb = new SqlCommandBuilder(Adapter);


                Connection.Open();

                DataTable resultTable = new DataTable();

                resultTable.TableName = "RESULT";

                Adapter.Fill(resultTable);

                Connection.Close();
                
                for (int i = 0; i < resultTable.Rows.Count; i++)
                {
                    Dictionary<string, object> row = new Dictionary<string, object>();
                    for (int j = 0; j < resultTable.Columns.Count; j++)
                    {
                        // Two result columns with the same caption make Add throw, which is then
                        // rewrapped by the catch below.
                        row.Add(resultTable.Columns[j].Caption, resultTable.Rows[i][j]);
                    }
                    resultDict.Add(row);
                }

                return resultDict;

            }
            catch (Exception Ex)
            {
                Connection.Close();
                throw new Exception(rm.GetString("ErroinInProcessingCommand", culture) + " '" + command + "'.\n" + Ex.Message);

            }
        }

        public List<Dictionary<string,object>> DoExecProcedureDict(string procedure, params string[] parameters)
        {
            string command = "exec " + procedure;
            Command = new SqlCommand();

            for (int i = 0; i < parameters.Length; i++)
            {

                if (i > 0)
                {
                    command += ",";
                }

                command += " @" + i.ToString();
                Command.Parameters.AddWithValue("@" + i.ToString(), parameters[i]);
            }

            return DoCommandDict(command);
        }
        /// <summary>
        /// Unlike the other helpers, this takes object values, so each parameter's SQL type follows
        /// the value's runtime type rather than always being a string.
        /// </summary>
        public List<Dictionary<string, object>> DoExecProcedureOrderedParameters(string procedure, List<object> parameters)
        {
            string command = "exec " + procedure;
            Command = new SqlCommand();
            for (int i = 0; i < parameters.Count; i++)
            {

                if (i > 0)
                {
                    command += ",";
                }

                command += " @" + i.ToString();
                
            }

            // Placeholders are built before the try, but values are bound inside it, so a binding
            // failure is wrapped with the command text.
            try
            {
                List<Dictionary<string, object>> resultDict = new List<Dictionary<string, object>>();

                Command.CommandText = command;
                Command.Connection = Connection;
                for (int i = 0; i < parameters.Count; i++)
                {
                    Command.Parameters.AddWithValue("@" + i.ToString(), parameters[i]);
                }

                Adapter.SelectCommand = Command;
                SqlCommandBuilder cb = new SqlCommandBuilder(Adapter);


                Connection.Open();

                DataTable resultTable = new DataTable();

                resultTable.TableName = "RESULT";

                Adapter.Fill(resultTable);

                Connection.Close();

                for (int i = 0; i < resultTable.Rows.Count; i++)
                {
                    Dictionary<string, object> row = new Dictionary<string, object>();
                    for (int j = 0; j < resultTable.Columns.Count; j++)
                    {
                        row.Add(resultTable.Columns[j].Caption, resultTable.Rows[i][j]);
                    }
                    resultDict.Add(row);
                }

                return resultDict;

            }
            catch (Exception Ex)
            {
                Connection.Close();
                throw new Exception(rm.GetString("ErroinInProcessingCommand", culture) + " '" + command + "'.\n" + Ex.Message);

            }
        }
    }
}
