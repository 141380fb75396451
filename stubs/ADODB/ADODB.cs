// Stand-in for the ADODB COM library (ActiveX Data Objects): Connection, Command and Recordset
// with the members the report plug-in calls. A Jet/Access connection string
// (Provider=Microsoft.Jet.OLEDB.4.0;Data Source=<file>) is handed on to Mono.Data.Sqlite on that
// file, a relative path being taken from the folder of this assembly (the program's home folder).
// A SQL Server connection string (Provider=SQLOLEDB...;Data Source=<server>;Initial Catalog=<db>;
// User ID/Password, or Integrated Security=SSPI for the login of this process's user) is handed on
// to PostgreSQL, which stands in for SQL Server, through Npgsql: the server name is the host.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;
using Npgsql;
using NpgsqlTypes;

namespace ADODB
{
	public enum ObjectStateEnum { adStateClosed = 0, adStateOpen = 1 }
	public enum CursorTypeEnum { adOpenForwardOnly = 0 }
	public enum LockTypeEnum { adLockReadOnly = 1 }
	public enum DataTypeEnum { adVarWChar = 202 }
	public enum ParameterDirectionEnum { adParamInput = 1 }

	public class Connection
	{
		private DbConnection m_conn;
		public int ConnectionTimeout = 15;
		public int CommandTimeout = 30;

		public int State
		{
			get { return m_conn != null && m_conn.State == System.Data.ConnectionState.Open ? (int)ObjectStateEnum.adStateOpen : (int)ObjectStateEnum.adStateClosed; }
		}

		internal DbConnection Provider { get { return m_conn; } }

		public void Open(string ConnectionString, string UserID = "", string Password = "", int Options = -1)
		{
			DbConnectionStringBuilder cs = new DbConnectionStringBuilder();
			cs.ConnectionString = ConnectionString;
			string sProvider = cs.ContainsKey("Provider") ? cs["Provider"].ToString() : "";
			string sSource = cs.ContainsKey("Data Source") ? cs["Data Source"].ToString() : "";
			if (sProvider.StartsWith("Microsoft.Jet.OLEDB", StringComparison.OrdinalIgnoreCase))
			{
				string sFile = sSource.Replace('\\', Path.DirectorySeparatorChar);
				if (!Path.IsPathRooted(sFile))
					sFile = Path.Combine(Path.GetDirectoryName(typeof(Connection).Assembly.Location), sFile);
				// Jet does not create a missing database; SQLite would.
				if (!File.Exists(sFile))
					throw new FileNotFoundException("Could not find file '" + sSource + "'.", sSource);
				SqliteConnection conn = new SqliteConnection("Data Source=" + sFile + ";Default Timeout=" + ConnectionTimeout);
				conn.Open();
				m_conn = conn;
			}
			else if (sProvider.StartsWith("SQLOLEDB", StringComparison.OrdinalIgnoreCase))
			{
				NpgsqlConnectionStringBuilder pg = new NpgsqlConnectionStringBuilder();
				pg.Host = sSource;
				pg.Database = Value(cs, "Initial Catalog");
				pg.Timeout = Math.Min(ConnectionTimeout, 1024);
				pg.CommandTimeout = CommandTimeout;
				string sIntegrated = Value(cs, "Integrated Security").ToLower();
				if (sIntegrated == "sspi" || sIntegrated == "true")
					pg.Username = Environment.UserName;
				else
				{
					pg.Username = UserID.Length > 0 ? UserID : Value(cs, "User ID");
					pg.Password = Password.Length > 0 ? Password : Value(cs, "Password");
				}
				NpgsqlConnection conn = new NpgsqlConnection(pg.ConnectionString);
				conn.Open();
				m_conn = conn;
			}
			else
				throw new NotSupportedException("Provider cannot be found: '" + sProvider + "'.");
		}

		private static string Value(DbConnectionStringBuilder cs, string key)
		{
			return cs.ContainsKey(key) ? cs[key].ToString() : "";
		}

		public void Close()
		{
			if (m_conn != null)
				m_conn.Close();
			m_conn = null;
		}
	}

	public class Parameter
	{
		public object Value;
	}

