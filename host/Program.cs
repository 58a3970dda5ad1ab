// The player's start: reads the settings from the command line, starts the app and carries out the typed commands.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Settings settings = Settings.Parse(args);
		if (settings == null)
		{
			Console.Error.WriteLine(Settings.Usage);
			return 2;
		}
		Player player = new Player(settings, Console.Out);
		string line;
		while (!player.ended && (line = Console.ReadLine()) != null) player.Do(line);
		return 0;
	}
}
