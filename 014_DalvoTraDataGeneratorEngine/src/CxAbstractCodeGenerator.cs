using System;
using System.Collections;
using System.Reflection;

using DalvoTra.DataGenerator.Engine.RAL;

namespace DalvoTra.DataGenerator.Engine
{
	public abstract class CxAbstractCodeGenerator
	{
    public const string STD_NAMESPACE = "DalvoTra.DataGenerator.Functions";
    public const string STD_ASSEMBLY = "DalvoTra.DataGenerator.Functions.dll";
    public const string PARENT_CLASS = "CxAbstractRunnable";
    public const string QUIT_METHOD = "IsQuit";
    public const string SKIP_METHOD = "IsSkip";
    public const string GENERATE_METHOD = "Generate";
    
    /// <summary>
    /// Section tokens form the second colon-separated part of every hint. The hint builders write
    /// them as literals rather than through these constants, so renaming one means editing both
    /// places or StrSectionTypeToEnum will no longer match.
    /// </summary>
    public const string GLOBALS_SECTION = "GLOBALS";
    public const string RULE_SECTION = "RULE";
    public const string QUIT_SECTION = "QUIT";
    public const string BODY_SECTION = "BODY";
    public const string SKIP_SECTION = "SKIP";

    /// <summary>
    /// Object tokens form the third part of every hint and are parsed by StrObjectTypeToEnum; the
    /// same literal duplication as the section tokens applies.
    /// </summary>
    public const string PROJECT_OBJECT = "PROJECT";
    public const string BATCH_OBJECT = "BATCH";
    public const string RUN_OBJECT = "RUN";
    public const string FIELD_OBJECT = "FIELD";
    public const string FUNCTION_OBJECT = "FUNC";
    public const string AUTORULE_OBJECT = "AUTORULE";

    private CxRALProject  m_Project;
    private CxSessionObjectsDispatcher m_ObjectsDispatcher;
    private bool m_AutoStringTruncate;
    private string m_TemporaryDirectory;

    #region Abstract Methods
    /// <summary>
    /// Subclasses supply every compile step; this class adds no default behaviour for any of them.
    /// </summary>
    public abstract Hashtable CompileRuns(ICollection runs);
    public abstract void  CompileProjectFunctions();
    public abstract void  CompileProjectCustomFunction(CxRALCustomFunction function);
    public abstract void  CompileFlowGlobals(CxRALFlow flow);
    public abstract void  CompileRunGlobals(CxRALRun run); 
    public abstract void  CompileRunField(CxRALRun run, CxRALField field);
    public abstract void  CompileRunQuit(CxRALRun run);
    public abstract void  CompileRunSkip(CxRALRun run);
    public abstract void  CompileProjectAutoGenerationRule(string expression);
    #endregion

    #region Public Members
    public CxRALProject Project { get { return m_Project; } }
    public CxSessionObjectsDispatcher ObjectsDispatcher { get { return m_ObjectsDispatcher; } }
    public bool AutoStringTruncate { get { return m_AutoStringTruncate; } }
    public string TemporaryDirectory { get { return m_TemporaryDirectory; } }
    #endregion

    #region Static Members

    #region Hint styles

    private static string RunSpecification(CxRALRun run)          { return "'" + run.ObjectId + "':'" + run.Name + "'*/"; }
    private static string FieldSpecification(CxRALField field)    { return "'" + field.ObjectId + "':'" + field.Name + "'*/"; }
    private static string FlowSpecification(CxRALFlow flow)       { return "'" + flow.ObjectId + "':'" + flow.Name + "'*/"; }
    private static string FunctionSpecification(CxRALCustomFunction function) { return "'" + function.ObjectId + "':'" + function.Name + "'*/"; }
    private static string AutoRuleSpecification(CxAutoRule autoRule) { return "'" + autoRule.ObjectId + "':'" + autoRule.Name + "'*/"; }

