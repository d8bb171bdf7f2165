// Stand-in for Microsoft.JScript: translates the engine's JScript.NET to C# and compiles it with the framework's C# compiler.
using System;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;

namespace Microsoft.JScript
{
	/// <summary>
	/// Compiles JScript.NET sources by translating each one to C# line for line (so error lines
	/// are those of the JScript text) and handing them to CSharpCodeProvider.
	/// </summary>
	public class JScriptCodeProvider : CodeDomProvider
	{
		/// <summary>
		/// Takes the output file, in-memory flag and references of the caller's parameters, without
		/// changing them; references with no path are left out, and System.Core and Microsoft.CSharp
		/// are added for the dynamic values of the translation.
		/// </summary>
		public override CompilerResults CompileAssemblyFromSource(CompilerParameters options, params string[] sources)
		{
			CompilerParameters parameters = new CompilerParameters();
			parameters.OutputAssembly = options.OutputAssembly;
			parameters.GenerateInMemory = options.GenerateInMemory;
			foreach (string reference in options.ReferencedAssemblies)
				AddReference(parameters, reference);
			AddReference(parameters, "System.Core.dll");
			AddReference(parameters, "Microsoft.CSharp.dll");
			string[] translated = Array.ConvertAll(sources, source => new JScriptTranslator(source).Translate());
			using (CSharpCodeProvider csharp = new CSharpCodeProvider())
				return csharp.CompileAssemblyFromSource(parameters, translated);
		}

		private static void AddReference(CompilerParameters parameters, string reference)
		{
			if (string.IsNullOrEmpty(reference))
				return;
			foreach (string added in parameters.ReferencedAssemblies)
				if (string.Equals(Path.GetFileName(added), Path.GetFileName(reference), StringComparison.OrdinalIgnoreCase))
					return;
			parameters.ReferencedAssemblies.Add(reference);
		}

		[Obsolete]
		public override ICodeGenerator CreateGenerator()
		{
			throw new NotSupportedException("JScript code generation is not available; only compiling from source is.");
		}

		[Obsolete]
		public override ICodeCompiler CreateCompiler()
		{
			throw new NotSupportedException("Only CompileAssemblyFromSource is available.");
		}
	}
}
