using System;

namespace Example
{
	// Runs the short example of one library: Example <library> [arguments]
	class Program
	{
		static int Main(string[] args)
		{
			switch (args.Length > 0 ? args[0] : "")
			{
				case "htmlsnap": return HtmlSnapExample.Run(args);
				case "groupwise": return GroupWiseExample.Run();
				case "telvonia": return TelvoNiaExample.Run(args);
				default:
					Console.WriteLine("usage: Example <library> [arguments]");
					return 1;
			}
		}
	}
}
