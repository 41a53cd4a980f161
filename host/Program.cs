// The start: does the engine's part for a built game. It runs the [RuntimeInitializeOnLoadMethod] methods, loads the
// first scene (which holds AcFrameRoot) and plays frames until Application.Quit, --frames N, or "quit" on standard input.
// Each other input line names keys (KeyCode names such as F1) pressed together, "F1+F2" or "F1 F2", for one frame, or
// for N frames with "F1:N"; "wait N" lets N frames pass; "card <uid>" puts that card on the keyboard I/O's reader, "card"
// takes it off.
// Options: --frames N, --run <folder> (the run folder, default ./run); every other argument reaches the game's
// command-line reader (-io, -nomovie...).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public const string FirstScene = "AcFrameRoot";

	/// <summary>Sets the run folder and command line, runs the initialise methods and loads the first scene.</summary>
	public static void Boot(string runFolder, params string[] gameArgs)
	{
		Engine.Reset();
		Engine.RunFolder = Path.GetFullPath(runFolder);
		Directory.CreateDirectory(Engine.RunFolder);
		var cmd = new List<string> { "Game" };
		cmd.AddRange(gameArgs);
		Engine.CommandLine = cmd.ToArray();
		var game = typeof(AcFrameRoot).Assembly;
		Engine.AddGameAssembly(game);
		Engine.RunInitializeMethods(game, RuntimeInitializeLoadType.BeforeSceneLoad);
		SceneManager.LoadScene(FirstScene);
		Engine.RunInitializeMethods(game, RuntimeInitializeLoadType.AfterSceneLoad);
	}

	/// <summary>One input line of keys pressed together ("Left+Right", "F1 F2"), each held N frames with "F1:N", or the card on the
	/// keyboard I/O's reader ("card &lt;uid&gt;", a FeliCa card; "card" alone takes it off); false when a key is unknown.</summary>
	public static bool Keys(string line)
	{
		if (line == "card" || line.StartsWith("card "))
		{
			string uid = line.Substring(4).Trim();
			DebugIO.Card = uid.Length > 0 ? new CardUid(CYNEBEX.AvsTypes.CardType.FELICA, uid) : null;
			return true;
		}
		var keys = new List<(KeyCode, int)>();
		foreach (var part in line.Split(new[] { '+', ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			var kv = part.Split(':');
			int n = 1;
			if (kv.Length > 2 || !Enum.TryParse<KeyCode>(kv[0], true, out var key) || kv.Length == 2 && (!int.TryParse(kv[1], out n) || n < 1)) return false;
			keys.Add((key, n));
		}
		foreach (var (key, n) in keys) Engine.PressKey(key, n);
		return true;
	}

	public static int Main(string[] args)
	{
		int frames = -1;
		string run = "run";
		var gameArgs = new List<string>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--frames" && i + 1 < args.Length) frames = int.Parse(args[++i]);
			else if (args[i] == "--run" && i + 1 < args.Length) run = args[++i];
			else gameArgs.Add(args[i]);
		}
		Boot(run, gameArgs.ToArray());

		// Piped input is read at frame boundaries so that a run repeats; a terminal is read on a thread.
		var lines = new ConcurrentQueue<string>();
		bool piped = Console.IsInputRedirected;
		if (!piped) new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Enqueue(l); }) { IsBackground = true }.Start();
		bool eof = false;
		int wait = 0;
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int frame = 0; frames < 0 || frame < frames; frame++)
		{
			if (wait > 0) wait--;
			else
			{
				string line = null;
				if (piped && !eof) { line = Console.ReadLine(); eof = line == null; }
				else if (!piped) lines.TryDequeue(out line);
				line = line?.Trim();
				if (line == "quit") break;
				if (!string.IsNullOrEmpty(line))
				{
					if (line.StartsWith("wait ")) wait = Math.Max(0, int.Parse(line.Substring(5)) - 1);
					else if (!Keys(line)) Console.WriteLine($"[host] unknown input: {line}");
				}
			}
			Engine.Step();
			if (Engine.QuitRequested) break;
			if (frames < 0)
			{
				// Paced at 60 frames a second when no frame count is given, so a person can type keys.
				var due = TimeSpan.FromSeconds((frame + 1) / 60.0) - clock.Elapsed;
				if (due > TimeSpan.Zero) Thread.Sleep(due);
			}
		}
		return 0;
	}
}
