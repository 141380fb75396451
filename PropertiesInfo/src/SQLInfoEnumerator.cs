using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Npgsql;

namespace PropertiesInfo
{
	/// <summary>
	/// Lists the SQL Servers and the databases of one server for the SQL Server configuration
	/// control, and remembers the server, login and password of the last database listing.
	/// </summary>
	public class SQLInfoEnumerator
	{
		// PostgreSQL on this machine stands in for SQL Server.
		private const int _ServerPort = 5432;

		private string m_sSQLServer = "";
		private string m_sUsername = "";
		private string m_sPassword = "";

		public string SQLServer
		{
			get { return m_sSQLServer; }
			set { m_sSQLServer = value; }
		}

		public string Username
		{
			get { return m_sUsername; }
			set { m_sUsername = value; }
		}

		public string Password
		{
			get { return m_sPassword; }
			set { m_sPassword = value; }
		}

		/// <summary>
		/// The servers that answer: this machine when its database server listens, else none.
		/// </summary>
		public string[] EnumerateSQLServers()
		{
			try
			{
				using(TcpClient client = new TcpClient())
				{
					client.Connect("localhost", _ServerPort);
					return new string[] { "localhost" };
				}
			}
			catch(SocketException)
			{
				return new string[0];
			}
		}

		/// <summary>
		/// The databases of SQLServer that take connections, listed under Username and Password (no
		/// user name: this process's user), or null when the server refuses the login. A server
		/// that cannot be reached throws exNoSql.
		/// </summary>
		public string[] EnumerateSQLServersDatabases()
		{
			NpgsqlConnectionStringBuilder cs = new NpgsqlConnectionStringBuilder();
			cs.Host = m_sSQLServer;
			cs.Database = "postgres";
			cs.Username = m_sUsername.Length > 0 ? m_sUsername : Environment.UserName;
			cs.Password = m_sPassword;
			cs.Pooling = false;
			List<string> databases = new List<string>();
			try
			{
				using(NpgsqlConnection conn = new NpgsqlConnection(cs.ConnectionString))
				{
					conn.Open();
					using(NpgsqlCommand cmd = new NpgsqlCommand("SELECT datname FROM pg_database WHERE datallowconn AND NOT datistemplate ORDER BY datname", conn))
					using(NpgsqlDataReader reader = cmd.ExecuteReader())
						while(reader.Read())
							databases.Add(reader.GetString(0));
				}
			}
			catch(PostgresException)
			{
				return null;
			}
			catch(NpgsqlException e)
			{
				// Without an inner error the client itself gave up the login (no password given).
				if(e.InnerException == null)
					return null;
				throw new ApplicationException(Properties.Resources.exNoSql, e);
			}
			catch(SocketException e)
			{
				throw new ApplicationException(Properties.Resources.exNoSql, e);
			}
			return databases.ToArray();
		}
	}
}
