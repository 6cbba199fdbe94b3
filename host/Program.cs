using System;
using UnityEngine;

// The host: builds the named scene (default MainMenu), runs frames and reads commands from standard
// input, one a line, echoing what happens.
public static class Program
{
	public static int Main(string[] args)
	{
		Shell shell = new Shell();
		shell.Start(args.Length > 0 ? args[0] : "MainMenu");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!shell.Run(line))
			{
				break;
			}
		}
		return 0;
	}
}
