// Stand-in for the runtime-compiler library's UnityLogTextWriter: hands each line written to Debug.Log.
using System.IO;
using System.Text;
using UnityEngine;

namespace CSharpCompiler
{
	public class UnityLogTextWriter : TextWriter
	{
		readonly StringBuilder line = new StringBuilder();

		public override Encoding Encoding { get { return Encoding.UTF8; } }

		public override void Write(char value) {
			if (value != '\n') {
				line.Append(value);
				return;
			}
			Debug.Log(line.ToString());
			line.Clear();
		}
	}
}
