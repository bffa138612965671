using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty scene with no saved game; the engine's state is static.</summary>
public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-prefs.txt"));
		Engine.Clear();
		PlayerPrefs.DeleteAll();
		Screen.SetResolution(480, 800, true);
	}

	public void Dispose() { Engine.Clear(); }

	/// <summary>Runs that many frames of 1/60 s.</summary>
	protected static void Frames(int count)
	{
		for(int i = 0; i < count; i++)
			Engine.Frame(1 / 60f);
	}

	/// <summary>What the frames print, with the console given back afterwards.</summary>
	protected static string Printed(Action run)
	{
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try { run(); }
		finally { Console.SetOut(console); }
		return printed.ToString();
	}
}
