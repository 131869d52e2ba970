// The engine player's part, which Unity plays in the real game: it builds the scene the scripts look
// up, runs the frames on the stand-in clock, passes typed input on and prints what the screen shows.
// Arguments: "android" for the Android player (touch, Google Play Games on), "WxH" or "WxH@DPI" for the
// screen. Input, one command a line: tap WHO, key up|down|left|right|escape, swipe up|down|left|right [PIXELS],
// wait SECONDS, pause, show, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class Player
{
	/// <summary>
	/// Seconds per frame handed to Host.Frame; tap, key, swipe, wait and pause all step the game by
	/// this amount.
	/// </summary>
	public const float frame = 1f / 60;

	// One object a line, indented by depth: name, then "-" inactive, "#Tag", "@x,y" local position,
	// "S:sprite", "L:text", "T" texture, "+Component", "=who" a button (a collider at a spot of its own).
	const string scene = @"
Camera #MainCamera +Camera +MenuManager +ScoreManager +SoundManager +SettingManager +FacebookManager
UIRoot +UIRoot
 MainBackground
  CenterBackground
   MainBackground S:bg_main
  Loading -
   Icon S:icon_loading
  Loaded - S:icon_loaded
 HomePanel
  HomeSetting
   SoundButton S:icon_sound_on =sound
   MusicButton S:icon_music_on =music
  GameService
   LeaderBoard S:btn_leaderboard #LeaderBoard =leader_board
   Achievement S:btn_achievement #LeaderBoard =achivement
  Social
   Connect S:btn_facebook =fb_connect
  Play S:btn_play =play
  Continue =continue
   Background S
   Label L:Continue
  HowTo S:btn_howto =howto
 HowToPlayPanel -
  TopTitle L:How_to_play
  TopLeftButton S:btn_back =back_home
  BottomBackground S:bg_bottom
  CenterScrollView
   ScrollView +UIPanel
    Slide L:Swipe_to_move_the_tiles #HowToPlayDescription
    Merge L:1+1,_1+2,_2+3..._merge #HowToPlayDescription
 GamePanel - #GamePanel
  GameHeader @0,480
   Time L
   Score L
   Move L
   ScorePlus - L
   PauseButton S:btn_pause =pause
  GameBoard
   Notification - S
   BoardTiles
  AdBackground S:bg_ad
  admob +AdMobPlugin
  screenshot - S:bg_screenshot
 LevelDialogPanel -
  DialogBackground S:bg_dialog
  HighScore
   Background S:bg_highscore
   NotLogged
    Connect S:btn_facebook =fb_connect
   Logged
    Invite S:btn_invite =invite
    Grid
{0}
  Setting
   SoundButton S:icon_sound_on =sound
   MusicButton S:icon_music_on =music
  LevelStatusPanel
   LevelWinPanel - @0,350
    ConfirmPanel
     Yes S:btn_yes =win_yes
     No S:btn_no =win_no
    FinishPanel
     Home S:btn_home =home
     PlayAgain S:btn_play_again =play_again
    BestScore L
    Score L
    Share S:btn_share =fb_share
   LevelPausePanel - @0,200
    Resume S:btn_resume =resume
    Restart S:btn_restart =restart_level
    Quit S:btn_quit =quit_level
   LevelLosePanel - @0,350
    BestScore L
    Score L
    Restart S:btn_restart =lose_restart_level
    Quit S:btn_quit =lose_quit_level
    Share S:btn_share =fb_share
  Wifi
   Loading -
    Icon S:icon_loading
   Loaded - S:icon_loaded
 ConfirmPanel -
  ExitDialogBackground S:bg_dialog
  Yes S:btn_yes =exit_yes
  No S:btn_no =exit_no
Prefabs -
 GameManager #GameManager +GameManager +SpriteAnimationCollection
 Tile +GameTile
  Background S
  Number L
";

	/// <summary>
	/// Top-level objects of the built tree, in scene order; Find resolves a path's first name here
	/// and Shown walks them in this order.
	/// </summary>
	public List<GameObject> roots = new List<GameObject> ();
	/// <summary>
	/// Count of buttons built so far; each button's x position is 3000 times its count, so the
	/// first sits at 3000 and the second at 6000.
	/// </summary>
	int buttons;

	public static void Main (string[] args)
	{
		Player player = new Player (args);
		string line;
		// Application.quit is checked before ReadLine, so no further line is read once a quit has
		// happened; the loop also ends when input runs out.
		while (!Application.quit && (line = Console.ReadLine ()) != null) {
			// As in Unity, a script's exception is reported and the game goes on.
			try {
				player.Command (line);
			} catch (Exception e) {
				Console.WriteLine (e);
			}
		}
		// Input that ends without a quit command still quits here.
		if (!Application.quit) Application.Quit ();
	}

	/// <summary>
	/// With no arguments the screen is 640x960 at 326 DPI on the Linux player.
	/// </summary>
	public Player (params string[] args)
	{
		Host.Reset ();
		Application.platform = RuntimePlatform.LinuxPlayer;
		Screen.width = 640;
		Screen.height = 960;
		Screen.dpi = 326;
		foreach (string arg in args) {
			if (arg == "android") Application.platform = RuntimePlatform.AndroidPlayer;
			// "720x1280@320" splits into width 720, height 1280 and DPI 320, while "android" has
			// neither separator, gives one part and is skipped by the length check.
			string[] size = arg.Split ('x', '@');
			if (size.Length < 2) continue;
			Screen.width = int.Parse (size [0]);
			Screen.height = int.Parse (size [1]);
			// The DPI is parsed with the invariant culture, so a dot decimal point works under any
			// locale.
			if (size.Length > 2) Screen.dpi = float.Parse (size [2], CultureInfo.InvariantCulture);
		}
		StringBuilder grid = new StringBuilder ();
		// Six score rows, k from 0 to 5, with a UserPage header before k 0 and k 3. This gives
		// UserPage1 holding score0 to score2 and UserPage2 holding score3 to score5. The leading
		// spaces put the pages at depth 5 under Grid and the inactive rows at depth 6.
		for (int k = 0; k < 6; k++) {
			if (k % 3 == 0) grid.Append ("     UserPage" + (k / 3 + 1) + "\n");
			grid.Append ("      score" + k + " -\n       Ranking L\n       Name L\n       Score L\n       Avatar T\n");
		}
		// The whole placeholder line, newline included, is replaced. The grid text ends in its own
		// newline, so the following "Setting" line stays on a line of its own.
		Build (scene.Replace ("{0}\n", grid.ToString ()));

		// The fields the scripts read are filled from the built tree. A path with a missing child
		// makes Find throw.
		MenuManager menu = Find ("Camera").GetComponent<MenuManager> ();
		menu.root = Find ("UIRoot");
		menu.homePanel = Find ("UIRoot/HomePanel");
		menu.levelDialogPanel = Find ("UIRoot/LevelDialogPanel");
		menu.gamePanel = Find ("UIRoot/GamePanel");
		menu.howToPlayPanel = Find ("UIRoot/HowToPlayPanel");
		menu.confirmPanel = Find ("UIRoot/ConfirmPanel");
		menu.mainBackground = Find ("UIRoot/MainBackground");
		menu.dialogBackground = Find ("UIRoot/LevelDialogPanel/DialogBackground");
		menu.exitDialogBackground = Find ("UIRoot/ConfirmPanel/ExitDialogBackground");
		menu.adBackground = Find ("UIRoot/GamePanel/AdBackground");
		menu.continueButton = Find ("UIRoot/HomePanel/Continue");
		menu.highScoreGrid = Find ("UIRoot/LevelDialogPanel/HighScore/Logged/Grid");
		// Prefabs is built inactive, so none of its objects ever appears in Show or can be tapped.
		menu.gameManagerPrefab = Find ("Prefabs/GameManager");
		menu.mainMaterial = new Material { name = "main_atlas" };
		Find ("Prefabs/GameManager").GetComponent<GameManager> ().tilePrefab = Find ("Prefabs/Tile");
		// Google Play Games scoring is on only when the "android" argument was given.
		Find ("Camera").GetComponent<ScoreManager> ().isEnableGPG = Application.platform == RuntimePlatform.AndroidPlayer;

		// Blank stand-ins for the game's sounds: 1 tap, 2 back, 3 win, 4 lose.
		SoundManager sound = Find ("Camera").GetComponent<SoundManager> ();
		sound.music = new AudioClip { name = "music" };
		// Five slots, so indexes 1 to 4 match SoundManager's numbering; slot 0 stays null.
		sound.sounds = new AudioClip[5];
		string[] names = { "", "tap", "back", "win", "lose" };
		for (int i = 1; i < 5; i++) sound.sounds [i] = new AudioClip { name = names [i] };

		// One frame runs before the first command is read.
		Host.Frame (frame);
	}

	void Build (string tree)
	{
		// path holds the chain of ancestors of the current line. It is cut to the line's depth
		// before the new object is added, so path[depth - 1] is the parent. For example, after
		// UIRoot (0), HomePanel (1) and HomeSetting (2), a line at depth 1 trims path to UIRoot
		// and hangs there.
		List<GameObject> path = new List<GameObject> ();
		foreach (string line in tree.Split ('\n')) {
			// The string's first and last lines are blank; they give an empty first token and are
			// skipped.
			string[] tokens = line.Trim ().Split (' ');
			if (tokens [0] == "") continue;
			int depth = line.Length - line.TrimStart ().Length;
			GameObject go = new GameObject (tokens [0]);
			path.RemoveRange (depth, path.Count - depth);
			if (depth == 0) roots.Add (go);
			else go.transform.parent = path [depth - 1].transform;
			path.Add (go);
			for (int i = 1; i < tokens.Length; i++) {
				string token = tokens [i];
				// The token after its two-character prefix, as in "S:bg_main". For a bare "S" it
				// is empty, and Math.Min keeps one-character tokens such as "-" from throwing.
				string value = token.Substring (Math.Min (2, token.Length));
				// Tokens are told apart by their first character. A "+" type is looked up in the
				// Game assembly, then in Stubs, then as UnityEngine in Stubs. Label underscores
				// become spaces, so "How_to_play" reads "How to play".
				if (token == "-") go.SetActive (false);
				else if (token [0] == '#') go.tag = token.Substring (1);
				else if (token [0] == '+') go.AddComponent (Type.GetType (token.Substring (1) + ", Game") ?? Type.GetType (token.Substring (1) + ", Stubs") ?? Type.GetType ("UnityEngine." + token.Substring (1) + ", Stubs"));
				else if (token [0] == 'S') go.AddComponent<UISprite> ().spriteName = value;
				else if (token [0] == 'L') go.AddComponent<UILabel> ().text = value.Replace ('_', ' ');
				else if (token == "T") go.AddComponent<UITexture> ();
				else if (token [0] == '@') {
					string[] xy = token.Substring (1).Split (',');
					go.transform.localPosition = new Vector3 (float.Parse (xy [0]), float.Parse (xy [1]));
				} else if (token [0] == '=') {
					// Every button has a spot far from the others, so that no tween brings two together.
					go.transform.localPosition = new Vector3 (3000 * ++buttons, 0);
					// A 100x100 collider around the button's own spot; Tap presses at the button's
					// world position, so the press lands on this collider.
					go.AddComponent<BoxCollider> ().size = new Vector3 (100, 100, 1);
					go.AddComponent<ButtonId> ().who = token.Substring (1);
				}
			}
		}
	}

	/// <summary>
	/// Each name after the first goes one level down with FindChild, so "Camera" alone returns the
	/// root itself.
	/// </summary>
	public GameObject Find (string path)
	{
		string[] names = path.Split ('/');
		GameObject found = roots.Find (r => r.name == names [0]);
		for (int i = 1; i < names.Length; i++) found = found.transform.FindChild (names [i]).gameObject;
		return found;
	}

	// The objects on screen (active in the hierarchy), by path.
	public List<KeyValuePair<string, GameObject>> Shown ()
	{
		List<KeyValuePair<string, GameObject>> shown = new List<KeyValuePair<string, GameObject>> ();
		foreach (GameObject root in roots) Collect (root, root.name, shown);
		return shown;
	}

	void Collect (GameObject go, string path, List<KeyValuePair<string, GameObject>> shown)
	{
		// An inactive object ends the walk for its whole subtree. The walk is depth-first in child
		// order, so parents are listed before their children.
		if (!go || !go.activeInHierarchy) return;
		shown.Add (new KeyValuePair<string, GameObject> (path, go));
		for (int i = 0; i < go.transform.childCount; i++) {
			GameObject child = go.transform.GetChild (i).gameObject;
			Collect (child, path + "/" + child.name, shown);
		}
	}

	// What the screen shows: labels in quotes, sprites in brackets, textures in angle brackets.
	public string Show ()
	{
		StringBuilder screen = new StringBuilder ();
		foreach (KeyValuePair<string, GameObject> item in Shown ()) {
			UILabel label = item.Value.GetComponent<UILabel> ();
			UISprite sprite = item.Value.GetComponent<UISprite> ();
			UITexture texture = item.Value.GetComponent<UITexture> ();
			if (label) screen.AppendLine (item.Key + " \"" + label.text + "\"");
			// The size is shown only when the width is positive, as in "[btn_play 120x40]".
			if (sprite) screen.AppendLine (item.Key + " [" + sprite.spriteName + (sprite.width > 0 ? " " + sprite.width + "x" + sprite.height : "") + "]");
			// A texture with nothing assigned shows as "<>".
			if (texture) screen.AppendLine (item.Key + " <" + (texture.mainTexture != null ? texture.mainTexture.name : "") + ">");
		}
		return screen.ToString ();
	}

	public void Command (string line)
	{
		string[] words = line.Trim ().Split (' ');
		switch (words [0]) {
		case "tap":
			Tap (words [1]);
			break;
		case "key":
			// "key up" parses "upArrow" case-insensitively into KeyCode.UpArrow. Escape is taken
			// apart because it has no Arrow form. One frame then lets the game see the key.
			Input.keysDown.Add (words [1] == "escape" ? KeyCode.Escape : (KeyCode)Enum.Parse (typeof(KeyCode), words [1] + "Arrow", true));
			Host.Frame (frame);
			break;
		case "swipe":
			Swipe (words [1], words.Length > 2 ? float.Parse (words [2], CultureInfo.InvariantCulture) : 100);
			break;
		case "wait":
			// The loop stops once less than half a frame remains. So "wait 1" runs 60 frames,
			// which absorbs float drift, and "wait 0.005" runs none.
			for (float t = float.Parse (words [1], CultureInfo.InvariantCulture); t > frame / 2; t -= frame) Host.Frame (frame);
			break;
		case "pause":
			// The app goes to the background for a frame, then comes back.
			Host.Send ("OnApplicationFocus", false);
			Host.Send ("OnApplicationPause", true);
			Host.Frame (frame);
			Host.Send ("OnApplicationPause", false);
			Host.Send ("OnApplicationFocus", true);
			Host.Frame (frame);
			break;
		case "show":
			Console.Write (Show ());
			break;
		case "quit":
			Application.Quit ();
			break;
		case "":
			break;
		default:
			Console.WriteLine ("unknown command: " + line);
			break;
		}
	}

	void Tap (string who)
	{
		// Only buttons active in the hierarchy are searched, so a button under a hidden panel
		// cannot be pressed. The first match gets one frame with the mouse down at its position.
		foreach (KeyValuePair<string, GameObject> item in Shown ()) {
			ButtonId button = item.Value.GetComponent<ButtonId> ();
			if (!button || button.who != who) continue;
			Input.mouseDown = true;
			Input.mousePosition = item.Value.transform.position;
			Host.Frame (frame);
			return;
		}
		Console.WriteLine ("no button " + who + " is shown");
	}

	// A finger goes down in the middle of the screen, moves (100 pixels unless told) and lifts, a frame each.
	void Swipe (string direction, float pixels)
	{
		// Integer division, so a screen 641 wide starts at x 320.
		Vector3 start = new Vector3 (Screen.width / 2, Screen.height / 2);
		// Any direction other than up, down or left counts as right.
		Vector3 step = direction == "up" ? new Vector3 (0, 1) : direction == "down" ? new Vector3 (0, -1) : direction == "left" ? new Vector3 (-1, 0) : new Vector3 (1, 0);
		TouchPhase[] phases = { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended };
		for (int i = 0; i < 3; i++) {
			// Began is at the start; Moved and Ended are both at the end point. "swipe left 50" on
			// 640x960 gives (320,480), then (270,480) twice.
			Input.touches = new Touch[] { new Touch { position = i == 0 ? start : start + step * pixels, phase = phases [i] } };
			Host.Frame (frame);
		}
	}
}
