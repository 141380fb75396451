using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.IO;
using System.Security.Cryptography;

namespace reporterTORLETRA
{
	#region m3.5.7(I16023): new class for reading reporter.ini
	/// <summary>
	/// Used to manage the Reporter's plugin settings.
	/// </summary>
	public class PluginSettings
	{
		private string m_sSettingsFile = "";
		private string m_sConnectionStringFile = "";
        private string m_sConnectionString = "";
		private XmlDocument m_xmlDoc;
		private XmlNode m_nodeProdId;
		private XmlNode m_nodeRepFlag;
		private XmlNode m_nodeEvalFlag;
		private XmlNode m_nodeEditDbName;
		private Hashtable m_hParams;
		private const string m_xpathParentNode = "ReportPackConfiguration/Settings";
		private const string m_xpathProductId = "ReportPackConfiguration/Settings/param1";
		private const string m_xpathReporterFlag = "ReportPackConfiguration/Settings/param2";
		private const string m_xpathEvaluationFlag = "ReportPackConfiguration/Settings/param3";
		private const string m_xpathEditDatabaseName = "ReportPackConfiguration/Settings/param4";
		private const int iChunkSize = 1024;

		//Crytography objects
		private RijndaelManaged m_Rijndael;
		private UnicodeEncoding m_UnicodeConverter;
		//Encryption Key
		private byte[] m_Key = new byte[32];

		//Encryption Vector
		private byte[] m_InitVector = new byte[16];

		/// <summary>
		/// Creates an instance of the class.
		/// </summary>
		/// <param name="sSettingsFile">Settings file</param>
		/// <param name="sConnStringFile">Connection string</param>
		public PluginSettings( string sSettingsFile, string sConnStringFile)
		{
			bool bfile = false;
			// If the settings file exists, do all the file operations
			if(sSettingsFile != null && sSettingsFile.Trim() != "")
			{
				if (sSettingsFile.StartsWith("CSDF|"))
				{
					sSettingsFile = sSettingsFile.Substring(5);
					bfile = true;
				}
				m_sSettingsFile = sSettingsFile;
				//create crytography objects
				m_Rijndael = new RijndaelManaged();
				m_UnicodeConverter = new UnicodeEncoding();
				if (bfile)
				{
					this.CreateEncryptedSettingsFile();
				}
				this.LoadSettings();
			}

			if( sConnStringFile != null && sConnStringFile.Trim() != "" )
			{
				bfile = false;
				if (sConnStringFile.StartsWith("CCSF|"))
				{
					sConnStringFile = sConnStringFile.Substring(5);
					bfile = true;
				}
				m_sConnectionStringFile = sConnStringFile;
				if (bfile)
					this.CreateEncryptedConnectionStringFile();
				this.LoadConnectionString();
			}
		}
		/// <summary>
		/// Writes a connection string.
		/// </summary>
		public void SaveConnectionString()
		{
			StreamWriter streamWriter = null;
			try
			{
				this.EncryptSettings(m_sConnectionString, m_sConnectionStringFile);
			}
			catch( Exception e )
			{
				GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogError,
					e.Message );
				throw;
			}
			finally
			{
			    if ( streamWriter !=null )
				{
					streamWriter.Close();
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		//FILE OPERATIONS
		/////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Saves the settings file.
		/// </summary>
		private void SaveSettings()
		{
			//Convert data to byte array
			byte[] plainDataBuf;
			string strValue = m_xmlDoc.OuterXml;

			plainDataBuf = m_UnicodeConverter.GetBytes(strValue);
			
			//This is our encryption method
			ICryptoTransform objCryptoTransform = 
				m_Rijndael.CreateEncryptor(m_Key, m_InitVector);
		
			//This memory stream will hold the crypted data
			MemoryStream objMemoryStream = new MemoryStream();
		
			//This is where crypted data gets written to 
			CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, 
				objCryptoTransform, CryptoStreamMode.Write);
	
			//write encrypted data to objCryptoStream
			objCryptoStream.Write(plainDataBuf, 0, plainDataBuf.Length);
			objCryptoStream.Close();

			byte[] cipherDataBuf;
			cipherDataBuf = objMemoryStream.ToArray();    //Returns encrypted data

			//Write file
			Encoding oCharacterEncoding = Encoding.GetEncoding("UTF-8");
			StreamWriter w = new StreamWriter(m_sSettingsFile, false, oCharacterEncoding);		
			w.Write(Convert.ToBase64String(cipherDataBuf));
			w.Flush();
			w.Close();
		}

		/// <summary>
		/// Loads settings from the file.
		/// </summary>
		private void LoadSettings()
		{
			//Convert data to byte array
			byte[] plainDataBuf;
			byte[] cipherDataBuf;


			StreamReader objSR = new StreamReader(m_sSettingsFile);

			string strValue = objSR.ReadToEnd();
			objSR.Close();
			//This object will perform the decryption
			ICryptoTransform objDecryptorTransformation =
				m_Rijndael.CreateDecryptor(m_Key,m_InitVector);

			//cipherDataStream holds data to be encrypted
			cipherDataBuf = Convert.FromBase64String( strValue );
			MemoryStream cipherDataStream = new MemoryStream(cipherDataBuf);
		
			//Decrypt data from chipherDataStream
			CryptoStream objCryptoStream =
				new CryptoStream(cipherDataStream,objDecryptorTransformation,CryptoStreamMode.Read);

			//Hold decrypted data
			plainDataBuf = new byte[cipherDataBuf.Length];
			objCryptoStream.Read(plainDataBuf, 0, cipherDataBuf.Length);
			objCryptoStream.Close();

			// Create xml document
			m_xmlDoc = new XmlDocument();
			m_xmlDoc.LoadXml( m_UnicodeConverter.GetString(plainDataBuf).TrimEnd('\0') );
						
			XmlNodeList child_nodes = m_xmlDoc.SelectSingleNode( m_xpathParentNode ).ChildNodes;
			m_hParams = new Hashtable( child_nodes.Count );
			foreach (XmlNode childNode in child_nodes)
			{
				m_hParams.Add( childNode.Name, childNode.InnerText );
			}
		}

		/// <summary>
		/// Encrypts settings for writing.
		/// </summary>
		/// <param name="setting">Setting to encrypt</param>
		/// <param name="filename">Settings file</param>
		private void EncryptSettings(string setting, string filename)
		{
			if (m_Rijndael == null)
				m_Rijndael = new RijndaelManaged();
			if (m_UnicodeConverter == null)
				m_UnicodeConverter = new UnicodeEncoding();
			//Convert data to byte array
			byte[] plainDataBuf;
			string strValue = setting;

			plainDataBuf = m_UnicodeConverter.GetBytes(strValue);
			
			//This is our encryption method
			ICryptoTransform objCryptoTransform = 
				m_Rijndael.CreateEncryptor(m_Key, m_InitVector);
		
			//This memory stream will hold the crypted data
			MemoryStream objMemoryStream = new MemoryStream();
		
			//This is where crypted data gets written to 
			CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, 
				objCryptoTransform, CryptoStreamMode.Write);
	
			//write encrypted data to objCryptoStream
			objCryptoStream.Write(plainDataBuf, 0, plainDataBuf.Length);
			objCryptoStream.Close();

			byte[] cipherDataBuf;
			cipherDataBuf = objMemoryStream.ToArray();    //Returns encrypted data

			//Write file
			Encoding oCharacterEncoding = Encoding.GetEncoding("UTF-8");
			StreamWriter w = new StreamWriter(filename, false, oCharacterEncoding);		
			w.Write(Convert.ToBase64String(cipherDataBuf));
			w.Flush();
			w.Close();
		}

