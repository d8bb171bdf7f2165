/*
 * Repository-backed expression whose Comment lives in the "Comment" property slot and whose
 * default signature is its name plus empty parentheses, e.g. "Foo()".
 */
using System;
using DalvoTra.Repository;
using DalvoTra.Utils;
namespace DalvoTra.DataGenerator.Entity {
public class CxDGExpression : CxRepositoryObject {
	public CxDGExpression( CxRepositoryObjectDesc objDesc ):base(objDesc){ }
	public string Comment {
		get {
			return (string)this[ "Comment" ];
		}
		set {
			this[ "Comment" ] = value;
		}
	}
   public virtual string GetSignature() {
      return String.Format("{0}()", Name);
   }
}}
