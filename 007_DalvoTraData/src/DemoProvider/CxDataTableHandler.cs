/*
 * Holds one DataTable for a demo connection and persists it with BinaryFormatter to a file in the
 * connection folder named by a new GUID. After a successful save the table can be dropped from
 * memory, and it is reloaded from the file on the next Table access.
 */
using System;
using System.Data;
using System.IO;
using DalvoTra.Utils;
using DalvoTra.Data;
using System.Runtime.Serialization.Formatters.Binary;


namespace DalvoTra.Data.DemoProvider
{
	public class CxDataTableHandler
	{
		private DataTable m_Table;
		private CxDemoConnection m_Connection;
		private string m_StorageName;
		private string m_FileName;
		private bool m_IsSaved;

		public CxDataTableHandler(CxDemoConnection connection,string storageName, DataTable dt)
		{
			m_Table = dt;
			m_Connection = connection;
			m_StorageName = storageName;
			m_FileName = Guid.NewGuid().ToString();
			SaveStorage(m_FileName,dt);
		}

		private CxDemoConnection Connection
		{
			get	{return m_Connection;}
		}

		private string ConnectionFolder
		{
			get {return Connection.ConnectionFolder;}
		}

		public  string StorageName
		{
			get{return m_StorageName;}
		}

		public string FileName
		{
			get {return m_FileName;}
		}


		public DataTable Table
		{
			get
			{
				// After CloseReader or CloseModifer has set m_Table to null, this reloads the
				// table from the file, and IsClosed becomes false again.
				if (m_Table != null)
					return m_Table;
				m_Table = LoadStorage(FileName);
				return m_Table;
			}
		}

		public bool IsClosed
		{
			get {return m_Table == null;}
		}

		public void CloseReader()
		{
			if (IsClosed)
				return;
			// Drops the table only when the last save succeeded, so unsaved in-memory data is
			// kept.
			if (m_IsSaved)
				m_Table = null;
		}

		public void CloseModifer()
		{
			if (IsClosed)
				return;
			// Writes the current table back to the file before dropping it, so changes made
			// through the modifier are kept.
			SaveStorage(FileName,Table);
			m_Table = null;
		}

		public void RemoveStorage()
		{
			// Any failure to delete the file is ignored.
			string fullpath = ConnectionFolder + FileName;
			try
			{
				if (System.IO.File.Exists(fullpath))
					System.IO.File.Delete(fullpath);
			}
			catch{}
		}

		private void SaveStorage(string storageName,DataTable dt)
		{
			FileStream fs = null;
			try
			{
				// The folder and file name are joined by plain concatenation, so ConnectionFolder
				// must end with a path separator.
				fs = new FileStream(ConnectionFolder + storageName,FileMode.Create,FileAccess.Write); 
				BinaryFormatter bfw = new BinaryFormatter(); 
				// Cleared before serializing, so a Serialize that throws leaves m_IsSaved false
				// and CloseReader keeps the table.
				m_IsSaved = false;
				bfw.Serialize(fs,dt);
				m_IsSaved = true;
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
		}

		private DataTable LoadStorage(string storageName)
		{
			string fullname = ConnectionFolder + storageName;
			// A missing file raises the connection messager's error, with the full path as
			// FILE_NAME.
			if (!System.IO.File.Exists(fullname))
				throw Connection.Messager.BuildErrorMessage("WRITER_035","FILE_NAME",fullname);

			
			FileStream fs = null;
			try
			{
				fs = new FileStream(fullname,FileMode.Open,FileAccess.Read); 
				BinaryFormatter bfw = new BinaryFormatter(); 
				return (DataTable)bfw.Deserialize(fs); 
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
		}
	}
}
