using DalvoTra.Utils;
namespace DalvoTra.DataGenerator.Entity {
public partial class CxDGOptions {
   /// <summary>
   /// Host of the generation server of the client/server version; empty for a local engine.
   /// </summary>
   public string ServerName {
      get {
         return CxUtils.Nvl((string)this["ServerName"]);
      }
      set {
         this["ServerName"] = value;
      }
   }
   /// <summary>
   /// Port of the generation server; 0 stands for the default port.
   /// </summary>
   public int ServerPort {
      get {
         return CxUtils.ParseInt(this["ServerPort"], 0);
      }
      set {
         this["ServerPort"] = value;
      }
   }
}}
