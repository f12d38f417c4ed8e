// Plays the game as a person at the start's keyboard would (example/: its scenes and commands), on a
// PlayerPrefs file of the test's own, offline unless a test points the game at its server's stand-in.
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test drives the same static scene state through Host and GameObject.Find, so the assembly
/// runs tests one at a time.
/// </summary>
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// A fresh file per test keeps saved progress apart. Restart reuses it, so a restart sees what
	/// the last run saved, and Dispose deletes it.
	/// </summary>
	protected readonly string prefs = Path.Combine(Path.GetTempPath(), "gravitybender-test-" + Guid.NewGuid() + ".json");
	protected Player player;

	protected GameTest()
	{
		// Cleared before the first player starts, so each test begins offline.
		Environment.SetEnvironmentVariable(WWW.ProxyVariable, null);
		Restart();
	}

	protected void Restart() { player = new Player(prefs); }

	// runs each command as typed; each must be understood and no script may fail; returns the last screen
	// (its texts and buttons: the sounds lines are left out, the tests hear the sounds themselves)
	protected string Play(params string[] commands)
	{
		string screen = "";
		foreach (string command in commands)
		{
			screen = player.Run(command);
			Assert.Empty(Host.Errors);
			Assert.DoesNotContain("error:", screen);
			// skipad prints no scene header, so it alone is exempt.
			if (command != "skipad") Assert.Contains("== scene", screen);
		}
		// Sound lines are stripped so exact screen matches do not depend on audio.
		return Regex.Replace(screen, "^(sounds|playing): .*\n", "", RegexOptions.Multiline);
	}

	/// <summary>
	/// Looked up on each use so it follows a Restart.
	/// </summary>
	protected static GameDataObject PDO { get { return GameObject.Find("PersistedData").GetComponent<GameDataObject>(); } }

	protected static int Minerals { get { return (int)PDO.ITEMS_DATA["totalcoins"].n; } }

	protected static void SetMinerals(int count) { PDO.ITEMS_DATA.SetField("totalcoins", count); }

	public void Dispose() { File.Delete(prefs); }
}
