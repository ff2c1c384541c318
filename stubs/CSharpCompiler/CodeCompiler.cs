// Stand-in for the runtime-compiler library's CodeCompiler: compiles C# with Roslyn into an assembly
// loaded from memory.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace CSharpCompiler
{
	public class CodeCompiler
	{
		public CompilerResults CompileAssemblyFromSourceBatch(CompilerParameters options, string[] sources) {
			return Compile(options, sources.Select(source => CSharpSyntaxTree.ParseText(source)));
		}

		public CompilerResults CompileAssemblyFromFileBatch(CompilerParameters options, string[] fileNames) {
			return Compile(options, fileNames.Select(path => CSharpSyntaxTree.ParseText(File.ReadAllText(path), path: path)));
		}

		CompilerResults Compile(CompilerParameters options, IEnumerable<SyntaxTree> syntaxTrees) {
			CSharpCompilation compilation = CSharpCompilation.Create("Scripts" + Guid.NewGuid().ToString("N"), syntaxTrees,
				options.ReferencedAssemblies.Cast<string>().Select(path => MetadataReference.CreateFromFile(path)),
				new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
			CompilerResults results = new CompilerResults(new TempFileCollection());
			using (MemoryStream stream = new MemoryStream()) {
				var emitted = compilation.Emit(stream);
				foreach (Diagnostic diagnostic in emitted.Diagnostics.Where(d => d.Severity >= DiagnosticSeverity.Warning)) {
					FileLinePositionSpan span = diagnostic.Location.GetLineSpan();
					results.Errors.Add(new CompilerError(span.Path ?? string.Empty, span.StartLinePosition.Line + 1, span.StartLinePosition.Character + 1, diagnostic.Id, diagnostic.GetMessage()) {
						IsWarning = diagnostic.Severity == DiagnosticSeverity.Warning
					});
				}
				if (emitted.Success) results.CompiledAssembly = Assembly.Load(stream.ToArray());
			}
			return results;
		}
	}
}
