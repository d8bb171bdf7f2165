/*
 * Repository object for a named numeric sequence. Start, Step, CurrentValue, Comment and IsUsed
 * are typed views over its property slots, and the sequence appears in expressions as a
 * SEQ_NEXT_VALUE call on its name. Name validation throws instead of returning false. On an
 * external repository change, only the properties listed in m_SequenceUpdatedProps are pulled in
 * from the change set.
 */
using System;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.DataGenerator.Utils;
using DalvoTra.Repository;
using DalvoTra.Utils;
namespace DalvoTra.DataGenerator.Entity {
public class CxSequence : CxDGRepositoryObject, IxDGExpression {
	public CxSequence( CxRepositoryObjectDesc objDesc ):base(objDesc){ }
	/// <summary>
	/// New names start with the class caption, or "Object" when the caption is empty, followed by
	/// an underscore, e.g. "Object_".
	/// </summary>
	protected override string GetNewNamePart() {
		return ( CxUtils.IsEmpty(this.ClassCaption) ? "Object" : this.ClassCaption ) + "_";
	}
	public bool ValidateName() {
		string desc = "";
		// An invalid name throws with the name and the reason text, so a true result only means no
		// exception was raised.
		if( !(CxDGUtils.IsValidJScriptName(Name,out desc,true)) )
			throw new ExCreateInstanceException(DalvoTra.Utils.ExResourceMsg.CreateMessage(
				"DG_ENTITY_036",new string[]{"NAME",Name,"DESC",desc}).Message );
		return true;
	}
	protected override void DoOnExternalRepositoryChanged(CxChangeDesc cd) {
		base.DoOnExternalRepositoryChanged (cd);
		if( cd.PropList != null ) {
         string[] allKeys = cd.PropList.AllKeys;
         CxAbstractProperty prop;
         foreach(string propName in m_SequenceUpdatedProps) {
            prop = FindProperty(propName);
            // A property is updated only if it exists, its name is among the change's keys, and
            // its stored value differs from the incoming one, so unchanged values are not
            // rewritten.
            if( prop != null && Array.IndexOf(allKeys, propName) >= 0
                  && prop.StorableValue != cd.PropList[propName] ) {
               prop.UpdateStorableValue(cd.PropList[propName]);
            }
         }
		}
	}
    /// <summary>
    /// CurrentValue is the only property synced from external changes.
    /// </summary>
    private string[] m_SequenceUpdatedProps = new string[] {
        "CurrentValue"
    };
    /// <summary>
    /// For example, a sequence named ORD gives "SEQ_NEXT_VALUE( 'ORD' )".
    /// </summary>
    public string GetSignature() {
       return string.Format("SEQ_NEXT_VALUE( '{0}' )", Name);
    }
    public string ExpressionDescription {
        get {
            return GetPropertyListDescription("\n", true);
        }
    }
    public long Start
    {
        get
        {
            return (long)this["Start"];
        }
        set
        {
            this["Start"] = value;
        }
    }
    public int Step
    {
        get
        {
            return (int)this["Step"];
        }
        set
        {
            this["Step"] = value;
        }
    }
    public long CurrentValue
    {
        get
        {
            return (long)this["CurrentValue"];
        }
        set
        {
            this["CurrentValue"] = value;
        }
    }
   public string Comment {
      get {
         return (string)this[ "Comment" ];
      }
      set {
         this[ "Comment" ] = value;
      }
   }
   public bool IsUsed {
		get {
			return (bool)this["IsUsed"];
		}
		set {
			this["IsUsed"] = value;
		}
	}
   /// <summary>
   /// The explicit interface implementation maps the expression name straight onto the repository
   /// name.
   /// </summary>
   string IxDGExpression.Name {
      get {
         return base.Name;
      }
      set {
         base.Name = value;
      }
   }
}}
