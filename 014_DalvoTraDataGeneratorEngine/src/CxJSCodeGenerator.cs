/*
 * Generates JScript .NET source from the project model and compiles it with a shared
 * JScriptCodeProvider. A compile either produces runnable per-run objects or only checks that one
 * piece of user code compiles. Each source is built in this order: imports, flow packages holding
 * flow globals, sequences and singleton accessors, then a package in the engine namespace. That
 * package holds an abstract repository function class, an abstract project function class derived
 * from it, and run or auto-rule classes derived from the project class. User expressions sit
 * between begin and end hints inside try/catch blocks, and compile errors are traced back to an
 * object by searching for the nearest preceding begin marker.
 */
using System;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Collections;
using System.Resources;
using System.CodeDom.Compiler;
using Microsoft.JScript;
using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.DataGenerator.Engine.Common;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Engine 
{
    /// <summary>
    /// Instances hold the project, dispatcher and truncation and temp-directory settings through
    /// the base class, while the compiler, its parameters and the import list are static and shared
    /// by all instances.
    /// </summary>
    public class CxJSCodeGenerator:CxAbstractCodeGenerator
    {
        private const  string BEGIN_BLOCK = "{";
        private const  string END_BLOCK = "}";
 
        /// <summary>
        /// Import namespaces, built by GetImports on first use and then reused.
        /// </summary>
        static private ArrayList m_Imports = null;
		/// <summary>
		/// Created once by CreateCompiler and also used as the lock object for each compile,
		/// because the shared parameters get a new OutputAssembly before every compile.
		/// </summary>
		static private JScriptCodeProvider m_JSCodeProvider;
		/// <summary>
		/// Shared options that reference each non-dynamic assembly loaded when the compiler was
		/// created and write output to a file rather than memory.
		/// </summary>
		static private CompilerParameters m_JSParameters;

		//----------------------------------------------
		public CxJSCodeGenerator(CxRALProject project, CxSessionObjectsDispatcher dispatcher) : this(project, dispatcher,false,null)
		{   } 
		/// <summary>
		/// Passes all settings to the base class; the two-argument overload uses no auto truncation
		/// and a null temporary directory.
		/// </summary>
		public CxJSCodeGenerator(CxRALProject project, CxSessionObjectsDispatcher dispatcher, bool autoStringTruncate, string temporaryDirectory):base(project, dispatcher,autoStringTruncate,temporaryDirectory)
		{   }  
 
		//---------------------------------------------- 
		public override Hashtable CompileRuns(ICollection runs) 
			{
			
			// Repository functions come first because the project function class extends them and
			// each run class extends the project class.
			string sClassBody = RepositoryCustomFunctionClassBody(Project.Repository) +"\r\n";
			sClassBody += ProjectCustomFunctionClassBody() +"\r\n";
			// All runs go into one source, so a single compile yields every run class.
			foreach (CxRALRun run in runs)
				sClassBody += "//-----RUN ["+run.Name+"]---------------------------\r\n" + RunClassBody(run) +"\r\n";
			 
			// Adds one package per distinct ancestor flow of the runs, so the Parent, Batch and
			// Project members of each run class resolve.
			string packages = VariableContainerPackages(runs);
			string sAssembly = AssemblyText(sClassBody,packages);
			// Throws on the first compile error, so no runnable is built from a failed source.
			Assembly asm = CompileJS(sAssembly);
			Hashtable compiled = new Hashtable();
			AddPrivatePath();
			foreach (CxRALRun run in runs)
			{
				// Finds each run's class by the name RunClassBody gave it, inside the
				// engine-namespace package that AssemblyText wraps around the body.
				string className = GetType().Namespace + "." + RunClassName(run);
				Type type = asm.GetType(className);
                CxAbstractRunnable runnable = null;
                try
                {
                    // The generated constructor takes the run's field collection and passes it to
                    // super.
                    runnable = (CxAbstractRunnable) Activator.CreateInstance(type, new object[] { run.Fields });
                }
                catch (TargetInvocationException e)
                {
                    // Rethrows the exception raised inside the generated constructor rather than
                    // the reflection wrapper, so callers see the script's own error.
                    if (!(e.InnerException == null))
                        throw e.InnerException;
                    else
                        throw e;
                }
				 
                // These settings are copied after construction, so the generated constructor
                // cannot see them.
                runnable.AutoStringTruncate = AutoStringTruncate ;
                runnable.TemporaryDirectory = TemporaryDirectory ;

				runnable.Project = Project;
				runnable.ObjectsDispatcher=ObjectsDispatcher;
				runnable.Run = run;

				// Keyed by the run object, so a run listed twice in runs keeps only the last
				// runnable built for it.
				compiled[run] = runnable;
			}
			return compiled;
		}

		//----------------------------------------------
		public override void CompileProjectFunctions() 
        {
            
            // Compiles only the repository and project function classes, with no flow packages, to
            // check every custom function; the resulting assembly is discarded.
            string sClassBody = RepositoryCustomFunctionClassBody(Project.Repository) + "\r\n";
            sClassBody += ProjectCustomFunctionClassBody(); 		
            
			string sAssembly = AssemblyText(sClassBody,null);
			CompileJS(sAssembly);
		}
		//----------------------------------------------
		public static void CompileRepositoryCustomFunction(CxRALCustomFunction function) 
		{
			// Every other repository function is stubbed to return null while this one keeps its
			// real body, so only its own errors surface and calls to its siblings still resolve.
			string classBody = RepositoryEmptyCustomFunctionClassBody(function.Repository, function) +"\r\n";
			string sAssembly = AssemblyText(classBody,null);
			CompileJS(sAssembly);
		}
		//----------------------------------------------
		public override void CompileProjectCustomFunction(CxRALCustomFunction function) 
		{
			// All repository functions are stubs here; the project class carries this function's
			// real body next to stubs of the other project functions.
			string classBody = RepositoryEmptyCustomFunctionClassBody(function.Repository,null) +"\r\n";
			classBody += ProjectEmptyCustomFunctionClassBody(function) +"\r\n";
			string sAssembly = AssemblyText(classBody,null);
			CompileJS(sAssembly);
		}
		//----------------------------------------------
		public override void CompileFlowGlobals(CxRALFlow flow) 
		{
			// Ancestors are added first, from the root down to the nearest, then the flow itself;
			// there is no body, so only flow packages are compiled.
			ICollection parents = ParentFlows(new CxRALFlow[]{flow});
			string packages = "";
			foreach (CxRALFlow parent in parents)
				packages += VariableContainerFlowPackage(parent);
			packages += VariableContainerFlowPackage(flow);
			string sAssembly = AssemblyText(null, packages);
			CompileJS(sAssembly);
		}
		//----------------------------------------------
		public override void CompileRunGlobals(CxRALRun run) 
		{
			// Function classes are stubs and the run class has only its globals plus trivial quit,
			// skip and generate methods, so any error comes from the globals or the declarations
			// around them.
			string classBody = RepositoryEmptyCustomFunctionClassBody(Project.Repository,null) +"\r\n";
			classBody += ProjectEmptyCustomFunctionClassBody(null) +"\r\n";
			classBody += "//-----RUN ["+run.Name+"]---------------------------\r\n" + RunClassGlobalsBody(run) +"\r\n";
			string packages = VariableContainerPackages(new CxRALRun[]{run});
			string sAssembly = AssemblyText(classBody,packages);
			CompileJS(sAssembly);
		}
		//----------------------------------------------
		public override void CompileRunField(CxRALRun run, CxRALField field) 
		{
			// Only the given field's method is emitted, at index 0, beside stub quit, skip and
			// generate methods.
			string classBody = RepositoryEmptyCustomFunctionClassBody(Project.Repository,null) +"\r\n";
			classBody += ProjectEmptyCustomFunctionClassBody(null) +"\r\n";
			classBody += "//-----RUN ["+run.Name+"]---------------------------\r\n" + RunClassFieldExpressionBody(run, field) +"\r\n";
			string packages = VariableContainerPackages(new CxRALRun[]{run});
			string sAssembly = AssemblyText(classBody,packages);
			CompileJS(sAssembly);
		}
		//----------------------------------------------
		public override void CompileRunQuit(CxRALRun run) 
		{
			// Same stubs as CompileRunGlobals, except that the quit method carries the run's real
			// quit expression.
			string classBody = RepositoryEmptyCustomFunctionClassBody(Project.Repository,null) +"\r\n";
			classBody += ProjectEmptyCustomFunctionClassBody(null) +"\r\n";
			classBody += "//-----RUN ["+run.Name+"]---------------------------\r\n" + RunClassQuitBody(run) +"\r\n";
			string packages = VariableContainerPackages(new CxRALRun[]{run});
			string sAssembly = AssemblyText(classBody,packages);
			CompileJS(sAssembly);
		}
		//----------------------------------------------
		public override void CompileRunSkip(CxRALRun run) 
		{
			// Like CompileRunQuit, but here the skip method carries the real expression and quit
			// is the stub.
			string classBody = RepositoryEmptyCustomFunctionClassBody(Project.Repository,null) +"\r\n";
			classBody += ProjectEmptyCustomFunctionClassBody(null) +"\r\n";
			classBody += "//-----RUN ["+run.Name+"]---------------------------\r\n" + RunClassSkipBody(run) +"\r\n";
			string packages = VariableContainerPackages(new CxRALRun[]{run});
			string sAssembly = AssemblyText(classBody,packages);
			CompileJS(sAssembly);
		}
		//---------------------------
		public override void CompileProjectAutoGenerationRule(string expression)
		{
			// Only the project's flow package is added, since the auto rule class binds just a
			// Project member to the project singleton.
			CxAutoRule autoRule = new CxAutoRule(expression);
			string classBody = RepositoryEmptyCustomFunctionClassBody(Project.Repository,null) +"\r\n";
			classBody += ProjectEmptyCustomFunctionClassBody(null) +"\r\n";
			classBody += "//-----AUTORULE ---------------------------\r\n" + AutoRuleClassBody(autoRule) +"\r\n";
			string packages = VariableContainerFlowPackage(Project);
			string sAssembly = AssemblyText(classBody,packages);
			CompileJS(sAssembly);
		}

		//----------------------------------------------        
		private static Assembly CompileJS(string text)
		{
			// Lazily creates the shared provider; this step runs before the lock is taken.
			CreateCompiler();

			 CompilerResults results =null;
			lock (m_JSCodeProvider)
			{
				// Gives each compile a fresh GUID file name in the temp path, set under the lock
				// so concurrent compiles never write to one output file.
				m_JSParameters.OutputAssembly = CxUtils.GetTempPath() + Guid.NewGuid().ToString() + ".dll";
				results = (CompilerResults) m_JSCodeProvider.CompileAssemblyFromSource(m_JSParameters, new string[] {text});
			}

			ExResourceMsg resError = null;
			// Errors also holds warnings; warnings are passed over, and the loop throws on the
			// first real error, so at most one error is reported.
			if (results.Errors.Count > 0)
			{				
				string error = "";
				foreach ( CompilerError err in results.Errors )
				{
					if (!err.IsWarning)
					{
						// An error tied to a project object is preferred, with its position given
						// relative to that object's own text.
						ExCompilationError engineError = AnalizeError(text, err);
						if (engineError != null)
							throw engineError;
						if (error != null)
							error += "\n";
						// Builds "(line,column):text" in terms of the whole generated source,
						// which is attached as SOURCE so the position can be read against it.
						error += "(" + err.Line + "," + err.Column + "):" + err.ErrorText;
						resError = ExResourceMsg.CreateMessage("ENGINE_017");
						resError.SetParameter("SOURCE", text);
						resError.SetParameter("ERROR_TEXT", error);
						throw resError;	
					}
				} 
			}
			// Reached only when there were no errors or every entry was a warning.
			return results.CompiledAssembly;
		}

		//----------------------------------------------
		private static ExCompilationError AnalizeError(string text, CompilerError err)
		{
			// Turns a compiler error into an ExCompilationError naming the object, section, body
			// text and position inside that body, or returns null when no begin marker precedes
			// the error.
			ExCompilationError compilationError = null;
			// A position of (0,0) points nowhere in the source, so only the message is kept.
			if (err.Line==0 && err.Column==0)
			{
				compilationError = new ExCompilationError(err.ErrorText);
				return compilationError;
			}
			// err.Line is 1-based while LineIndex takes a 0-based line, giving the offset where
			// the error's line starts; adding the column gives the error's offset.
			int errLinePos = CxEngineUtils.LineIndex(text, err.Line-1);
			int errCharPos = errLinePos + err.Column;
			// Moves forward to the end of the error's line so a begin marker on that same line is
			// still found by the backward search.
			for (; errCharPos<text.Length-1; errCharPos++)
				if (text[errCharPos] == '\n')
					break;
			string classIdTypes = "GLOBALS|QUIT|SKIP|RULE|BODY";
			string classIdObjects = "PROJECT|BATCH|RUN|FIELD|FUNC|AUTORULE";
			// Matches a marker comment carrying section, object type, quoted id and quoted name;
			// groups 2 and 3 hold section and type, and groups 5 and 7 hold the id and name
			// without quotes.
			string begFormat = "/\\*(BEGIN):(" + classIdTypes + "):(" + classIdObjects + "):('([^']+)'):('([^']+)')\\*//*";
			string endFormat = "/\\*(END):(" + classIdTypes + "):(" + classIdObjects + "):('([^']+)'):('([^']+)')\\*//*";
			// RightToLeft from the start offset finds the nearest marker ending at or before the
			// error's line end, which is the latest object opened before the error.
			Regex begReg = new Regex(begFormat, RegexOptions.RightToLeft);
			Match begMatch = begReg.Match(text, errCharPos);
			if (!begMatch.Success)
				return null;
			string objectSection = text.Substring(begMatch.Groups[2].Index, begMatch.Groups[2].Length);
			string objectType = text.Substring(begMatch.Groups[3].Index, begMatch.Groups[3].Length);
			string objectId = text.Substring(begMatch.Groups[5].Index, begMatch.Groups[5].Length);
			string objectName = text.Substring(begMatch.Groups[7].Index, begMatch.Groups[7].Length);
			Regex endReg = new Regex(endFormat);
			// The matching end marker is the first one found searching forward from the begin
			// marker.
			Match endMatch = endReg.Match(text, begMatch.Index);
			// The +2 and -2 step over the \r\n that the builders in this class put after each
			// begin hint and before each end hint, leaving just the text between them.
			int compBegIndex = begMatch.Index + begMatch.Length + 2;
			int compEndIndex = endMatch.Index - 2;
			string objectBody = text.Substring(compBegIndex, compEndIndex - compBegIndex);
			int bodyLines = 0;
			// Counts the body lines before the error's line to give a body-relative line number;
			// if the error's line starts before the body, the count stays 0.
			if (compBegIndex <= errLinePos)
				bodyLines = CxEngineUtils.LineCount(text.Substring(compBegIndex, errLinePos - compBegIndex));
			int bodyColumns = err.Column;
			compilationError = new ExCompilationError(err.ErrorText);
			compilationError.ObjectId = objectId;
			compilationError.ObjectName = objectName;
			compilationError.ObjectBody = objectBody;
			compilationError.ObjectType = StrObjectTypeToEnum(objectType);
			compilationError.ObjectSection = StrSectionTypeToEnum(objectSection);
			compilationError.BodyLine = bodyLines;
			compilationError.BodyColumn = bodyColumns;
			
			return compilationError;
		}

		//----------------------------------------------
		public  static string  RepositoryCustomFunctionClassBody(CxRALRepository repository)
		{
			// The repository function class is the abstract root of every generated class and
			// derives from PARENT_CLASS.
			string className = RepositoryCustomFunctionClassName();
			return CustomFunctionClassBody(repository.CustomFunctions, className, PARENT_CLASS);
		}
		//----------------------------------------------
		public  static string  RepositoryEmptyCustomFunctionClassBody(CxRALRepository repository, CxRALCustomFunction function)
		{
			string className = RepositoryCustomFunctionClassName();
			// Uses the same class name as the full version, so the stub class can stand in
			// wherever the real one would be compiled.
			return EmptyCustomFunctionClassBody(repository.CustomFunctions, className, PARENT_CLASS, function);
		}
		//----------------------------------------------
		public string  ProjectCustomFunctionClassBody()
		{              
			string className = ProjectCustomFunctionClassName();
			string parentClassName = RepositoryCustomFunctionClassName();
			// The project class extends the repository class, so project functions can call
			// repository functions.
			return CustomFunctionClassBody(Project.CustomFunctions, className, parentClassName);
		}
		//----------------------------------------------
		public string  ProjectEmptyCustomFunctionClassBody(CxRALCustomFunction functionToCheck)
		{              
			string className = ProjectCustomFunctionClassName();
			string parentClassName = RepositoryCustomFunctionClassName();
			return EmptyCustomFunctionClassBody(Project.CustomFunctions, className, parentClassName, functionToCheck);
		}

		//---------------------------------------------- 
		public static string CustomFunctionClassBody(ICollection functions, string className, string parentClassName)
		{
			// Each function becomes a public method with its real body; the abstract class itself
			// only forwards the fields to super.
			string allMethods = "";
			foreach ( CxRALCustomFunction function in functions )
				allMethods += "//----CUSTOM FUNCTION ["+function.Name+"]-- \r\n" + MakeCustomFunctionMethodText(function) +"\r\n";					
			return "abstract public class " +className +" extends " +parentClassName +" {\r\n" +
				" //Constructor-----------------------\r\n  public function " + className + "( fields ) \r\n "+
				"{ super(fields); }\r\n "+
				allMethods+
				" }";
		}
		//---------------------------------------------- 
		public static string EmptyCustomFunctionClassBody(ICollection functions, string className, string parentClassName, CxRALCustomFunction functionToCheck)
		{         
			string allMethods = "";
			foreach ( CxRALCustomFunction function in functions )
			{
				allMethods += "//----CUSTOM FUNCTION ["+function.Name+"]-- \r\n";
				// Functions are matched by ObjectId; the checked one is left out of the loop and
				// appended after it with its real body, so it is defined once. With
				// functionToCheck null, every function is a stub returning null.
				if (functionToCheck == null || functionToCheck.ObjectId != function.ObjectId)
					allMethods += MakeEmptyCustomFunctionMethodText(function) +"\r\n";					
			}
			if (functionToCheck != null)
				allMethods += MakeCustomFunctionMethodText(functionToCheck) +"\r\n";					
			return "abstract public class " +className +" extends " +parentClassName +" {\r\n" +
				" //Constructor-----------------------\r\n  public function " + className + "( fields ) \r\n "+
				"{ super(fields); }\r\n "+
				allMethods+
				" }";
		}
		//---------------------------------------------- 
		private string VariableContainerPackages(ICollection runs)
		{              
			// Emits one package per distinct ancestor flow; the runs themselves get no package.
			ICollection parents = ParentFlows(runs);			
			string packages = "";
			foreach (CxRALFlow parent in parents)
				packages += VariableContainerFlowPackage(parent);
			return packages;
		}
		//---------------------------------------------- 
		private string VariableContainerFlowPackage(CxRALFlow flow)
		{                                         
			// The FLOW banner is only a comment in the generated source.
			return 	"//-----FLOW ["+flow.Name+"]---------------------------\r\n" +
				FlowClassBody(flow) + "\r\n";
		}
		//---------------------------------------------- 
		public string  RunClassBody(CxRALRun run)
		{			
			string className = RunClassName(run);            

			string globals = RunGlobals(run);

			string quitMethodText = MakeRunQuitMethodText(run);

			string skipMethodText = MakeRunSkipMethodText(run);
            
			string generateMethod = MakeRunGenerateMethodText(run);
			
			string flowMemberDeclaration = MakeUpLevelMemberDeclaration(run); 
			
			string fieldsMethods = "";
			// Starts at -1 and is incremented before the IsActive test, so the index counts
			// inactive fields too and matches the position in run.Fields. For fields A (active), B
			// (inactive), C (active), the methods get indexes 0 and 2.
			int inx = -1;
			foreach ( CxRALField field in run.Fields)                
			{				
				inx++;
				if (!field.IsActive)
					continue;                
				fieldsMethods += "//-----FIELD ["+field.Name+"]---------------------------\r\n" + MakeFieldMethodText(field, inx) +"\r\n";
			}
			return RunClassText(className, globals, fieldsMethods, quitMethodText, skipMethodText, generateMethod, flowMemberDeclaration);
		}
		//---------------------------------------------- 
		string FlowObjSequencesClass(CxRALFlowObject flowObj)
		{
			// Builds a nested class with one read-only property per sequence, each returning the
			// element at that sequence's position in flowObj.Sequences; the third sequence reads
			// m_Sequences[2].
			string defMetods = "";
			int inx=0;
			foreach(CxRALSequence sequence in flowObj.Sequences)
			{
				string sequenceName = sequence.Name;
				defMetods += "   function get " + sequenceName +"():CxRALSequence {\r\n";
				defMetods += "     return m_Sequences["+inx.ToString()+"]; }\r\n";
				inx++;
			}
			// The generated constructor looks up the flow object by id when the script runs and
			// takes its Sequences, so sequence values come from the model at run time rather than
			// being written into the source.
			return "  class " +SequenceClassName(flowObj) +" {\r\n"+
				"    var m_Sequences:CxRALSequence[]; \r\n"+ defMetods +
				"\r\n  function " + SequenceClassName(flowObj) + "(){\r\n   var flowObj:CxRALFlowObject = CxRALFlowObject.FindFlowObject(\"" + flowObj.ObjectId + "\");\r\n   m_Sequences = flowObj.Sequences; }\r\n  }\r\n";
		}
		//---------------------------------------------- 
		public  string  FlowClassBody(CxRALFlow flow)
		{             
			// Project and batch flows get package names built from their ids, so one source can
			// hold several flows, each with its own Sequences and flow class.
			string flowPackageName = FlowPackageName(flow);
			string packageBody = "package " +flowPackageName +" {\r\n";

            packageBody += FlowObjSequencesClass(flow);

			string sequenceClassName = FlowPackageName(flow) + "." + SequenceClassName(flow);
			// Each flow class instance creates its own Sequences object when constructed.
			string sequencesDef = "   var Sequences:"+sequenceClassName+"= new "+ sequenceClassName +"();";


			packageBody += "  class "+FlowClassName(flow) +" {\r\n"+sequencesDef + " \r\n"+FlowGlobals(flow);
			packageBody += MakeUpLevelMemberDeclaration(flow);
			// The singleton accessor lets run classes bind Parent, Batch and Project to one
			// instance per flow class, so within one compiled assembly a flow's globals keep a
			// single state.
			packageBody += MakeFlowSingletonText(flow) + "  }\r\n}\r\n";
			return packageBody;
		}
		//---------------------------------------------- 
		public  string  RunClassGlobalsBody(CxRALRun run)
		{			
			// Real globals with stub methods and no field methods.
			string className = RunClassName(run);
			string globals = RunGlobals(run);
			string quitMethodText = MakeRunEmptyQuitMethodText(run);
			string skipMethodText = MakeRunEmptySkipMethodText(run);
			string generateMethod = MakeRunEmptyGenerateMethodText(run);
			string flowMemberDeclaration = MakeUpLevelMemberDeclaration(run);
			return RunClassText(className, globals, null, quitMethodText, skipMethodText, generateMethod, flowMemberDeclaration);
		}
		//---------------------------------------------- 
		public  string  RunClassFieldExpressionBody(CxRALRun run, CxRALField field)
		{			
			string className = RunClassName(run);
			string globals = RunGlobals(run);
			string quitMethodText = MakeRunEmptyQuitMethodText(run);
			string skipMethodText = MakeRunEmptySkipMethodText(run);
			string generateMethod = MakeRunEmptyGenerateMethodText(run);
			string flowMemberDeclaration = MakeUpLevelMemberDeclaration(run);
			// Index 0 is used because only this field is emitted, so FIELD_ID is 0 whatever the
			// field's real position.
			string fieldsMethods = "//-----FIELD ["+field.Name+"]---------------------------\r\n" + MakeFieldMethodText(field, 0) +"\r\n";
			return RunClassText(className, globals, fieldsMethods, quitMethodText, skipMethodText, generateMethod, flowMemberDeclaration);
		}
		//---------------------------------------------- 
		public  string  RunClassQuitBody(CxRALRun run)
		{			
			string className = RunClassName(run);
			string globals = RunGlobals(run);
			string quitMethodText = MakeRunQuitMethodText(run);
			string skipMethodText = MakeRunEmptySkipMethodText(run);
			string generateMethod = MakeRunEmptyGenerateMethodText(run);
			string flowMemberDeclaration = MakeUpLevelMemberDeclaration(run);
			return RunClassText(className, globals, null, quitMethodText, skipMethodText, generateMethod, flowMemberDeclaration);
		}
		//---------------------------------------------- 
		public  string  RunClassSkipBody(CxRALRun run)
		{			
			string className = RunClassName(run);
			string globals = RunGlobals(run);
			string quitMethodText = MakeRunEmptyQuitMethodText(run);
			string skipMethodText = MakeRunSkipMethodText(run);
			string generateMethod = MakeRunEmptyGenerateMethodText(run);
			string flowMemberDeclaration = MakeUpLevelMemberDeclaration(run);
			return RunClassText(className, globals, null, quitMethodText, skipMethodText, generateMethod, flowMemberDeclaration);
		}
		//---------------------------------------------- 
		public  string  AutoRuleClassBody(CxAutoRule autoRule)
		{			
			string className = AutoRuleClassName(autoRule);
			string methodText = MakeAutoRuleMethodText(autoRule);
			string flowMemberDeclaration = MakeProjectMemberDeclaration(Project);
            // Stub generate, quit and skip methods give the auto rule class the same method set as
            // a run class.
            string generateMethod = MakeMethodText(autoRule.ObjectId, GENERATE_METHOD, "", "return;", "", AUTORULE_OBJECT, "GENERATE");
            string quitMethodText = MakeMethodText(autoRule.ObjectId, QUIT_METHOD, "", "return true;", "Boolean", AUTORULE_OBJECT, QUIT_SECTION);
            string skipMethodText = MakeMethodText(autoRule.ObjectId, SKIP_METHOD, "", "return true;", "Boolean", AUTORULE_OBJECT, SKIP_SECTION);
			
			// Extends the project function class, so the rule can call project and repository
			// functions.
			string classBody = " public class " +className +" extends " + ProjectCustomFunctionClassName() +" {\r\n";

			if (flowMemberDeclaration != null)
				classBody += flowMemberDeclaration;

			classBody += " //Constructor-----------------------\r\n  public function "+className+"( fields ) \r\n { super(fields); }\r\n ";

			classBody += " //Quit method-----------------------\r\n " + quitMethodText +"\r\n";
			classBody += " //Skip method-----------------------\r\n " + skipMethodText + "\r\n";
			if (generateMethod != null)
				classBody += " //Generate method-----------------------\r\n " + generateMethod +"\r\n";
			classBody += " //Auto rule method-----------------------\r\n " + methodText +"\r\n";			
			classBody += " }";
			return classBody;
		}

		//---------------------------------------------- 
		private static string AssemblyText(string body, string variableContainers)
		{              
			// Flow packages sit before and outside the engine package; the body, when present, is
			// wrapped in a package named after this class's namespace, which CompileRuns relies on
			// to find run classes.
			string nameSpace = typeof(CxJSCodeGenerator).Namespace;

			string assemblyText = Imports + "import " + nameSpace + "; \r\n ";

			if (variableContainers != null)
				assemblyText +=
					"//---BEGINING of VariableContainers ---------------------\r\n" +
					variableContainers +
					"//---END of VariableContainers ---------------------\r\n";

			// A null body, as in CompileFlowGlobals, yields a source with only imports and flow
			// packages.
			if (body!=null)
				assemblyText +=" package "+nameSpace +" {\r\n "+ body +"\r\n}";	

			return assemblyText;
		}

		//---------------------------------------------- 
		private string RunClassText(string className, string globals, string fieldsMethods, string quitMethod, string skipMethod, string generateMethod, string flowMemberDeclaration)
		{              
			// Run classes extend the project function class, so field rules can call project and
			// repository functions by name.
			string classBody = " public class " + className + " extends " + ProjectCustomFunctionClassName() + " {\r\n";
			// Members appear in this order: up-level members, globals, constructor, field methods,
			// quit, skip, generate; null parts are left out.
			if (flowMemberDeclaration != null)
				classBody += flowMemberDeclaration;

			if (globals != null)
				classBody += globals;
			classBody += " //Constructor-----------------------\r\n  public function " + className + "( fields ) \r\n { super(fields); }\r\n ";
			if (fieldsMethods != null)
				classBody += fieldsMethods;
			if (quitMethod != null)
				classBody += " //Quit method-----------------------\r\n " + quitMethod + "\r\n";
			if (skipMethod != null)
				classBody += " //Skip method-----------------------\r\n " + skipMethod + "\r\n";
			if (generateMethod != null)
				classBody += " //Generate method-----------------------\r\n " + generateMethod + "\r\n";
			classBody += " }";
			return classBody;
		}
		//---------------------------------------------- 
		private string MakeRunQuitMethodText(CxRALRun run)
		{
			// Quit returns Boolean; with no quit expression the body is "return false;", so the
			// run never quits.
			return MakeMethodText(run.ObjectId, QUIT_METHOD, "", RunQuitExpression(run), "Boolean", RUN_OBJECT, QUIT_SECTION);
		}
		//---------------------------------------------- 
		private string MakeRunEmptyQuitMethodText(CxRALRun run)
		{
			// The stub returns true without evaluating anything.
			return MakeMethodText(run.ObjectId, QUIT_METHOD, "", "return true;", "Boolean", RUN_OBJECT, QUIT_SECTION);
		}
		//---------------------------------------------- 
		private string MakeRunSkipMethodText(CxRALRun run)
		{
			return MakeMethodText(run.ObjectId, SKIP_METHOD, "", RunSkipExpression(run), "Boolean", RUN_OBJECT, SKIP_SECTION);
		}
		//---------------------------------------------- 
		private string MakeRunEmptySkipMethodText(CxRALRun run)
		{
			return MakeMethodText(run.ObjectId, SKIP_METHOD, "", "return true;", "Boolean", RUN_OBJECT, SKIP_SECTION);
		}
		//---------------------------------------------- 
		private string MakeAutoRuleMethodText(CxAutoRule autoRule)
		{
			// The method name joins the rule name and its id.
			return MakeMethodText(autoRule.ObjectId, autoRule.Name+autoRule.ObjectId, "", AutoRuleExpression(autoRule), "Object", AUTORULE_OBJECT, BODY_SECTION);
		}
		

		//---------------------------------------------- 
		private string MakeRunGenerateMethodText(CxRALRun run)
		{
			// Uses the same indexing as RunClassBody, so RECORD[i] is filled by the method of the
			// field at position i in run.Fields, and inactive fields leave their slot untouched.
			int inx = -1;
			string body = "";
			foreach (CxRALField field in run.Fields)                
			{				
				inx++;
				if (!field.IsActive)
					continue;
				body += "//-----FIELD ["+field.Name+"]---------------------------\r\n";
				// NullPercent is a percentage turned into a fraction; 25 gives 0.25, and the slot
				// becomes DBNull whenever RANDOM() is at most that. At 0 or below, the field
				// method is called every time.
				if (field.NullPercent > 0)
					body += "if ( RANDOM() <= " + CxUtils.ToString(field.NullPercent / 100.0) + ") \r\n  RECORD[" + inx.ToString() + "] = System.DBNull.Value; \r\nelse \r\n  RECORD[" + inx.ToString() + "] =" + FieldMethodName(field) + "();\r\n";
				else
					body += "RECORD[" + inx.ToString() + "] =" + FieldMethodName(field) + "();\r\n";
			}
			// An empty return type leaves the generate method unannotated.
			return MakeMethodText(run.ObjectId, GENERATE_METHOD, "", body, "", RUN_OBJECT, "GENERATE");
			
		}
		//---------------------------------------------- 
		private string MakeRunEmptyGenerateMethodText(CxRALRun run)
		{
			return MakeMethodText(run.ObjectId, GENERATE_METHOD, "", "return;", "", RUN_OBJECT, "GENERATE");
			
		}
		//---------------------------------------------- 
		private string MakeFieldMethodText(CxRALField field, int fieldInx)
		{
			return MakeMethodText(field.ObjectId, FieldMethodName(field), "", FieldExpression(field, fieldInx), "Object", FIELD_OBJECT, RULE_SECTION);
		}
		//---------------------------------------------- 
		private static string MakeCustomFunctionMethodText(CxRALCustomFunction function)
		{
			// Joins argument names with commas and no types, so arguments a, b, c give "a,b,c".
			string args = "";
			foreach (CxRALArgument arg in function.Args)
			{
				if (args != "")
					args += ",";
				args += arg.Name;
			}
			// The function's own name is the method name, so scripts call it by that name.
			return MakeMethodText(function.ObjectId, FunctionMethodName(function), args, FunctionExpression(function), "Object", FUNCTION_OBJECT, BODY_SECTION);
		}
		//---------------------------------------------- 
		private static string MakeEmptyCustomFunctionMethodText(CxRALCustomFunction function)
		{
			string args = "";
			foreach (CxRALArgument arg in function.Args)
			{
				if (args != "")
					args += ",";
				args += arg.Name;
			}
			// The stub keeps the real name and arguments so calls to it compile, but it returns
			// null.
			return MakeMethodText(function.ObjectId, FunctionMethodName(function), args, "return null;", "Object", FUNCTION_OBJECT, BODY_SECTION);
		}
		//---------------------------------------------- 
		private static string MakeMethodText(string objectId, string name, string args, string body, string retType, string objectType, string sectionType)
		{
            string meth;

			meth = "public function " + name + "(" + args + ")";
			// A null or empty return type leaves the function unannotated.
			if (!(retType == null || retType==""))
				meth += " :" + retType;
			// Every generated body is wrapped so any error thrown while it runs is rethrown as
			// ExRuntimeError carrying the object id, object type and section, letting the engine
			// name the failing object.
			meth +=	"{ \r\n try { \r\n" + body + "\r\n }\r\n catch(e) { \r\n   var error: ExRuntimeError = \r\n    new ExRuntimeError(\"" +
				objectId + "\",\"" + objectType + "\",\"" + sectionType + "\", e); \r\n  throw error; } }";
			
			return meth;
		}

		//---------------------------------------------- 
		private string  MakeUpLevelMemberDeclaration(CxRALFlowObject obj)
		{              
			// Returns empty for an object with no parent flow; otherwise declares Parent and
			// Batch, both bound to the direct parent flow's singleton, and Project bound to the
			// project's singleton.
			string upLevelMemberDeclaration = "";

			if (!(obj.Flow == null))
			{                                                                                
				upLevelMemberDeclaration += MakeFlowMemberDeclaration(obj.Flow);
				upLevelMemberDeclaration += MakeBatchMemberDeclaration(obj.Flow);
				upLevelMemberDeclaration += MakeProjectMemberDeclaration(Project);
			}
			return upLevelMemberDeclaration;
		}

		//---------------------------------------------- 
		private string  MakeFlowMemberDeclaration(CxRALFlow flow)
		{   
			string cls = FlowPackageName(flow) + "." + FlowClassName(flow);			
			string dec = "var Parent:"+cls+" = "+cls+".GetInstance();\r\n";			            
			return dec;
		}
		//---------------------------------------------- 
		private string  MakeBatchMemberDeclaration(CxRALFlow flow)
		{   
			string cls = FlowPackageName(flow) + "." + FlowClassName(flow);			
			string dec = "var Batch:"+cls+" = "+cls+".GetInstance();\r\n";			            
			return dec;
		}
		//---------------------------------------------- 
		private string  MakeProjectMemberDeclaration(CxRALProject project)
		{   
			// The project is passed in as a flow; having no parent, it gets the Project_ package
			// and the project class name.
			string cls = FlowPackageName(project) + "." + FlowClassName(project);			
			string dec = "var Project:"+cls+" = "+cls+".GetInstance();\r\n";			            
			return dec;
		}
		//---------------------------------------------- 
		private  string  MakeFlowSingletonText(CxRALFlow flow)
		{              			
			// Static lazy singleton: the first GetInstance call builds the instance and later
			// calls return that same one.
			string cls = FlowClassName(flow);
			string singletonText =
				" static var m_TheInstance:" + cls + ";\r\n" +
				" static function GetInstance():" + cls + " {\r\n"+	
				"   if (m_TheInstance!=null) \r\n"+	
				"      return m_TheInstance; \r\n" +	
				"   m_TheInstance = new " + cls + "();\r\n" +	
				"   return m_TheInstance;\r\n }\r\n";	
			return singletonText;
		}

        //---------------------------------------------- 
        private string RunGlobals(CxRALRun run)
        {
            // Null or blank globals contribute nothing and get no hints.
            string globals = run.Globals;
            if (globals == null)
                return "";			
            if (globals.Trim() == "")
                return "";
            // Wraps the globals between the run's begin and end hints with \r\n on each side, the
            // layout that AnalizeError's offsets of 2 expect.
            globals = CxAbstractCodeGenerator.RunGlobalsBeginHint(run) + "\r\n" + globals + "\r\n" + CxAbstractCodeGenerator.RunGlobalsEndHint(run) + "\r\n";
            return globals;			
        }

		//---------------------------------------------- 
		private string  FlowGlobals(CxRALFlow flow)
        {              
            string globals = flow.Globals;
            if (globals == null)
                return "";			
            if (globals.Trim() == "")
                return "";
            globals = CxAbstractCodeGenerator.FlowGlobalsBeginHint(flow) + "\r\n" + globals + "\r\n" + CxAbstractCodeGenerator.FlowGlobalsEndHint(flow) + "\r\n";
            return globals;			
        }

		//---------------------------------------------- 
		private string RunQuitExpression(CxRALRun run)
        {             
            // A missing or blank quit expression means the run never quits, so the method returns
            // false.
            string quitExpression = run.QuitExpression;
            if (quitExpression == null)
                return "return false;";			
            if (quitExpression.Trim() == "")
                return "return false;";
            // Any occurrence of "return", even inside a longer word or a string, makes the text
            // count as a full body; otherwise it becomes one return statement, so "n > 100" turns
            // into " return n > 100;".
            if (quitExpression.IndexOf("return") == -1)
                quitExpression = " return " +quitExpression+";";
            quitExpression = CxAbstractCodeGenerator.QuitExpressionBeginHint(run) + "\r\n" + quitExpression + "\r\n" + CxAbstractCodeGenerator.QuitExpressionEndHint(run) + "\r\n";
            return quitExpression;
        }
		//---------------------------------------------- 
		private string RunSkipExpression(CxRALRun run)
		{             
			string skipExpression = run.SkipExpression;
			if (skipExpression == null)
				return "return false;";			
			if (skipExpression.Trim() == "")
				return "return false;";
			// Follows the same rules as the quit expression: false when absent, wrapped in a
			// return when it has no "return".
			if (skipExpression.IndexOf("return") == -1)
				skipExpression = " return " +skipExpression+";";
			skipExpression = CxAbstractCodeGenerator.SkipExpressionBeginHint(run) + "\r\n" + skipExpression + "\r\n" + CxAbstractCodeGenerator.SkipExpressionEndHint(run) + "\r\n";
			return skipExpression;
		}

		//---------------------------------------------- 
		private string FieldExpression(CxRALField field, int fieldInx)
		{   
			string fieldExpression = field.Expression;
			if (fieldExpression.IndexOf("return") == -1)
				fieldExpression = " return " + fieldExpression + ";";                        
			// FIELD_ID is set to the field's record index before the hints, so the rule can read
			// its own position.
			fieldExpression = "FIELD_ID="+fieldInx.ToString() +";\r\n" + CxAbstractCodeGenerator.RuleBeginHint(field) + "\r\n" + fieldExpression + "\r\n" + CxAbstractCodeGenerator.RuleEndHint(field) + "\r\n";
			return fieldExpression;
		}
        //---------------------------------------------- 
        private string AutoRuleExpression(CxAutoRule autoRule)
        {
            string expression = autoRule.Expression;
            // Wrapped in a return statement by the same "return" test as field rules.
            if (expression.IndexOf("return") == -1)
                expression = " return " + expression + ";";
            expression = CxAbstractCodeGenerator.AutoRuleBeginHint(autoRule) + "\r\n" + expression + "\r\n" + CxAbstractCodeGenerator.AutoRuleEndHint(autoRule) + "\r\n";
            return expression;
        }
		//---------------------------------------------- 
		private static string FunctionExpression(CxRALCustomFunction function)
		{   
			string funcExpression = function.Expression;
			// Trimmed before the "return" test, unlike field and auto-rule expressions.
			funcExpression = funcExpression.Trim();
			if (funcExpression.IndexOf("return") == -1)
				funcExpression = " return " + funcExpression + ";";                        
			funcExpression = CxAbstractCodeGenerator.FunctionBeginHint(function) + "\r\n" + funcExpression + "\r\n" + CxAbstractCodeGenerator.FunctionEndHint(function) + "\r\n";
			return funcExpression;
		}
		//---------------------------------------------- 
		private static string  RepositoryCustomFunctionClassName()
		{
			// Fixed name shared by every repository function class.
			return "CxGlobalCustomFunctions";
		}
		//---------------------------------------------- 
		private string ProjectCustomFunctionClassName()
		{
			// Derived from the project's object id, so each project gets its own class name.
			return "CxProject"+CxEngineUtils.MakeNameFromGuid(Project.ObjectId);
		}
		//---------------------------------------------- 
		private string RunClassName(CxRALRun run)
		{
			return "CxRun"+CxEngineUtils.MakeNameFromGuid(run.ObjectId);
		}
		//---------------------------------------------- 
		private string AutoRuleClassName(CxAutoRule autoRule)
		{
			return "CxAutoRule" + CxEngineUtils.MakeNameFromGuid(autoRule.ObjectId);
		}
		//---------------------------------------------- 
		private string FlowClassName(CxRALFlow flow)
		{
			// A flow with no parent flow is the project itself.
			if (flow.Flow == null)
				return PROJECT_OBJECT; 
			return BATCH_OBJECT; 
		}
		//---------------------------------------------- 
		private string SequenceClassName(CxRALFlowObject flowObj)
		{
			// Every flow uses the same short name; their packages keep them apart.
			return "Sequences";
		}
		//---------------------------------------------- 
		private string FlowPackageName(CxRALFlow flow)
		{  
			if (flow.Flow == null)
				return "Project_"+CxEngineUtils.MakeNameFromGuid(flow.ObjectId);
			return "Batch_"+CxEngineUtils.MakeNameFromGuid(flow.ObjectId);
		}
		//---------------------------------------------- 
		private string FieldMethodName(CxRALField field)
		{
			return "Fld"+CxEngineUtils.MakeNameFromGuid(field.ObjectId);
		}

		//---------------------------------------------- 
		private static string FunctionMethodName(CxRALCustomFunction function)
		{
			// The function name is used unchanged as the method name.
			return function.Name;
		}
		//-----------------------------------------------
		private ICollection ParentFlows(ICollection flowObjects)
		{
			// Collects the ancestors of each object in first-seen order, dropping duplicates by
			// ObjectId, so two runs under batch B in project P give [P, B].
			ArrayList flows = new ArrayList();
			foreach (CxRALFlowObject flowObject in flowObjects)
			{
				ICollection parents = GetFlowObjectParents(flowObject);
				foreach (CxRALFlow parent in parents)
				{                                                          
					bool contains = false;
					foreach(CxRALFlow parent2 in flows)
						if (parent2.ObjectId == parent.ObjectId)
						{
							contains = true;
							break;
						}
					if (!contains)
						flows.Add(parent);
				}
			}
			return flows;
		}

		private ICollection GetFlowObjectParents(CxRALFlowObject flowObject)
		{
			ArrayList parents = new ArrayList();
			if (flowObject.Flow == null)
				return parents;
			// Recursion adds ancestors root first and then the direct parent; an object with no
			// parent flow returns an empty list.
			parents.AddRange(GetFlowObjectParents(flowObject.Flow));
			parents.Add(flowObject.Flow);
			return parents;
		}
		//-------------------------------------------------------
		private static void CreateCompiler() 
		{
			// Built once; later calls return at once.
			if (!(m_JSCodeProvider == null))
				return;
			m_JSCodeProvider = new JScriptCodeProvider();
			m_JSParameters = new CompilerParameters();
			m_JSParameters.GenerateInMemory = false;
			// References every assembly loaded at this moment so generated code can use engine
			// types; assemblies loaded later are not added, and dynamic AssemblyBuilder assemblies
			// are skipped because they have no file to reference.
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!(assembly is AssemblyBuilder))
					m_JSParameters.ReferencedAssemblies.Add(assembly.Location);
			}
		}

		
		/// <summary>
		/// Emits one import statement per namespace, each on its own line.
		/// </summary>
		public static string Imports 
		{                 
			get
			{						
				string imports = "";
				foreach(string import in GetImports())
					imports += "import "+import+";\r\n";
				return imports;
			}
		}

		/// <summary>
		/// Built once with System, the RAL namespace and STD_NAMESPACE, then returned from the
		/// cache on later calls.
		/// </summary>
		private static ICollection GetImports() 
		{         
			if (m_Imports != null)
				return m_Imports;
			m_Imports = new ArrayList();
			m_Imports.Add("System");
			m_Imports.Add("DalvoTra.DataGenerator.Engine.RAL");         
			m_Imports.Add(STD_NAMESPACE);
			return m_Imports;
		}
		

	}
}
