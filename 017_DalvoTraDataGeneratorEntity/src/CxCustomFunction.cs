/*
 * Repository entity for a user-defined function that holds an expression, a comment and named
 * arguments, each argument being a child object of class DGCustomFunctionArgument. The Arguments
 * text is never stored: it is built from those children, and assigning it rewrites them by
 * validating first, then deleting, adding and reordering. Function names and argument names must
 * pass the JScript-name check, and a failing name throws before anything changes. Generated names
 * use underscores in place of spaces.
 */
using System;
using System.Collections;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.Data;
using DalvoTra.DataGenerator.Utils;

namespace DalvoTra.DataGenerator.Entity {
	/// <summary>
  /// CustomFunction class definition
	/// </summary>
  public class CxCustomFunction : CxDGRepositoryObject, IxDGExpression {
    public CxCustomFunction(CxRepositoryObjectDesc objDesc) : base(objDesc) {
    }

    #region Accessors

    public string Expression {
      get {
        return (string) this["Expression"];
      }
      set {
        this["Expression"] = value;
      }
    }

    /// <summary>
    /// The getter joins the current argument children; the setter turns a comma-separated string
    /// back into children through SetArguments.
    /// </summary>
    public string Arguments {
      get {
        return this.GetArgList();
      }
      set {
        SetArguments(value);
      }
    }

