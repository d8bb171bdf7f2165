/*
 * Presents a native record set as a table node in the database schema description tree and a
 * catalog node above it. CxRecordSetDescription builds one field description per record-set field
 * in LoadChilds, exposes them as Fields, and forwards row count, schema, reader and close calls to
 * the wrapped record set. CxRecordSetCatalogDescription holds a single user-schema child and takes
 * its connection from a parent CxRecordSetSchemaDescription.
 */
using System.Collections;
using System.Data;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;

namespace DalvoTra.DataGenerator.Entity
{
	#region Description Classes
	#region CxRecordSetDescription
	public class CxRecordSetDescription : CxDbObjectDescription, IxReadable, IxFieldsContainer {
		// Internals
		protected CxAbstractNativeRecordSet m_RecordSet=null;

		// Constructor
		public CxRecordSetDescription(CxAbstractNativeRecordSet recordSet, CxDbObjectDescription parent) : base(recordSet.Name, recordSet.Description, NxDbSchemaObjectType.Table, parent) {
			// The record set must be non-null, because the base constructor call already reads its
			// Name and Description.
			m_RecordSet=recordSet;
		}
		/// <summary>
		/// Each field description gets this node as parent, so fields can navigate back to the
		/// table.
		/// </summary>
		protected override ArrayList LoadChilds() {
			ArrayList list=new ArrayList();
			foreach (CxAbstractField field in m_RecordSet.Fields) {
				list.Add(new CxRecordSetFieldDescription(field, this));
			}
			return list;
		}

		// from IxFieldsContainer
		public IList Fields {
			// Returns the base Childs list, whose items are the CxRecordSetFieldDescription
			// objects built in LoadChilds.
			get {
				return Childs;
			}
		}
		public CxAbstractNativeRecordSet RecordSet {
			get {
				return m_RecordSet;
			}
		}
		public int RowCount {
			get {
				return RecordSet.RowCount;
			}
		}

		public ICollection CurrentSchema {
			get {
				return RecordSet.CurrentSchema;
			}
		}
		public ICollection RegisteredColumns {
			get {
				return RecordSet.RegisteredColumns;
			}
		}
		public IDataReader OpenReader(int timeOut) {
			// Forwarded unchanged; the caller must release the reader and call Close when done.
			return RecordSet.OpenReader(timeOut);
		}
		public IDataReader OpenReader(ICollection columns, int timeOut) {
			return RecordSet.OpenReader(columns, timeOut);
		}
		public void Close() {
			RecordSet.Close();
		}

		// Overrides
		protected override string[] GetNextLevelTemplate(string[] template) {
			// Always returns an empty array, whatever template is passed in.
			string[] retValue=null;

			// set the next level object template (the field)
			retValue=new string[0];

			// return
			return retValue;
		}
	}
	#endregion // CxRecordSetDescription

	#region CxRecordSetCatalogDescription
	public class CxRecordSetCatalogDescription : CxDbObjectDescription {
		// Constructor
		// We are forced to specify it because otherwise the parent will be not set...
		public CxRecordSetCatalogDescription(string name, CxDbObjectDescription parent) : base(name, null, NxDbSchemaObjectType.Catalog, parent) {
		}
		protected override ArrayList LoadChilds() {
			ArrayList list=new ArrayList();
			// A catalog always has exactly this one user-schema child.
			list.Add(new CxRecordSetUserSchemaDescription(this));
			return list;
		}

		// Get the connection of the parent schema
		public CxAbstractNativeConnection Connection {
			get {
				// Returns null when the parent is not a CxRecordSetSchemaDescription, so callers
				// must handle a missing connection.
				if (Parent is CxRecordSetSchemaDescription) {
					return ((CxRecordSetSchemaDescription)Parent).Connection;
				} else {
					return null;
				}
			}
		}
	}
	#endregion // CxRecordSetCatalogDescription

	#endregion
}
