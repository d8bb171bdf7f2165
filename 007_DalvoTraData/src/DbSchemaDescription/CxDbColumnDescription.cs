using System;
using System.Collections;

using DalvoTra.Utils;

namespace DalvoTra.Data.DbSchemaDescription
{
	/// <summary>
	/// Column of a table, built from the text of one row of the server's column query. The logical
	/// and the full native type come from the server's type map on first use.
	/// </summary>
	public class CxDbColumnDescription : CxDbObjectDescription, IxField
	{
		protected string m_DataType;
		protected int m_Length;
		protected int m_Precision;
		protected int m_Scale;
		protected bool m_AllowNulls;
		protected string m_DefaultValue;
		protected int m_OrdinalPosition;
		protected bool m_IsComputed;
		protected string m_MaxValue;
		protected string m_MinValue;
		/// <summary>
		/// Each path has eight parts: catalog, schema and table of the referencing column, null,
		/// the column name, "COLUMN", "FOREIGN KEY" and the name of the foreign key.
		/// </summary>
		protected ArrayList m_ReferencedByPaths = new ArrayList();
		private IxField m_MappedField;

		/// <summary>
		/// Numbers that are empty or not numbers give -1 (0 for the position). Flags may be
		/// True/False, YES/NO, Y/N or 1/0; a column whose nullability is not known allows nulls.
		/// </summary>
		public CxDbColumnDescription(string name, string dataType, string length, string numericPrecision,
			string numericScale, string isNullable, string isHasDefault, string defaultValue, string ordinalPosition,
			string description, string isComputed, string maxValue, string minValue, CxDbTableDescription parent)
			: base(name, description, NxDbSchemaObjectType.DBColumn, parent)
		{
			m_DataType = dataType;
			m_Length = ParseInt(length, -1);
			m_Precision = ParseInt(numericPrecision, -1);
			m_Scale = ParseInt(numericScale, -1);
			m_AllowNulls = ParseBool(isNullable, true);
			// A default is kept only when the server reports one.
			m_DefaultValue = ParseBool(isHasDefault, CxUtils.NotEmpty(defaultValue)) ? defaultValue : null;
			m_OrdinalPosition = ParseInt(ordinalPosition, 0);
			m_IsComputed = ParseBool(isComputed, false);
			m_MaxValue = maxValue;
			m_MinValue = minValue;
		}

		private static int ParseInt(string s, int defaultValue)
		{
			int result;
			return int.TryParse(CxUtils.Nvl(s).Trim(), out result) ? result : defaultValue;
		}

		private static bool ParseBool(string s, bool defaultValue)
		{
			switch (CxUtils.Nvl(s).Trim().ToUpper())
			{
				case "TRUE": case "YES": case "Y": case "1":
					return true;
				case "FALSE": case "NO": case "N": case "0":
					return false;
				default:
					return defaultValue;
			}
		}

		protected override ArrayList LoadChilds()
		{
			return null;
		}

		/// <summary>
		/// The second template element, when given, must be COLUMN.
		/// </summary>
		public override bool IsValid(string[] template, DxDbSchemaStringCompareMethod compareMethod)
		{
			bool result = base.IsValid(template, compareMethod);
			if (result && (template.Length > 1))
			{
				result = (template[1] == null) || (template[1].ToUpper() == CxDbTableDescription.DB_TABLE_CHILD_TYPE_COLUMN);
			}
			return result;
		}

		/// <summary>
		/// Records a column of another table whose foreign key references this column.
		/// </summary>
		public void AddReferencedBy(string fkCatalog, string fkSchema, string fkTable, string fkName, string fkColumn)
		{
			m_ReferencedByPaths.Add(new string[] {fkCatalog, fkSchema, fkTable, null, fkColumn,
				CxDbTableDescription.DB_TABLE_CHILD_TYPE_COLUMN, CxDbConstraintDescription.DB_CONSTRAINT_TYPE_NAME_FOREIGN_KEY, fkName});
		}

		/// <summary>
		/// The field of the server's type map for the native type, made once.
		/// </summary>
		protected IxField MappedField
		{
			get
			{
				if (m_MappedField == null)
				{
					CxSchemaDescription schema = SchemaDescription;
					IxServer server = (schema != null && schema.WriterConnection != null) ? schema.WriterConnection.Server : null;
					CxColumn column = new CxColumn(Name, NxLogicalDataType.Unknown, m_Length, m_Precision, m_Scale,
						m_AllowNulls, m_DataType, m_DataType);
					m_MappedField = (server != null ? CxTypeMapper.DefineField(server, column) : null);
					if (m_MappedField == null)
					{
						m_MappedField = column;
					}
				}
				return m_MappedField;
			}
		}

		#region IxField
		public NxLogicalDataType LogicalDataType
		{
			get { return MappedField.LogicalDataType; }
		}

		public int Length
		{
			get { return m_Length; }
		}

		public int Scale
		{
			get { return m_Scale; }
		}

		public int Precision
		{
			get { return m_Precision; }
		}

		public bool AllowNulls
		{
			get { return m_AllowNulls; }
			set { m_AllowNulls = value; }
		}

		public string BaseNativeDataType
		{
			get { return m_DataType; }
		}

		/// <summary>
		/// The full native type, e.g. varchar(20).
		/// </summary>
		public string NativeDataType
		{
			get { return MappedField.NativeDataType; }
		}
		#endregion

		/// <summary>
		/// The native type as the server names it, without its sizes.
		/// </summary>
		public string NativeType
		{
			get { return m_DataType; }
		}

		public string DefaultValue
		{
			get { return m_DefaultValue; }
		}

		public int OrdinalPosition
		{
			get { return m_OrdinalPosition; }
		}

		/// <summary>
		/// "True" when the server computes the value, else "False".
		/// </summary>
		public string IsComputed
		{
			get { return m_IsComputed.ToString(); }
		}

		public string MaxValue
		{
			get { return m_MaxValue; }
		}

		public string MinValue
		{
			get { return m_MinValue; }
		}

		public IList ReferencedByPaths
		{
			get { return m_ReferencedByPaths; }
		}

		/// <summary>
		/// The check constraints of the table that cover this column.
		/// </summary>
		public IList Checks
		{
			get
			{
				ArrayList checks = new ArrayList();
				foreach (CxDbConstraintDescription constraint in ((CxDbTableDescription)Parent).Constraints)
				{
					if ((constraint is CxDbCheckConstraintDescription) && constraint.Contains(this))
					{
						checks.Add(constraint);
					}
				}
				return checks;
			}
		}
	}
}