    /// <summary>
    /// A fresh list is built on each read and holds only argument children, so other child classes
    /// are left out.
    /// </summary>
    public ICollection Args {
      get {
        ArrayList result = new ArrayList();
        foreach (CxRepositoryObject o in ActiveObjects) {
          if (o.ClassCd == "DGCustomFunctionArgument") {
            result.Add(o);
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Names are joined in ActiveObjects order with ", ": children a and b give "a, b", and no
    /// arguments give "".
    /// </summary>
    private string GetArgList() {
      string s = "";

      foreach (CxRepositoryObject o in this.ActiveObjects) {
        if (o.ClassCd == "DGCustomFunctionArgument") {
          if (s != "") s += ", ";
          s += o.Name;
        }
      }
      return s;
    }

    /// <summary>
    /// It is called to modify Arguments of the Custom Function
    /// </summary>
    /// <param name="arguments">arguments</param>
    protected virtual void SetArguments(string arguments) {
      // Unchanged text skips all work. Validation runs before any child is touched, so a bad list
      // throws and leaves the existing arguments as they were.
      if (arguments != this.Arguments) {
        DoArgumentsValidate(arguments);

        IList args = GetArgumentNames(arguments);

        // First step: arguments whose names are no longer listed are deleted.
        foreach (CxRepositoryObject clm in this.ActiveObjects) {
          if (clm.ClassCd == "DGCustomFunctionArgument" && args.IndexOf(clm.Name) == -1) {
            clm.Delete();
          }
        }

        bool isFound;

        // Second step: a child is added for each listed name that has no argument yet.
        foreach (string arg in args) {
          isFound = false;
          foreach (CxRepositoryObject clm in ActiveObjects) {
            if (clm.ClassCd == "DGCustomFunctionArgument" && clm.Name == arg) {
              isFound = true;
              break;
            }
          }
          if (!isFound) {
            CxRepositoryObject funcArg = this.AddChild("DGCustomFunctionArgument");
            funcArg.Name = arg;
          }
        }

        // Third step: each argument's Order is set to its position in the list, and written only
        // when it differs. For example, going from "a, b" to "b, c" deletes a, adds c, and gives b
        // Order 0 and c Order 1.
        for (int i = 0; i < args.Count; i++) {
          foreach (CxRepositoryObject clm in ActiveObjects) {
            if (clm.ClassCd == "DGCustomFunctionArgument" && clm.Name == (string) args[i]) {
              if (i == clm.Order) {
                break;
              }
              clm.Order = i;
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Splits on commas and trims each part, so " x , y" gives "x" and "y".
    /// </summary>
    public static IList GetArgumentNames(string arguments) {
      IList args = CxUtils.DecomposeWithSeparator(arguments, ",");
      for (int i = 0; i < args.Count; i++) {
        args[i] = args[i].ToString().Trim();
      }
      return args;
    }

    /// <summary>
    /// Only Arguments is computed here; every other property yields null without consulting the
    /// base class.
    /// </summary>
    protected override object GetPropertyCalculatedValue(CxAbstractProperty prop) {
      switch (prop.Name) {
        case "Arguments":
          return GetArgList();
        default:
          return null;
      }
    }

    public string Comment {
      get {
        return (string)this["Comment"];
      }
      set {
        this["Comment"] = value;
      }
    }
    #endregion

    /// <summary>
    /// A function f with arguments a and b gives "f( a, b )".
    /// </summary>
    public virtual string GetSignature() {
      return string.Format("{0}( {1} )", Name, GetArgList());
    }

    public string ExpressionDescription {
      get {
        return GetPropertyListDescription("\n", true);
      }
    }

    /// <summary>
    /// Validation of the each argument of the Custom Function
    /// </summary>
    /// <param name="arguments"></param>
    public void DoArgumentsValidate(string arguments) {
      IList args =  CxUtils.DecomposeWithSeparator(arguments, ",");

      foreach (string arg in args) {
        // With a single entry, blank is allowed; with several, none may be blank. Duplicate
        // names are compared after trimming.
        bool emptyCheck = args.Count != 1;
        string desc = "";
        if (!CxDGUtils.IsValidJScriptName(arg.Trim(), out desc, emptyCheck)) {
          throw new ExCreateInstanceException(ExResourceMsg.CreateMessage(
                             "DG_ENTITY_009", 
                             "ARGUMENTS", arg.Trim(), 
                             "DESC", desc).Message);
        }
      }

      for (int i = 0; i < args.Count - 1; i++) {
        for (int j = i + 1; j < args.Count; j++) {
          if (((string)args[i]).Trim() == ((string)args[j]).Trim()) {
            throw new ExCreateInstanceException(ExResourceMsg.CreateMessage("DG_ENTITY_010").Message);
          }
        }
      }
    }
    #region Service methods

    /// <summary>
    /// Spaces become underscores, matching the "_" separator below; a part "My Func" becomes
    /// "My_Func".
    /// </summary>
    protected override string GetNewNamePart() {
      return base.GetNewNamePart().ToString().Replace(" ", "_");
    }

    protected override string GetNameSequenceSeparator() {
      return "_";
    }

    /// <summary>
    /// True when CxProject.FindProject locates a project for this function.
    /// </summary>
    public bool IsProjectCustomFunction {
      get {
        CxProject project = CxProject.FindProject(this);
        if (project == null) {
          return false;
        }
        return true;
      }
    }
    #endregion

    /// <summary>
    /// Only Name changes are checked. The trimmed name is tested, and a failure throws
    /// ExCreateInstanceException carrying the reason; every other property goes straight to the
    /// base check.
    /// </summary>
    protected override bool AllowPropertyChange(CxAbstractProperty property, object oldValue, object newValue) {
      if (property.Name == "Name") {
        string name = Convert.ToString(newValue);

        string notValidReason = "";
        if (!CxDGUtils.IsValidJScriptName(name.Trim(), out notValidReason, false)) {
          throw new ExCreateInstanceException(ExResourceMsg.CreateMessage("DG_ENTITY_011",
                                                      "NAME", name.Trim(),
                                                      "DESC", notValidReason).Message);
        }
      }
      return base.AllowPropertyChange(property, oldValue, newValue);
    }
    /// <summary>
    /// The same identifier check on the direct name-setting path, but it throws
    /// ExRepositoryObjectIncorrectNameException. The untrimmed name is what reaches the base class.
    /// </summary>
    protected override void SetName(string name) {
      string p = Convert.ToString(name);

      string desc = "";
      if (!CxDGUtils.IsValidJScriptName(p.Trim(), out desc, false)) {
        throw new ExRepositoryObjectIncorrectNameException(this, name, desc);
      }

      base.SetName(name);
    }

    /// <summary>
    /// The explicit interface member forwards to Name, so expression code reads and writes the same
    /// validated name.
    /// </summary>
    string IxDGExpression.Name {
      get {
        return Name;
      }
      set {
        Name = value;
      }
    }
  }
}
