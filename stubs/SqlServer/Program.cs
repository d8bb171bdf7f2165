// Stand-in for Microsoft SQL Server: a TDS front end on 127.0.0.1 that stores each database in a
// SQLite file (<datafolder>/<name>.sqlite; master is one of them). Run: mono SqlServer.exe <port> <datafolder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
	/// <summary>
	/// The server: the listener, the list of sessions and the database files.
	/// </summary>
	static class Server
	{
		/// <summary>
		/// How long a statement waits for another session's write lock: less than the shortest
		/// command timeout the clients set (10 s), so that they get an error rather than a cut.
		/// </summary>
		public const int BusySeconds = 8;
		public static string Folder;
		static readonly Dictionary<int, TdsSession> s_Sessions = new Dictionary<int, TdsSession>();
		static readonly object s_FileLock = new object();
		static int s_LastSpid = 50;

		static int Main(string[] args)
		{
			int port;
			if (args.Length != 2 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: mono SqlServer.exe <port> <datafolder>");
				return 1;
			}
			Folder = Path.GetFullPath(args[1]);
			Directory.CreateDirectory(Folder);
			SqliteFunction.RegisterFunction(typeof(NewIdFunction));
			SqliteFunction.RegisterFunction(typeof(GetDateFunction));
			SqliteFunction.RegisterFunction(typeof(DbIdFunction));
			if (FindDb("master") == null)
				CreateDb("master");
			// Session locks belong to sessions of an earlier run, which are all gone.
			foreach (string db in Databases())
				using (SqliteConnection c = Open(db))
					LockProcedures.ClearSessionLocks(c, null);

			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", data in " + Folder);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				TdsSession session = new TdsSession(client, Interlocked.Increment(ref s_LastSpid));
				new Thread(session.Run) { IsBackground = true }.Start();
			}
		}

		public static void Add(TdsSession s) { lock (s_Sessions) s_Sessions[s.Spid] = s; }
		public static void Remove(TdsSession s) { lock (s_Sessions) s_Sessions.Remove(s.Spid); }
		public static List<TdsSession> Sessions() { lock (s_Sessions) return s_Sessions.Values.ToList(); }

		public static string PathOf(string db) { return Path.Combine(Folder, db + ".sqlite"); }

		/// <summary>
		/// The databases are the files present, master first, then by name.
		/// </summary>
		public static List<string> Databases()
		{
			return Directory.GetFiles(Folder, "*.sqlite").Select(f => Path.GetFileNameWithoutExtension(f))
				.OrderBy(n => n.Equals("master", StringComparison.OrdinalIgnoreCase) ? 0 : 1)
				.ThenBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
		}

		/// <summary>
		/// Names compare without case, as on a server with a case-insensitive collation.
		/// </summary>
		public static string FindDb(string name)
		{
			return Databases().FirstOrDefault(d => d.Equals(name, StringComparison.OrdinalIgnoreCase));
		}

		public static string NeedDb(string name)
		{
			string db = FindDb(name);
			if (db == null)
				throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
			return db;
		}

		public static SqliteConnection Open(string db)
		{
			// Mono.Data.Sqlite sets the journal mode on every open; WAL lets readers and a writer work side by side.
			SqliteConnection c = new SqliteConnection("Data Source=" + PathOf(db) + ";Version=3;Journal Mode=WAL");
			c.Open();
			using (SqliteCommand cmd = c.CreateCommand())
			{
				cmd.CommandText = "PRAGMA busy_timeout = " + BusySeconds * 1000 + "; PRAGMA foreign_keys = ON; PRAGMA temp_store = MEMORY";
				cmd.ExecuteNonQuery();
			}
			return c;
		}

		/// <summary>
		/// The password of a login as CREATE or ALTER LOGIN .. WITH PASSWORD set it, kept in master;
		/// null for a login never given one.
		/// </summary>
		public static string GetPassword(string login)
		{
			// Read only: every login asks, and a write to master would make logins wait on each other.
			return (string)Logins("SELECT password FROM sql_logins WHERE name = @n", login, null,
				"SELECT count(*) FROM sqlite_master WHERE name = 'sql_logins'");
		}

		public static void SetPassword(string login, string password)
		{
			Logins("CREATE TABLE IF NOT EXISTS sql_logins (name TEXT PRIMARY KEY COLLATE NOCASE, password TEXT NOT NULL); "
				+ "INSERT OR REPLACE INTO sql_logins VALUES (@n, @p)", login, password, null);
		}

		static object Logins(string sql, string login, string password, string exists)
		{
			using (SqliteConnection c = Open("master"))
			using (SqliteCommand cmd = c.CreateCommand())
			{
				cmd.CommandText = exists;
				if (exists != null && Convert.ToInt64(cmd.ExecuteScalar()) == 0)
					return null;
				cmd.CommandText = sql;
				cmd.Parameters.Add(new SqliteParameter("@n", login));
				cmd.Parameters.Add(new SqliteParameter("@p", password));
				return cmd.ExecuteScalar();
			}
		}

		public static void CreateDb(string name)
		{
			if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Trim() == "")
				throw new SqlError(102, "Incorrect database name '" + name + "'.");
			lock (s_FileLock)
			{
				if (FindDb(name) != null)
					throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
				Open(name).Dispose();
			}
		}

		/// <summary>
		/// Other sessions that use the database are ended first (the work an installer's kill of
		/// sessions does on a real server); the session that asks must not be in it.
		/// </summary>
		public static void DropDb(string name, TdsSession by)
		{
			string db = FindDb(name);
			if (db == null || db.Equals("master", StringComparison.OrdinalIgnoreCase))
				throw new SqlError(3701, "Cannot drop the database '" + name + "', because it does not exist or you do not have permission.");
			if (by.Engine.DbName == db)
				throw new SqlError(3702, "Cannot drop database \"" + db + "\" because it is currently in use.");
			foreach (TdsSession s in Sessions())
				if (s.Engine.DbName == db)
					s.Kill();
			lock (s_FileLock)
				foreach (string suffix in new[] { "", "-wal", "-shm" })
					File.Delete(PathOf(db) + suffix);
		}

		// Backup devices by name: their files, kept in the data folder.
		static readonly Dictionary<string, string> s_Devices = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public static void AddDevice(string name, string file)
		{
			lock (s_Devices)
				s_Devices[name] = Path.Combine(Folder, Path.GetFileName(file));
		}

		public static void DropDevice(string name)
		{
			lock (s_Devices)
			{
				File.Delete(DeviceFile(name));
				s_Devices.Remove(name);
			}
		}

		static string DeviceFile(string name)
		{
			string file;
			lock (s_Devices)
				if (!s_Devices.TryGetValue(name, out file))
					throw new SqlError(3206, "Backup device '" + name + "' does not exist.");
			return file;
		}

		/// <summary>
		/// Writes a copy of the database to the device's file; to restore (by the session that asks),
		/// the other sessions of the database are ended and the device's file is copied back.
		/// </summary>
		public static void Backup(string name, string device, TdsSession restoreBy)
		{
			string db = NeedDb(name);
			if (restoreBy == null)
			{
				string file = DeviceFile(device);
				File.Delete(file);
				using (SqliteConnection c = Open(db))
				using (SqliteCommand cmd = new SqliteCommand("VACUUM INTO @file", c))
				{
					cmd.Parameters.Add(new SqliteParameter("@file", file));
					cmd.ExecuteNonQuery();
				}
				return;
			}
			// The file is replaced only once the sessions that had it open are gone.
			for (int wait = 0; wait < 100 && Sessions().Any(s => s != restoreBy && s.Engine.DbName == db); wait++)
			{
				foreach (TdsSession s in Sessions())
					if (s != restoreBy && s.Engine.DbName == db)
						s.Kill();
				System.Threading.Thread.Sleep(100);
			}
			lock (s_FileLock)
			{
				File.Copy(DeviceFile(device), PathOf(db), true);
				foreach (string suffix in new[] { "-wal", "-shm" })
					File.Delete(PathOf(db) + suffix);
			}
		}

		public static void Kill(int spid)
		{
			TdsSession s = Sessions().FirstOrDefault(x => x.Spid == spid);
			if (s == null)
				throw new SqlError(6106, "Process ID " + spid + " is not an active process ID.");
			s.Kill();
		}
	}

	/// <summary>
	/// An error the client receives as an ERROR token (and so as a SqlException).
	/// </summary>
	class SqlError : Exception
	{
		public readonly int Number;
		public readonly byte Class;
		public SqlError(int number, string message, byte cls = 16) : base(message) { Number = number; Class = cls; }
	}

	[SqliteFunction(Name = "newid", Arguments = 0, FuncType = FunctionType.Scalar)]
	class NewIdFunction : SqliteFunction
	{
		public override object Invoke(object[] args) { return Guid.NewGuid().ToString(); }
	}

	[SqliteFunction(Name = "getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
	class GetDateFunction : SqliteFunction
	{
		public override object Invoke(object[] args) { return DateTime.Now.ToString(TdsType.DateFormat); }
	}

	/// <summary>
	/// DB_ID(name): the position of the database in sysdatabases.
	/// </summary>
	[SqliteFunction(Name = "db_id", Arguments = 1, FuncType = FunctionType.Scalar)]
	class DbIdFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			int i = Server.Databases().FindIndex(d => d.Equals(Convert.ToString(args[0]), StringComparison.OrdinalIgnoreCase));
			return i < 0 ? (object)DBNull.Value : (long)(i + 1);
		}
	}
}
