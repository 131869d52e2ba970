/*
 * Sets the UI up for the screen's aspect ratio at Start, then each frame raycasts a click or touch
 * and acts on the `who` string of any ButtonId it hits: sound, Facebook and Google Play Games
 * actions, level dialogs and moves between screens. Many screen changes finish later, in an iTween
 * oncomplete callback (navigateToGamePanelFromHome, setDeactive) or a delayed Invoke
 * (navigateToHome, restartGame). So buttonPressed and deactiveGameObjects are shared state that
 * those callbacks read after the click. Each game runs in a GameManager made from a prefab, and
 * its state is saved through SettingManager. Opening a win or lose dialog sends the score to
 * ScoreManager and FacebookManager.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour {
	
	public GameObject playButtonWrapper;
	public GameObject homePanel;
	public GameObject levelDialogPanel;
	public GameObject gamePanel;
	public GameObject howToPlayPanel;
	public GameObject confirmPanel;
	public GameObject mainBackground;
	public GameObject dialogBackground;
	public GameObject exitDialogBackground;
	public GameObject adBackground;
	public GameObject continueButton;
	public GameObject highScoreGrid;
	public GameObject gameManagerPrefab;
	public GameObject highScorePrefab;
	
	public Material mainMaterial;
	
	public GameObject root;
	
	/// <summary>
	/// Start fills these from components on this same GameObject, and nothing here checks them for
	/// null.
	/// </summary>
	private ScoreManager scoreScript;
	private SoundManager soundScript;
	private SettingManager settingScript;
	private FacebookManager facebookScript;
	
	/// <summary>
	/// Both start true, and updateSound/updateMusic return early when the value is unchanged. So at
	/// Start a stored "on" setting leaves the icons and SettingManager untouched.
	/// </summary>
	private bool soundOnOff = true;
	private bool musicOnOff = true;
	
	/// <summary>
	/// Holds the last clicked ButtonId. setDeactive and navigateToGamePanelFromHome read it once a
	/// tween ends, so a click made during that tween changes which branch they take.
	/// </summary>
	private ButtonId buttonPressed;
	
	private GameObject[] levelLists;
	
	private GameManager gameManager;
	
	/// <summary>
	/// Both stay 1 on a 2:3 screen. ratioHeight grows above 1 on taller screens and ratioWidth on
	/// wider ones.
	/// </summary>
	private float ratioWidth = 1f;
	private float ratioHeight = 1f;
	
	private GameObject[] activeGameObjects;
	/// <summary>
	/// closeLevelDialog queues objects here, and setDeactive hides and clears them when the closing
	/// tween ends.
	/// </summary>
	private List<GameObject> deactiveGameObjects;
	/// <summary>
	/// Chosen by showHomeLoading, and Update spins it while isLoading is true.
	/// </summary>
	private GameObject loadingIcon;
	
	private GameObject highScorePanel;
	
	private bool isIphone5Size;
	private bool isLoading = false;
	
	/// <summary>
	/// The UI size in UIRoot units, based on 640x960 and stretched on one axis in Start.
	/// </summary>
	public int actualScreenWidth;
	public int actualScreenHeight;
	
	public enum WinType {
		confirm,
		finish
	}
	
	public enum DialogType {
		win,
		lose,
		pause
	}
	
	public AdMobPlugin admobPlugin;
	
	// Use this for initialization
	void Start () {	
		// Example: a 1080-wide screen at 420 dpi gives 1080 - 420 = 660, which is over 600, so the
		// other atlas texture is loaded.
		int screenWidth = Screen.width;
		if (Screen.dpi > 300) {
			screenWidth -= Mathf.FloorToInt (Screen.dpi);	
		}
		
		if (screenWidth > 600) {
			// iPad assets
			Texture targetTexture = Resources.Load ("images/main_atlas_uncompress") as Texture;
			mainMaterial.mainTexture = targetTexture;
			// Lets the atlas that was on the material before be freed once nothing else refers to
			// it.
			Resources.UnloadUnusedAssets();
		}
		
		Application.targetFrameRate = 60;
		
		deactiveGameObjects = new List<GameObject> ();
		// Found before the aspect branches, because the wide-screen branch scales its Background.
		highScorePanel = levelDialogPanel.transform.FindChild ("HighScore").gameObject;
		
		float height = Screen.height * 1f;
		float width = Screen.width * 1f;
		
		actualScreenWidth = 640;
		actualScreenHeight = 960;
		// Example: 1080x1920 gives 1.777 > 1.5, so manualHeight = ceil(640*1920/1080) = 1138 and
		// ratioHeight = 1.777/1.5 ≈ 1.185. The corner elements then sit at (320, 569). A ratio of
		// exactly 1.5 runs neither branch.
		if (height / width > 1.5f) {
			isIphone5Size = true;
			UIRoot rootScript = root.GetComponent<UIRoot> ();
			rootScript.manualHeight = Mathf.CeilToInt (640f * height / width);
			actualScreenHeight = rootScript.manualHeight;
			ratioHeight = height / width / 1.5f;
			
			Transform homeSetting = homePanel.transform.FindChild ("HomeSetting");
			homeSetting.transform.localPosition = new Vector3(actualScreenWidth / 2, actualScreenHeight / 2);
			
			Transform howToTitle = howToPlayPanel.transform.FindChild ("TopTitle");
			howToTitle.transform.localPosition = new Vector3(actualScreenWidth / 2, actualScreenHeight / 2);
			
			Transform howToBack = howToPlayPanel.transform.FindChild ("TopLeftButton");
			howToBack.transform.localPosition = new Vector3(actualScreenWidth / 2, actualScreenHeight / 2);
			
			Transform gameService = homePanel.transform.FindChild ("GameService");
			gameService.transform.localPosition = new Vector3(actualScreenWidth / 2, 0);
		}   

		// Example: 1536x2048 gives 1.333, so actualScreenWidth = ceil(960*1536/2048) = 720 and
		// ratioWidth = 0.75/0.6666667 ≈ 1.125. Headers and bottom backgrounds are stretched only
		// horizontally.
		if (height / width < 1.5f ) {
			actualScreenWidth = Mathf.CeilToInt (960f * width / height);
			ratioWidth = width / height / 0.6666667f;
			Transform gameHeader = gamePanel.transform.FindChild ("GameHeader");
			gameHeader.transform.localScale = new Vector3 (ratioWidth, 1);
			
			Transform howtoPlayBackground = howToPlayPanel.transform.FindChild ("BottomBackground");
			howtoPlayBackground.transform.localScale = new Vector3 (ratioWidth, 1);
			highScorePanel.transform.FindChild ("Background").localScale = new Vector3 (ratioWidth, 1);
		} 
		
		GameObject bgMain = mainBackground.transform.FindChild ("CenterBackground").FindChild ("MainBackground").gameObject;
		setResponsiveBackground (bgMain, 0, 0);
		
		// Dialog backgrounds are 50 units wider than the screen. adBackground passes -1, so only
		// its width changes.
		setResponsiveBackground (dialogBackground, 50, 0);
		setResponsiveBackground (exitDialogBackground, 50, 0);
		setResponsiveBackground (adBackground, 50, -1);
		
		scoreScript = gameObject.GetComponent<ScoreManager> ();
		soundScript = gameObject.GetComponent<SoundManager> ();
		
		settingScript = gameObject.GetComponent<SettingManager> ();
		facebookScript = gameObject.GetComponent<FacebookManager> ();
		admobPlugin = gamePanel.transform.FindChild ("admob").gameObject.GetComponent (typeof(AdMobPlugin)) as AdMobPlugin;
		
		updateSound (settingScript.getSound (false));
		
		// Music starts before the stored setting is applied, so a saved "off" reaches updateMusic
		// and stops it through StopMusic.
		soundScript.PlayMusic (0.5f);
		updateMusic (settingScript.getMusic (false));
		
		refreshContinueButton ();
		
		// Authenticate answers through OnAuthCB. The check right after it shows GameService only
		// if the user is already signed in by then.
		if (scoreScript.isEnableGPG) {
			Social.Active = new UnityEngine.SocialPlatforms.GPGSocial ();
			Social.localUser.Authenticate (OnAuthCB);
			
			if (Social.localUser.authenticated) {
				Utils.SetStatus (homePanel, true, iTween.Hash ("childName", "GameService"));
			}
		} else {
			// Without Google Play Games, every object tagged LeaderBoard is removed so no button
			// can call the Social UI. Only active objects are found by tag, so this runs before
			// GameService is hidden.
			GameObject[] leaderBoards = GameObject.FindGameObjectsWithTag ("LeaderBoard");
			foreach (GameObject leaderBoard in leaderBoards) {
				Destroy (leaderBoard);
			}
			
			Utils.SetStatus (homePanel, false, iTween.Hash ("childName", "GameService"));
		}
		
		refreshFacebookStatus ();
	}
	
	/// <summary>
	/// Ignores the result argument and reads localUser.authenticated instead.
	/// </summary>
	void OnAuthCB(bool result) {
		Debug.Log ("GPGUI: Got Login Response: " + Social.localUser.authenticated);
		if (Social.localUser.authenticated) {		
			Social.LoadAchievements (OnLoadAC);
			Social.LoadAchievementDescriptions (OnLoadACDesc);
		}
	}
	
	void OnLoadAC(UnityEngine.SocialPlatforms.IAchievement[] achievements) {
		
	}
	void OnLoadACDesc(UnityEngine.SocialPlatforms.IAchievementDescription[] acDesc) {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Escape only shows the confirm panel. The exit_yes and exit_no buttons then quit or hide
		// it.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			NGUITools.SetActive (confirmPanel, true);
		}
		
		// On touch devices Unity reports a single touch as mouse button 0, so this one check
		// covers both.
		bool isTouched = Input.GetMouseButtonDown (0);
		Vector2 touchPosition = Input.mousePosition;
			
		if (isTouched) {
			Ray ray = Camera.main.ScreenPointToRay (touchPosition);
			// RaycastAll returns every collider on the ray, in no set order. Each hit that has a
			// ButtonId is acted on, so overlapping buttons all fire and buttonPressed ends as the
			// last one.
			RaycastHit[] hits = Physics.RaycastAll (ray);
			foreach (RaycastHit hit in hits) {	
				if (hit.collider.gameObject.GetComponent<ButtonId>()) {
					buttonPressed = hit.collider.gameObject.GetComponent<ButtonId>();
					
					if (buttonPressed.who == "leader_board") {
						soundScript.PlaySound (1);
						Social.ShowLeaderboardUI ();
					}
					
					if (buttonPressed.who == "achivement") {
						soundScript.PlaySound (1);
						Social.ShowAchievementsUI ();
					}
					
					// While a loading spinner is shown, the Facebook buttons are ignored, so
					// requests don't stack.
					if (buttonPressed.who == "fb_connect" && !isLoading) {
						soundScript.PlaySound (1);
						refreshFacebookStatus ();
						facebookScript.login ();
					}
					
					if (buttonPressed.who == "invite" && !isLoading) {
						soundScript.PlaySound (1);
						facebookScript.inviteFriend ();
					}
					
					if (buttonPressed.who == "fb_share" && !isLoading) {
						soundScript.PlaySound (1);
						facebookScript.shareScore ();
					}
					
					if (buttonPressed.who == "play" || buttonPressed.who == "continue") {
						soundScript.PlaySound (1);
						
						// Slides the home panel to x=640 over one second. The oncomplete callback
						// then opens the game and checks buttonPressed to choose between
						// continuing and a new game.
						iTween.MoveTo (homePanel, iTween.Hash ("x", 640.0f, "y", 0, "time", 1f, "islocal", true, "oncomplete", "navigateToGamePanelFromHome", "oncompletetarget", gameObject, "easeType", "easeOutQuart"));
					}
					
					if (buttonPressed.who == "home") {
						soundScript.PlaySound (2);
						closeLevelDialog (DialogType.win);
						// The win dialog's closing tween lasts 1s, so going home waits the same
						// time.
						Invoke ("navigateToHome", 1);
					}
					
					if (buttonPressed.who == "quit_level") {
						soundScript.PlaySound (2);
						
						// The game is resumed and marked lost before it is saved. The Continue
						// button is then redrawn from whatever SettingManager reports.
						gameManager.resumeGame ();
						
						closeLevelDialog (DialogType.pause);
						gameManager.gameStatus = GameManager.GameStatus.lose;
						
						settingScript.saveGame (gameManager.getGameInfo ());
						refreshContinueButton ();
						
						// The pause dialog's closing tween lasts 0.5s, which matches this delay.
						Invoke ("navigateToHome", 0.5f);
					}
					
					if (buttonPressed.who == "lose_quit_level") {
						soundScript.PlaySound (2);
						closeLevelDialog (DialogType.lose);
						Invoke ("navigateToHome", 0.5f);
					}
					
					if (buttonPressed.who == "play_again") {
						soundScript.PlaySound (1);
						
						closeLevelDialog (DialogType.win);
						// Invoke can only call parameterless methods, so this runs the restartGame
						// overload that builds an empty board.
						Invoke ("restartGame", 1);
					}
					
					if (buttonPressed.who == "restart_level") {
						soundScript.PlaySound (1);
						closeLevelDialog (DialogType.pause);
						gameManager.resumeGame();
						Invoke ("restartGame", 0.5f);
					}
					
					if (buttonPressed.who == "lose_restart_level") {
						soundScript.PlaySound (1);
						closeLevelDialog (DialogType.lose);
						Invoke ("restartGame", 0.5f);
					}
					
					if (buttonPressed.who == "pause" ) {
						soundScript.PlaySound (1);
						openLevelDialog (DialogType.pause);
						// The dialog opens first and then the game pauses. resume does these two
						// steps in reverse order.
						gameManager.pauseGame ();
					}
					
					if (buttonPressed.who == "resume") {
						soundScript.PlaySound (2);
						gameManager.resumeGame();
						closeLevelDialog (DialogType.pause);
					}
					
					if (buttonPressed.who == "win_yes") {
						soundScript.PlaySound (1);
						// Tells GameManager the player chose to go on after a win, then closes the
						// dialog.
						gameManager.isAfterWin = true;
						gameManager.resumeGame();
						closeLevelDialog (DialogType.win);
					}
					
					if (buttonPressed.who == "win_no") {
						soundScript.PlaySound (2);
						closeLevelDialog(DialogType.win);
						
						Invoke ("navigateToHome", 1);
					}
						
					if (buttonPressed.who == "sound") {
						soundScript.PlaySound (1);
						updateSound(!soundOnOff);
						
					}
					
					if (buttonPressed.who == "music") {
						// PlayMusic runs before the toggle. When the toggle turns music off,
						// updateMusic stops it straight away.
						soundScript.PlayMusic (0.5f);
						updateMusic(!musicOnOff);
						
					}
					
					if(buttonPressed.who == "howto") {
						soundScript.PlaySound (1);
						
						NGUITools.SetActive (homePanel, false);
						NGUITools.SetActive (howToPlayPanel, true);
						
						Transform scrollView = howToPlayPanel.transform.FindChild ("CenterScrollView").FindChild ("ScrollView");
						UIPanel scrollPanel = scrollView.gameObject.GetComponent<UIPanel>();
						// Clipping is switched off, so the scroll view draws all its content, not
						// a clipped region.
						scrollPanel.clipping = UIDrawCall.Clipping.None;
						
						if (isIphone5Size) {
							GameObject[] howToPlayTexts = GameObject.FindGameObjectsWithTag ("HowToPlayDescription");
							foreach (GameObject howToPlayText in howToPlayTexts) {
								// On tall screens the text moves down in proportion. For example,
								// ratioHeight 1.185 gives y ≈ -438.5 instead of -370.
								howToPlayText.transform.localPosition = new Vector3(0, -370.0f * ratioHeight);
							}
						}
					}
					
					if (buttonPressed.who == "exit_yes") {
						Application.Quit();
					}
					
					if (buttonPressed.who == "exit_no") {
						NGUITools.SetActive (confirmPanel, false);
					}
					
					if (buttonPressed.who == "back_home") {
						soundScript.PlaySound (2);
						
						NGUITools.SetActive (homePanel, true);
						NGUITools.SetActive (howToPlayPanel, false);
					}
				}
				
			}
		}
		
		if (isLoading) {
			// Turns 4 degrees each frame, so at the 60 fps target that is about 240 degrees a
			// second.
			loadingIcon.transform.Rotate (0f, 0f, 4f);
		}
	}
	
	void OnApplicationFocus () {
		// soundScript is null until Start runs. After that, regaining focus stops the music again
		// if the player turned it off.
		if (soundScript == null) {
			return;
		}
		
		Debug.Log ("OnApplicationFocus musicOnOff = " + musicOnOff);
		if (!musicOnOff) {
			soundScript.StopMusic ();
		}
	}
	
	void OnApplicationPause () {
		// No game exists before the first play, so there is nothing to save. Later, the current
		// board is saved whenever the app pauses.
		if (gameManager == null) {
			return;
		}
		settingScript.saveGame (gameManager.getGameInfo ());	
	}
	
	void OnApplicationQuit () {
		if (gameManager == null) {
			return;
		}
		settingScript.saveGame (gameManager.getGameInfo ());
	}
	
	/// <summary>
	/// With a save, the button turns yellow and its collider is on. Without one, it turns grey and
	/// the collider is off, so the raycast in Update can't hit "continue".
	/// </summary>
	private void refreshContinueButton () {
		bool hasSaveGame = settingScript.hasSaveGame ();
		if (hasSaveGame) {
			Utils.SetSprite (continueButton, "btn_yellow_large", iTween.Hash ("childName", "Background"));
			UILabel continueLabel = continueButton.transform.FindChild ("Label").gameObject.GetComponent<UILabel>();
			continueLabel.effectColor = new Color32(137, 64, 0, 255);
			Utils.SetColliderStatus (continueButton, true);
		} else {
			Utils.SetSprite (continueButton, "btn_black_large", iTween.Hash ("childName", "Background"));
			UILabel continueLabel = continueButton.transform.FindChild ("Label").gameObject.GetComponent<UILabel>();
			continueLabel.effectColor = new Color32(39, 39, 39, 255);
			Utils.SetColliderStatus (continueButton, false);
		}
	}
	
	/// <summary>
	/// Logged in hides the home Social group and shows the high score list. Logged out does the
	/// reverse.
	/// </summary>
	public void refreshFacebookStatus () {
		if (FB.IsLoggedIn) {
			Utils.SetStatus (homePanel, false, iTween.Hash ("childName", "Social"));
			
			Utils.SetStatus (highScorePanel, false, iTween.Hash ("childName", "NotLogged"));
			Utils.SetStatus (highScorePanel, true, iTween.Hash ("childName", "Logged"));
		} else {
			Utils.SetStatus (homePanel, true, iTween.Hash ("childName", "Social"));
			
			Utils.SetStatus (highScorePanel, true, iTween.Hash ("childName", "NotLogged"));
			Utils.SetStatus (highScorePanel, false, iTween.Hash ("childName", "Logged"));
		}	
	}
	
	/// <summary>
	/// The spinner goes where the player is: the main background's Loading object on the home
	/// screen, otherwise the Wifi group in the level dialog.
	/// </summary>
	public void showHomeLoading () {
		isLoading = true;
		if (homePanel.activeSelf) {
			Utils.SetStatus (mainBackground, true, iTween.Hash ("childName", "Loading"));
			GameObject loadingContainer = mainBackground.transform.FindChild ("Loading").gameObject;
			loadingIcon = loadingContainer.transform.FindChild ("Icon").gameObject;
		}
		
		if (!homePanel.activeSelf) {
			GameObject gameLoadingContainer = levelDialogPanel.transform.FindChild ("Wifi").gameObject;
			Utils.SetStatus (gameLoadingContainer, true, iTween.Hash ("childName", "Loading"));
			loadingIcon = gameLoadingContainer.transform.FindChild ("Loading").FindChild ("Icon").gameObject;
		}
	}
	
	/// <summary>
	/// Both spinners are hidden whatever the context. Only the current context's Loaded icon is
	/// shown, and a coroutine hides it two seconds later.
	/// </summary>
	public void hideHomeLoading () {
		isLoading = false;
		
		Utils.SetStatus (mainBackground, false, iTween.Hash ("childName", "Loading"));
		Utils.SetStatus (levelDialogPanel.transform.FindChild ("Wifi").gameObject, false, iTween.Hash ("childName", "Loading"));
		
		GameObject loadedContainer = mainBackground;
		if (!homePanel.activeSelf) {
			loadedContainer = levelDialogPanel.transform.FindChild ("Wifi").gameObject;
		}
		GameObject loadedIcon = loadedContainer.transform.FindChild ("Loaded").gameObject;
		loadedIcon.SetActive (true);
		
		StartCoroutine (setLoadedDeactive (loadedIcon, 2f));
	}
	
	private IEnumerator setLoadedDeactive (GameObject target, float waitTime) {
		yield return new WaitForSeconds(waitTime);
		target.SetActive (false);
	}
	
	/// <summary>
	/// Hides the AdMob banner. hideScreenshotAd shows it again unless it is already visible.
	/// </summary>
	public void showScreenshotAd () {
		admobPlugin.Hide ();
	}
	
	public void hideScreenshotAd () {
		if (admobPlugin.IsVisible ()) {
			return;
		}
		admobPlugin.Show ();
	}
	
	/// <summary>
	/// Runs as the oncomplete of closeLevelDialog's tweens. It hides the queued panels, and for the
	/// listed buttons it calls changePauseStatus(true) on the current game.
	/// </summary>
	private void setDeactive () {
		foreach (GameObject deactiveGameObject in deactiveGameObjects) {
			deactiveGameObject.SetActive (false);
		}
		
		if (buttonPressed.who == "sound"
			|| buttonPressed.who == "quit_level"
			|| buttonPressed.who == "restart_level"
			|| buttonPressed.who == "resume"
			|| buttonPressed.who == "win_yes"
			|| buttonPressed.who == "win_no") {
			// Unity's bool test on a component is false once its object has been destroyed, as
			// well as for null.
			if (gameManager) {
				gameManager.changePauseStatus (true);
			}
		}
		// Cleared so the next close only hides its own panels.
		deactiveGameObjects.Clear ();
	}
	
	private void setActive () {
		foreach (GameObject activeGameObject in activeGameObjects) {
			activeGameObject.SetActive (true);
		}	
		// Set to null after use, so it must be filled again before the next call.
		activeGameObjects = null;
	}
	
	/// <summary>
	/// Saves the setting, swaps the sound icon on both the home and in-game settings, then resumes
	/// or stops the sound.
	/// </summary>
	public void updateSound (bool status) {
		if (soundOnOff == status) {
			return;
		}
		
		soundOnOff = status;
		settingScript.setSound (status);
		
		GameObject homeSoundIcon = homePanel.transform.FindChild ("HomeSetting").gameObject;
		GameObject ingameSoundIcon = levelDialogPanel.transform.FindChild ("Setting").gameObject;
		
		if (soundOnOff) {
			Utils.SetSprite (homeSoundIcon, "icon_sound_on", iTween.Hash ("childName", "SoundButton"));
			Utils.SetSprite (ingameSoundIcon, "icon_sound_on", iTween.Hash ("childName", "SoundButton"));
			
			soundScript.ResumeSound ();
		} else {
			Utils.SetSprite (homeSoundIcon, "icon_sound_off", iTween.Hash ("childName", "SoundButton"));
			Utils.SetSprite (ingameSoundIcon, "icon_sound_off", iTween.Hash ("childName", "SoundButton"));
			
			soundScript.StopSound ();
		}
	}
	
	/// <summary>
	/// Same steps as updateSound, but for the music button and the music track.
	/// </summary>
	public void updateMusic (bool status) {
		if (musicOnOff == status) {
			return;
		}
		
		musicOnOff = status;
		settingScript.setMusic (status);
		
		GameObject homeSoundIcon = homePanel.transform.FindChild ("HomeSetting").gameObject;
		GameObject ingameSoundIcon = levelDialogPanel.transform.FindChild ("Setting").gameObject;
		
		if (musicOnOff) {
			Utils.SetSprite (homeSoundIcon, "icon_music_on", iTween.Hash ("childName", "MusicButton"));
			Utils.SetSprite (ingameSoundIcon, "icon_music_on", iTween.Hash ("childName", "MusicButton"));
			
			soundScript.ResumeMusic ();
		} else {
			Utils.SetSprite (homeSoundIcon, "icon_music_off", iTween.Hash ("childName", "MusicButton"));
			Utils.SetSprite (ingameSoundIcon, "icon_music_off", iTween.Hash ("childName", "MusicButton"));
			
			soundScript.StopMusic ();
		}
	}
	
	/// <summary>
	/// Example: with actualScreenWidth 720, an addition of 50 gives a width of 770. Any
	/// additionHeight of -1 or less leaves the height as it is.
	/// </summary>
	private void setResponsiveBackground (GameObject bg, int additionWidth = 0, int additionHeight = 0) {
		UISprite bgSprite = bg.GetComponent<UISprite>();
		bgSprite.width = actualScreenWidth + additionWidth;
		
		if (additionHeight > -1) {
			bgSprite.height = actualScreenHeight + additionHeight;
		}
	}
	
	/// <summary>
	/// Scales only on tall screens. For example, 100 with ratioHeight 1.185 gives floor(118.5) =
	/// 118. Other screens get the value back unchanged.
	/// </summary>
	private int getResponsiveHeight (int value) {
		if (ratioHeight > 1f) {
			return Mathf.FloorToInt (value * 1f * ratioHeight);		
		}
		return value;
	}
	
	/// <summary>
	/// clearGame runs on the current GameManager before every object tagged GameManager is
	/// destroyed.
	/// </summary>
	private void navigateToHome () {
		homePanel.SetActive (true);
		gamePanel.SetActive (false);
		
		gameManager.clearGame ();
		GameObject[] gameManagers = GameObject.FindGameObjectsWithTag ("GameManager");
		foreach (GameObject manager in gameManagers) {
			Destroy (manager);
		}
		
		admobPlugin.Hide ();
	}
	
	private void navigateToGamePanelFromHome () {
		gamePanel.SetActive(true);
		
		// Puts the home panel back at the origin after the slide to x=640, so it shows in place
		// next time.
		homePanel.transform.localPosition = new Vector3 (0, 0);
		homePanel.SetActive(false);
		
		
		if (buttonPressed.who == "continue") {
			GameInfo gameInfo = settingScript.getSaveGame ();
			restartGame (gameInfo);	
		} else {
			restartGame ();	
		}
	}
	
	private void restartGame () {
		// A new game: a GameInfo whose 16-cell board is all zeros.
		GameInfo gameInfo = new GameInfo ();
		gameInfo.boards = new int[16];
		
		// Any GameManager left over is destroyed before the new one is made from the prefab, so
		// only one should remain.
		GameObject[] gameManagers = GameObject.FindGameObjectsWithTag ("GameManager");
		foreach (GameObject manager in gameManagers) {
			Destroy (manager);
		}
		GameObject gameManagerObject = (GameObject)Instantiate (gameManagerPrefab);
		gameManager = gameManagerObject.GetComponent<GameManager> ();
		gameManager.Init (gameInfo);
	}
	
	private void restartGame (GameInfo gameInfo) {
		// With no save, a continue starts on an empty board, the same as a new game.
		if (gameInfo == null) {
			gameInfo = new GameInfo();
			gameInfo.boards = new int[16];
		}
		
		GameObject[] gameManagers = GameObject.FindGameObjectsWithTag ("GameManager");
		foreach (GameObject manager in gameManagers) {
			Destroy (manager);
		}
		GameObject gameManagerObject = (GameObject)Instantiate (gameManagerPrefab);
		gameManager = gameManagerObject.GetComponent<GameManager> ();
		gameManager.Init (gameInfo);
	}
	
	/// <summary>
	/// Shows the dialog with HighScore on and Setting off, and hides the banner. It returns the
	/// panel it opened so callers can fill in text, or null for an unknown type.
	/// </summary>
	public GameObject openLevelDialog (DialogType type) {
		levelDialogPanel.SetActive (true);
		Utils.SetStatus (levelDialogPanel, true, iTween.Hash ("childName", "HighScore"));
		
		admobPlugin.Hide ();
		
		GameObject levelStatusPanel = levelDialogPanel.transform.FindChild ("LevelStatusPanel").gameObject;
		
		Utils.SetStatus (levelDialogPanel, false, iTween.Hash ("childName", "Setting"));
	
		switch (type) {
		case DialogType.win:
			GameObject levelWin = levelStatusPanel.transform.FindChild ("LevelWinPanel").gameObject;
			levelWin.SetActive (true);
			
			// Win and lose panels slide to y = -300*ratioHeight over one second, for example about
			// -356 at ratio 1.185.
			iTween.MoveTo (levelWin, iTween.Hash ("y", -300 * ratioHeight, "time", 1f, "islocal", true, "easeType", "easeOutExpo"));
			
			return levelWin;
			
		case DialogType.pause:
			// A pause shows the settings instead of the high scores and places its panel at y=-400
			// with no tween.
			Utils.SetStatus (levelDialogPanel, true, iTween.Hash ("childName", "Setting"));
		
			GameObject levelPause = levelStatusPanel.transform.FindChild ("LevelPausePanel").gameObject;
			levelPause.SetActive (true);
			Utils.SetPosition (levelPause, iTween.Hash ("y", -400.0f));
			
			Utils.SetStatus (levelDialogPanel, false, iTween.Hash ("childName", "HighScore"));
			
			return levelPause;
			
		case DialogType.lose:
			GameObject levelLose = levelStatusPanel.transform.FindChild ("LevelLosePanel").gameObject;
			levelLose.SetActive (true);
			
			iTween.MoveTo (levelLose, iTween.Hash ("y",  -300 * ratioHeight, "time", 1f, "islocal", true, "easeType", "easeOutExpo"));
			
			return levelLose;
			
		default:
			return null;	
		}
	}
	
	/// <summary>
	/// Shows the banner again, queues the dialog and its panel for setDeactive, and slides the
	/// panel up. The win tween takes 1s and the pause and lose tweens 0.5s; the Invoke delays in
	/// Update match these.
	/// </summary>
	private void closeLevelDialog (DialogType type) {
		if (admobPlugin.IsVisible () == false) {
			admobPlugin.Show ();
		}
		
		Utils.SetStatus (gamePanel, false, iTween.Hash ("childName", "screenshot"));
		
		GameObject levelStatusPanel = levelDialogPanel.transform.FindChild ("LevelStatusPanel").gameObject;
		switch (type) {
		case DialogType.win:
			GameObject levelWin = levelStatusPanel.transform.FindChild ("LevelWinPanel").gameObject;
			deactiveGameObjects.Add (levelDialogPanel);
			deactiveGameObjects.Add (levelWin);
			
			iTween.MoveTo (levelWin, iTween.Hash ("y",  350.0f, "time", 1f, "islocal", true, "oncomplete", "setDeactive", "oncompletetarget", gameObject, "easeType", "easeOutQuart"));	
			
			break;
		case DialogType.pause:
			GameObject levelPause = levelStatusPanel.transform.FindChild ("LevelPausePanel").gameObject;
			deactiveGameObjects.Add (levelDialogPanel);
			deactiveGameObjects.Add (levelPause);
			
			iTween.MoveTo (levelPause, iTween.Hash ("y", 200.0f, "time", 0.5f, "islocal", true, "oncomplete", "setDeactive", "oncompletetarget", gameObject, "easeType", "easeOutQuart"));	
			
			break;
		case DialogType.lose:
			GameObject levelLose = levelStatusPanel.transform.FindChild ("LevelLosePanel").gameObject;
			deactiveGameObjects.Add (levelDialogPanel);
			deactiveGameObjects.Add (levelLose);
			
			iTween.MoveTo (levelLose, iTween.Hash ("y", 350.0f, "time", 0.5f, "islocal", true, "oncomplete", "setDeactive", "oncompletetarget", gameObject, "easeType", "easeOutQuart"));	
			
			break;
		}
	}
	
	/// <summary>
	/// The finish version: FinishPanel is shown and the score goes in through submitScore.
	/// </summary>
	public void openWinDialog (int score) {
		GameObject levelWin = openLevelDialog (DialogType.win);
		levelWin.transform.FindChild ("ConfirmPanel").gameObject.SetActive (false);
		levelWin.transform.FindChild ("FinishPanel").gameObject.SetActive (true);
		
		scoreScript.submitScore (score);
		facebookScript.publishScore (score);
		
		// Read after the submit call, so it shows whatever ScoreManager has recorded by then.
		int highScore = scoreScript.getHighScore ();
		// "#,##0" adds group separators, for example 12345 becomes "12,345" in a culture that uses
		// commas.
		Utils.SetText (levelWin, highScore.ToString ("#,##0"), iTween.Hash ("childName", "BestScore"));
		Utils.SetText (levelWin, score.ToString ("#,##0"), iTween.Hash ("childName", "Score"));
	}
	
	/// <summary>
	/// The confirm version: the ConfirmPanel (win_yes / win_no) is shown and the score, time and
	/// moves go in through submitWin.
	/// </summary>
	public void openWinDialog (int score, float time, int move) {
		GameObject levelWin = openLevelDialog (DialogType.win);
		levelWin.transform.FindChild ("ConfirmPanel").gameObject.SetActive (true);
		levelWin.transform.FindChild ("FinishPanel").gameObject.SetActive (false);
		
		scoreScript.submitWin (score, time, move);
		facebookScript.publishScore (score);
		
		int highScore = scoreScript.getHighScore ();
		Utils.SetText (levelWin, highScore.ToString ("#,##0"), iTween.Hash ("childName", "BestScore"));
		Utils.SetText (levelWin, score.ToString ("#,##0"), iTween.Hash ("childName", "Score"));
	}
	
	public void openLoseDialog (int score) {
		GameObject levelLose = openLevelDialog (DialogType.lose);
		scoreScript.submitScore (score);
		facebookScript.publishScore (score);
		
		int highScore = scoreScript.getHighScore ();
		Utils.SetText (levelLose, highScore.ToString ("#,##0"), iTween.Hash ("childName", "BestScore"));
		Utils.SetText (levelLose, score.ToString ("#,##0"), iTween.Hash ("childName", "Score"));
	}
	
	/// <summary>
	/// The first three entries fill UserPage1 slots score0 to score2. Later entries go to UserPage2
	/// as score3 and up. UserPage1's collider is on only when there are four or more entries.
	/// </summary>
	public void renderHighScore (List<FacebookScore> scoreList) {
		if (scoreList.Count < 4) {
			Utils.SetColliderStatus (highScoreGrid, false, iTween.Hash ("childName", "UserPage1"));
		} else {
			Utils.SetColliderStatus (highScoreGrid, true, iTween.Hash ("childName", "UserPage1"));
		}
		
		int k;
		for (k=0; k < scoreList.Count; k++) {
			FacebookScore fbScore = scoreList[k];
			
			Transform uiReference = highScoreGrid.transform.FindChild ("UserPage2");
			if (k < 3) {
				uiReference = highScoreGrid.transform.FindChild ("UserPage1");
			}
			GameObject scoreUI = uiReference.FindChild ("score" + k).gameObject;
			
			Utils.SetText (scoreUI, fbScore.ranking.ToString (), iTween.Hash ("childName", "Ranking"));
			
			// Trim facebook name
			string fbName = fbScore.name;
			// A name over 12 characters is cut to its first space-separated word. For example,
			// "Firstname Lastname" becomes "Firstname".
			if (fbName.Length > 12) {
				string[] names = fbName.Split (" ".ToCharArray ());
				fbName = names[0];
			}
			Utils.SetText (scoreUI, fbName, iTween.Hash ("childName", "Name"));

			Utils.SetText (scoreUI, fbScore.score.ToString("#,##0"), iTween.Hash ("childName", "Score"));
			
			Utils.SetStatus (scoreUI, true, null);
			
			UITexture avatar = scoreUI.transform.FindChild ("Avatar").gameObject.GetComponent<UITexture>();
			// Each avatar loads in its own coroutine, so text appears before the pictures.
			StartCoroutine (GetTexture (fbScore.id, avatar));
		}
		// After the loop k equals the entry count. If it is under 6, slot k is hidden. For
		// example, two entries fill score0 and score1 and hide UserPage1's score2.
		if (k < 6) {
			Transform uiReference = highScoreGrid.transform.FindChild ("UserPage2");
			if (k < 3) {
				uiReference = highScoreGrid.transform.FindChild ("UserPage1");
			}
			GameObject scoreUI = uiReference.FindChild ("score" + k).gameObject;
			
			Utils.SetStatus (scoreUI, false, null);
		}
	}
	
	/// <summary>
	/// Asks the Facebook Graph picture endpoint for the user's image and waits for the download. It
	/// then sets the texture and hides the Wifi "Loaded" icon.
	/// </summary>
	IEnumerator GetTexture (string fbID, UITexture targetTexture) {
		WWW url = new WWW ("https://graph.facebook.com/" + fbID + "/picture?type=normal");
		yield return url;
		targetTexture.mainTexture = url.texture;
		levelDialogPanel.transform.FindChild ("Wifi").FindChild ("Loaded").gameObject.SetActive (false);
	}
}
