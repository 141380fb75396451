using System;
using System.Net.Sockets;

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
		/// The databases of SQLServer, or null when the login fails. No SQL Server client is part
		/// of this program yet, so no login succeeds.
		/// </summary>
		public string[] EnumerateSQLServersDatabases()
		{
			return null;
		}
	}
}
