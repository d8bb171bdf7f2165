// Stand-in for Microsoft SQL Server: the TDS data types of columns and parameters, chosen from the
// types declared in SQLite (a TDS front end storing in SQLite).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
	/// <summary>
	/// A TDS type: INTN 0x26, BITN 0x68, FLTN 0x6D, DECIMALN 0x6A/NUMERICN 0x6C, DATETIMN 0x6F,
	/// GUIDN 0x24, BIGVARCHAR 0xA7, BIGCHAR 0xAF, NVARCHAR 0xE7, NCHAR 0xEF, BIGVARBINARY 0xA5,
	/// BIGBINARY 0xAD. Len is the byte length; 0xFFFF makes a string or binary a (max) type.
	/// </summary>
	class TdsType
	{
		public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
		public static readonly Encoding Ansi = Encoding.GetEncoding(1252);
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static readonly Regex DeclRx = new Regex(@"^\s*([a-z][a-z0-9_ ]*?)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\))?\s*$");

		public byte Type;
		public int Len;
		public byte Prec, Scale;

		public TdsType(byte type, int len, int prec = 0, int scale = 0)
		{
			Type = type; Len = len; Prec = (byte)prec; Scale = (byte)scale;
		}

		public bool IsString { get { return Type == 0xA7 || Type == 0xAF || Type == 0xE7 || Type == 0xEF; } }
		public bool IsBinary { get { return Type == 0xA5 || Type == 0xAD; } }
		public bool IsUnicode { get { return Type == 0xE7 || Type == 0xEF; } }
		public bool IsFixed { get { return Type == 0xAF || Type == 0xEF || Type == 0xAD; } }
		public bool IsMax { get { return Len == 0xFFFF; } }

		/// <summary>
		/// The value as the writer sends it: long, bool, double, decimal, DateTime, Guid, byte[] or
		/// string (null for NULL); a value that does not convert is the client's error.
		/// </summary>
		public object Coerce(object v)
		{
			if (v == null || v is DBNull)
				return null;
			try
			{
				switch (Type)
				{
					case 0x26:
						long x = v is bool ? ((bool)v ? 1 : 0) : Convert.ToInt64(v, Inv);
						if (Len < 8 && (x > (Len == 4 ? int.MaxValue : Len == 2 ? short.MaxValue : 255) || x < (Len == 4 ? int.MinValue : Len == 2 ? short.MinValue : 0)))
							throw new OverflowException();
						return x;
					case 0x68:
						return v is bool ? v : v is string ? (object)((string)v == "1" || ((string)v).Equals("true", StringComparison.OrdinalIgnoreCase)) : Convert.ToInt64(v, Inv) != 0;
					case 0x6D:
						return Convert.ToDouble(v, Inv);
					case 0x6A: case 0x6C:
						return Convert.ToDecimal(v, Inv);
					case 0x6F:
						return v is DateTime ? v : DateTime.Parse(Convert.ToString(v, Inv), Inv);
					case 0x24:
						return v is Guid ? v : v is byte[] ? new Guid((byte[])v) : new Guid(Convert.ToString(v, Inv));
					case 0xA5: case 0xAD:
						return v as byte[] ?? Ansi.GetBytes(Convert.ToString(v, Inv));
					default:
						return v is byte[] ? Ansi.GetString((byte[])v) : v is DateTime ? ((DateTime)v).ToString(DateFormat, Inv)
							: v is bool ? ((bool)v ? "1" : "0") : Convert.ToString(v, Inv);
				}
			}
			catch (Exception e) when (!(e is SqlError))
			{
				throw new SqlError(245, "Conversion failed when converting the value '" + v + "' to data type " + Name + ".");
			}
		}

		string Name
		{
			get
			{
				switch (Type)
				{
					case 0x26: return Len == 8 ? "bigint" : Len == 2 ? "smallint" : Len == 1 ? "tinyint" : "int";
					case 0x68: return "bit";
					case 0x6D: return "float";
					case 0x6F: return "datetime";
					case 0x24: return "uniqueidentifier";
					case 0x6A: case 0x6C: return "decimal";
					default: return IsBinary ? "varbinary" : IsUnicode ? "nvarchar" : "varchar";
				}
			}
		}

		/// <summary>
		/// The value as a SQLite parameter: GUIDs as lower-case text and dates as sortable text.
		/// </summary>
		public static object ToSqlite(object v)
		{
			if (v == null) return DBNull.Value;
			if (v is Guid) return ((Guid)v).ToString("D");
			if (v is DateTime) return ((DateTime)v).ToString(DateFormat, Inv);
			if (v is bool) return (bool)v ? 1L : 0L;
			if (v is decimal) return (double)(decimal)v;
			return v;
		}

		public static void ParseDecl(string decl, out string name, out int n, out int s)
		{
			Match m = DeclRx.Match((decl ?? "").ToLowerInvariant());
			name = m.Success ? m.Groups[1].Value : (decl ?? "").Trim().ToLowerInvariant();
			n = m.Success && m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
			s = m.Success && m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
		}

		/// <summary>
		/// The type of a result column from its declared type; a column without one (an
		/// expression) takes its type from its values. String and binary columns become (max)
		/// types when no length is declared or a value is longer.
		/// </summary>
		public static TdsType ForColumn(string decl, IList<object[]> rows, int col)
		{
			string b;
			int n, s;
			ParseDecl(decl, out b, out n, out s);
			IEnumerable<object> values = rows.Select(r => r[col]).Where(v => v != null && !(v is DBNull));
			int longest = values.Select(v => v is byte[] ? ((byte[])v).Length : Convert.ToString(v, Inv).Length).DefaultIfEmpty(0).Max();
			switch (b)
			{
				case "int": case "integer": return new TdsType(0x26, 4);
				case "bigint": return new TdsType(0x26, 8);
				case "smallint": return new TdsType(0x26, 2);
				case "tinyint": return new TdsType(0x26, 1);
				case "bit": case "boolean": return new TdsType(0x68, 1);
				case "float": case "double": case "double precision": return new TdsType(0x6D, 8);
				case "real": return new TdsType(0x6D, 4);
				case "decimal": case "numeric": case "dec": return new TdsType(0x6A, 17, n > 0 ? Math.Min(n, 38) : 18, s);
				case "money": case "smallmoney": return new TdsType(0x6A, 17, 19, 4);
				case "datetime": case "smalldatetime": case "date": case "datetime2": return new TdsType(0x6F, 8);
				case "uniqueidentifier": return new TdsType(0x24, 16);
				case "char": case "varchar": case "text": case "nchar": case "nvarchar": case "ntext":
				case "binary": case "varbinary": case "image": case "blob":
					bool bin = b == "binary" || b == "varbinary" || b == "image" || b == "blob", uni = b[0] == 'n';
					if (n <= 0 || n > (uni ? 4000 : 8000) || longest > n)
						return new TdsType(bin ? (byte)0xA5 : uni ? (byte)0xE7 : (byte)0xA7, 0xFFFF);
					bool fix = b == "char" || b == "nchar" || b == "binary";
					return new TdsType(bin ? (fix ? (byte)0xAD : (byte)0xA5) : uni ? (fix ? (byte)0xEF : (byte)0xE7) : (fix ? (byte)0xAF : (byte)0xA7), uni ? 2 * n : n);
			}
			object first = values.FirstOrDefault();
			if (first == null) return new TdsType(0x26, 4);
			if (first is long || first is int)
				return new TdsType(0x26, values.All(v => !(v is long) || ((long)v >= int.MinValue && (long)v <= int.MaxValue)) ? 4 : 8);
			if (first is double || first is float || first is decimal) return new TdsType(0x6D, 8);
			if (first is bool) return new TdsType(0x68, 1);
			if (first is DateTime) return new TdsType(0x6F, 8);
			if (first is Guid) return new TdsType(0x24, 16);
			return ForColumn((first is byte[] ? "varbinary(" : "nvarchar(") + Math.Max(1, longest) + ")", rows, col);
		}

		/// <summary>
		/// INFORMATION_SCHEMA.COLUMNS facts of a declared type: DATA_TYPE, CHARACTER_MAXIMUM_LENGTH,
		/// CHARACTER_OCTET_LENGTH, NUMERIC_PRECISION, NUMERIC_PRECISION_RADIX, NUMERIC_SCALE,
		/// DATETIME_PRECISION, CHARACTER_SET_NAME and COLLATION_NAME.
		/// </summary>
		public static object[] Describe(string decl)
		{
			string b;
			int n, s;
			ParseDecl(decl, out b, out n, out s);
			TdsType t = ForColumn(decl, new object[0][], 0);
			object[] r = new object[9];
			r[0] = b == "integer" ? "int" : b == "" ? "sql_variant" : b;
			if (t.IsString || t.IsBinary)
			{
				int len = n > 0 && n < int.MaxValue ? n : b == "text" || b == "image" || b == "blob" ? int.MaxValue : b == "ntext" ? int.MaxValue / 2 : -1;
				r[1] = len;
				r[2] = len > 0 && t.IsUnicode ? 2 * len : len;
				if (t.IsString)
				{
					r[7] = t.IsUnicode ? "UNICODE" : "iso_1";
					r[8] = "SQL_Latin1_General_CP1_CI_AS";
				}
			}
			else if (t.Type == 0x26)
			{
				r[3] = t.Len == 1 ? 3 : t.Len == 2 ? 5 : t.Len == 4 ? 10 : 19;
				r[4] = 10;
				r[5] = 0;
			}
			else if (t.Type == 0x6A)
			{
				r[3] = (int)t.Prec; r[4] = 10; r[5] = (int)t.Scale;
			}
			else if (t.Type == 0x6D)
			{
				r[3] = t.Len == 4 ? 24 : 53; r[4] = 2;
			}
			else if (t.Type == 0x6F)
				r[6] = 3;
			return r;
		}
	}

	/// <summary>
	/// An RPC parameter as the client sent it; output parameters go back with their new value.
	/// </summary>
	class Param
	{
		public string Name;
		public bool Output;
		public TdsType Type;
		public object Value;
	}
}
