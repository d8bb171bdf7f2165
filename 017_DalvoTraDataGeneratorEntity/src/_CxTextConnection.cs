using System;
using System.Collections;
using System.IO;

using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.Data;

using DalvoTra.Data.File;

using DalvoTra.Data.DbSchemaDescription;

using DalvoTra.BaseEntityClasses.Entity;

namespace DalvoTra.DataGenerator.Entity
{
	#region  CxTextConnection
	/// <summary>
	/// Connection whose target is a directory of flat text files. The Directory property drives the
	/// writer connection, the cached schema description, validation and import matching.
	/// Registering an object creates a CxFlatFile child configured from application options.
	/// Changing Directory discards the cached writer connection, and the schema description is
	/// rebuilt the next time it is requested.
	/// </summary>
	public class CxTextConnection : CxAbstractNativeConnection
	{

		#region  Constructor
		public CxTextConnection ( CxRepositoryObjectDesc objDesc ) : base (objDesc)
		{			
		}

		#endregion

		#region  Fields
		protected CxFileSystemSchemaDescription m_SchemaDescription;
		#endregion

		#region  Methods 
		
		protected override NxAbstractConnectionType GetAbstractConnectionType()
		{
			return NxAbstractConnectionType.Text;
		}

		protected override DalvoTra.Data.CxAbstractConnection CreateWriterConnection(IxMessager messager)
		{
			return new CxFileConnection ( messager, Directory);
		}

		protected override IList GetNotRegisteredObjects()
		{
			// No unregistered objects are ever reported, so every file has to be registered
			// explicitly.
			return new ArrayList ( 0 );
		}

		protected override CxAbstractRecordSet RegisterObject(string name)
		{
			// The delimiter, qualifier, row separator and null text are read from application
			// options once, when the file is registered.
			CxFlatFile file = (CxFlatFile)AddChild();

			file.FieldSeparator = (String) Application.GetOptionsPropertyValue( "FlatFileFieldDelimiter" );
			file.QuoteCharacter = (String) Application.GetOptionsPropertyValue( "FlatFileTextQualifier" );
			file.RecordSeparator = (String) Application.GetOptionsPropertyValue( "FlatFileRowDelimiter" );
			file.NullCharacter = (String) Application.GetOptionsPropertyValue( "FlatFileReplaceNull" );

			return file;
		}

		protected override void DoOnPropertyChanged(CxAbstractProperty property, object oldValue, object newValue)
		{
			// Nvl maps null to "", so a change from null to "" does not count. The writer is
			// dropped before the base handler runs.
			if ( property.Name == "Directory" && CxUtils.Nvl ( newValue, "") .ToString() != CxUtils.Nvl( oldValue,"").ToString())
			{
				this.m_WriterConnection = null;
			}
			base.DoOnPropertyChanged(property, oldValue, newValue);
		}


		public override bool SynchronizeObject(string fullName, IList syncResult)
		{
			//Synchronized in a common way 		
			return true;
		}
		#endregion

		#region  Protected Methods

		protected override string GetText()
		{
			return Directory;
		}

		public override string GetDefaultFullName(string physicalName)
		{
			// Example: "orders.txt" becomes "ORDERS.TXT".
			return physicalName.ToUpper();
		}

		protected override CxSchemaDescription GetSchemaDescription()
		{
			// A cached description built for a different directory is disposed and rebuilt, and an
			// empty Directory yields null. DefinedFiles is refreshed on each call, so newly
			// registered files are seen even when the cache is reused.
			if (m_SchemaDescription != null) if (m_SchemaDescription.Directory!=Directory) {m_SchemaDescription.Dispose(); m_SchemaDescription=null;}
			if ( m_SchemaDescription == null  && !CxUtils.IsEmpty (Directory) )
			{
				this.m_SchemaDescription = new CxFileSystemSchemaDescription( Directory, RegisteredObjects );				
			}
			if ( m_SchemaDescription != null ) m_SchemaDescription.DefinedFiles = RegisteredObjects;
			return m_SchemaDescription;
		}

		public override void ResetSchemaDescription()
		{
			// After disposal, the next GetSchemaDescription call builds a new description.
			if (m_SchemaDescription != null) { m_SchemaDescription.Dispose(); m_SchemaDescription=null ; }
		}

		public override string[] GetSearchTemplate(string fullName)
		{
			string[] result=null;
			if ( !CxUtils.IsEmpty(fullName) )
			{
				// Three slots with only the last one filled. An empty name returns null.
				string[] quicksearch = {null,null,fullName};
				result = quicksearch;
			}
			return result;
		}

		protected override bool DoValidate(IList result, out bool childrenValidated)
		{
			// Because && short-circuits, the base validation runs only when the directory is
			// valid. childrenValidated is assigned afterwards because an out parameter must be set
			// on every path, including the one that skips the base call.
			bool ret = ValidateTextConnection(result);
			ret = ret && base.DoValidate(result, out childrenValidated);
			childrenValidated = true;
			return ret;
		}

		private bool ValidateTextConnection( IList result)
		{
			string errorMessage = "";
			CxValidationResultRecord ret = new CxValidationResultRecord (this);
			// On failure, one record carrying the error message is appended. On success, nothing
			// is added.
			bool isValid = CxUtils.IsValidTextConnection ( Directory, out errorMessage );		
			if ( !isValid ) 
			{
				ret.Errors.Add ( errorMessage);
				result.Add (ret);
			}
			return isValid;
		}

		protected override void UnLoadObject(CxDbObjectDescription objDesc)
		{
		}
		#endregion

		#region  Protected Properties 
		public string Directory
		{
			get{ return (string) this["Directory"]; }
			set{ this["Directory"] = value; }
		}
		#endregion	

		#region  Overrides 
		protected override void Delete(bool checkBeforeDelete)
		{
			// The owning project, if there is one, is notified before the base deletion runs.
			CxProject project = (CxProject) FindParentByType ( typeof(CxProject));
			if (project!=null) project.DoBeforeConnectionDelete ( this );
			base.Delete (checkBeforeDelete);
		}

	
		protected override bool GetCanBeUsedAsImportDependencyObject(System.Xml.XmlElement dependencyElement)
		{
			bool ret = base.GetCanBeUsedAsImportDependencyObject (dependencyElement);
			if ( ret && dependencyElement != null )
			{
				string value =  CxXmlUtils.GetAttr( dependencyElement, "Directory"); 
				// An import dependency matches only when its Directory attribute equals this
				// connection's Directory, ignoring case, with null treated through Nvl.
				if (CxUtils.Nvl( value).ToUpper() !=  CxUtils.Nvl ( Directory ).ToUpper()) return false;
			}
			return ret;
		}

		public override IList ValidateConnection ()
		{
			// Returns a new list holding at most one error record.
			IList result = new ArrayList();
			ValidateTextConnection (result);
			return result;
		}

		#endregion

		public override bool IsConstraintSupported
		{
			get
			{
				// Text connections report no support for constraints.
				return false;
			}
		}

		public override bool IsTextConnection
		{
			get 
			{
				return true;
			}
		}

		public NxConnectionType ConnectionType
		{
			get
			{
				return NxConnectionType.Text;
			}
		}
	}
	#endregion
}
