// Test helpers: each test boots the game through the start into a fresh run folder; the engine is one static world, so tests run one at a time.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Run
{
	/// <summary>A fresh run folder under the system temp folder.</summary>
	public static string NewFolder()
	{
		var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Boots as the start does and keeps the log lines.</summary>
	public static System.Collections.Generic.List<string> Boot(params string[] args)
	{
		var log = new System.Collections.Generic.List<string>();
		Engine.Output = l => { lock (log) log.Add(l); };
		Program.Boot(NewFolder(), args);
		return log;
	}

	/// <summary>Loads a scene behind the licence check without the start (the scene's own MonoBehaviour only).</summary>
	public static System.Collections.Generic.List<string> Scene(string name)
	{
		var log = new System.Collections.Generic.List<string>();
		Engine.Output = l => { lock (log) log.Add(l); };
		Engine.Reset();
		Engine.RunFolder = NewFolder();
		Engine.AddGameAssembly(typeof(AcFrameRoot).Assembly);
		UnityEngine.SceneManagement.SceneManager.LoadScene(name);
		return log;
	}

	public static bool Has(this System.Collections.Generic.List<string> log, string text) { lock (log) return log.Any(l => l.Contains(text)); }
}
