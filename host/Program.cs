// The start: plays Unity's part (see GameHost); commands one a line from the file named first, else stdin.
using System;
using System.IO;

public static class Program
{
	public static void Main(string[] pArgs)
	{
		string tPath = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
		GameHost.Start(Path.GetFullPath(string.IsNullOrEmpty(tPath) ? "PersistentData" : tPath));
		TextReader tInput = pArgs.Length > 0 ? new StreamReader(pArgs[0]) : Console.In;
		string tLine;
		while ((tLine = tInput.ReadLine()) != null)
		{
			if (tLine.Trim() != "")
				Console.WriteLine("> " + tLine.Trim());
			string tResult = GameHost.Execute(tLine);
			if (tResult != "")
				Console.WriteLine(tResult);
			if (tResult == "quit")
				break;
		}
	}
}
