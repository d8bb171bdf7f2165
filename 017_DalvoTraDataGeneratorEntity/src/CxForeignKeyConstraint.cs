/*
 * Ties a foreign-key constraint on a record set to the table and fields it references. Init reads
 * the schema description, resolves the referenced table by name and stores the referenced column
 * names as one encoded string. ReferencedFields later decodes that string into field objects of
 * the referenced table and caches them, and GetText renders the table and its fields for display.
 */
using System.Collections;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.Data.DbSchemaDescription;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxForeignKeyConstraint : CxAbstractRecordSetConstraint
	{
		protected IList m_ReferencedFields;

		public CxForeignKeyConstraint(CxRepositoryObjectDesc objDesc)
			:base(objDesc)
		{
			ConstraintType = NxConstraintType.ForeignKey;
		}


		public override void Init(CxDbConstraintDescription constraintDescription)
		{
			base.Init (constraintDescription);

			CxDbForeignKeyConstraintDescription foreignKeyConstraintDescription = constraintDescription as CxDbForeignKeyConstraintDescription;
			// Nothing is set unless there is at least one primary column path and an owning record
			// set. The table comes from the first path only, whose first three parts the writer
			// connection's server encodes into a table name.
			if (foreignKeyConstraintDescription != null && foreignKeyConstraintDescription.PrimaryColumnsPaths.Count > 0 && RecordSet != null)
			{
				string[] primaryColumnPath = (string[])foreignKeyConstraintDescription.PrimaryColumnsPaths[0];
				string encodedTableName = RecordSet.WriterConnection.Server.EncodeTableName(primaryColumnPath[0], primaryColumnPath[1], primaryColumnPath[2]);
				SetReferencedTableByName(encodedTableName);

				if (RecordSet != null)
				{
					string[] names = new string[foreignKeyConstraintDescription.PrimaryColumnsPaths.Count];
					int index = 0;
					foreach(string[] path in foreignKeyConstraintDescription.PrimaryColumnsPaths)
					{
						// The fifth part of each path is the column name, and the names are kept
						// in path order.
						names[index++] = path[4];
					}
					ReferencedFieldsListAsString = CxUtils.EncodeComposedName(names, '\'', ',');
				}
			}
		}

		public override void Init(CxAbstractConstraint constraint)
		{
			base.Init (constraint);
		}

		protected override string GetText()
		{
			string result = "";
			if (ReferencedTable != null)
			{
				result += ReferencedTable.Name + "(";

				ICollection referencedFields = ReferencedFields;
				string[] fieldNames = new string[referencedFields.Count];
				int index = 0;
				foreach(CxAbstractField field in ReferencedFields)
				{
					fieldNames[index++] = field.Name;
				}
				result += CxUtils.EncodeComposedName(fieldNames, '\'', ',') + ")";
			}
			
			return result;
		}


		public IList GetReferencedFields()
		{
			if (ReferencedTable != null)
			{
				// Fields are loaded once and cached; while the cache is set, later changes to
				// ReferencedFieldsListAsString or ReferencedTable do not reload them.
				if (m_ReferencedFields == null)
				{
					LoadReferencedFields();
				}
				return m_ReferencedFields;
			}

			// Without a referenced table, an empty list is returned on each call and nothing is
			// cached.
			return new ArrayList();
		}

		public string ReferencedTableName
		{
			get
			{
				if (ReferencedTable == null)
				{
					return "";
				}

				return ReferencedTable.ScreenName;
			}
		}

		public void SetReferencedTableByName(string tableName)
		{
			if (RecordSet != null && RecordSet.Connection != null)
			{
				ReferencedTable = (CxAbstractRecordSet)RecordSet.Connection.GetObject(tableName);
			}
		}

		[System.ComponentModel.Browsable(false)]
		public CxAbstractRecordSet ReferencedTable
		{
			get
			{
				return (CxAbstractRecordSet)this["ReferencedTable"];
			}
			set
			{
				this["ReferencedTable"] = value;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public string ReferencedFieldsListAsString
		{
			get
			{
				return (string)this["ReferencedFields"];
			}
			set
			{
				this["ReferencedFields"] = value;
			}
		}


		[System.ComponentModel.Browsable(false)]
		public IList ReferencedFields
		{
			get
			{
				return GetReferencedFields();
			}
		}

		protected void LoadReferencedFields()
		{
			m_ReferencedFields = new ArrayList();

			if (!CxUtils.IsEmpty(ReferencedFieldsListAsString))
			{
				string[] fieldNames = CxUtils.DecodeComposedName(ReferencedFieldsListAsString, '\'', ',');
				foreach(string fieldName in fieldNames)
				{
					// Names the referenced table does not know are skipped, so the list can be
					// shorter than the stored name list.
					CxAbstractField field = ReferencedTable.GetField(fieldName);
					if (field != null)
					{
						m_ReferencedFields.Add(field);
					}
				}
			}
		}
	}
}