    public static string RunGlobalsBeginHint(CxRALRun run) { return "/*BEGIN:GLOBALS:RUN:" + RunSpecification(run); }
    public static string RunGlobalsEndHint(CxRALRun run) {return "/*END:GLOBALS:RUN:" + RunSpecification(run); }
    /// <summary>
    /// A flow with no parent flow is tagged PROJECT; any flow that has one is tagged BATCH.
    /// </summary>
    public static string FlowGlobalsBeginHint(CxRALFlow flow) { return flow.Flow == null ? "/*BEGIN:GLOBALS:PROJECT:" + FlowSpecification(flow) : "/*BEGIN:GLOBALS:BATCH:" + FlowSpecification(flow); }
    public static string FlowGlobalsEndHint(CxRALFlow flow) { return flow.Flow == null ? "/*END:GLOBALS:PROJECT:" + FlowSpecification(flow) : "/*END:GLOBALS:BATCH:" + FlowSpecification(flow); }
    public static string QuitExpressionBeginHint(CxRALRun run) { return "/*BEGIN:QUIT:RUN:" + RunSpecification(run); }
    public static string QuitExpressionEndHint(CxRALRun run) {return "/*END:QUIT:RUN:" + RunSpecification(run); }
    public static string SkipExpressionBeginHint(CxRALRun run) { return "/*BEGIN:SKIP:RUN:" + RunSpecification(run); }
    public static string SkipExpressionEndHint(CxRALRun run) {return "/*END:SKIP:RUN:" + RunSpecification(run); }
    public static string RuleBeginHint(CxRALField field) { return "/*BEGIN:RULE:FIELD:" + FieldSpecification(field); }
    public static string RuleEndHint(CxRALField field)  { return "/*END:RULE:FIELD:" + FieldSpecification(field); }
    /// <summary>
    /// Auto rules and custom functions share the BODY section and differ only in the object token,
    /// AUTORULE versus FUNC.
    /// </summary>
    public static string AutoRuleBeginHint(CxAutoRule autoRule) { return "/*BEGIN:BODY:AUTORULE:" + AutoRuleSpecification(autoRule); }
    public static string AutoRuleEndHint(CxAutoRule autoRule)  { return "/*END:BODY:AUTORULE:" + AutoRuleSpecification(autoRule); }
    public static string FunctionBeginHint(CxRALCustomFunction function)  { return "/*BEGIN:BODY:FUNC:" + FunctionSpecification(function); }
    public static string FunctionEndHint(CxRALCustomFunction function) {return "/*END:BODY:FUNC:" + FunctionSpecification(function); }

    #endregion
    
    /// <summary>
    /// Derives the folder of the assembly holding CxAbstractRunnable and adds it to the current
    /// AppDomain's private probing path.
    /// </summary>
    protected static void AddPrivatePath()
    {
      Assembly assembly = Assembly.GetAssembly(typeof(CxAbstractRunnable));
      string thePath = assembly.Location;
      // Cuts the simple assembly name plus four characters for the extension off the file
      // location. For "dir\Foo.dll" with name "Foo", 3 + 4 = 7 characters are removed, leaving
      // "dir\". This assumes the file name equals the assembly name with a four-character
      // extension.
      string parentPath = thePath.Substring(0, thePath.Length - assembly.GetName().Name.Length - 4);
      AppDomain.CurrentDomain.AppendPrivatePath(parentPath); 
    }

    /// <summary>
    /// Stores the arguments unchanged and performs no null checks; the values are read later
    /// through the read-only properties.
    /// </summary>
    public CxAbstractCodeGenerator(CxRALProject project, CxSessionObjectsDispatcher dispatcher, bool autoStringTruncate, string temporaryDirectory)
    { 
      m_Project = project;
      m_ObjectsDispatcher = dispatcher;
      m_AutoStringTruncate = autoStringTruncate;
      m_TemporaryDirectory = temporaryDirectory;
    }

    #region Static hint analysis
    /// <summary>
    /// Comparison is exact and case-sensitive. Any token other than the six object constants throws
    /// a plain Exception.
    /// </summary>
    public static NxObjectType StrObjectTypeToEnum(string objectType)
    {
      if (objectType == CxAbstractCodeGenerator.FUNCTION_OBJECT) return NxObjectType.Function;
      if (objectType == CxAbstractCodeGenerator.PROJECT_OBJECT)  return NxObjectType.Project;
      if (objectType == CxAbstractCodeGenerator.BATCH_OBJECT)    return NxObjectType.Batch;
      if (objectType == CxAbstractCodeGenerator.RUN_OBJECT)      return NxObjectType.Run;
      if (objectType == CxAbstractCodeGenerator.FIELD_OBJECT)    return NxObjectType.Field;
      if (objectType == CxAbstractCodeGenerator.AUTORULE_OBJECT) return NxObjectType.AutoRule;
      throw new Exception("Incorrect object type");
    }

    /// <summary>
    /// Maps the five section tokens in the same exact way. An unknown token throws a plain
    /// Exception rather than returning a default.
    /// </summary>
    public static NxSectionType StrSectionTypeToEnum(string objSection)
    {
      if (objSection == CxAbstractCodeGenerator.GLOBALS_SECTION)  return NxSectionType.Globals;
      if (objSection == CxAbstractCodeGenerator.QUIT_SECTION)     return NxSectionType.Quit;
      if (objSection == CxAbstractCodeGenerator.SKIP_SECTION)     return NxSectionType.Skip;
      if (objSection == CxAbstractCodeGenerator.RULE_SECTION)     return NxSectionType.Rule;
      if (objSection == CxAbstractCodeGenerator.BODY_SECTION)     return  NxSectionType.Body;
      throw new Exception("Incorrect object section");
    }

    #endregion
    #endregion

  }
}
