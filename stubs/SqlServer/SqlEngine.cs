// Stand-in for Microsoft SQL Server: runs a session's T-SQL on SQLite (a TDS front end storing in
// SQLite). Batches are cut into statements; the server's own statements (databases, transactions)
// are done here; the rest is translated where the dialects differ and run by SQLite; sysdatabases,
// sysobjects, sysprocesses and the INFORMATION_SCHEMA views are filled from SQLite's catalogue.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServer
{
	/// <summary>
	/// The SQL side of a session: its SQLite connection to the current database and its transaction.
	/// </summary>
	class SqlEngine
	{
		const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
		const string Version = "Microsoft SQL Server 2005 - 9.00.5000.00 (stand-in: TDS front end storing in SQLite)";
		const string Name = @"(?:\[[^\]]+\]|""[^""]+""|[A-Za-z_#][\w#$]*)";
		const string Paren = @"\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)";
		static readonly Regex NamesRx = new Regex(@"(?<![\w\].""@$])(?:(?<c>" + Name + @")\s*\.\s*(?<o>" + Name + @")?\s*\.\s*(?<n>" + Name
			+ @")|(?<o>\[?(?:dbo|INFORMATION_SCHEMA)\]?)\s*\.\s*(?<n>" + Name + @")|(?<n>sys(?:objects|databases|processes))\b)", I);
		static readonly Regex TopRx = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*\(?\s*(\d+)\s*\)?", I);
		static readonly Regex IfRx = new Regex(@"^IF\s+(?<not>NOT\s+)?EXISTS\s*(?<cond>" + Paren + @")\s*(?<rest>.*)$", I);
		static readonly Regex IfHeaderRx = new Regex(@"^\s*IF\s+(NOT\s+)?EXISTS\s*" + Paren + @"\s*$", I);
		static readonly Regex LineStartRx = new Regex(@"\G[ \t]*(?:(?<go>GO)[ \t]*(?=\r?\n|$)|(?<kw>CREATE|ALTER|DROP|INSERT|UPDATE|DELETE|TRUNCATE|USE|IF|EXEC|EXECUTE|PRINT|GRANT|COMMIT|ROLLBACK|SET|BEGIN\s+TRAN)\b)", I);
		static readonly Regex AddRx = new Regex(@"^ALTER\s+TABLE\s+(?<t>" + Name + @")\s+(?:WITH\s+(?:NO)?CHECK\s+)?ADD\s+(?<c>(?:CONSTRAINT\s+\S+\s+)?(?:PRIMARY\s+KEY|UNIQUE|FOREIGN\s+KEY)\b.*)$", I);
		static readonly Regex LitRx = new Regex("\u0001(\\d+)\u0001");

		public readonly TdsSession Session;
		readonly List<string> m_Attached = new List<string>();
		SqliteConnection m_Db;
		public string DbName;
		public bool InTransaction;
		/// <summary>Databases where this session took session locks, cleared when it ends.</summary>
		public readonly HashSet<string> LockDbs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public SqlEngine(TdsSession session)
		{
			Session = session;
		}

		public void Use(string name)
		{
			string db = Server.NeedDb(name);
			// USE inside an open transaction throws here, since the session's SQLite connection is
			// replaced; SQL Server allows changing the database inside a transaction.
			if (InTransaction)
				throw new SqlError(226, "USE is not allowed inside a transaction on this server.");
			SqliteConnection c = Server.Open(db);
			if (m_Db != null)
				m_Db.Dispose();
			m_Db = c;
			DbName = db;
			m_Attached.Clear();
		}

		/// <summary>
		/// The session ends: an open transaction is rolled back and its session locks are removed.
		/// </summary>
		public void Close()
		{
			if (m_Db == null)
				return;
			try
			{
				if (InTransaction)
					Exec("ROLLBACK");
				foreach (string db in LockDbs)
					if (Server.FindDb(db) != null)
						using (SqliteConnection c = Server.Open(db))
							LockProcedures.ClearSessionLocks(c, Session.Spid);
			}
			catch (Exception)
			{
			}
			m_Db.Dispose();
			m_Db = null;
		}

		#region Transactions
		/// <summary>
		/// A read-uncommitted transaction only reads, so it takes no write lock at its start.
		/// </summary>
		public void Begin(bool readUncommitted)
		{
			// Transactions do not nest here: a second BEGIN TRAN throws, while SQL Server nests
			// it, raising @@TRANCOUNT, and commits only at the outermost COMMIT.
			if (InTransaction)
				throw new SqlError(3997, "A transaction is already open on this connection.");
			Exec(readUncommitted ? "BEGIN DEFERRED" : "BEGIN IMMEDIATE");
			InTransaction = true;
			Session.Transaction(8);
		}

		public void Commit()
		{
			if (!InTransaction)
				throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
			Exec("COMMIT");
			InTransaction = false;
			Session.Transaction(9);
		}

		public void Rollback()
		{
			if (!InTransaction)
				throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
			Exec("ROLLBACK");
			InTransaction = false;
			Session.Transaction(10);
		}
		#endregion

		#region Batches and statements
		public void ExecuteBatch(string sql, List<Param> args)
		{
			List<string> lits = new List<string>();
			foreach (string s in Split(Mask(sql ?? "", lits)))
				if (!Statement(s.Trim(), lits, args ?? new List<Param>()))
					break;
		}

		/// <summary>
		/// Runs one statement (string literals masked); false ends the batch, as a procedure's body
		/// runs to the end of its batch.
		/// </summary>
		bool Statement(string s, List<string> lits, List<Param> args)
		{
			s = s.TrimEnd(';', ' ', '\t', '\r', '\n');
			Match m;
			// SET, PRINT, GRANT, REVOKE, DENY, ALTER DATABASE and DROP PROCEDURE, FUNCTION or
			// TRIGGER are accepted and do nothing, and CREATE or ALTER of a procedure, function or
			// trigger creates nothing and skips the rest of the batch; SQL Server carries all of
			// these out, and PRINT sends its text to the client.
			if (s == "" || Is(s, @"^(SET|PRINT|GRANT|REVOKE|DENY|ALTER\s+DATABASE|DROP\s+(PROC|PROCEDURE|FUNCTION|TRIGGER))\b"))
				return true;
			// The stand-in serves the repository's procedures itself.
			if (Is(s, @"^(CREATE|ALTER)\s+(PROC|PROCEDURE|FUNCTION|TRIGGER)\b"))
				return false;
			if ((m = Regex.Match(s, @"^USE\s+(" + Name + ")$", I)).Success)
			{
				string old = DbName;
				Use(Unquote(m.Groups[1].Value));
				Session.EnvChange(1, DbName, old);
			}
			else if ((m = Regex.Match(s, @"^CREATE\s+DATABASE\s+(" + Name + ")", I)).Success)
				Server.CreateDb(Unquote(m.Groups[1].Value));
			else if ((m = Regex.Match(s, @"^DROP\s+DATABASE\s+(" + Name + ")$", I)).Success)
				Server.DropDb(Unquote(m.Groups[1].Value), Session);
			else if ((m = Regex.Match(s, @"^(?:CREATE|ALTER)\s+LOGIN\s+(" + Name + @")\s+WITH\s+PASSWORD\s*=\s*(\S+)", I)).Success)
				Server.SetPassword(Unquote(m.Groups[1].Value), Value(m.Groups[2].Value, lits, args));
			else if ((m = Regex.Match(s, @"^KILL\s+(\d+)$", I)).Success)
				Server.Kill(int.Parse(m.Groups[1].Value));
			else if (Is(s, @"^BEGIN\s+TRAN(SACTION)?\b"))
				Begin(false);
			else if (Is(s, @"^COMMIT\b"))
				Commit();
			else if (Is(s, @"^ROLLBACK\b"))
				Rollback();
			else if ((m = IfRx.Match(s)).Success)
			{
				// Only IF [NOT] EXISTS (...) followed by one statement is recognised; SQL Server
				// accepts any condition there.
				if ((Convert.ToInt64(Run("SELECT EXISTS " + m.Groups["cond"].Value, lits, args, true)) != 0) != m.Groups["not"].Success)
					return Statement(m.Groups["rest"].Value, lits, args);
				return true;
			}
			else if ((m = Regex.Match(s, @"^EXEC(?:UTE)?\s+sp_addumpdevice\s+[^,]+,\s*(\S+?)\s*,\s*(\S+)$", I)).Success)
				Server.AddDevice(Value(m.Groups[1].Value, lits, args), Value(m.Groups[2].Value, lits, args));
			else if ((m = Regex.Match(s, @"^EXEC(?:UTE)?\s+sp_dropdevice\s+(\S+?)\s*(,.*)?$", I)).Success)
				Server.DropDevice(Value(m.Groups[1].Value, lits, args));
			else if ((m = Regex.Match(s, @"^(BACKUP|RESTORE)\s+DATABASE\s+(\S+)\s+(?:TO|FROM)\s+(\S+)", I)).Success)
				Server.Backup(Value(m.Groups[2].Value, lits, args), Value(m.Groups[3].Value, lits, args),
					m.Groups[1].Value.ToUpper() == "RESTORE" ? Session : null);
			else if ((m = Regex.Match(s, @"^EXEC(?:UTE)?\s+(\S+)", I)).Success)
				throw new SqlError(2812, "Could not find stored procedure '" + Unquote(m.Groups[1].Value) + "'.");
			else
			{
				// SQL Server's TRUNCATE resets a table's identity seed; the DELETE used here
				// leaves SQLite's AUTOINCREMENT counter, so numbering carries on.
				if ((m = Regex.Match(s, @"^TRUNCATE\s+TABLE\s+(.+)$", I)).Success)
					s = "DELETE FROM " + m.Groups[1].Value;
				Run(s, lits, args, false);
				return true;
			}
			Session.StatementDone(0, false);
			return true;
		}

		/// <summary>
		/// Translates a statement and runs it in SQLite; its rows or its count go to the client,
		/// or, for a scalar, the first value is returned.
		/// </summary>
		object Run(string s, List<string> lits, List<Param> args, bool scalar)
		{
			List<string> needs = new List<string>();
			s = Translate(s, lits, needs);
			Match m = AddRx.Match(s);
			if (m.Success)
			{
				AddConstraint(Unquote(m.Groups["t"].Value), LitRx.Replace(m.Groups["c"].Value, x => lits[int.Parse(x.Groups[1].Value)]));
				Session.StatementDone(0, false);
				return null;
			}
			foreach (string need in needs.Distinct())
				Build(need);
			using (SqliteCommand cmd = Command(m_Db, LitRx.Replace(s, x => lits[int.Parse(x.Groups[1].Value)]), null))
			{
				foreach (Param p in args)
					if (Regex.IsMatch(s, Regex.Escape(p.Name) + @"(?![\w@#$])", RegexOptions.IgnoreCase))
						cmd.Parameters.Add(new SqliteParameter(p.Name, TdsType.ToSqlite(p.Value)));
				if (scalar)
					return cmd.ExecuteScalar();
				using (SqliteDataReader r = cmd.ExecuteReader())
				{
					if (r.FieldCount == 0)
						Session.StatementDone(r.RecordsAffected, Is(s, @"^(INSERT|UPDATE|DELETE)\b"));
					else
						SendRows(r);
				}
			}
			return null;
		}

		void SendRows(SqliteDataReader r)
		{
			int n = r.FieldCount;
			string[] names = new string[n], decls = new string[n];
			for (int i = 0; i < n; i++)
			{
				names[i] = r.GetName(i);
				decls[i] = r.GetDataTypeName(i);
			}
			List<object[]> rows = new List<object[]>();
			while (r.Read())
			{
				object[] row = new object[n];
				for (int i = 0; i < n; i++)
				{
					try
					{
						row[i] = r.GetValue(i);
					}
					catch (Exception e) when (!(e is SqliteException))
					{
						row[i] = r.GetString(i);
					}
				}
				rows.Add(row);
			}
			TdsType[] types = new TdsType[n];
			for (int i = 0; i < n; i++)
			{
				types[i] = TdsType.ForColumn(decls[i], rows, i);
				foreach (object[] row in rows)
					row[i] = types[i].Coerce(row[i]);
			}
			Session.Results(names, types, rows);
		}

		/// <summary>
		/// Statements end at ';', at a GO line, or at a line that starts a new statement (T-SQL
		/// needs no ';'), except after an IF EXISTS (..) whose statement follows on the next line.
		/// </summary>
		static List<string> Split(string s)
		{
			List<string> list = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i < s.Length; i++)
			{
				char ch = s[i];
				if (ch == '[' || ch == '"')
				{
					int j = s.IndexOf(ch == '[' ? ']' : '"', i + 1);
					i = j < 0 ? s.Length : j;
				}
				else if (ch == '(')
					depth++;
				else if (ch == ')')
					depth--;
				else if (depth == 0 && (ch == ';' || ch == '\n'))
				{
					string cur = s.Substring(start, i - start);
					Match m = ch == '\n' ? LineStartRx.Match(s, i + 1) : null;
					if (m == null || m.Success && (m.Groups["go"].Success || cur.Trim() != "" && !IfHeaderRx.IsMatch(cur)
						&& !(m.Groups["kw"].Value.Equals("SET", StringComparison.OrdinalIgnoreCase) && Is(cur.Trim(), @"^UPDATE\b"))))
					{
						list.Add(cur);
						start = i + 1;
						if (m != null && m.Groups["go"].Success)
							start = (i += m.Length) + 1;
					}
				}
			}
			list.Add(s.Substring(start));
			return list;
		}

		/// <summary>
		/// Replaces each string literal by a mark (\u0001n\u0001, the literal kept in lits, N'..'
		/// as '..') and each comment by a space, so that the rest can be read with regexes.
		/// </summary>
		static string Mask(string s, List<string> lits)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i], next = i + 1 < s.Length ? s[i + 1] : '\0';
				if (c == '\'' || (c == 'N' || c == 'n') && next == '\'' && (i == 0 || !char.IsLetterOrDigit(s[i - 1]) && s[i - 1] != '_'))
				{
					if (c != '\'')
						i++;
					int j = i + 1;
					while (j < s.Length && !(s[j] == '\'' && (j + 1 >= s.Length || s[j + 1] != '\'')))
						j += s[j] == '\'' ? 2 : 1;
					lits.Add(s.Substring(i, Math.Min(j + 1, s.Length) - i));
					sb.Append('\u0001').Append(lits.Count - 1).Append('\u0001');
					i = j;
				}
				else if (c == '-' && next == '-')
				{
					int j = s.IndexOf('\n', i);
					i = (j < 0 ? s.Length : j) - 1;
					sb.Append(' ');
				}
				else if (c == '/' && next == '*')
				{
					int j = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = j < 0 ? s.Length : j + 1;
					sb.Append(' ');
				}
				else if (c == '[' || c == '"')
				{
					int j = s.IndexOf(c == '[' ? ']' : '"', i + 1);
					j = j < 0 ? s.Length - 1 : j;
					sb.Append(s, i, j - i + 1);
					i = j;
				}
				else
					sb.Append(c);
			}
			return sb.ToString();
		}
		#endregion

		#region Translation
		/// <summary>
		/// T-SQL to SQLite: names with a database or owner, catalogue views, TOP, @@VERSION and a
		/// few functions, and the column types and options of CREATE and ALTER TABLE.
		/// </summary>
		string Translate(string s, List<string> lits, List<string> needs)
		{
			s = NamesRx.Replace(s, m => Resolve(m, needs));
			for (Match m; (m = TopRx.Match(s)).Success; )
			{
				int end = m.Index + m.Length, depth = 0;
				for (; end < s.Length; end++)
					if (s[end] == '(')
						depth++;
					else if (s[end] == ')' && depth-- == 0)
						break;
				// TOP n PERCENT and WITH TIES are not translated, though SQL Server supports both.
				s = s.Substring(0, m.Index) + "SELECT" + m.Groups[1].Value + " " + s.Substring(m.Index + m.Length, end - m.Index - m.Length)
					+ " LIMIT " + m.Groups[2].Value + s.Substring(end);
			}
			s = Regex.Replace(s, @"@@VERSION\b", m => Literal(lits, Version), I);
			s = Regex.Replace(s, @"\bDB_NAME\s*\(\s*\)", m => Literal(lits, DbName), I);
			s = Regex.Replace(s, @"@@SPID\b", Session.Spid.ToString(), I);
			// Always 'dbo' here; SQL Server returns the current database user and that user's
			// default schema.
			s = Regex.Replace(s, @"\b(?:USER_NAME|SCHEMA_NAME)\s*\(\s*\)", "'dbo'", I);
			s = Regex.Replace(s, @"\bISNULL\s*\(", "IFNULL(", I);
			s = Regex.Replace(s, @"\bLEN\s*\(", "LENGTH(", I);
			// Both become the rowid of the connection's last insert into any table, 0 before one;
			// SQL Server returns NULL when no identity value was inserted, and only @@IDENTITY
			// counts inserts made by triggers.
			s = Regex.Replace(s, @"@@IDENTITY\b|\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", I);
			s = Regex.Replace(s, @"\(\s*max\s*\)", "(2147483647)", I);
			if (Is(s, @"^(CREATE|ALTER)\s+TABLE\b"))
			{
				// A declared COLLATE is removed and every text column gets NOCASE, so a
				// case-sensitive collation in the script still compares without case here.
				s = Regex.Replace(s, @"\b(NON)?CLUSTERED\b|\b(TEXTIMAGE_)?ON\s+\[?PRIMARY\]?|\bCOLLATE\s+\w+|\bROWGUIDCOL\b", "", I);
				// The seed and increment are ignored, numbering from 1 by 1, while SQL Server
				// honours them; when the statement has a PRIMARY KEY, the column becomes plain
				// INTEGER and SQLite numbers it only if it is that single-column key.
				s = Regex.Replace(s, @"\b(?:big|small|tiny)?int(?:eger)?\s+IDENTITY\s*(?:\(\s*\d+\s*,\s*\d+\s*\))?",
					Is(s, @"\bPRIMARY\s+KEY\b") ? "INTEGER" : "INTEGER PRIMARY KEY AUTOINCREMENT", I);
				// Text compares without case, as under the server's default collation.
				s = Regex.Replace(s, @"(?<![\w\[""])(?:n?(?:var)?char|n?text|uniqueidentifier)\b(?:\s*\(\s*\d+\s*\))?(?![\w\]""])", "$0 COLLATE NOCASE", I);
			}
			return s;
		}

		/// <summary>
		/// A name with a database ([db]..t, db.dbo.t) or owner (dbo.t): the current database's
		/// objects lose the prefix, another database is attached; the catalogue views become
		/// temporary tables filled before the statement runs.
		/// </summary>
		string Resolve(Match m, List<string> needs)
		{
			string c = Unquote(m.Groups["c"].Value), o = Unquote(m.Groups["o"].Value), n = Unquote(m.Groups["n"].Value);
			string db = c == "" || c.Equals(DbName, StringComparison.OrdinalIgnoreCase) ? DbName : Server.NeedDb(c);
			string kind = o.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase) ? "INFORMATION_SCHEMA." + n.ToUpperInvariant()
				: Regex.IsMatch(n, "^sys(objects|databases|processes)$", RegexOptions.IgnoreCase) ? n.ToLowerInvariant() : null;
			if (kind == null)
			{
				if (db == DbName)
					return m.Groups["n"].Value;
				if (!m_Attached.Contains(db))
				{
					// A reference to another database inside a transaction throws here; SQL Server
					// allows it.
					if (InTransaction)
						throw new SqlError(3906, "Database '" + db + "' cannot be reached inside a transaction on this server.");
					Exec("ATTACH DATABASE @p0 AS \"" + db + "\"", Server.PathOf(db));
					m_Attached.Add(db);
				}
				return "\"" + db + "\"." + m.Groups["n"].Value;
			}
			if (kind == "sysdatabases" || kind == "sysprocesses")
				db = "master";
			needs.Add((kind.StartsWith("INFORMATION") ? "IS" : kind) + "@" + db);
			return "temp.\"" + kind + "@" + db + "\"";
		}

		static string Literal(List<string> lits, string text)
		{
			lits.Add("'" + text.Replace("'", "''") + "'");
			return "\u0001" + (lits.Count - 1) + "\u0001";
		}

		/// <summary>
		/// SQLite cannot add a constraint to a table: the table is made anew with it and its rows
		/// and indexes are carried over.
		/// </summary>
		void AddConstraint(string table, string constraint)
		{
			string sql = Scalar("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @p0", table) as string;
			if (sql == null)
				throw new SqlError(4902, "Cannot find the object \"" + table + "\" because it does not exist or you do not have permissions.");
			List<object[]> indexes = Query(m_Db, "SELECT sql FROM sqlite_master WHERE type = 'index' AND tbl_name = @p0 AND sql IS NOT NULL", table);
			string q = "\"" + table + "\"", tmp = "\"" + table + "$new\"";
			int open = sql.IndexOf('(');
			Exec("SAVEPOINT rebuild");
			try
			{
				Exec("CREATE TABLE " + tmp + " " + sql.Substring(open, sql.LastIndexOf(')') - open) + ", " + constraint + ")");
				Exec("INSERT INTO " + tmp + " SELECT * FROM " + q);
				Exec("DROP TABLE " + q);
				Exec("ALTER TABLE " + tmp + " RENAME TO " + q);
				foreach (object[] ix in indexes)
					Exec((string)ix[0]);
				Exec("RELEASE rebuild");
			}
			catch (Exception)
			{
				Exec("ROLLBACK TO rebuild");
				Exec("RELEASE rebuild");
				throw;
			}
		}
		#endregion

		#region Catalogue
		void Build(string need)
		{
			int at = need.IndexOf('@');
			string kind = need.Substring(0, at), db = need.Substring(at + 1);
			List<string> dbs = Server.Databases();
			// sysobjects lists only tables (U) and views (V) here; SQL Server's also lists
			// procedures, triggers, constraints and defaults.
			if (kind == "sysdatabases")
				Fill(need, "name, dbid:smallint, filename", dbs.Select((d, i) => new object[] { d, i + 1, Server.PathOf(d) }));
			else if (kind == "sysprocesses")
				Fill(need, "spid:smallint, dbid:smallint, hostname, program_name, hostprocess:nvarchar(10), loginame", Server.Sessions().Select(x =>
					new object[] { x.Spid, dbs.FindIndex(d => d == x.Engine.DbName) + 1, x.HostName, x.AppName, x.ClientPid.ToString(), x.UserName }));
			else if (kind == "sysobjects")
				Fill(need, "name, id:int, xtype:char(2), type:char(2), uid:smallint, parent_obj:int", Catalogue(db, c => Query(c,
					"SELECT name, rowid, CASE type WHEN 'table' THEN 'U' ELSE 'V' END, CASE type WHEN 'table' THEN 'U' ELSE 'V' END, 1, 0"
					+ " FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%'")));
			else
				InformationSchema(db);
		}

		/// <summary>
		/// The standard INFORMATION_SCHEMA views of a database, from sqlite_master and the table
		/// pragmas (schema dbo). Constraints without a name in the table's SQL are named PK_t,
		/// UQ_t_n and FK_t_n.
		/// </summary>
		void InformationSchema(string db)
		{
			List<object[]> tables = new List<object[]>(), columns = new List<object[]>(), constraints = new List<object[]>(),
				keys = new List<object[]>(), refs = new List<object[]>();
			Catalogue(db, c =>
			{
				Dictionary<string, object[]> all = Query(c, "SELECT name, type, sql FROM sqlite_master WHERE type IN ('table', 'view')"
					+ " AND name NOT LIKE 'sqlite%' ORDER BY name").ToDictionary(t => (string)t[0], StringComparer.OrdinalIgnoreCase);
				Func<string, string> pkName = t =>
				{
					Match m = Regex.Match(all.ContainsKey(t) ? all[t][2] as string ?? "" : "", @"CONSTRAINT\s+(" + Name + @")\s+PRIMARY\s+KEY", I);
					return m.Success ? Unquote(m.Groups[1].Value) : "PK_" + t;
				};
				foreach (object[] t in all.Values)
				{
					string name = (string)t[0];
					Action<string, string, IEnumerable<object>> add = (cn, type, cols) =>
					{
						constraints.Add(new object[] { db, "dbo", cn, db, "dbo", name, type, "NO", "NO" });
						int k = 0;
						foreach (object col in cols)
							keys.Add(new object[] { db, "dbo", cn, db, "dbo", name, col, ++k });
					};
					tables.Add(new object[] { db, "dbo", name, (string)t[1] == "view" ? "VIEW" : "BASE TABLE" });
					List<object[]> info = Query(c, "SELECT cid, name, type, \"notnull\", dflt_value, pk FROM pragma_table_info(@p0)", name);
					foreach (object[] col in info)
						columns.Add(new object[] { db, "dbo", name, col[1], (long)col[0] + 1, col[4], (long)col[3] != 0 || (long)col[5] != 0 ? "NO" : "YES" }
							.Concat(TdsType.Describe(col[2] as string)).ToArray());
					if (info.Any(x => (long)x[5] != 0))
						add(pkName(name), "PRIMARY KEY", info.Where(x => (long)x[5] != 0).OrderBy(x => (long)x[5]).Select(x => x[1]));
					int u = 0;
					foreach (object[] ix in Query(c, "SELECT name FROM pragma_index_list(@p0) WHERE origin = 'u' ORDER BY seq", name))
						add("UQ_" + name + "_" + ++u, "UNIQUE", Query(c, "SELECT name FROM pragma_index_info(@p0) ORDER BY seqno", ix[0]).Select(x => x[0]));
					// SQLite numbers a table's foreign keys from the last declared one.
					List<object[]> fks = Query(c, "SELECT id, \"table\", \"from\", on_update, on_delete FROM pragma_foreign_key_list(@p0) ORDER BY id DESC, seq", name);
					List<string> named = Regex.Matches(t[2] as string ?? "", @"CONSTRAINT\s+(" + Name + @")\s+FOREIGN\s+KEY", I).Cast<Match>()
						.Select(x => Unquote(x.Groups[1].Value)).ToList();
					List<long> ids = fks.Select(f => (long)f[0]).Distinct().ToList();
					foreach (long id in ids)
					{
						List<object[]> part = fks.Where(f => (long)f[0] == id).ToList();
						// Unnamed constraints get PK_t, UQ_t_n and FK_t_n here, unlike the
						// generated names SQL Server gives them.
						string cn = named.Count == ids.Count ? named[ids.IndexOf(id)] : "FK_" + name + "_" + (ids.IndexOf(id) + 1);
						add(cn, "FOREIGN KEY", part.Select(f => f[2]));
						// The referenced constraint is always given as the referenced table's
						// primary key, even when the foreign key points at a UNIQUE key, which SQL
						// Server would name instead.
						refs.Add(new object[] { db, "dbo", cn, db, "dbo", pkName((string)part[0][1]), "SIMPLE", part[0][3], part[0][4] });
					}
				}
				return 0;
			});
			Fill("INFORMATION_SCHEMA.TABLES@" + db, "TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, TABLE_TYPE:varchar(10)", tables);
			Fill("INFORMATION_SCHEMA.COLUMNS@" + db, "TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION:int,"
				+ " COLUMN_DEFAULT:nvarchar(4000), IS_NULLABLE:varchar(3), DATA_TYPE, CHARACTER_MAXIMUM_LENGTH:int, CHARACTER_OCTET_LENGTH:int,"
				+ " NUMERIC_PRECISION:tinyint, NUMERIC_PRECISION_RADIX:smallint, NUMERIC_SCALE:int, DATETIME_PRECISION:smallint,"
				+ " CHARACTER_SET_NAME, COLLATION_NAME", columns);
			Fill("INFORMATION_SCHEMA.TABLE_CONSTRAINTS@" + db, "CONSTRAINT_CATALOG, CONSTRAINT_SCHEMA, CONSTRAINT_NAME, TABLE_CATALOG,"
				+ " TABLE_SCHEMA, TABLE_NAME, CONSTRAINT_TYPE:varchar(11), IS_DEFERRABLE:varchar(2), INITIALLY_DEFERRED:varchar(2)", constraints);
			Fill("INFORMATION_SCHEMA.KEY_COLUMN_USAGE@" + db, "CONSTRAINT_CATALOG, CONSTRAINT_SCHEMA, CONSTRAINT_NAME, TABLE_CATALOG,"
				+ " TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION:int", keys);
			Fill("INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE@" + db, "TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, CONSTRAINT_CATALOG,"
				+ " CONSTRAINT_SCHEMA, CONSTRAINT_NAME", keys.Select(k => new[] { k[3], k[4], k[5], k[6], k[0], k[1], k[2] }));
			// SQLite keeps no list of CHECK constraints.
			Fill("INFORMATION_SCHEMA.CHECK_CONSTRAINTS@" + db, "CONSTRAINT_CATALOG, CONSTRAINT_SCHEMA, CONSTRAINT_NAME, CHECK_CLAUSE:nvarchar(4000)", new object[0][]);
			Fill("INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS@" + db, "CONSTRAINT_CATALOG, CONSTRAINT_SCHEMA, CONSTRAINT_NAME,"
				+ " UNIQUE_CONSTRAINT_CATALOG, UNIQUE_CONSTRAINT_SCHEMA, UNIQUE_CONSTRAINT_NAME, MATCH_OPTION:varchar(7),"
				+ " UPDATE_RULE:varchar(11), DELETE_RULE:varchar(11)", refs);
			Fill("INFORMATION_SCHEMA.SCHEMATA@" + db, "CATALOG_NAME, SCHEMA_NAME, SCHEMA_OWNER", new[] { new object[] { db, "dbo", "dbo" } });
		}

		/// <summary>
		/// Reads the catalogue of the current database through the session's connection (so its
		/// own uncommitted changes show), of another one through a connection of its own.
		/// </summary>
		T Catalogue<T>(string db, Func<SqliteConnection, T> read)
		{
			if (db == DbName)
				return read(m_Db);
			using (SqliteConnection c = Server.Open(db))
				return read(c);
		}

		/// <summary>
		/// (Re)makes a temporary table; columns are "name[:type]", nvarchar(128) by default.
		/// </summary>
		void Fill(string table, string columns, IEnumerable<object[]> rows)
		{
			string t = "temp.\"" + table + "\"";
			string cols = string.Join(", ", columns.Split(',').Select(x => x.Trim().Split(':')).Select(x =>
				x[0] + " " + (x.Length > 1 ? x[1] : "nvarchar(128)") + (x.Length == 1 || x[1].Contains("char") ? " COLLATE NOCASE" : "")));
			Exec("SAVEPOINT catalogue");
			try
			{
				Exec("DROP TABLE IF EXISTS " + t);
				Exec("CREATE TABLE " + t + " (" + cols + ")");
				foreach (object[] row in rows)
					Exec("INSERT INTO " + t + " VALUES (" + string.Join(", ", row.Select((v, i) => "@p" + i)) + ")", row);
				Exec("RELEASE catalogue");
			}
			catch (Exception)
			{
				Exec("ROLLBACK TO catalogue");
				Exec("RELEASE catalogue");
				throw;
			}
		}
		#endregion

		#region Helpers
		public int Exec(string sql, params object[] args)
		{
			using (SqliteCommand cmd = Command(m_Db, sql, args))
				return cmd.ExecuteNonQuery();
		}

		public object Scalar(string sql, params object[] args)
		{
			using (SqliteCommand cmd = Command(m_Db, sql, args))
				return cmd.ExecuteScalar();
		}

		public static List<object[]> Query(SqliteConnection c, string sql, params object[] args)
		{
			List<object[]> rows = new List<object[]>();
			using (SqliteCommand cmd = Command(c, sql, args))
			using (SqliteDataReader r = cmd.ExecuteReader())
				while (r.Read())
				{
					object[] row = new object[r.FieldCount];
					r.GetValues(row);
					rows.Add(row);
				}
			return rows;
		}

		public static SqliteCommand Command(SqliteConnection c, string sql, object[] args)
		{
			SqliteCommand cmd = c.CreateCommand();
			cmd.CommandText = sql;
			cmd.CommandTimeout = Server.BusySeconds;
			for (int i = 0; args != null && i < args.Length; i++)
				cmd.Parameters.Add(new SqliteParameter("@p" + i, TdsType.ToSqlite(args[i])));
			return cmd;
		}

		static bool Is(string s, string pattern)
		{
			return Regex.IsMatch(s, pattern, I);
		}

		/// <summary>
		/// Value of a parameter (@name), a string literal or a name.
		/// </summary>
		static string Value(string token, List<string> lits, List<Param> args)
		{
			Param p = args.FirstOrDefault(a => a.Name.Equals(token, StringComparison.OrdinalIgnoreCase));
			if (p != null)
				return Convert.ToString(p.Value);
			Match m = LitRx.Match(token);
			if (m.Success)
			{
				string lit = lits[int.Parse(m.Groups[1].Value)];
				return lit.Substring(1, lit.Length - 2).Replace("''", "'");
			}
			return Unquote(token);
		}

		static string Unquote(string s)
		{
			return s.Length > 1 && (s[0] == '[' || s[0] == '"') ? s.Substring(1, s.Length - 2) : s;
		}

		/// <summary>
		/// A SQLite error as the server's error number and message.
		/// </summary>
		public static SqlError Map(SqliteException e)
		{
			string msg = e.Message.Substring(e.Message.LastIndexOf('\n') + 1).Trim();
			// Errors other than those matched here all get 50000, where SQL Server gives each its
			// own number.
			int n = msg.StartsWith("no such table") ? 208 : msg.StartsWith("no such column") ? 207 : msg.Contains("syntax error") ? 102
				: msg.StartsWith("UNIQUE") ? 2627 : msg.StartsWith("FOREIGN KEY") ? 547 : msg.StartsWith("NOT NULL") ? 515
				: msg.Contains("locked") ? 1222 : 50000;
			return new SqlError(n, msg);
		}
		#endregion
	}
}
