// The start: a console host that does the Unity engine's part for the game. It registers the placeholder
// scenes, boots the boot scene, runs frames, and plays what a person types (or a file holds): taps, keys,
// touches on the screen, contacts that the 2D physics would report, positions, waiting. After each command
// it prints the scene's name, its active texts and its active buttons.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the host one typed command at a time. Everything printed, log lines included, goes into
/// one buffer that Flush hands back, so a command's log lines come out before its screen.
/// </summary>
public class Player
{
	public const string Help =
		"commands:\n" +
		"  tap NAME                     tap the active button NAME (or a path's end, A/B; NAME#2: the 2nd of several)\n" +
		"  key KEY                      press a key during the next frame (escape, q, 1, 2, ...)\n" +
		"  touch NAME                   touch the screen over the object NAME (a game board's SelectLevelN)\n" +
		"  hit NAME [VX VY]             the man begins to touch NAME, at that relative velocity\n" +
		"  hit NAME with OTHER [VX VY]  OTHER begins to touch NAME\n" +
		"  leave NAME [with OTHER]      the man (or OTHER) stops touching NAME\n" +
		"  put NAME X Y                 put the object at (X, Y), where the 2D physics would have moved it\n" +
		"  wait SECONDS                 run that much game time (60 frames a second)\n" +
		"  skipad                       the viewer closes the next ad early\n" +
		"  novideos / nomoreapps        the ad networks have no video / no More Apps page to show (again: they have)\n" +
		"  show                         print the screen again\n" +
		"  help                         this list\n" +
		"  quit                         leave\n";

	// frames run after a command: a tap that loads a scene shows the new scene
	const int FramesAfterCommand = 2;

	readonly StringBuilder output = new StringBuilder ();
	readonly bool verbose;
	/// <summary>
	/// how many entries of Host.ClipsPlayed are already printed; Sounds prints only the ones after
	/// them
	/// </summary>
	int heard;

	public bool Quitting { get; private set; }

	public Player (string prefsPath, bool verbose = false)
	{
		this.verbose = verbose;
		Host.ClearScenes ();
		Scenes.RegisterAll ();
		// the handler is set before Boot, so messages logged while booting land in the buffer and
		// print with the first screen
		Host.LogHandler = Log;
		Host.Boot (Scenes.BootScene, prefsPath);
		Host.RunFrames (FramesAfterCommand);
	}

	void Log (string level, string message)
	{
		// errors and every level other than "log" always print; plain "log" lines print only with
		// --verbose
		if (level == "error") {
			output.Append ("error: ").Append (message).Append ('\n');
		} else if (level != "log" || verbose) {
			output.Append (level).Append (": ").Append (message).Append ('\n');
		}
	}

