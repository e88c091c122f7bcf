/*
 * Runs SQL text and stored procedures against SQL Server through a shared DbConnection instance,
 * returning results as a DataTable, a list of value lists, or a list of column-keyed dictionaries.
 * The exec helpers build an "exec name @0, @1, ..." text, bind their arguments to a fresh
 * SqlCommand in the Command field, then hand off to the matching Do method, which reuses that
 * command and the adapter. Each query opens the connection, fills a table named RESULT and closes
 * the connection again, also on failure, where the error is rethrown with a localized prefix and
 * the command text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Data;
using System.Data.SqlClient;

namespace SqlDbConnectionMobile
{
	public class DbConnection
	{
		//singleton
		private static DbConnection ConnectionInstance;
		/// <summary>
		/// Static, so every instance shares it; each constructor call overwrites it, and the
		/// parameterless GetInstance passes it on when no instance exists yet.
		/// </summary>
		private static String connectionString;

		public static String ConnectionString
		{
		  get{return connectionString;}
		  set{connectionString = value;}
		}

		//resources
		CultureInfo culture = CultureInfo.CurrentCulture;
		/// <summary>
		/// Supplies the localized prefix of the error messages thrown from the catch blocks, looked
		/// up in the culture captured when the instance was created.
		/// </summary>
		ResourceManager rm = new ResourceManager("SqlDbConnectionMobile.Language", typeof(DbConnection).Assembly);

		//db connection stuff
		SqlConnection Connection = new SqlConnection();
		/// <summary>
		/// Shared by the Do methods; the exec methods replace it, so parameters bound there stay on
		/// it for later plain Do calls until the next exec call replaces it again.
		/// </summary>
		SqlCommand Command = new SqlCommand();
		SqlDataAdapter Adapter = new SqlDataAdapter();

		/// <summary>
		/// Every construction replaces the shared instance and the static connection string, so an
		/// object built directly also becomes what GetInstance returns.
		/// </summary>
		public DbConnection(String connectionString)
		{
		  ConnectionString = connectionString;
		  Connection.ConnectionString = ConnectionString;
		  ConnectionInstance = this;
		}

		public static DbConnection GetInstance()
		{
		  if(ConnectionInstance == null)
		    return new DbConnection(connectionString);
		  return ConnectionInstance;
		}

		/// <summary>
		/// The argument is used only when no instance exists yet; otherwise the existing instance
		/// is returned with its own connection string.
		/// </summary>
		public static DbConnection GetInstance(String connectionString)
		{
		  if (ConnectionInstance == null)
		    return new DbConnection(connectionString);
		  return ConnectionInstance;
		}



		/// <summary>
		/// Reuses the shared Command, so any parameters bound by an earlier exec call are still
		/// attached here.
		/// </summary>
		public DataTable DoCommand(String command)
		{
		  try
		    {
		      //Do Command
		      Command.CommandText = command;
		      Command.Connection = Connection;
		      Adapter.SelectCommand = Command;
		      SqlCommandBuilder cmb = new SqlCommandBuilder(Adapter);
		      Connection.Open();
		      DataTable result = new DataTable();
		      result.TableName = "RESULT";
		      Adapter.Fill(result);
		      Connection.Close();
		      return result;
		    }
		  catch(Exception e)
		    {
		      // Closing here keeps the connection from staying open after a failed Open or Fill.
		      Connection.Close();
		      // Only the message of the caught exception is kept, appended after the localized
		      // text and the quoted command.
		      throw new Exception(rm.GetString("ErroinInProcessingCommand",culture) + " '" + command + "'.\n" + e.Message);
		    }
		}

		public DataTable DoExecProcedure(String procedure, params String[] parameters)
		{
		  // For procedure "p" and arguments "a", "b", the loop yields "exec p @0, @1" with @0 =
		  // "a" and @1 = "b"; with no arguments it stays "exec p".
		  String command = "exec "+procedure;
		  // A new command drops the parameters from any earlier call before the new ones are
		  // bound.
		  Command = new SqlCommand();
		  for (int i = 0; i < parameters.Length; i++)
		    {
		      if (i > 0)
		        command += ",";
		      command += " @" + i.ToString();
		      Command.Parameters.AddWithValue("@" + i.ToString(), parameters[i]);
		    }
		  return DoCommand(command);
		}

		public List<List<object>> DoCommandList(String command)
		{
		  try
		    {
		      List<List<Object>> list = new List<List<Object>>();
		      
		      //Do Command

		      Command.CommandText = command;
		      Command.Connection = Connection;
		      Adapter.SelectCommand = Command;
		      SqlCommandBuilder cmb = new SqlCommandBuilder(Adapter);
		      Connection.Open();
		      DataTable result = new DataTable();
		      result.TableName = "RESULT";
		      Adapter.Fill(result);
		      Connection.Close();

		      // Each row becomes a list of its values in column order; an empty result gives an
		      // empty list.
		      for (int i = 0; i < result.Rows.Count; i++)
			{
			  List<Object> line = new List<Object>();
			  for (int j = 0; j < result.Columns.Count; j++)
			    {
			      line.Add(result.Rows[i][j]);
			    }
			  list.Add(line);
			}
		      return list;
		    }
		  catch(Exception e)
		    {
			Connection.Close();
		      throw new Exception(rm.GetString("ErroinInProcessingCommand",culture) + " '" + command + "'.\n" + e.Message);
		    }
		}

		public List<List<Object>> DoExecProcedureList(String procedure, params String[] parameters)
		{
		  String command = "exec "+procedure;
		  Command = new SqlCommand();
		  for (int i = 0; i < parameters.Length; i++)
		    {
		      if (i > 0)
		        command += ",";
		      command += " @" + i.ToString();
		      Command.Parameters.AddWithValue("@" + i.ToString(), parameters[i]);
		    }
		  return DoCommandList(command);
		}

		public List<Dictionary<String, Object>> DoCommandDict(String command)
		{
		  try
		    {
		      List<Dictionary<String, Object>> list = new List<Dictionary<String, Object>>();
		      
		      //Do Command

		      Command.CommandText = command;
		      Command.Connection = Connection;
		      Adapter.SelectCommand = Command;
		      SqlCommandBuilder cmb = new SqlCommandBuilder(Adapter);
		      Connection.Open();
		      DataTable result = new DataTable();
		      result.TableName = "RESULT";
		      Adapter.Fill(result);
		      Connection.Close();

		      for (int i = 0; i < result.Rows.Count; i++)
		      {
		          Dictionary<String, Object> line = new Dictionary<String, Object>();
		          for (int j = 0; j < result.Columns.Count; j++)
		          {
		              // Keys are column captions, which default to the column names; two columns
		              // with the same caption make Add throw, and that error is rewrapped by the
		              // catch below.
		              line.Add(result.Columns[j].Caption, result.Rows[i][j]);
		          }
		          list.Add(line);
		      }
		      return list;
		    }
		  catch(Exception e)
		    {
			Connection.Close();
		      throw new Exception(rm.GetString("ErroinInProcessingCommand",culture) + " '" + command + "'.\n" + e.Message);
		    }
		}

		public List<Dictionary<String, Object>> DoExecProcedureDict(String procedure, params String[] parameters)
		{
		  String command = "exec "+procedure;
		  Command = new SqlCommand();
		  for (int i = 0; i < parameters.Length; i++)
		    {
		      if (i > 0)
		        command += ",";
		      command += " @" + i.ToString();
		      Command.Parameters.AddWithValue("@" + i.ToString(), parameters[i]);
		    }
		  return DoCommandDict(command);
		}
        
		/// <summary>
		/// Unlike the other exec methods, this one takes objects, so AddWithValue binds each value
		/// with its own type instead of as a string.
		/// </summary>
		public List<Dictionary<String, Object>> DoExecProcedureOrderedParameters(String procedure, List<Object> parameters)
        {
		    String command = "exec "+procedure;
            Command = new SqlCommand();
		    for (int i = 0; i < parameters.Count; i++)
		    {
		        if (i > 0)
		            command += ",";
		        command += " @" + i.ToString();
		    }
		    try
		    {
		        List<Dictionary<String, Object>> list = new List<Dictionary<String, Object>>();

		        //Do Command

		        Command.CommandText = command;
		        Command.Connection = Connection;
		        // Binding happens inside the try, so a failure while adding parameters is also
		        // reported with the built command text.
		        for (int i = 0; i < parameters.Count; i++)
		        {
		            Command.Parameters.AddWithValue("@" + i.ToString(), parameters[i]);
		        }
		        Adapter.SelectCommand = Command;
		        SqlCommandBuilder cmb = new SqlCommandBuilder(Adapter);
		        Connection.Open();
		        DataTable result = new DataTable();
		        result.TableName = "RESULT";
		        Adapter.Fill(result);
		        Connection.Close();

		        for (int i = 0; i < result.Rows.Count; i++)
		        {
		            Dictionary<String, Object> line = new Dictionary<String, Object>();
		            for (int j = 0; j < result.Columns.Count; j++)
		            {
		                line.Add(result.Columns[j].Caption, result.Rows[i][j]);
		            }
		            list.Add(line);
		        }
		        return list;
		    }
		    catch (Exception e)
		    {
		        Connection.Close();
		        throw new Exception(rm.GetString("ErroinInProcessingCommand", culture) + " '" + command + "'.\n" + e.Message);
		    }
        }
	}
}
