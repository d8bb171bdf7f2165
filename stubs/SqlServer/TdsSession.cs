// Stand-in for Microsoft SQL Server: one client connection of the TDS front end (packets, PRELOGIN,
// LOGIN7, SQL batches, RPC, transaction manager requests, attention, and the answer tokens); the
// statements run in SQLite through SqlEngine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServer
{
	/// <summary>
	/// A client connection, served on its own thread.
	/// </summary>
	class TdsSession
	{
		// SQL_Latin1_General_CP1_CI_AS
		static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;

		public readonly int Spid;
		public string HostName = "", AppName = "", UserName = "";
		public int ClientPid;
		public readonly SqlEngine Engine;

		readonly TcpClient m_Client;
		readonly NetworkStream m_Stream;
		readonly MemoryStream m_Out = new MemoryStream();
		readonly BinaryWriter W;
		readonly Dictionary<int, string> m_Prepared = new Dictionary<int, string>();
		string m_LoginDb;
		int m_PacketSize = 4096;
		bool m_InProc;
		ulong m_TxId;

		public TdsSession(TcpClient client, int spid)
		{
			m_Client = client;
			m_Stream = client.GetStream();
			Spid = spid;
			W = new BinaryWriter(m_Out, Encoding.Unicode);
			Engine = new SqlEngine(this);
		}

		public void Run()
		{
			Server.Add(this);
			try
			{
				byte type, status;
				byte[] d;
				while ((d = Read(out type, out status)) != null)
				{
					try
					{
						// A pooled connection taken again: back to the login's database, without the old transaction.
						if ((status & 0x18) != 0 && m_LoginDb != null)
							Reset((status & 0x08) != 0);
						switch (type)
						{
							case 0x12: PreLogin(); break;
							case 0x10: if (!Login(d)) return; break;
							case 0x01: Batch(d); break;
							case 0x03: Rpc(d); break;
							case 0x0E: Tm(d); break;
							case 0x06: Done(DONE, 0x20, 0, 0); break;
							default: throw new SqlError(4002, "The incoming tabular data stream (TDS) protocol stream is incorrect.");
						}
					}
					catch (Exception e) when (!(e is IOException || e is SocketException || e is ObjectDisposedException))
					{
						// A request that could not be read: what was written of its answer is dropped.
						m_Out.SetLength(0);
						Error(e);
						Done(DONE, 2, 0, 0);
					}
					Send();
				}
			}
			catch (IOException) { }
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
			finally
			{
				Engine.Close();
				Server.Remove(this);
				m_Client.Close();
			}
		}

		/// <summary>
		/// Ends the session from another thread (KILL, DROP DATABASE).
		/// </summary>
		public void Kill()
		{
			m_Client.Close();
		}

		#region Packets
		byte[] Read(out byte type, out byte status)
		{
			MemoryStream body = new MemoryStream();
			byte[] head = new byte[8];
			status = 0;
			while (true)
			{
				type = 0;
				if (!ReadFull(head))
					return null;
				type = head[0];
				status |= head[1];
				byte[] part = new byte[((head[2] << 8) | head[3]) - 8];
				if (!ReadFull(part))
					return null;
				body.Write(part, 0, part.Length);
				if ((head[1] & 1) != 0)
					return body.ToArray();
			}
		}

		bool ReadFull(byte[] b)
		{
			for (int got = 0, n; got < b.Length; got += n)
				if ((n = m_Stream.Read(b, got, b.Length - got)) <= 0)
					return false;
			return true;
		}

		/// <summary>
		/// Sends what was written as one tabular result message, cut into packets.
		/// </summary>
		void Send()
		{
			byte[] data = m_Out.ToArray();
			m_Out.SetLength(0);
			int off = 0;
			byte id = 1;
			do
			{
				int n = Math.Min(m_PacketSize - 8, data.Length - off);
				byte[] p = new byte[n + 8];
				p[0] = 4;
				p[1] = (byte)(off + n >= data.Length ? 1 : 0);
				p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
				p[4] = (byte)(Spid >> 8); p[5] = (byte)Spid;
				p[6] = id++;
				Buffer.BlockCopy(data, off, p, 8, n);
				m_Stream.Write(p, 0, p.Length);
				off += n;
			}
			while (off < data.Length);
		}
		#endregion

		#region Requests
		void PreLogin()
		{
			// VERSION, ENCRYPTION = not supported (no TLS), INSTOPT, THREADID, MARS = off
			byte[][] opts = { new byte[] { 9, 0, 0x13, 0x88, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
			int off = 5 * opts.Length + 1;
			for (int i = 0; i < opts.Length; off += opts[i].Length, i++)
			{
				W.Write((byte)i);
				W.Write((byte)(off >> 8)); W.Write((byte)off);
				W.Write((byte)0); W.Write((byte)opts[i].Length);
			}
			W.Write((byte)0xFF);
			foreach (byte[] o in opts)
				W.Write(o);
		}

		/// <summary>
		/// A login whose password was set (CREATE or ALTER LOGIN) needs that password, any other
		/// takes any; the database asked for must exist.
		/// </summary>
		bool Login(byte[] d)
		{
			Func<int, string> field = pos => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, pos), 2 * BitConverter.ToUInt16(d, pos + 2));
			int size = BitConverter.ToInt32(d, 8);
			ClientPid = BitConverter.ToInt32(d, 16);
			HostName = field(36);
			UserName = field(40);
			AppName = field(48);
			string db = field(68);
			// The client sends the password's bytes with their halves swapped and XORed with 0xA5.
			for (int i = BitConverter.ToUInt16(d, 44), end = i + 2 * BitConverter.ToUInt16(d, 46); i < end; i++)
				d[i] = (byte)(((d[i] ^ 0xA5) << 4 | (d[i] ^ 0xA5) >> 4) & 0xFF);
			string password = Server.GetPassword(UserName);
			try
			{
				if (password != null && password != field(44))
					throw new SqlError(18456, "Login failed for user '" + UserName + "'.", 14);
				Engine.Use(db == "" ? "master" : db);
			}
			catch (SqlError e)
			{
				Error(e.Number == 18456 ? e : new SqlError(4060, "Cannot open database \"" + db + "\" requested by the login. The login failed. " + e.Message, 11));
				Done(DONE, 2, 0, 0);
				Send();
				return false;
			}
			m_LoginDb = Engine.DbName;
			EnvChange(1, Engine.DbName, "master");
			Sized(0xE3, () => { W.Write((byte)7); W.Write((byte)5); W.Write(Collation); W.Write((byte)0); });
			Sized(0xAD, () =>
			{
				W.Write((byte)1);
				W.Write(new byte[] { 0x72, 0x09, 0x00, 0x02 });
				BVarChar("Microsoft SQL Server");
				W.Write(new byte[] { 9, 0, 0x13, 0x88 });
			});
			string old = m_PacketSize.ToString();
			if (size >= 512 && size <= 32767)
				m_PacketSize = size;
			EnvChange(4, m_PacketSize.ToString(), old);
			Done(DONE, 0, 0, 0);
			return true;
		}

		void Reset(bool rollback)
		{
			// Only the transaction and the database are restored here. A SQL Server connection
			// reset also clears other session state, such as temporary tables and SET options.
			if (rollback && Engine.InTransaction)
				Engine.Rollback();
			if (Engine.DbName != m_LoginDb)
			{
				string old = Engine.DbName;
				Engine.Use(m_LoginDb);
				EnvChange(1, m_LoginDb, old);
			}
		}

		static BinaryReader Body(byte[] d)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(d), Encoding.Unicode);
			r.BaseStream.Position = r.ReadInt32(); // ALL_HEADERS
			return r;
		}

		static string Text(BinaryReader r, int chars)
		{
			return Encoding.Unicode.GetString(r.ReadBytes(2 * chars));
		}

		void Batch(byte[] d)
		{
			int h = BitConverter.ToInt32(d, 0);
			string sql = Encoding.Unicode.GetString(d, h, d.Length - h);
			m_InProc = false;
			try
			{
				Engine.ExecuteBatch(sql, null);
				Done(DONE, 0, 0, 0);
			}
			catch (Exception e)
			{
				Error(e);
				Done(DONE, 2, 0, 0);
			}
		}

		/// <summary>
		/// Remote procedure calls: sp_executesql and the prepare/execute family by id or name, and
		/// procedures by name (the lock procedures).
		/// </summary>
		void Rpc(byte[] d)
		{
			BinaryReader r = Body(d);
			m_InProc = true;
			while (r.BaseStream.Position < d.Length)
			{
				ushort len = r.ReadUInt16();
				int id = len == 0xFFFF ? r.ReadUInt16() : 0;
				string name = len == 0xFFFF ? "" : Text(r, len);
				r.ReadUInt16();
				List<Param> ps = new List<Param>();
				while (r.BaseStream.Position < d.Length)
				{
					byte next = d[r.BaseStream.Position];
					if (next == 0x80 || next == 0xFF)
					{
						r.ReadByte();
						break;
					}
					Param p = new Param { Name = Text(r, r.ReadByte()) };
					p.Output = (r.ReadByte() & 1) != 0;
					p.Value = ReadValue(r, out p.Type);
					ps.Add(p);
				}
				string proc = name.Substring(name.LastIndexOf('.') + 1).Trim('[', ']').ToLowerInvariant();
				try
				{
					int ret = 0;
					if (id == 10 || proc == "sp_executesql")
						Engine.ExecuteBatch((string)ps[0].Value, ps.GetRange(Math.Min(2, ps.Count), Math.Max(0, ps.Count - 2)));
					else if (id == 11 || id == 13 || proc == "sp_prepare" || proc == "sp_prepexec")
					{
						// Handles are numbered per session from 1. In this stub, sp_unprepare (id
						// 15) is accepted but frees nothing, whereas SQL Server releases the
						// prepared statement.
						int handle = m_Prepared.Count + 1;
						m_Prepared[handle] = (string)ps[2].Value;
						ps[0].Value = (long)handle;
						if (id == 13 || proc == "sp_prepexec")
							Engine.ExecuteBatch(m_Prepared[handle], ps.GetRange(3, ps.Count - 3));
					}
					else if (id == 12 || proc == "sp_execute")
						Engine.ExecuteBatch(m_Prepared[Convert.ToInt32(ps[0].Value)], ps.GetRange(1, ps.Count - 1));
					else if (id != 15 && proc != "sp_unprepare")
						ret = LockProcedures.Run(Engine, proc, ps);
					W.Write((byte)0x79);
					W.Write(ret);
					for (int i = 0; i < ps.Count; i++)
						if (ps[i].Output)
							ReturnValue(i, ps[i]);
					Done(DONEPROC, 0, 0, 0);
				}
				catch (Exception e)
				{
					Error(e);
					Done(DONEPROC, 2, 0, 0);
				}
			}
		}

		/// <summary>
		/// Transaction manager: begin (5), commit (7), rollback (8).
		/// </summary>
		void Tm(byte[] d)
		{
			BinaryReader r = Body(d);
			switch (r.ReadUInt16())
			{
				// This stub takes only these three requests. SQL Server also handles others, such
				// as save-transaction and distributed-transaction requests, which give error 40529
				// here.
				case 5: Engine.Begin(r.ReadByte() == 1); break;
				case 7: Engine.Commit(); break;
				case 8: Engine.Rollback(); break;
				default: throw new SqlError(40529, "This transaction manager request is not supported.");
			}
			Done(DONE, 0, 0, 0);
		}
		#endregion

		#region Answers the engine writes
		public void Results(string[] names, TdsType[] types, List<object[]> rows)
		{
			W.Write((byte)0x81);
			W.Write((ushort)names.Length);
			for (int i = 0; i < names.Length; i++)
			{
				W.Write(0u);
				// In this stub every column is sent as nullable with user type 0, whatever the
				// column allows. SQL Server reports each column's real nullability.
				W.Write((ushort)1); // nullable
				TypeInfo(types[i]);
				BVarChar(names[i]);
			}
			foreach (object[] row in rows)
			{
				W.Write((byte)0xD1);
				for (int i = 0; i < names.Length; i++)
					Value(types[i], row[i]);
			}
			Done(m_InProc ? DONEINPROC : DONE, 0x11, 0xC1, rows.Count);
		}

		/// <summary>
		/// The end of a statement; a counted one (INSERT, UPDATE, DELETE) adds to the rows affected.
		/// </summary>
		public void StatementDone(int count, bool counted)
		{
			Done(m_InProc ? DONEINPROC : DONE, counted ? 0x11 : 0x01, counted ? 0xC3 : 0, counted ? count : 0);
		}

		/// <summary>
		/// ENVCHANGE 8 begin, 9 commit, 10 rollback of the session's transaction.
		/// </summary>
		public void Transaction(byte type)
		{
			if (type == 8)
				m_TxId++;
			Sized(0xE3, () =>
			{
				W.Write(type);
				W.Write((byte)(type == 8 ? 8 : 0));
				if (type == 8)
					W.Write(m_TxId);
				W.Write((byte)(type == 8 ? 0 : 8));
				if (type != 8)
					W.Write(m_TxId);
			});
		}

		public void EnvChange(byte type, string now, string old)
		{
			Sized(0xE3, () => { W.Write(type); BVarChar(now); BVarChar(old); });
		}
		#endregion

		#region Tokens
		void Sized(byte token, Action body)
		{
			W.Write(token);
			long at = m_Out.Position;
			W.Write((ushort)0);
			body();
			long end = m_Out.Position;
			m_Out.Position = at;
			W.Write((ushort)(end - at - 2));
			m_Out.Position = end;
		}

		void BVarChar(string s)
		{
			s = s ?? "";
			W.Write((byte)s.Length);
			W.Write(Encoding.Unicode.GetBytes(s));
		}

		void Done(byte token, int status, int cmd, long count)
		{
			W.Write(token);
			W.Write((ushort)status);
			W.Write((ushort)cmd);
			W.Write(count);
		}

		void Error(Exception ex)
		{
			SqlError e = ex as SqlError ?? (ex is Mono.Data.Sqlite.SqliteException ? SqlEngine.Map((Mono.Data.Sqlite.SqliteException)ex) : new SqlError(50000, ex.Message));
			Sized(0xAA, () =>
			{
				W.Write(e.Number);
				W.Write((byte)1);
				W.Write(e.Class);
				W.Write((ushort)e.Message.Length);
				W.Write(Encoding.Unicode.GetBytes(e.Message));
				// In this stub the server name is fixed and the line number is always 1. SQL
				// Server sends its instance name and the line of the batch that failed.
				BVarChar("SQLSTUB");
				BVarChar("");
				W.Write(1);
			});
		}

		void ReturnValue(int ordinal, Param p)
		{
			object v = p.Type.Coerce(p.Value);
			if (v is string && p.Type.IsString && !p.Type.IsMax && ((string)v).Length > (p.Type.IsUnicode ? p.Type.Len / 2 : p.Type.Len))
				v = ((string)v).Substring(0, p.Type.IsUnicode ? p.Type.Len / 2 : p.Type.Len);
			W.Write((byte)0xAC);
			W.Write((ushort)ordinal);
			BVarChar(p.Name);
			W.Write((byte)1);
			W.Write(0u);
			W.Write((ushort)1);
			TypeInfo(p.Type);
			Value(p.Type, v);
		}

		void TypeInfo(TdsType t)
		{
			W.Write(t.Type);
			if (t.Type == 0x6A || t.Type == 0x6C)
			{
				W.Write((byte)t.Len); W.Write(t.Prec); W.Write(t.Scale);
			}
			else if (t.IsString || t.IsBinary)
			{
				W.Write((ushort)t.Len);
				if (t.IsString)
					W.Write(Collation);
			}
			else
				W.Write((byte)t.Len);
		}

		/// <summary>
		/// Writes a value already coerced to the type (TdsType.Coerce).
		/// </summary>
		void Value(TdsType t, object v)
		{
			if (t.IsString || t.IsBinary)
			{
				byte[] b = null;
				if (v is byte[])
					b = (byte[])v;
				else if (v != null)
				{
					string s = (string)v;
					if (t.IsFixed)
						s = s.PadRight(t.IsUnicode ? t.Len / 2 : t.Len);
					b = (t.IsUnicode ? Encoding.Unicode : TdsType.Ansi).GetBytes(s);
				}
				if (!t.IsMax)
					W.Write((ushort)(b == null ? 0xFFFF : b.Length));
				else if (b == null)
					W.Write(ulong.MaxValue);
				else
				{
					W.Write((ulong)b.Length);
					if (b.Length > 0)
						W.Write(b.Length);
					W.Write(b);
					W.Write(0);
					return;
				}
				if (b != null)
					W.Write(b);
				return;
			}
			if (v == null)
			{
				W.Write((byte)0);
				return;
			}
			W.Write((byte)t.Len);
			switch (t.Type)
			{
				case 0x26:
					long x = (long)v;
					if (t.Len == 1) W.Write((byte)x);
					else if (t.Len == 2) W.Write((short)x);
					else if (t.Len == 4) W.Write((int)x);
					else W.Write(x);
					break;
				case 0x68: W.Write((byte)((bool)v ? 1 : 0)); break;
				case 0x6D: if (t.Len == 4) W.Write((float)(double)v); else W.Write((double)v); break;
				case 0x24: W.Write(((Guid)v).ToByteArray()); break;
				case 0x6F:
					DateTime dt = (DateTime)v;
					W.Write((dt.Date - new DateTime(1900, 1, 1)).Days);
					W.Write((uint)Math.Round((dt - dt.Date).TotalMilliseconds * 0.3));
					break;
				default: // decimal: sign, then the unscaled magnitude in 16 bytes
					decimal m = Math.Round((decimal)v, t.Scale);
					W.Write((byte)(m < 0 ? 0 : 1));
					int[] bits = decimal.GetBits(decimal.Truncate(Math.Abs(m) * (decimal)Math.Pow(10, t.Scale)));
					W.Write(bits[0]); W.Write(bits[1]); W.Write(bits[2]); W.Write(0);
					break;
			}
		}

		/// <summary>
		/// Reads a parameter's TYPE_INFO and value; text, ntext and image come as (max) types.
		/// </summary>
		static object ReadValue(BinaryReader r, out TdsType t)
		{
			byte type = r.ReadByte();
			switch (type)
			{
				case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
				{
					t = new TdsType(type, r.ReadByte());
					// money is answered as decimal(19,4), smalldatetime as datetime
					if (type == 0x6E || type == 0x6F)
						t = type == 0x6E ? new TdsType(0x6A, 17, 19, 4) : new TdsType(0x6F, 8);
					int n = r.ReadByte();
					if (n == 0) return null;
					switch (type)
					{
						case 0x26: return n == 1 ? r.ReadByte() : n == 2 ? r.ReadInt16() : n == 4 ? r.ReadInt32() : r.ReadInt64();
						case 0x68: return r.ReadByte() != 0;
						case 0x6D: return n == 4 ? r.ReadSingle() : r.ReadDouble();
						case 0x6E: return n == 4 ? r.ReadInt32() / 10000m : (((long)r.ReadInt32() << 32) | r.ReadUInt32()) / 10000m;
						case 0x6F:
							return n == 4 ? new DateTime(1900, 1, 1).AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16())
								: new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddMilliseconds(Math.Round(r.ReadUInt32() / 0.3));
						default: return new Guid(r.ReadBytes(16));
					}
				}
				case 0x6A: case 0x6C:
				{
					t = new TdsType(type, r.ReadByte(), r.ReadByte(), r.ReadByte());
					int n = r.ReadByte();
					if (n == 0) return null;
					bool negative = r.ReadByte() == 0;
					byte[] m = new byte[16];
					r.Read(m, 0, n - 1);
					return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), negative, t.Scale);
				}
				case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
				{
					t = new TdsType(type, r.ReadUInt16());
					if (t.IsString)
						r.ReadBytes(5);
					byte[] b;
					if (t.IsMax)
					{
						ulong total = r.ReadUInt64();
						MemoryStream ms = new MemoryStream();
						for (int chunk; total != ulong.MaxValue && (chunk = r.ReadInt32()) > 0; )
							ms.Write(r.ReadBytes(chunk), 0, chunk);
						b = total == ulong.MaxValue ? null : ms.ToArray();
					}
					else
					{
						int n = r.ReadUInt16();
						b = n == 0xFFFF ? null : r.ReadBytes(n);
					}
					return b == null || t.IsBinary ? (object)b : (t.IsUnicode ? Encoding.Unicode : TdsType.Ansi).GetString(b);
				}
				case 0x23: case 0x63: case 0x22:
				{
					r.ReadInt32();
					if (type != 0x22)
						r.ReadBytes(5);
					t = new TdsType(type == 0x22 ? (byte)0xA5 : type == 0x23 ? (byte)0xA7 : (byte)0xE7, 0xFFFF);
					int n = r.ReadInt32();
					if (n == -1) return null;
					byte[] b = r.ReadBytes(n);
					return t.IsBinary ? (object)b : (t.IsUnicode ? Encoding.Unicode : TdsType.Ansi).GetString(b);
				}
				default:
					throw new SqlError(8009, "The parameter type 0x" + type.ToString("X2") + " is not supported.");
			}
		}
		#endregion
	}
}