	// runs one typed command and returns what it prints
	public string Run (string line)
	{
		// a null separator splits on any whitespace, and runs of it give no empty words; a blank
		// line or one starting with # runs nothing and returns only what is already buffered
		string[] words = (line ?? string.Empty).Split ((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words [0].StartsWith ("#")) {
			return Flush ();
		}
		// after quit nothing else runs, not even help
		if (Quitting) {
			return "the game has ended\n";
		}
		string command = words [0].ToLowerInvariant ();
		string[] args = words.Skip (1).ToArray ();
		// the arguments joined again with single spaces, so a name may hold spaces, but several
		// spaces in a row become one
		string rest = string.Join (" ", args);
		string problem = null;
		int frames = FramesAfterCommand;
		switch (command) {
		case "help":
			output.Append (Help);
			return Flush ();
		case "quit":
			Quitting = true;
			return Flush ();
		case "show":
			// show runs no frames; it only prints the screen again
			frames = 0;
			break;
		case "tap":
			problem = Tap (rest);
			break;
		case "key":
			if (args.Length != 1) {
				problem = "say which key: key escape, key q, key 1, ...";
			} else {
				Host.PressKey (args [0]);
			}
			break;
		case "touch":
			problem = Touch (rest);
			break;
		case "hit":
		case "leave":
			problem = Contact (args, command == "hit");
			break;
		case "put":
			problem = Put (args);
			break;
		case "wait":
			float seconds;
			// only a positive number in invariant culture counts (2.5, not 2,5); RunSeconds runs
			// the frames itself, so none run afterwards
			if (args.Length != 1 || !float.TryParse (args [0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds <= 0) {
				problem = "say how long: wait 2.5";
			} else {
				Host.RunSeconds (seconds);
				frames = 0;
			}
			break;
		case "novideos":
			// each use flips the setting, so a second use undoes the first
			Host.NoVideosToShow = !Host.NoVideosToShow;
			output.Append (Host.NoVideosToShow ? "the ad networks have no video to show\n" : "the ad networks have videos again\n");
			frames = 0;
			break;
		case "nomoreapps":
			Host.NoMoreAppsToShow = !Host.NoMoreAppsToShow;
			output.Append (Host.NoMoreAppsToShow ? "the ad network has no More Apps page to show\n" : "the ad network has its More Apps page again\n");
			frames = 0;
			break;
		case "skipad":
			Host.ViewerClosesNextAdEarly = true;
			output.Append ("the viewer will close the next ad early\n");
			frames = 0;
			break;
		default:
			problem = "unknown command '" + words [0] + "' (type help)";
			break;
		}
		// a problem means no frames run and no screen prints
		if (problem != null) {
			output.Append (problem).Append ('\n');
			return Flush ();
		}
		Host.RunFrames (frames);
		// checked after the frames, because a tap or key may be what makes the game quit; the
		// screen is then left out
		if (Host.QuitRequested) {
			Quitting = true;
			output.Append ("== the game quit\n");
			return Flush ();
		}
		output.Append (Screen ());
		output.Append (Sounds ());
		return Flush ();
	}

	string Flush ()
	{
		string text = output.ToString ();
		output.Clear ();
		return text;
	}

	// the scene's name, its active texts (name, or path where names repeat: text) and its active buttons
	public static string Screen ()
	{
		StringBuilder screen = new StringBuilder ("== scene " + Host.CurrentScene + "\n");
		List<GameObject> shown = Host.Objects.Where (go => go.activeInHierarchy).ToList ();
		// a text only shows when its component is enabled and its text is not empty
		List<GameObject> texts = shown.Where (go => Running (go.GetComponent<Text> ()) && go.GetComponent<Text> ().text != string.Empty).ToList ();
		foreach (GameObject go in texts) {
			screen.Append (ShortName (go, texts)).Append (": ").Append (go.GetComponent<Text> ().text.Replace ("\n", " / ")).Append ('\n');
		}
		List<GameObject> images = shown.Where (go => Running (go.GetComponent<Image> ())).ToList ();
		if (images.Count > 0) {
			screen.Append ("images: ").Append (string.Join (", ", images.Select (go => ShortName (go, images)))).Append ('\n');
		}
		List<GameObject> buttons = shown.Where (go => Running (go.GetComponent<Button> ())).ToList ();
		screen.Append ("buttons: ").Append (string.Join (", ", buttons.Select (go => ShortName (go, buttons)))).Append ('\n');
		return screen.ToString ();
	}

	// the sounds played since the last command, and the music and loops that go on (with their volume)
	string Sounds ()
	{
		// each clip prints once: the ones past heard, then heard moves to the end
		string played = string.Join (", ", Host.ClipsPlayed.Skip (heard));
		heard = Host.ClipsPlayed.Count;
		// only looping sources with a clip count as playing; the volume shows only below 1, with
		// at most two decimals (0.5 gives "Name 0.5")
		string playing = string.Join (", ", UnityEngine.Object.FindObjectsOfType<AudioSource> ().Where (a => a.isPlaying && a.loop && a.clip != null).Select (a => a.clip.name + (a.volume < 1 ? " " + a.volume.ToString ("0.##", CultureInfo.InvariantCulture) : "")));
		return (played == string.Empty ? "" : "sounds: " + played + "\n") + (playing == string.Empty ? "" : "playing: " + playing + "\n");
	}

	static bool Running (Behaviour b)
	{
		return b != null && b.enabled;
	}

	static string ShortName (GameObject go, List<GameObject> among)
	{
		// the full path only when another object in the same list has the same name: two Back
		// buttons under Menu and Pause show as Menu/Back and Pause/Back
		return among.Count (other => other.name == go.name) > 1 ? PathOf (go) : go.name;
	}

	static string PathOf (GameObject go)
	{
		return go.transform.parent == null ? go.name : PathOf (go.transform.parent.gameObject) + "/" + go.name;
	}

	// the active object that a name, a path's end (A/B) or either with #N (the Nth of several) names
	static string Find (string query, string what, Func<GameObject, bool> fits, out GameObject found)
	{
		found = null;
		if (query == string.Empty) {
			return "say which " + what;
		}
		int pick = 0;
		// hash > 0 keeps a name that starts with # whole, and a # followed by no number stays part
		// of the name; "Play#2" gives Play and pick 2
		int hash = query.LastIndexOf ('#');
		if (hash > 0 && int.TryParse (query.Substring (hash + 1), out pick)) {
			query = query.Substring (0, hash);
		}
		// a match is the whole name or a path ending just after a "/", so "B" matches A/B but not
		// AB
		List<GameObject> matches = Host.Objects.Where (go => go.activeInHierarchy && fits (go) && (go.name == query || PathOf (go).EndsWith ("/" + query))).ToList ();
		if (matches.Count == 0) {
			return "no " + what + " '" + query + "' here";
		}
		// #0 means no number was given; a negative pick or one past the count is refused
		if (pick > matches.Count || pick < 0) {
			return "there are only " + matches.Count + " of '" + query + "'";
		}
		// without #N, several matches are an error that lists their distinct paths
		if (pick == 0 && matches.Count > 1) {
			return "'" + query + "' is ambiguous: " + string.Join (", ", matches.Select (PathOf).Distinct ()) + " (say a path, or " + query + "#1 to #" + matches.Count + ")";
		}
		// pick counts from 1; Math.Max turns the 0 of "no number" into the single match
		found = matches [Math.Max (pick, 1) - 1];
		return null;
	}

	static string Tap (string name)
	{
		GameObject button;
		string problem = Find (name, "active button", go => Running (go.GetComponent<Button> ()), out button);
		if (problem == null) {
			Host.Tap (button);
		}
		return problem;
	}

	static string Touch (string name)
	{
		GameObject target;
		string problem = Find (name, "active object", go => true, out target);
		if (problem != null) {
			return problem;
		}
		Camera camera = Camera.main;
		if (camera == null) {
			return "no camera in this scene";
		}
		// the finger rests there for the frames that the command runs, as a tap does
		Host.Touch (Host.ScreenPointOf (target.transform.position, camera), FramesAfterCommand);
		return null;
	}

	// hit/leave NAME [with OTHER] [VX VY]
	static string Contact (string[] args, bool begin)
	{
		List<string> words = args.ToList ();
		Vector2 velocity = Vector2.zero;
		float vx, vy;
		// the last two words are a velocity only if there are at least three words and both parse,
		// so "hit Box" alone keeps Box as the name
		if (words.Count >= 3 && Number (words [words.Count - 2], out vx) && Number (words [words.Count - 1], out vy)) {
			velocity = new Vector2 (vx, vy);
			words.RemoveRange (words.Count - 2, 2);
		}
		int with = words.IndexOf ("with");
		string name = string.Join (" ", with < 0 ? words : words.Take (with));
		// without "with" the other object is TheMan
		string otherName = with < 0 ? "TheMan" : string.Join (" ", words.Skip (with + 1));
		GameObject target, other;
		string problem = Find (name, "active object", go => true, out target);
		// both names are looked up, and the first name's problem is reported before the other's
		string otherProblem = Find (otherName, "active object", go => true, out other);
		if (problem != null || otherProblem != null) {
			return problem ?? otherProblem;
		}
		if (!Host.Contact (other, target, begin, velocity)) {
			return "no contact: " + other.name + " or " + target.name + " has no enabled 2D collider";
		}
		return null;
	}

	static string Put (string[] args)
	{
		float x, y;
		if (args.Length < 3 || !Number (args [args.Length - 2], out x) || !Number (args [args.Length - 1], out y)) {
			return "say where: put NAME X Y";
		}
		GameObject target;
		string problem = Find (string.Join (" ", args.Take (args.Length - 2)), "active object", go => true, out target);
		if (problem == null) {
			// only x and y change; z stays as it was
			target.transform.position = new Vector3 (x, y, target.transform.position.z);
		}
		return problem;
	}

	static bool Number (string word, out float value)
	{
		return float.TryParse (word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}
}

public static class Program
{
	public static int Main (string[] args)
	{
		string prefs = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), ".gravitybender", "playerprefs.json");
		bool verbose = false;
		for (int i = 0; i < args.Length; i++) {
			// --prefs with nothing after it falls through to the usage message
			if (args [i] == "--prefs" && i + 1 < args.Length) {
				prefs = args [++i];
			} else if (args [i] == "--verbose") {
				verbose = true;
			} else {
				Console.Error.WriteLine ("usage: dotnet run --project example -- [--prefs FILE] [--verbose]\n" +
					"(PlayerPrefs are kept in ~/.gravitybender/playerprefs.json unless --prefs names another file)");
				return 2;
			}
		}

		Player player = new Player (prefs, verbose);
		// with redirected input there is no banner and no prompt; each line is echoed after "> "
		// instead, so the output reads like a typed session
		bool typed = !Console.IsInputRedirected;
		if (typed) {
			Console.WriteLine ("Gravity Bender on placeholder scenes (type help for the commands)");
		}
		// the first screen runs no frames beyond the ones the constructor ran
		Console.Write (player.Run ("show"));
		while (!player.Quitting) {
			if (typed) {
				Console.Write ("> ");
			}
			string line = Console.ReadLine ();
			// the end of the input ends the loop just as quit does
			if (line == null) {
				break;
			}
			if (!typed) {
				Console.WriteLine ("> " + line);
			}
			Console.Write (player.Run (line));
		}
		return 0;
	}
}
