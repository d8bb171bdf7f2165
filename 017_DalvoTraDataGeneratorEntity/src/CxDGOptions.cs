/*
 * Adds a server host and port to the generator options. The pair is appended to the visible
 * storable properties, exposed as the computed "ServerSettings" property, and formatted as host or
 * host:port. Whether a property is shown depends on static application flags. ServerSettings is
 * hidden outside the client-server build, and the generation-property logging entries are hidden
 * outside the scrambler build.
 */
using System.Collections.Specialized;
using DalvoTra.Repository;
using DalvoTra.Utils;
namespace DalvoTra.DataGenerator.Entity {
public partial class CxDGOptions : PrileRexOptions {
	public CxDGOptions( CxRepositoryObjectDesc objDesc ):base(objDesc){ }
	public CxDataGeneratorApplication GetDGApplication() {
		return (CxDataGeneratorApplication )base.Application;
	}
   public override NameValueCollection GetVisibleStorableProperties() {
      NameValueCollection result = base.GetVisibleStorableProperties();
      result.Add("ServerName",ServerName);
      result.Add("ServerPort",ServerPort.ToString());
      return result;
   }
   protected override object GetPropertyCalculatedValue(CxAbstractProperty prop) {
      switch(prop.Name) {
      case "ServerSettings" : return ServerSettings;
      }
      return base.GetPropertyCalculatedValue (prop);
   }
   /// <summary>
   /// currentValue carries the hidden state computed so far. For ServerSettings it is kept only
   /// when the client-server version is active, and is otherwise forced to hidden.
   /// </summary>
   protected override bool GetIsPropertyHidden(CxAbstractProperty prop, bool currentValue) {
      if( prop.Name == "ServerSettings" ) {
         if(!CxDataGeneratorApplication.IsClientServerVersion) {
            return true;
         }
         return currentValue;
      }
      else if( prop.Name == "LogGenerationProperties" ||
         prop.Name == "GenerationPropertiesLogFile" ) {
         return !CxDataGeneratorApplication.IsScrambler;
      }
      return base.GetIsPropertyHidden (prop, currentValue);
   }
   /// <summary>
   /// An empty host gives an empty string, and a default port is omitted. For example, ("db1",
   /// default port) gives "db1", while ("db1", a non-default 5000) gives "db1:5000".
   /// </summary>
   public static string GetServerSettings(string hostname, int port) {
      if( CxUtils.IsEmpty(hostname) ) {
         return string.Empty;
      }
      if( CxServer.IsDefaultPort(port) ) {
         return hostname;
      }
      return string.Format("{0}:{1}",hostname,port);
   }
   public string ServerSettings {
      get {
         return GetServerSettings(ServerName,ServerPort);
      }
   }
}}