	public class Parameters
	{
		private List<Parameter> m_list = new List<Parameter>();
		public int Count { get { return m_list.Count; } }
		public Parameter this[int index] { get { return m_list[index]; } }
		public void Append(object Object) { m_list.Add((Parameter)Object); }
	}

	/// <summary>A query with positional (?) parameters, bound in the order they were appended.</summary>
	public class Command
	{
		public Connection ActiveConnection;
		public string CommandText = "";
		public int CommandTimeout = 30;
		private Parameters m_params = new Parameters();
		public Parameters Parameters { get { return m_params; } }

		public Parameter CreateParameter(string Name = "", DataTypeEnum Type = DataTypeEnum.adVarWChar, ParameterDirectionEnum Direction = ParameterDirectionEnum.adParamInput, int Size = 0, object Value = null)
		{
			Parameter p = new Parameter();
			p.Value = Value;
			return p;
		}

		internal DbCommand Prepare(Connection conn)
		{
			if (conn == null || conn.State != (int)ObjectStateEnum.adStateOpen)
				throw new InvalidOperationException("Operation is not allowed when the object is closed.");
			DbCommand cmd = conn.Provider.CreateCommand();
			bool bNamed = cmd is NpgsqlCommand;
			cmd.CommandText = bNamed ? Placeholders(CommandText) : CommandText;
			cmd.CommandTimeout = CommandTimeout;
			for (int i = 0; i < m_params.Count; i++)
			{
				DbParameter p = cmd.CreateParameter();
				p.Value = m_params[i].Value ?? DBNull.Value;
				// Named @p1, @p2, ... for PostgreSQL; a text value is sent untyped so the server
				// converts it to the type its place needs, as SQL Server converts a string.
				if (bNamed)
				{
					p.ParameterName = "p" + (i + 1);
					if (p.Value is string)
						((NpgsqlParameter)p).NpgsqlDbType = NpgsqlDbType.Unknown;
				}
				cmd.Parameters.Add(p);
			}
			return cmd;
		}

		/// <summary>The SQL with each ? outside quotes replaced by @p1, @p2, ... in order.</summary>
		private static string Placeholders(string sql)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			char quote = '\0';
			int n = 0;
			foreach (char c in sql)
			{
				if (quote != '\0')
					quote = c == quote ? '\0' : quote;
				else if (c == '\'' || c == '"')
					quote = c;
				else if (c == '?')
				{
					sb.Append("@p").Append(++n);
					continue;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}

	public class Field
	{
		internal Field(string name, object value) { Name = name; Value = value; }
		public string Name { get; private set; }
		public object Value { get; private set; }
	}

	public class Fields
	{
		private Recordset m_rs;
		internal Fields(Recordset rs) { m_rs = rs; }
		public int Count { get { return m_rs.m_names.Length; } }
		public Field this[object Index]
		{
			get
			{
				int i = Index is string ? Array.IndexOf(m_rs.m_names, (string)Index) : Convert.ToInt32(Index);
				if (i < 0 || i >= Count)
					throw new IndexOutOfRangeException("Item cannot be found in the collection.");
				return new Field(m_rs.m_names[i], m_rs.EOF ? null : m_rs.m_rows[m_rs.m_pos][i]);
			}
		}
	}

	/// <summary>A static, read-only cursor over the rows the query returned.</summary>
	public class Recordset
	{
		internal string[] m_names = new string[0];
		internal List<object[]> m_rows = new List<object[]>();
		internal int m_pos;

		public bool EOF { get { return m_pos >= m_rows.Count; } }
		public Fields Fields { get { return new Fields(this); } }

		/// <summary>Source is a Command, run on its ActiveConnection.</summary>
		public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
		{
			Command cmd = (Command)Source;
			using (DbCommand dbCmd = cmd.Prepare(cmd.ActiveConnection))
			using (DbDataReader reader = dbCmd.ExecuteReader())
			{
				m_names = new string[reader.FieldCount];
				for (int i = 0; i < reader.FieldCount; i++)
					m_names[i] = reader.GetName(i);
				m_rows.Clear();
				while (reader.Read())
				{
					object[] row = new object[reader.FieldCount];
					reader.GetValues(row);
					m_rows.Add(row);
				}
			}
			m_pos = 0;
		}

		public void MoveNext() { if (!EOF) m_pos++; }

		public void Close()
		{
			m_rows.Clear();
		}
	}
}
