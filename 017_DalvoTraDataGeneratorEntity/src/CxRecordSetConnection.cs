using System.Collections;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity 
{
	/// <summary>
	/// CxRecordSetConnection
	/// </summary>
	public class CxRecordSetConnection : CxAbstractNativeConnection
	{
       	/// <summary>
       	/// Schema built on first request and kept until ResetSchemaDescription.
       	/// </summary>
       	protected CxRecordSetSchemaDescription m_Schema;
		
		
		/// <summary>
		/// Connection whose tables are the repository's own record sets rather than a database.
		/// </summary>
		public CxRecordSetConnection(CxRepositoryObjectDesc objDesc) 
		: base(objDesc)
		{
		}


		protected override DalvoTra.Data.CxAbstractConnection CreateWriterConnection(IxMessager messager)
		{
			// This connection has no writer.
			return null;
		}
		
		protected override CxSchemaDescription GetSchemaDescription()
		{
			if (m_Schema == null)
			{
				m_Schema = new CxRecordSetSchemaDescription(this);
			}
			return m_Schema;
		}
		
		/// <summary>
		/// RESETS THE SCHEMA DESCRIPTION IN CONNECTION
		/// </summary>
		public override void ResetSchemaDescription()
		{
			// The next schema request rebuilds it from current repository state.
			m_Schema = null;
		}

		/// <summary>
		/// TEXT VALUE
		/// </summary>
		protected override string GetText()
		{
			return Name;
		}
		
		/// <summary>
		/// Provides dictionary of the objects not registered in Repository
		/// </summary>
		protected override IList GetNotRegisteredObjects()
		{
			// Every object is already in the repository, so none is unregistered.
			return new ArrayList();
		}
		
		/// <summary>
		/// Registers the object as operatable in repository.
		/// </summary>
		protected override CxAbstractRecordSet RegisterObject(string fullName)
		{
			// Nothing new to register; looks up the existing record set.
			return GetRegisteredObject(fullName);
		}

		protected override NxAbstractConnectionType GetAbstractConnectionType()
		{
			return NxAbstractConnectionType.Repository;
		}    
	}
}
