using UnityEngine;
using UnityEngine.UI;
using CSharpCompiler;
using System.CodeDom.Compiler;
using TMPro;
 
namespace CSharpCompiler {
/// <summary>
/// These three writers forward each Write(string), and each WriteLine(string) as one Write, to the
/// matching Delegates listener, and drop the
/// text when there is no Delegates instance or no subscriber. The debug writer passes false, false
/// as the two flags, while the error and warning writers pass true, true.
/// </summary>
internal class DelegateDebugTextWriter : System.IO.TextWriter {
 public DelegateDebugTextWriter() { } public override System.Text.Encoding Encoding { get { return System.Text.Encoding.ASCII; } } public override void WriteLine(string value) { Write(value); } public override void Write(string value) { if (Singleton<Delegates>.Instance != null && Singleton<Delegates>.Instance.NewDebugTextListeners != null) { Singleton<Delegates>.Instance.NewDebugTextListeners(value, false, false); } } } internal class DelegateErrorTextWriter : System.IO.TextWriter { public DelegateErrorTextWriter() { } public override System.Text.Encoding Encoding { get { return System.Text.Encoding.ASCII; } } public override void WriteLine(string value) { Write(value); } public override void Write(string value) { if (Singleton<Delegates>.Instance != null && Singleton<Delegates>.Instance.NewErrorTextListeners != null) { Singleton<Delegates>.Instance.NewErrorTextListeners(value, true, true); } } } internal class DelegateWarningTextWriter : System.IO.TextWriter { public DelegateWarningTextWriter() { } public override System.Text.Encoding Encoding { get { return System.Text.Encoding.ASCII; } } public override void WriteLine(string value) { Write(value); } public override void Write(string value) { if (Singleton<Delegates>.Instance != null && Singleton<Delegates>.Instance.NewWarningTextListeners != null) { Singleton<Delegates>.Instance.NewWarningTextListeners(value, true, true); } } }
}

/// <summary>
/// These helpers send script log text to the same listeners as the compiler writers, but always
/// with both flags false. The text is dropped when nothing is subscribed.
/// </summary>
public static class HotfixDebug
{
	public static void Log(string text) {
       if (Singleton<Delegates>.Instance != null && Singleton<Delegates>.Instance.NewDebugTextListeners != null) {
          Singleton<Delegates>.Instance.NewDebugTextListeners(text, false, false);
        }
	}

	public static void LogWarning(string text) {
       if (Singleton<Delegates>.Instance != null && Singleton<Delegates>.Instance.NewWarningTextListeners != null) {
          Singleton<Delegates>.Instance.NewWarningTextListeners(text, false, false);
        }
	}

	public static void LogError(string text) {
       if (Singleton<Delegates>.Instance != null && Singleton<Delegates>.Instance.NewErrorTextListeners != null) {
          Singleton<Delegates>.Instance.NewErrorTextListeners(text, false, false);
        }
	}
}
