// Console entry point: runs the game in real time (about 30 frames a second) and reads typed commands from stdin; logs go to stdout.
using System;
using System.Collections.Concurrent;
using System.Threading;

public static class Program
{
	const string Usage = @"usage: dotnet run --project host [-- options]
  --prefs <folder>        PlayerPrefs folder (default ./playerprefs)
  --server-port <port>    game server port on 127.0.0.1 shown on the server settings screen (default 8080)
  --cdn <baseUrl>         where https://cdn.example/... and Facebook avatars are fetched (default http://127.0.0.1:<server-port>)
  --lang <SystemLanguage> the device language, e.g. German (default English)
  --fb-user <id> --fb-name <name>  the Facebook user the sign-in stand-in returns (none: sign-in is cancelled)
  --branch key=value      a parameter of the link that opened the app (repeatable)
  --rate <result>         what the help desk's rate prompt answers (default: no answer)
  --gcm-project <id>      the Google project id set on SNS (default 000000000000)
  --speed <factor>        game seconds per real second (default 1)
commands (one a line):
  screen                              current screen and overlay, then their texts (path: text)
  click <Component>[#n].<Method> [arg]  call a public method on the n-th active component, as a button would
  type <Component>[#n].<field> <text>   type into that InputField (its change handlers run)
  key <KeyCode>                       press a device key for one frame (Escape: Android's back key)
  wait <seconds> | pause | resume | push key=value ... | quit";

	/// <summary>
	/// Exit code 0 means help was shown or the session ended. Code 2 means bad options; the message
	/// and the usage text go to stderr.
	/// </summary>
	public static int Main(string[] args)
	{
		if (Array.Exists(args, a => a == "--help" || a == "-h"))
		{
			Console.WriteLine(Usage);
			return 0;
		}
		GameHost host;
		try { host = new GameHost(args); }
		catch (Exception e) when (e is ArgumentException || e is FormatException)
		{
			Console.Error.WriteLine(e.Message);
			Console.Error.WriteLine(Usage);
			return 2;
		}
		var lines = new BlockingCollection<string>();
		// stdin is read on a separate thread, so frames keep running while no command has arrived.
		// End of input completes the queue. IsBackground lets the process exit while ReadLine is
		// still blocked.
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		host.Start();
		// The loop ends on quit, or once input is closed and every queued command has been taken.
		// Between commands it runs frames at the real-time pace.
		while (!host.Quit && !lines.IsCompleted)
		{
			if (!lines.TryTake(out var command))
			{
				host.Frame();
				continue;
			}
			// With piped input, each command is echoed, so stdout reads as a transcript of
			// commands and answers.
			if (Console.IsInputRedirected) Console.WriteLine("> " + command);
			var output = host.Run(command);
			// Commands with no output print nothing.
			if (output.Length > 0) Console.WriteLine(output);
		}
		return 0;
	}
}
