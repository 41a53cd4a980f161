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
	public static System.Collections.Generic.List<string> Boot(params string[] args) => BootIn(NewFolder(), args);

	/// <summary>Boots into a given run folder (a restart keeps what the last run saved there).</summary>
	public static System.Collections.Generic.List<string> BootIn(string folder, params string[] args)
	{
		Settle();
		var log = new System.Collections.Generic.List<string>();
		Engine.Output = l => { lock (log) log.Add(l); };
		Program.Boot(folder, args);
		return log;
	}

	/// <summary>Loads a scene behind the licence check without the start (the scene's own MonoBehaviour only).</summary>
	public static System.Collections.Generic.List<string> Scene(string name)
	{
		Settle();
		var log = new System.Collections.Generic.List<string>();
		Engine.Output = l => { lock (log) log.Add(l); };
		Engine.Reset();
		Engine.RunFolder = NewFolder();
		Engine.AddGameAssembly(typeof(AcFrameRoot).Assembly);
		UnityEngine.SceneManagement.SceneManager.LoadScene(name);
		return log;
	}

	/// <summary>Runs the finalizers of the last run's objects (some release loads) before the next run starts.</summary>
	static void Settle()
	{
		GC.Collect();
		GC.WaitForPendingFinalizers();
		AcError.Clear();
		CYNEBEX.AvsEa3Coin.SetBalanceForTest(null);	// e-money answers unpaid unless the test itself opens an account
		CYNEBEX.XrpcGameServer.Forget();	// the server's store is read again from the run folder's file, as by a new process
		DebugIO.Card = null;	// no card on the keyboard I/O's reader
		// The frame keeps its state in statics, which a new process would start without.
		Reset(typeof(AcFrameRoot), "<sceneMode>k__BackingField", "<requestSceneMode>k__BackingField", "<prevSceneMode>k__BackingField", "<IsModeChanging>k__BackingField", "<bootFromRoot>k__BackingField");
		Reset(typeof(AcFrameDiagnostic), "<diagnosticFinish>k__BackingField");
		Reset(typeof(BootItemIO), "processed");
		Reset(typeof(BootItemCredit), "processed");
		Reset(typeof(BootItemEamusement), "s_ResumeErrored");
		Reset(typeof(TestModeSkeleton.CabinetManager), "<IsStartup>k__BackingField", "<IsQCMode>k__BackingField");
		Reset(typeof(JALTEDOR.PcbControl), "status");	// the boot parameters, fetched once a process
		TestModeSkeleton.CabinetManager.IOCounter.SuperFactory();	// a play's I/O counts, which a new process reads again from its run folder
	}

	static void Reset(Type type, params string[] fields)
	{
		foreach (var name in fields)
		{
			var f = type.GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
			f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		}
	}

	public static bool Has(this System.Collections.Generic.List<string> log, string text) { lock (log) return log.Any(l => l.Contains(text)); }
}
