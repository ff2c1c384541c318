/*
 * Compiles C# scripts at run time into an in-memory assembly and keeps one instance of each
 * creatable type in it. ScriptBundle runs the cycle. Reload destroys the current instances, asks
 * the subclass for CompilerResults, logs warnings and errors, then instantiates every type that
 * has a public parameterless constructor. Creation and destruction go through the supplied
 * ISynchronizeInvoke, so the createInstance and destroyInstance hooks run on its thread.
 * FileScriptBundle compiles every .cs file under a folder, while SourceScriptBundle compiles
 * source strings held in memory.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.CodeDom.Compiler;
using System;
using System.IO;

namespace CSharpCompiler
{		
	public class FileScriptBundle : ScriptBundle
	{		
		private string folderPath;

		/// <summary>
		/// Construction only records the folder and logs what it would load; nothing is compiled or
		/// instantiated until Reload is called.
		/// </summary>
		public FileScriptBundle(ISynchronizeInvoke synchronizedInvoke, string folderPath) : base(synchronizedInvoke)
		{
			this.folderPath = folderPath;
			debugLogWriter.WriteLine("loading " + string.Join(", ",filePaths));
		}
            
		/// <summary>
		/// The folder is scanned again on every read, so the logged list and the compiled list each
		/// reflect the folder at the moment they are read. A missing folder yields an empty array
		/// rather than an exception.
		/// </summary>
		private string[] filePaths{
			get{
				return !Directory.Exists(folderPath) ?new string[0]: Directory.GetFiles(folderPath,"*.cs",SearchOption.AllDirectories);
			}
		}

		public override void Reload ()
		{			
			base.Reload();
			// Logged after base.Reload, so this line comes after any compiler warnings and errors.
			debugLogWriter.WriteLine("reloading " + string.Join(", ",filePaths));
		}

		protected override CompilerResults ImplementationSpecificCompile(CompilerParameters options){
			// Returning null makes Compile skip logging and leave no assembly, so Reload creates
			// no instances.
			if (filePaths.Length <= 0) return null;
			var codeCompiler = new CodeCompiler();
			return codeCompiler.CompileAssemblyFromFileBatch(options,filePaths);
		}
	}



	public abstract class ScriptBundle
	{
		private ISynchronizeInvoke synchronizedInvoke;
		private Assembly assembly;
		private string[] assemblyReferences;
		public Func<Type,object> createInstance = (type)=>{
			return Activator.CreateInstance(type);
		};
		public Action<object> destroyInstance = (a)=>{};

		public TextWriter errorLogWriter = Console.Out;
		public TextWriter warningLogWriter = Console.Out;
		public TextWriter debugLogWriter = Console.Out;

		private List<object> instances = new List<object>();

		public ScriptBundle(ISynchronizeInvoke synchronizedInvoke)
		{
			this.synchronizedInvoke = synchronizedInvoke;
			var domain = AppDomain.CurrentDomain;
			// References the assemblies loaded in the current domain at construction time,
			// skipping dynamic AssemblyBuilder assemblies and those with no file location, which
			// cannot be handed to the compiler by path. Assemblies loaded later are not
			// referenced.
			assemblyReferences = domain.GetAssemblies().Where(a=>!(a is System.Reflection.Emit.AssemblyBuilder) && !string.IsNullOrEmpty(a.Location)).Select(a=>a.Location).ToArray();
		}

		protected abstract CompilerResults ImplementationSpecificCompile(CompilerParameters options);



		public virtual void Reload()
		{
			// Old instances are destroyed before compiling, so none from the previous assembly
			// stay alive even when the new compile yields nothing.
			StopInstances();
			Compile();			
			CreateNewInstances();
		}

		#region Support
		protected void Compile(){
			var options = new CompilerParameters();
			options.GenerateExecutable = false;
			options.GenerateInMemory = true;
			options.ReferencedAssemblies.AddRange(assemblyReferences);
			var results = ImplementationSpecificCompile(options);
			// Cleared before the null check, so a skipped compile also drops the previously
			// compiled assembly.
			assembly = null;
			if (results == null) return;
			foreach (CompilerError error in results.Errors)
			{
				if (error.IsWarning)
					warningLogWriter.WriteLine(error);
				else
					errorLogWriter.WriteLine(error);
			}           
			assembly = results.CompiledAssembly;
		}

		protected void CreateNewInstances(){
			if (assembly == null) return;
			// Every type in the compiled assembly, including nested ones, is passed to
			// createInstance, but for those that can't be created: interfaces, abstract and generic
			// types, and types with no public parameterless constructor, such as an iterator's.
			var types = assembly.GetTypes();
			for (var i = 0; i < types.Length; i++)
			{
				var type = types[i];
				// GetConstructor with Type.EmptyTypes finds only a public instance constructor
				// taking no arguments. Static classes count as abstract, so they are skipped as
				// well.
				if (type.IsAbstract || type.ContainsGenericParameters || type.GetConstructor(Type.EmptyTypes) == null) continue;
				// ISynchronizeInvoke.Invoke waits for the delegate to finish on the owning thread,
				// so instances are added one at a time, in the order GetTypes returned their
				// types.
				synchronizedInvoke.Invoke(new Action(()=>{
					instances.Add(createInstance(type));
				}),null);
			}			
		}

		protected void StopInstances(){
			foreach (var instance in instances)
			{
                synchronizedInvoke.Invoke (new Action (() => {
                    destroyInstance (instance);
                }), null);
			}
			// The list is cleared only after each instance has been passed to destroyInstance, so
			// the next CreateNewInstances starts from an empty list.
			instances.Clear();
		}
		#endregion
	}

	public class SourceScriptBundle : ScriptBundle{

		/// <summary>
		/// This array and componentCodes are paired. The names serve only for logging and the empty
		/// check, and only the codes are compiled.
		/// </summary>
		private string[] componentFileNames;
		private string[] componentCodes;
		public SourceScriptBundle(ISynchronizeInvoke synchronizedInvoke, string[] componentFileNames, string[] componentCodes) : base(synchronizedInvoke){
			this.componentFileNames = componentFileNames;
			this.componentCodes = componentCodes;
			debugLogWriter.WriteLine("loading " + string.Join(", ",componentFileNames));
		}

		/// <summary>
		/// Replaces both arrays and rebuilds at once: old instances are destroyed, the new sources
		/// are compiled, and new instances are created.
		/// </summary>
		public void Update(string[] componentFileNames, string[] componentCodes){
			
			this.componentFileNames = componentFileNames;
			this.componentCodes = componentCodes;
			Reload();
		}

		public override void Reload ()
		{			
			base.Reload();
			debugLogWriter.WriteLine("reloading " + string.Join(", ",componentFileNames));
		}

		protected override CompilerResults ImplementationSpecificCompile(CompilerParameters options){
			if (componentFileNames.Length <= 0) return null;
			var codeCompiler = new CodeCompiler();
			return codeCompiler.CompileAssemblyFromSourceBatch(options,componentCodes);
		}
	}

}