		/// <summary>
		/// Decrypts settings from a file.
		/// </summary>
		/// <param name="filename">Settings file</param>
		private string DecryptSettings(string filename)
		{
			try
			{
				if (m_Rijndael == null)
					m_Rijndael = new RijndaelManaged();
				if (m_UnicodeConverter == null)
					m_UnicodeConverter = new UnicodeEncoding();
				//Convert data to byte array
				byte[] plainDataBuf;
				byte[] cipherDataBuf;

				StreamReader objSR = new StreamReader(filename);
				string strValue = objSR.ReadToEnd();
				objSR.Close();
				//This object will perform the decryption
				ICryptoTransform objDecryptorTransformation =
					m_Rijndael.CreateDecryptor(m_Key,m_InitVector);

				//cipherDataStream holds data to be encrypted
				cipherDataBuf = Convert.FromBase64String( strValue );
				MemoryStream cipherDataStream = new MemoryStream(cipherDataBuf);
			
				//Decrypt data from chipherDataStream
				CryptoStream objCryptoStream =
					new CryptoStream(cipherDataStream,objDecryptorTransformation,CryptoStreamMode.Read);

				//Hold decrypted data
				plainDataBuf = new byte[cipherDataBuf.Length];
				objCryptoStream.Read(plainDataBuf, 0, cipherDataBuf.Length);
				objCryptoStream.Close();
				return m_UnicodeConverter.GetString(plainDataBuf).TrimEnd('\0');
			}
			catch (System.Exception )
			{
				// do nothind, we can return blank instead of throwing error.
				return "";
			}
		}

		/// <summary>
		/// Loads a connection string.
		/// </summary>
		private void LoadConnectionString()
		{
			StreamReader input = null;
			try
			{
				m_sConnectionString = DecryptSettings(m_sConnectionStringFile);
				if (!m_sConnectionString.ToLower().Contains("provider="))
				{
					input = new StreamReader( m_sConnectionStringFile );
					m_sConnectionString = this.GetModified( m_sModifiedKey, input.ReadToEnd() );
				}
			}
			catch ( Exception e )
			{
				GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogError, 
					e.Message );
			}
			finally
			{
				if ( input != null )
				{
					input.Close();
				}
			}
		}

