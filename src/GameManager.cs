/*
 * GameInfo carries a game's time, move count, score and board values so a game can be saved and
 * restored. GameManager drives one game through its GameStatus values. Update turns swipes or
 * arrow keys into moves on the BaseGamePlay object, advances the clock, and returns to playing
 * after each 0.25-second move. Init must run before input arrives, because it creates gamePlay and
 * finds the header labels that Update writes to. Wins and losses show the screenshot layer, ask
 * FacebookManager for a capture, and then open MenuManager dialogs after a 2-second delay. The
 * remaining methods run tweened header, score and combo effects.
 */
using UnityEngine;

public class GameInfo
{
    public float time;
    public int move;
    public int score;
    public int[] boards;
}

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// waitForFirstClick is the opening countdown, moving blocks input during a tile tween, and
    /// afterWin is continued play after a win. processWin and processLose are the delays before the
    /// result dialogs.
    /// </summary>
    public enum GameStatus { waitForFirstClick, playing, moving, pause, win, processWin, afterWin, lose, processLose };

    /// <summary>
    /// Seconds counted down in Update; while it is zero or more, Update returns before the clock
    /// runs.
    /// </summary>
    public float waitForFirstClick = 30;

    public GameObject tilePrefab;
    public GameStatus gameStatus;
    public GameObject gameHeader;
    public GameObject gameBoard;
    public bool isAfterWin = false;
    public SpriteAnimationCollection effectCollection;

    MenuManager menuManager;
    SoundManager soundScript;
    FacebookManager facebookManager;

    GameObject gamePanel;
    GameObject scorePlus;
    GameObject gameNotification;    

    UILabel timeLabel;
    UILabel scoreLabel;
    UILabel moveLabel;

    /// <summary>
    /// Seconds left in the current move; it is set to 0.25 by changeToMovingStatus.
    /// </summary>
    float movingTime;

    /// <summary>
    /// Elapsed play seconds, restored from GameInfo and written back by getGameInfo.
    /// </summary>
    float playTime;

    ButtonId buttonPressed;

    RaycastHit hit;

    BaseGamePlay gamePlay;

    Vector3 firstPos;
    Vector3 lastPos;

    void Awake()
    {
        // The MenuManager, SoundManager and FacebookManager are all taken from the main camera's
        // object.
        Resources.UnloadUnusedAssets();

        gameStatus = GameStatus.waitForFirstClick;
        
        menuManager = Camera.main.gameObject.GetComponent<MenuManager>();
        soundScript = Camera.main.gameObject.GetComponent<SoundManager>();
        facebookManager = Camera.main.gameObject.GetComponent<FacebookManager>();

        gamePanel = GameObject.FindGameObjectWithTag("GamePanel");

        gameBoard = gamePanel.transform.FindChild("GameBoard").gameObject;
        gameHeader = gamePanel.transform.FindChild("GameHeader").gameObject;

        scorePlus = gameHeader.transform.FindChild("ScorePlus").gameObject;
        gameNotification = gameBoard.transform.FindChild("Notification").gameObject;

        effectCollection = gameObject.GetComponent<SpriteAnimationCollection>();
        // Effects are parented to the BoardTiles container, where the tile objects also live.
        effectCollection.setContainer(gameBoard.transform.FindChild("BoardTiles").gameObject);
        effectCollection.setSize(1.3f);

        // The pause button's collider is enabled, and any tiles left from a previous game are
        // hidden.
        changePauseStatus(true);
        clearGame();

        // The plugin held by MenuManager is shown again if it is hidden.
        if (!menuManager.admobPlugin.IsVisible()) {
        	menuManager.admobPlugin.Show();
        }

        // The screenshot layer stays hidden until processWin or processLose turns it on.
        Utils.SetStatus(gamePanel, false, iTween.Hash("childName", "screenshot"));
    }

    public void Init(GameInfo gameInfo)
    {
        playTime = gameInfo.time;

        int min = Mathf.FloorToInt(playTime / 60);
        // For example, 125.7 seconds gives min 2 and sec 5, shown as "02:05".
        int sec = Mathf.FloorToInt(playTime) % 60;

        timeLabel = gameHeader.transform.FindChild("Time").gameObject.GetComponent<UILabel>();
        timeLabel.text = min.ToString("00") + ":" + sec.ToString("00");

        scoreLabel = gameHeader.transform.FindChild("Score").gameObject.GetComponent<UILabel>();
        scoreLabel.text = gameInfo.score.ToString("#,##0");

        moveLabel = gameHeader.transform.FindChild("Move").gameObject.GetComponent<UILabel>();
        moveLabel.text = gameInfo.move.ToString();

        // Moves, board building and saving are all handed to this object.
        gamePlay = new ClassicGamePlay(this, gameInfo);

        gamePlay.buildGameHeader();
        gamePlay.buildGameBoard();

        showGameComponent();
    }

    public void OnApplicationPause()
    {
        if (gamePanel.activeSelf)
        {
            // Pausing happens only during live play, so the pause dialog does not open over a
            // move, a win or another pause.
            if (gameStatus == GameStatus.playing || gameStatus == GameStatus.afterWin)
            {
                menuManager.openLevelDialog(MenuManager.DialogType.pause);

                pauseGame();
            }
        }
    }

    void Update()
    {
        // Input is ignored while tiles move, while paused and while a win is shown or pending;
        // every other status accepts moves.
        bool isInGame = !(
            gameStatus == GameStatus.moving
            || gameStatus == GameStatus.pause
            || gameStatus == GameStatus.processWin
            || gameStatus == GameStatus.win
            );

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.AndroidPlayer)
        {
        	// firstPos is set when a touch begins and lastPos tracks it, so a swipe is measured
        	// from start to release.
        	if (Input.touchCount > 0) foreach (Touch touch in Input.touches) {
                if (touch.phase == TouchPhase.Began)
                {
                    firstPos = touch.position;
                    lastPos = touch.position;
                }

                if (touch.phase == TouchPhase.Moved)
                {
                    lastPos = touch.position;
                }

                if (touch.phase == TouchPhase.Ended && isInGame) {
                	// The larger axis picks the direction, and a move must exceed 20 pixels. Start
                	// (100,300) and end (30,310) give dx 70 and dy 10, so it is a left move.
                	// Screen y grows upward, so a negative y difference means up.
                	if (Mathf.Abs(firstPos.x - lastPos.x) >= Mathf.Abs(firstPos.y - lastPos.y)) {
                		if (firstPos.x - lastPos.x > 20) {
                			gamePlay.processMoveTiles(BaseGamePlay.MoveDirection.left);
                		} else if (firstPos.x - lastPos.x < -20) {
                			gamePlay.processMoveTiles(BaseGamePlay.MoveDirection.right);
                		}
                	} else {
                		if (firstPos.y - lastPos.y < -20) {
                			gamePlay.processMoveTiles(BaseGamePlay.MoveDirection.up);
                		} else if (firstPos.y - lastPos.y > 20) {
                			gamePlay.processMoveTiles(BaseGamePlay.MoveDirection.down);
                		}
                	}
                }
            }
        } else if (isInGame) {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                gamePlay.processMoveTiles(BaseGamePlay.MoveDirection.up);
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                gamePlay.processMoveTiles(BaseGamePlay.MoveDirection.down);
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                gamePlay.processMoveTiles(BaseGamePlay.MoveDirection.left);
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                gamePlay.processMoveTiles(BaseGamePlay.MoveDirection.right);
            }
        }

        // The countdown also returns before the move timer below, so nothing after this runs until
        // it expires.
        if (waitForFirstClick >= 0)
        {
            waitForFirstClick -= Time.deltaTime;
            return;
        }
        else if (waitForFirstClick < 0 && gameStatus == GameStatus.waitForFirstClick)
        {
            gameStatus = GameStatus.playing;
            gamePlay.firstClickTimeOver();
        }

        if (gameStatus == GameStatus.playing || gameStatus == GameStatus.moving)
        {
            // The clock stops once the game has been won.
            if (!isAfterWin)
            {
                playTime += Time.deltaTime;

                int min = Mathf.FloorToInt(playTime / 60);
                int sec = Mathf.FloorToInt(playTime) % 60;

                timeLabel.text = min.ToString("00") + ":" + sec.ToString("00");
            }
        }

        // After the 0.25 seconds of a move, status goes back to afterWin or playing, and input is
        // accepted again.
        if (movingTime >= 0 && gameStatus == GameStatus.moving)
        {
            movingTime -= Time.deltaTime;
            return;
        }
        else if (movingTime < 0 && gameStatus == GameStatus.moving)
        {
            if (isAfterWin)
            {
                gameStatus = GameStatus.afterWin;
            }
            else
            {
                gameStatus = GameStatus.playing;
            }
        }
    }

    public void processWin(int score, int move)
    {
        // The screenshot layer is shown before the capture, which waits 0.6 seconds and so
        // includes it.
        Utils.SetStatus(gamePanel, true, iTween.Hash("childName", "screenshot"));
        facebookManager.saveScreenshot();

        // processWin blocks input, and the pause button stops responding while the 2-second delay
        // runs.
        gameStatus = GameStatus.processWin;
        changePauseStatus(false);

        StartCoroutine(gameWin(score, move, 2));
    }

    System.Collections.IEnumerator gameWin(int score, int move, float waitTime = 0f)
    {
        yield return new WaitForSeconds(waitTime);

        // Sound 3 is the win sound here and in gameLose; sound 4 is used for a loss.
        soundScript.PlaySound(3, false);
        gameStatus = GameStatus.win;

        menuManager.openWinDialog(score, playTime, move);
    }

    public void processLose(int score)
    {
        Utils.SetStatus(gamePanel, true, iTween.Hash("childName", "screenshot"));
        facebookManager.saveScreenshot();

        // Status is left unchanged here, so gameLose can choose the dialog from whether the game
        // had already been won.
        StartCoroutine(gameLose(score, 2));
    }

    System.Collections.IEnumerator gameLose(int score, float waitTime = 0f)
    {
        yield return new WaitForSeconds(waitTime);

        hideGameComponent();

        // The 1.5-second delay matches the hide tween, so tiles are cleared after the board slides
        // away.
        Invoke("clearGame", 1.5f);

        if (gameStatus == GameStatus.playing)
        {
            soundScript.PlaySound(4, false);
            gameStatus = GameStatus.lose;

            menuManager.openLoseDialog(score);
        }

        // Losing after a win still ends as a win, and this dialog call passes only the score. With
        // any other status, only the hide and clear run.
        if (gameStatus == GameStatus.afterWin)
        {
            soundScript.PlaySound(3, false);
            gameStatus = GameStatus.win;

            menuManager.openWinDialog(score);
        }
    }

    protected void showGameComponent()
    {
        // Both parts start off screen, the header 200 above its resting height and the board one
        // screen width to the right, and slide in over 1.5 seconds.
        Utils.SetPosition(gameHeader, iTween.Hash(new object[] { "y", menuManager.actualScreenHeight / 2 + 200 }));
        Utils.SetPosition(gameBoard, iTween.Hash(new object[] { "x", menuManager.actualScreenWidth }));

        iTween.MoveTo(gameHeader, iTween.Hash(new object[] { "x", 0f, "y", menuManager.actualScreenHeight / 2, "time", 1.5f, "islocal", true, "easeType", "easeOutExpo" }));
        iTween.MoveTo(gameBoard, iTween.Hash(new object[] { "x", 0f, "y", 0f, "time", 1.5f, "isLocal", true, "easeType", "easeOutExpo" }));
    }

    protected void hideGameComponent()
    {
        // Reverses showGameComponent, moving the parts back to the same off-screen spots.
        iTween.MoveTo(gameHeader, iTween.Hash(new object[] { "x", 0f, "y", menuManager.actualScreenHeight / 2 + 200, "time", 1.5f, "islocal", true, "easeType", "easeOutQuart" }));
        iTween.MoveTo(gameBoard, iTween.Hash(new object[] { "x", menuManager.actualScreenWidth, "y", 0f, "time", 1.5f, "isLocal", true, "easeType", "easeOutQuart" }));
    }

    public void clearGame()
    {
        GameObject container = gameBoard.transform.FindChild("BoardTiles").gameObject;

        // Tiles are children named "0" to "15", one per cell of the 4x4 board; missing children
        // are skipped.
        for (int i = 0; i < 16; i++)
        {
            Transform obj = container.transform.FindChild(i.ToString());

            if (obj && obj.gameObject.activeSelf)
            {
                NGUITools.SetActive(obj.gameObject, false); 
            }
        }
    }

    public GameInfo getGameInfo()
    {
        GameInfo boardInfo = gamePlay.getGameInfo();

        // A null from gamePlay is passed on unchanged; otherwise the current playTime is added.
        if (boardInfo == null)
            return null;

        boardInfo.time = playTime;

        return boardInfo;
    }

    public void pauseGame()
    {
        gameStatus = GameStatus.pause;
        // With timeScale at 0, Time.deltaTime is zero, so the countdown, clock and move timers in
        // Update stop.
        Time.timeScale = 0;
        changePauseStatus(false);
    }

    public void resumeGame()
    {
        // Running effects are stopped before the status is restored.
        effectCollection.stopAll();

        // Status is restored in the same order Update uses: the countdown first, then afterWin,
        // then playing.
        if (waitForFirstClick > 0)
        {
            gameStatus = GameStatus.waitForFirstClick;
        }
        else if (isAfterWin)
        {
            gameStatus = GameStatus.afterWin;
        }
        else
        {
            gameStatus = GameStatus.playing;
        }

        Time.timeScale = 1;

        if (playTime > 0)
        {
            // Resuming takes 0.3 seconds off the clock when it is above zero.
            playTime -= 0.3f;
        }
    }

    public void changePauseStatus(bool status)
    {
        Utils.SetColliderStatus(gameHeader, status, iTween.Hash("childName", "PauseButton"));
    }
    
    public void updateScore(int previousScore, int currentScore)
    {
        // The label counts up from the old score to the new one over 0.25 seconds through
        // updateScoreInterval.
        iTween.ValueTo(gameObject, iTween.Hash("from", previousScore * 1f, "to", currentScore * 1f, "time", 0.25f, "onupdate", "updateScoreInterval", "onupdatetarget", gameObject));
    }
    
    void updateScoreInterval(float score)
    {
        // Each tween value is rounded and formatted, for example 1234.6 becomes "1,235".
        scoreLabel.text = Mathf.RoundToInt(score).ToString("#,##0");
    }

    public void updateMove(int move)
    {
        moveLabel.text = move.ToString();
    }

    public void changeToMovingStatus()
    {
        movingTime = 0.25f;

        gameStatus = GameStatus.moving;
    }

    void setDeactive(GameObject _object)
    {
        _object.SetActive(false);
    }

    //effects
    public void screenShaking(int intensity)
    {
        // Shake size grows with intensity at 0.01 per unit, for example 20 gives 0.2, after a
        // 0.2-second delay.
        iTween.ShakeScale(gameBoard, iTween.Hash("x", intensity * 0.01f, "y", intensity * 0.01f, "time", 0.7f, "islocal", true, "delay", 0.2f, "easeType", "easeInBounce"));
    }
   
    public void plusScore(int value)
    {
        // A new score bonus cancels any "+N" tween still running, so the label restarts from its
        // start position, scale and full colour.
        iTween.StopByName("ScorePlus");

        scorePlus.transform.localPosition = new Vector3(40, -130);
        Utils.SetText(scorePlus, "+" + value.ToString());
        scorePlus.transform.localScale = new Vector3(0.5f, 0.5f);

        UILabel scorePlusLabel = scorePlus.GetComponent<UILabel>();
        
        scorePlusLabel.color = new Color32(255, 237, 0, 255);

        Utils.SetStatus(scorePlus);

        // The bonus grows to full size in 0.25 seconds, then hidePlusScore takes over.
        iTween.ScaleTo(scorePlus, iTween.Hash("name", "ScorePlus", "x", 1f, "y", 1f, "time", .25f, "islocal", true, "oncomplete", "hidePlusScore", "oncompletetarget", gameObject, "easeType", "easeOutExpo"));
    }

    void hidePlusScore()
    {
        // After 1 second, the bonus slides right and fades out over 0.2 seconds, and setDeactive
        // hides it at the end.
        iTween.MoveTo(scorePlus, iTween.Hash("name", "ScorePlus", "x", 150f, "time", .2f, "delay", 1f, "islocal", true, "oncomplete", "setDeactive", "oncompletetarget", gameObject, "oncompleteparams", scorePlus, "easeType", "easeOutExpo"));
        iTween.ValueTo(scorePlus, iTween.Hash("name", "ScorePlus", "from", 255f, "to", 0f, "time", .2f, "delay", 1f, "onupdate", "updatePlusScoreAlpha", "onupdatetarget", gameObject));
    }

    void updatePlusScoreAlpha(float alpha)
    {
        UILabel scorePlusLabel = scorePlus.GetComponent<UILabel>();
        // The tween runs from 255 to 0, so the floored value always fits in a byte.
        scorePlusLabel.color = new Color32(255, 237, 0, byte.Parse(Mathf.FloorToInt(alpha).ToString()));
    }

    public void showGameNotification(int mergeCount)
    {
        // Fewer than three merges in one move show nothing; more than six use the six-merge
        // sprite. For example, 8 merges shows "title_combo6".
        if (mergeCount < 3)
        {
            return;
        }

        if (mergeCount > 6)
        {
            mergeCount = 6;
        }

        iTween.StopByName("TweenGameNotification");

        UISprite gameNotiSprite = gameNotification.GetComponent<UISprite>();
        gameNotiSprite.spriteName = "title_combo" + mergeCount.ToString();
        gameNotiSprite.color = new Color32(255, 255, 255, 255);
        // The colour is reset to fully opaque here, because a previous fade may have left it
        // transparent.
        gameNotiSprite.MakePixelPerfect();

        gameNotification.transform.localPosition = new Vector3(0, 100);
        gameNotification.transform.localScale = new Vector3(0.5f, 0.5f);

        Utils.SetStatus(gameNotification);

        iTween.ScaleTo(gameNotification, iTween.Hash("name", "TweenGameNotification", "x", 1f, "y", 1f, "time", .25f, "islocal", true, "oncomplete", "hideGameNotification", "oncompletetarget", gameObject, "easeType", "easeOutExpo"));
    }

    void hideGameNotification()
    {
        // Uses the same 1-second hold and 0.2-second slide and fade as hidePlusScore, moving up
        // instead of right.
        iTween.MoveTo(gameNotification, iTween.Hash("name", "TweenGameNotification", "y", 250f, "time", .2f, "delay", 1f, "islocal", true, "oncomplete", "setDeactive", "oncompletetarget", gameObject, "oncompleteparams", gameNotification, "easeType", "easeOutExpo"));
        iTween.ValueTo(gameNotification, iTween.Hash("name", "TweenGameNotification", "from", 255f, "to", 0f, "time", .2f, "delay", 1f, "onupdate", "updateNotificationAlpha", "onupdatetarget", gameObject));
    }

    private void updateNotificationAlpha(float alpha)
    {
        UISprite gameNotiSprite = gameNotification.GetComponent<UISprite>();
        gameNotiSprite.color = new Color32(255, 255, 255, byte.Parse(Mathf.FloorToInt(alpha).ToString()));
    }
}
