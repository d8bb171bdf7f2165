/*
 * Schema description tree rooted at a native connection. Its children are loaded as a single
 * record set catalog description, created with a null first argument and this object. Writer
 * connections for schema reads come from the stored connection, each with a new simple messager.
 */
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;
namespace DalvoTra.DataGenerator.Entity {
public class CxRecordSetSchemaDescription : CxSchemaDescription {
   protected CxAbstractNativeConnection m_Connection;
   public CxRecordSetSchemaDescription(CxAbstractNativeConnection connection):base(NxSchemaDescriptionType.RecordSet,""){
      m_Connection = connection;
   }
   protected override System.Collections.ArrayList LoadChilds() {
      System.Collections.ArrayList result = new System.Collections.ArrayList();
      result.Add(new CxRecordSetCatalogDescription(null,this));
      return result;
   }

   public CxAbstractNativeConnection Connection {
      get {
         return m_Connection;
      }
   }
   protected override DalvoTra.Data.CxAbstractConnection GetWriterConnection() {
      return Connection.GetWriterConnection(new DalvoTra.Data.CxSimpleMessager());
   }
}
}
