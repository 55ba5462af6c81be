// Stands in for the ZWCAD program: its command line window on the console. Input that is not typed
// (redirected, or sent by SendStringToExecute) is repeated on the output; the newline that starts the
// next prompt after an answer is dropped, so that each prompt and its answer take one line, as on
// ZWCAD's command line.
using System;
using System.IO;
using System.Text;
using ZwSoft.ZwCAD.EditorInput;

namespace ZwcadHost
{
	class CommandLine : TextWriter
	{
		readonly TextWriter output;
		bool atLineStart = true, afterInput;

		CommandLine(TextWriter output) { this.output = output; }

		public override Encoding Encoding => output.Encoding;

		public static void Install()
		{
			var commandLine = new CommandLine(Console.Out);
			Console.SetOut(commandLine);
			Editor.LineRead += (line, queued) =>
			{
				if (queued || Console.IsInputRedirected)
					commandLine.Write(line + "\n");
				commandLine.atLineStart = true;
				commandLine.afterInput = true;
			};
		}

		public override void Write(char value)
		{
			if (atLineStart && afterInput)
			{
				afterInput = false;
				if (value == '\n')
					return;
			}
			output.Write(value);
			atLineStart = value == '\n';
		}

		public override void Write(string value)
		{
			foreach (char c in value ?? "")
				Write(c);
		}

		public override void Flush() => output.Flush();
	}
}