		private string m_sModifiedKey = "PLACEHOLDER_KEY";

		private string GetModified( string szKey, string szEncData )
		{
			int iKey = 0;
			int xpos = 0;
			int a,b;
			char EncChar;
			StringBuilder returnedString = new StringBuilder();
			while (xpos < szEncData.Length)
			{
				a = (int)(szEncData[xpos++] - 33) & 3;
				if (xpos == szEncData.Length) break;
				b = szEncData[xpos++] - 33;
				if (a == 3) a = 2;
				EncChar = (char)((a * 90) + b);
				if (szKey[0] != 0)
				{
					EncChar -= szKey[iKey++];
					if (iKey == szKey.Length) iKey = 0;
				}
				returnedString.Append(EncChar);
			}
			returnedString.Append('\0');
			return returnedString.ToString();
		}

		private string SetModified( string szKey, string szData )
		{
			int pos = 0, iKey = 0;
			int a, b, r, EncChar;
			StringBuilder returnedString = new StringBuilder();
			Random rnd = new Random();
			while (pos < szData.Length)
			{
				if (szKey[0] == 0) EncChar = szData[pos++];
				else
				{
					EncChar = szData[pos++] + szKey[iKey++];
					if (iKey == szKey.Length) iKey = 0;
				}
				a = EncChar / 90;
				b = EncChar % 90;
				r = rnd.Next() % 90;
				r &= -4;
				r |= a;
				if (a == 2) r = r | rnd.Next() % 2;
				returnedString.Append((char)(r + 33));
				returnedString.Append((char)(b + 33));
			}
			returnedString.Append('\0');
			return returnedString.ToString();
		}

		/// <summary>
		/// Creates an encrypted settings file.
		/// </summary>
		private void CreateEncryptedSettingsFile()
		{
			m_xmlDoc = new XmlDocument();
			m_xmlDoc.Load(m_sSettingsFile);
			m_nodeProdId = m_xmlDoc.SelectSingleNode(m_xpathProductId);
			m_nodeRepFlag = m_xmlDoc.SelectSingleNode(m_xpathReporterFlag);
			m_nodeEvalFlag = m_xmlDoc.SelectSingleNode(m_xpathEvaluationFlag);
			m_nodeEditDbName = m_xmlDoc.SelectSingleNode(m_xpathEditDatabaseName);
			this.SaveSettings();
		}

		/// <summary>
		/// Creates an encrypted connection string file.
		/// </summary>
		private void CreateEncryptedConnectionStringFile()
		{
			// A plain connection string already in the file is encrypted in place
			if (File.Exists(m_sConnectionStringFile))
			{
				this.EncryptSettings(File.ReadAllText(m_sConnectionStringFile), m_sConnectionStringFile);
				return;
			}
			//Write file
			Encoding oCharacterEncoding = Encoding.GetEncoding("UTF-8");
			StreamWriter w = new StreamWriter(m_sConnectionStringFile, false, oCharacterEncoding);		
			w.Close();
		}
		#region PROPERTIES
		//string ConnectionString
		public string ConnectionString
		{
			get
			{
				return m_sConnectionString;
			}
			set
			{
				m_sConnectionString = value;
			}
		}

		///<summary>
		///int ProductId
		///</summary>
		public int ProductId
		{
			get
			{
				try
				{
					return Convert.ToInt32(m_hParams["param1"]);
				}
				catch( Exception e )
				{
					GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogError,
						e.Message );

					return -1;
				}
			}
		}

		///<summary>
		///int ReporterFlag
		///</summary>
		public int ReporterFlag
		{
			get
			{
				try
				{
					return Convert.ToInt32(m_hParams["param2"].ToString(),16);
				}
				catch( Exception e )
				{
					GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogError,
						e.Message );

					return -1;
				}
			}
		}

		///<summary>
		///int EvaluationFlag
		///</summary>
		public int EvaluationFlag
		{
			get
			{
				try
				{
					return Convert.ToInt32(m_hParams["param3"].ToString(),16);
				}
				catch( Exception e )
				{
					GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogError,
						e.Message );

					return -1;
				}
			}
		}

		///<summary>
		///int EditDatabaseName
		///</summary>
		public int EditDatabaseName
		{
			get
			{
				try
				{
					return Convert.ToInt32(m_hParams["param4"]);
				}
				catch( Exception e )
				{
					GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogError,
						e.Message );

					return -1;
				}
			}
		}


		public System.Collections.Hashtable SettingsTable
		{
			get
			{
				return m_hParams;
			}
		}

		#endregion
	}
	

	#endregion
}
