using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// Table of a database connection. It keeps the table's catalog, owner and physical name as
	/// found in the connection's schema, and a column field for each column of the table.
	/// </summary>
	public class CxDbTable : CxAbstractNativeRecordSet
	{
		#region Constructors
		public CxDbTable(CxRepositoryObjectDesc objDesc) : base(objDesc)
		{
		}
		#endregion Constructors

		public override void CreatePredefinedChildren()
		{
			base.CreatePredefinedChildren();
			if (FieldsFolder == null)
			{
				AddStaticChild("DGDbFieldsFolder");
			}
		}

		protected override string GetText()
		{
			return FullName;
		}

		/// <summary>
		/// Catalog, owner and name joined with dots, the empty ones left out.
		/// </summary>
		public override string GetFullName()
		{
			string result = "";
			foreach (string part in new string[] { Catalog, Owner, PhysicalName })
			{
				if (CxUtils.NotEmpty(part)) result += (result != "" ? "." : "") + part;
			}
			return result;
		}

		/// <summary>
		/// The name the connection's server composes from catalog, owner and table; the
		/// connection finds the table in its schema by it.
		/// </summary>
		public override string GetEncodedName()
		{
			return Server.EncodeTableName(Catalog, Owner, PhysicalName);
		}

		public override string GetPhysicalStorageFullName()
		{
			return Server.EncodedToPhysicalName(EncodedName);
		}

		public override bool GetIsOperationAllowed(NxConnectionOpenType openType)
		{
			return true;
		}

		/// <summary>
		/// Takes the table's names and type from its description, and a field for each of its
		/// columns: fields of columns that are gone are removed, new columns get a field.
		/// </summary>
		public override void Init(CxDbObjectDescription objDesc)
		{
			CxDbTableDescription tableDesc = objDesc as CxDbTableDescription;
			if (tableDesc == null) return;

			CreatePredefinedChildren();
			if (CxUtils.IsEmpty(Name) || Name.ToUpper() != tableDesc.Name.ToUpper())
			{
				Name = Connection.GetRecordSetUniqueName(tableDesc.Name, this);
			}
			PhysicalName = tableDesc.Name;
			Catalog = tableDesc.GetParentNameByType(NxDbSchemaObjectType.DBCatalog);
			Owner = tableDesc.GetParentNameByType(NxDbSchemaObjectType.DBUserSchema);
			DbType = tableDesc.TableType;

			foreach (CxDbField field in Fields)
			{
				CxDbColumnDescription column = tableDesc.GetColumn(field.Name);
				if (column != null) field.Init(column);
				else RemoveField(field);
			}
			foreach (CxDbColumnDescription column in tableDesc.Columns)
			{
				if (GetField(column.Name) == null) ((CxDbField)AddField()).Init(column);
			}
			// The writer connection is dropped so the next read or write uses the new names.
			m_WriterConnection = null;
		}

		#region Properties

		/// <summary>
		/// The server of the connection the table belongs to.
		/// </summary>
		protected IxServer Server
		{
			get { return ((CxAbstractNativeConnection)Connection).GetWriterConnection(this).Server; }
		}

		public string Catalog
		{
			get { return (string)this["Catalog"]; }
			set { this["Catalog"] = value; }
		}

		public string Owner
		{
			get { return (string)this["Owner"]; }
			set { this["Owner"] = value; }
		}

		/// <summary>
		/// The kind of table the schema reports, e.g. TABLE or VIEW.
		/// </summary>
		public string DbType
		{
			get { return (string)this["DbType"]; }
			set { this["DbType"] = value; }
		}

		#endregion
	}
}
