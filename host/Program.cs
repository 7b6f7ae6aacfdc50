/*
 * Drives the game from text. Main points the save folder at CARDGAME_DATA when it is set, builds
 * the scene through Commands.Start, then passes each line read from standard input to Commands.Run
 * and writes what Run returns. Run captures everything written to the console during a command and
 * acts on a control only after Target has checked that the control can be reached. It then
 * advances the player loop frame by frame for the command's time, noting the faces of rolling
 * dice. Show walks the shown objects from each scene root, and PathOf writes paths in the same
 * form that Find reads back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// A player's commands: each runs, then the player loop runs on; `show` prints what the player sees.
public static class Commands
{
	/// <summary>
	/// Game time that each acting command lets the player loop run afterwards; show, quit, blank
	/// and comment lines run none, and wait sets its own.
	/// </summary>
	public static float secondsPerCommand = 1f;
	/// <summary>
	/// Root objects returned by the scene builder; Find and Shown search these along with objects
	/// found by name or type.
	/// </summary>
	public static List<GameObject> roots = new List<GameObject>();
	/// <summary>
	/// Set by the quit command or when the game asks to quit; Main stops reading input once it is
	/// true.
	/// </summary>
	public static bool quit;
	// The faces the dice showed since the player's last action.
	static readonly SortedDictionary<int, int> seen = new SortedDictionary<int, int>();

	// Builds the scene and runs its first frames.
	public static void Start()
	{
		// Both flags are cleared so that a leftover quit request does not end the input loop
		// before the first command.
		quit = Application.quitRequested = false;
		seen.Clear();
		roots = SceneBuilder.Build();
		// Only this one frame runs here; every later frame advances inside Run.
		PlayerLoop.RunFrame();
	}

	/// <summary>
	/// Runs one command line and returns all text written while it ran: the command's own output,
	/// anything the game prints to the console, and an "error: ..." line if it threw. Console.Out
	/// is restored in finally even when the command fails.
	/// </summary>
	public static string Run(string line)
	{
		var output = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(output);
		// Splits at the first space only, so the argument keeps its inner spaces; e.g. "slide
		// Options/Volume 0.5" gives the command "slide" and the argument "Options/Volume 0.5".
		string[] words = line.Trim().Split(' ', 2);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		try
		{
			float seconds = secondsPerCommand;
			// A first word starting with # makes the line a comment, which, like a blank line,
			// does nothing and lets no time pass.
			switch (words[0].StartsWith("#") ? "" : words[0])
			{
				case "": seconds = 0f; break;
				case "show": Show(output); seconds = 0f; break;
				case "wait": seconds = float.Parse(arg, CultureInfo.InvariantCulture); break;
				case "quit": quit = true; seconds = 0f; break;
				// Target throws an ArgumentException, printed as an error line, when the object is
				// missing, lacks the component, or is inactive, hidden, disabled or covered.
				case "click": Target<UIButton>(arg, b => b.isEnabled, "disabled").Click(); break;
				case "toggle": Target<UIToggle>(arg, t => t.enabled, "disabled").Click(); break;
				case "slide":
					// The value is the text after the last space and the path is everything before
					// it; with no space, cut is -1, the path becomes empty and the whole argument
					// is parsed as the value.
					int cut = arg.LastIndexOf(' ');
					Target<UISlider>(arg.Substring(0, Math.Max(cut, 0)), s => s.enabled, "disabled").value = float.Parse(arg.Substring(cut + 1), CultureInfo.InvariantCulture);
					break;
				case "pick":
					// Both paths and item names may contain spaces, so each space is tried from
					// the left until the text before it names an existing object; if no space
					// qualifies, the whole argument is the path and the item is empty.
					for (cut = arg.IndexOf(' '); cut > 0 && Find(arg.Substring(0, cut)) == null; cut = arg.IndexOf(' ', cut + 1)) { }
					string path = cut > 0 ? arg.Substring(0, cut) : arg, item = cut > 0 ? arg.Substring(cut + 1) : "";
					UIPopupList list = Target<UIPopupList>(path, l => l.enabled, "disabled");
					// The item must match an entry exactly; the error lists the choices separated
					// by |.
					if (!list.items.Contains(item))
						throw new ArgumentException("no item '" + item + "' in " + path + " (" + string.Join("|", list.items) + ")");
					list.value = item;
					break;
				case "tap":
					Collider collider = Target<Collider>(arg, c => c.enabled, "disabled");
					// The collider is handed to Physics as the pointer target before the mouse
					// click at its position.
					Physics.pointerTarget = collider;
					Input.ClickMouse(collider.transform.position);
					break;
				// A single digit maps to the number row, e.g. "3" gives Alpha0 + 3, which is
				// Alpha3; any other text is parsed as a KeyCode name ignoring case, e.g. "escape".
				case "key": Input.TapKey(arg.Length == 1 && char.IsDigit(arg[0]) ? KeyCode.Alpha0 + (arg[0] - '0') : (KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
				default: throw new ArgumentException("unknown command '" + words[0] + "' (show, click, toggle, slide, pick, tap, key, wait, quit)");
			}
			// Every command that lets time pass, except wait, starts a new action, so dice faces
			// seen earlier are dropped; wait keeps them so that a roll spanning several waits is
			// still reported.
			if (seconds > 0f && words[0] != "wait")
				seen.Clear();
			// Frames run until the command's time is used up. The 1e-5 margin absorbs float
			// rounding: with a frame time of 0.1, ten steps may leave t just under 1, and the
			// margin stops an eleventh frame.
			for (float t = 0f; t < seconds - 1e-5f; t += PlayerLoop.frameTime)
			{
				PlayerLoop.RunFrame();
				Dice[] dice = CDiceManager.instance.diceRoller.dice;
				// Each active die that is still animating has its current face stored by its
				// index, so the face kept is the last one shown while rolling.
				for (int i = 0; i < dice.Length; i++)
					if (dice[i].gameObject.activeInHierarchy && dice[i].animation.isPlaying)
						seen[i] = Face(dice[i]);
			}
		}
		catch (Exception e)
		{
			// Argument and format errors, such as those raised by Target or float.Parse, print
			// only their message; any other exception prints in full with its stack trace.
			output.WriteLine("error: " + (e is ArgumentException || e is FormatException ? e.Message : e.ToString()));
		}
		finally
		{
			Console.SetOut(stdout);
		}
		// A quit that the game requested during the frames also ends the input loop.
		quit |= Application.quitRequested;
		return output.ToString();
	}

	// The object at a path from a root (a/b/c; "name#2": the second of several active siblings so named), active or not.
	public static GameObject Find(string path)
	{
		// Leading and trailing slashes are ignored. The first part is matched among the known
		// roots plus whatever GameObject.Find returns for it, keeping only parentless objects;
		// each later part is matched among the children of the previous match.
		string[] parts = path.Trim('/').Split('/');
		var tops = roots.Concat(new[] { GameObject.Find(parts[0]) }).Where(r => r != null && r.transform.parent == null).Select(r => r.transform);
		IEnumerable<Transform> level = tops.Distinct();
		Transform found = null;
		foreach (string part in parts)
		{
			string[] p = part.Split('#');
			// The index is 1-based and defaults to 1; text after # that is not a number also
			// counts as 1.
			int index = p.Length > 1 && int.TryParse(p[1], out int i) ? i : 1;
			var named = level.Where(t => t.name == p[0]).ToList();
			// If any sibling with the name is active, only the active ones are counted; otherwise
			// all are. So "a#2" among active a, inactive a, active a picks the third child, and an
			// inactive object is reachable only when none of its namesakes is active.
			found = (named.Any(t => t.gameObject.activeSelf) ? named.Where(t => t.gameObject.activeSelf) : named).Skip(index - 1).FirstOrDefault();
			if (found == null)
				return null;
			level = found.Cast<Transform>();
		}
		return found.gameObject;
	}

	/// <summary>
	/// Checks run in a fixed order so the error names the first reason the control cannot be used:
	/// missing, no component, inactive, hidden, failing the given test, then covered by a panel on
	/// top.
	/// </summary>
	static T Target<T>(string path, Func<T, bool> usable, string why) where T : Component
	{
		GameObject go = Find(path);
		if (go == null)
			throw new ArgumentException("no object " + path);
		T c = go.GetComponent<T>();
		if (c == null)
			throw new ArgumentException(path + " has no " + typeof(T).Name);
		if (!go.activeInHierarchy)
			throw new ArgumentException(path + " is inactive");
		if (!Visible(go))
			throw new ArgumentException(path + " is hidden");
		if (!usable(c))
			throw new ArgumentException(path + " is " + why);
		if (Covered(go, Uncovered()))
			throw new ArgumentException(path + " is covered");
		return c;
	}

	// The main menu's overlays open beside it, not over it.
	static readonly string[] besideMenu = { "Sub_Play", "Sub_Load", "Sub_Settings", "Sub_Extra", "Sub_Credits", "Sub_Social", "Sub_Cinematics" };

	// What the panels on top leave uncovered: a playing comic, else a shown tutorial popup, else the overlay opened last and those
	// opened after the one it covers; null when nothing covers the screen.
	static List<GameObject> Uncovered()
	{
		if (MotionComicManager.instance != null && MotionComicManager.instance.IsComicPlaying)
			return new List<GameObject> { MotionComicManager.instance.gameObject };
		// UIManager keeps its open overlays in a private list, read here by reflection; only those
		// still active count, in the order they were last shown.
		var open = ((List<GameScreen>)typeof(UIManager).GetField("activeOverlays", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UIManager.instance))
			.Where(o => o.gameObject.activeInHierarchy).ToList();
		GameScreen tutorial = open.Find(o => o is TutorialPopupOverlay);
		if (tutorial != null)
			return new List<GameObject> { tutorial.gameObject };
		bool menu = UIManager.instance.GetCurrentScreen() is MainMenuScreen;
		// On the main menu, the side overlays are passed over when choosing the top; elsewhere the
		// top is simply the last open overlay. E.g. on the main menu with open [X, Sub_Play], top
		// is 0 and both stay uncovered. With no qualifying overlay the result is null.
		int top = open.FindLastIndex(o => !menu || !besideMenu.Contains(o.name));
		return top < 0 ? null : open.Skip(top).Select(o => o.gameObject).ToList();
	}

	/// <summary>
	/// An object is uncovered when it or any of its ancestors is in the list; a null list means
	/// nothing is covered.
	/// </summary>
	static bool Covered(GameObject go, List<GameObject> uncovered)
	{
		if (uncovered == null)
			return false;
		for (Transform t = go.transform; t != null; t = t.parent)
			if (uncovered.Contains(t.gameObject))
				return false;
		return true;
	}

	/// <summary>
	/// Builds the path from the root down, adding #n only when more than one active sibling shares
	/// the name, counted among those active siblings as Find counts them.
	/// </summary>
	public static string PathOf(GameObject go)
	{
		Transform parent = go.transform.parent;
		if (parent == null)
			return go.name;
		var same = parent.Cast<Transform>().Where(t => t.name == go.name && t.gameObject.activeSelf).ToList();
		return PathOf(parent.gameObject) + "/" + go.name + (same.Count > 1 ? "#" + (same.IndexOf(go.transform) + 1) : "");
	}

	// Shown: active, and no panel above it disabled or faded out.
	static bool Visible(GameObject go)
	{
		if (!go.activeInHierarchy)
			return false;
		// Any UIPanel on the object or an ancestor that is disabled or at zero alpha hides
		// everything below it.
		for (Transform t = go.transform; t != null; t = t.parent)
			foreach (UIPanel p in t.GetComponents<UIPanel>())
				if (!p.enabled || p.alpha <= 0f)
					return false;
		return true;
	}

	/// <summary>
	/// Gathers roots from the known roots and from the root of every Transform found, visiting each
	/// root once, and walks each tree depth first.
	/// </summary>
	static IEnumerable<GameObject> Shown()
	{
		var done = new HashSet<GameObject>();
		foreach (GameObject r in roots.Concat(UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root.gameObject)))
			if (r != null && r.transform.parent == null && done.Add(r))
				foreach (GameObject go in Tree(r))
					yield return go;
	}

	static IEnumerable<GameObject> Tree(GameObject go)
	{
		// Returning here prunes the whole subtree, so no child of a hidden or unseen object is
		// ever listed.
		if (!Visible(go) || Unseen(go))
			yield break;
		yield return go;
		foreach (Transform child in go.transform)
			foreach (GameObject g in Tree(child.gameObject))
				yield return g;
	}

	// The world (card, deck, dice) is seen through its camera, behind the menu's background.
	static bool Unseen(GameObject go)
	{
		InterfaceManager im = InterfaceManager.instance;
		// Each world object is unseen while its camera is inactive or the menu background is
		// showing.
		foreach (var (world, camera) in new[] { (im.cardObject.gameObject, im.cameraCard), (im.deckObject.gameObject, im.cameraDeck), (CDiceManager.instance.diceRoller.gameObject, im.cameraDice) })
			if (go == world && (!camera.gameObject.activeInHierarchy || UIManager.instance.menuBackground.activeInHierarchy))
				return true;
		// Any other object may still be a card face turned away.
		return FacingAway(go);
	}

	// A card shows its back until flipped, then its front; its progress figures show on both.
	static bool FacingAway(GameObject go)
	{
		// Only direct children of a CardObject are card faces; children whose names end in Label
		// show on both sides.
		CardObject card = go.transform.parent != null ? go.transform.parent.GetComponent<CardObject>() : null;
		if (card == null || go.name.EndsWith("Label"))
			return false;
		// The card's state field is private, so it is read by reflection.
		bool flipped = (ECardState)typeof(CardObject).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(card) == ECardState.Flipped;
		// E.g. on an unflipped card, a "back..." child gives true == false, which is false, so it
		// shows; a front child gives false == false, which is true, so it is hidden.
		return go.name.StartsWith("back") == flipped;
	}

	/// <summary>
	/// Prints, in order, the current screen, the active overlays, the non-empty labels of shown
	/// objects with line breaks turned into " | ", and each uncovered control's command with its
	/// state, then comic, music, HUD message and dice lines when each applies.
	/// </summary>
	public static void Show(TextWriter o)
	{
		GameScreen current = UIManager.instance.GetCurrentScreen();
		o.WriteLine("screen: " + (current != null ? current.name : "none"));
		o.WriteLine("overlays: " + string.Join(", ", UIManager.instance.overlays.Where(s => s.gameObject.activeInHierarchy).Select(s => s.name)));
		var shown = Shown().ToList();
		o.WriteLine("texts:");
		foreach (GameObject go in shown)
		{
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.enabled && label.alpha > 0f && label.text.Trim() != "")
				o.WriteLine("  " + PathOf(go) + ": " + label.text.Replace("\r", "").Replace("\n", " | "));
		}
		o.WriteLine("controls:");
		List<GameObject> uncovered = Uncovered();
		// Labels are listed even under a covering panel, but controls only when uncovered,
		// matching the check Target makes.
		foreach (GameObject go in shown.Where(g => !Covered(g, uncovered)))
		{
			string path = PathOf(go);
			if (go.GetComponent<UIButton>() is UIButton b && b.isEnabled)
				o.WriteLine("  click " + path);
			if (go.GetComponent<UIToggle>() is UIToggle t && t.enabled)
				o.WriteLine("  toggle " + path + " (" + (t.value ? "on" : "off") + ")");
			if (go.GetComponent<UISlider>() is UISlider s && s.enabled)
				o.WriteLine("  slide " + path + " (" + s.value.ToString("0.##", CultureInfo.InvariantCulture) + ")");
			if (go.GetComponent<UIPopupList>() is UIPopupList l && l.enabled)
				o.WriteLine("  pick " + path + " (" + l.value + " of " + string.Join("|", l.items) + ")");
			if (go.GetComponent<Collider>() is Collider c && c.enabled)
				o.WriteLine("  tap " + path);
		}
		if (MotionComicManager.instance != null && MotionComicManager.instance.IsComicPlaying)
			o.WriteLine("comic: " + MotionComicManager.instance.comics[MotionComicManager.instance.currentComicID].name);
		if (!string.IsNullOrEmpty(SoundManager.instance.currentMusic))
			o.WriteLine("music: " + SoundManager.instance.currentMusic);
		HudScreen hud = (HudScreen)UIManager.instance.GetScreen("HudScreen");
		if (hud.gameObject.activeInHierarchy && hud.messageLabel.gameObject.activeInHierarchy && hud.messageLabel.text != "")
			o.WriteLine("message: " + hud.messageLabel.text.Replace("\r", "").Replace("\n", " | "));
		// The first half of the dice belong to the player and the rest to the enemy, as
		// CDiceManager.ShowRoll places them; e.g. with 6 dice, indices 0 to 2 are "you" and 3 to 5
		// "enemy".
		int half = CDiceManager.instance.diceRoller.dice.Length / 2;
		var rolls = new[] { ("you", seen.Where(d => d.Key < half)), ("enemy", seen.Where(d => d.Key >= half)) }.Where(r => r.Item2.Any());
		// Faces appear in die order because seen is sorted by index; nothing is printed while the
		// dice world is unseen.
		if (rolls.Any() && !Unseen(CDiceManager.instance.diceRoller.gameObject))
			o.WriteLine("dice: " + string.Join(", ", rolls.Select(r => r.Item1 + " " + string.Join(" ", r.Item2.Select(d => d.Value)))));
	}

	// The face a die shows, read from how Dice.StartRoll turned it.
	static int Face(Dice d)
	{
		// The die's rotated forward axis is compared with the six axes, and the face is the
		// matching position plus one, e.g. pointing up gives 2; a tilted die matches none and
		// yields 0.
		Vector3 f = d.diceObject.transform.rotation * Vector3.forward;
		Vector3[] faces = { Vector3.right, Vector3.up, Vector3.back, Vector3.forward, Vector3.down, Vector3.left };
		return Array.FindIndex(faces, v => Vector3.Distance(v, f) < 0.01f) + 1;
	}
}

public static class Program
{
	public static void Main()
	{
		// When CARDGAME_DATA is set, settings are read from and written under that folder instead
		// of the default data path.
		string data = Environment.GetEnvironmentVariable("CARDGAME_DATA");
		if (!string.IsNullOrEmpty(data))
			Application.persistentDataPath = Path.GetFullPath(data);
		// Relative paths then resolve from the program's own folder, wherever it was started from.
		Directory.SetCurrentDirectory(AppContext.BaseDirectory);
		Commands.Start();
		// Stops at the end of input or once a command or the game has asked to quit.
		for (string line; !Commands.quit && (line = Console.ReadLine()) != null; )
			Console.Write(Commands.Run(line));
	}
}
