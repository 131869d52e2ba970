/*
 * Connects the game to Facebook for login, a friends' score board, score publishing, invites and
 * screenshot sharing. Every network call goes through FB.API with a callback, and each callback
 * hides the loading indicator that MenuManager showed. The score flow forms a loop: getScores may
 * call publishScore when the local score is higher, and a successful publish calls getScores again
 * to redraw the board. Sharing depends on saveScreenshot having filled the screenshot bytes first.
 * If sharing starts before login, it is queued in loginCallback and resumed after login.
 */
using UnityEngine;
using System.Collections;
using Facebook;
using System.Collections.Generic;

public class FacebookManager : MonoBehaviour
{
    /// <summary>
    /// Records an action to resume once a login completes; LoginCallback runs it and resets it to
    /// none.
    /// </summary>
    private enum AfterLoginCallback
    {
        none,
        shareScore
    }

    MenuManager menuManager;
    ScoreManager scoreManager;

    List<FacebookScore> scoreList;

    /// <summary>
    /// Holds the score sent by the pending POST; it is copied into ScoreManager only when
    /// PublishScoreCallback sees no error.
    /// </summary>
    int currentFBScoreTemp;

    /// <summary>
    /// Holds the ids of every entry from the last score fetch, in response order, and is passed to
    /// FB.AppRequest in inviteFriend.
    /// </summary>
    string[] gameFBIDs;

    /// <summary>
    /// Holds the PNG bytes written by takeScreenshot; shareScore posts nothing while this is null.
    /// </summary>
    byte[] screenshot;

    AfterLoginCallback loginCallback;

    void Awake()
    {
        // SetInit runs when the SDK finishes initialising; OnHideUnity runs when SDK screens cover
        // or uncover the game.
        FB.Init(SetInit, OnHideUnity);
        scoreList = new List<FacebookScore>();

        menuManager = gameObject.GetComponent<MenuManager>();
        scoreManager = gameObject.GetComponent<ScoreManager>();
    }

    void Start()
    {

    }

    void SetInit()
    {
        enabled = true;
    }

    void OnHideUnity(bool isGameShown)
    {
        // Stops game time while an SDK screen hides the game, so timers and moves freeze, and
        // restores it when the game is shown again.
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    public void login()
    {
        if (!FB.IsLoggedIn)
        {
            FB.Login("user_games_activity,friends_games_activity,publish_actions", LoginCallback);
        }
        else
        {
            getScores();
        }
    }

    void LoginCallback(FBResult result)
    {
        if (FB.IsLoggedIn)
        {
            menuManager.refreshFacebookStatus();

            getScores();

            //re-call function after login
            if (loginCallback != AfterLoginCallback.none)
            {
                if (loginCallback == AfterLoginCallback.shareScore)
                {
                    // The flag is cleared before shareScore runs, so the queued share happens once
                    // per login.
                    loginCallback = AfterLoginCallback.none;

                    shareScore();
                }
            }
        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }

    public void getScores()
    {
        Debug.Log("appId = " + FBSettings.AppId);
        if (!FB.IsLoggedIn)
            return;
        Dictionary<string, string> formData = new Dictionary<string, string>();
        formData.Add("access_token", FB.AccessToken);
        // Reads the app's score list with the session token sent as form data; GetScoresCallback
        // handles the reply.
        FB.API("/" + FBSettings.AppId + "/scores", HttpMethod.GET, GetScoresCallback, formData);

        menuManager.showHomeLoading();
    }

    void GetScoresCallback(FBResult result)
    {
        menuManager.hideHomeLoading();

        Debug.Log("get score callback result = ");
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogWarning("error when get user scores");
            return;
        }

        menuManager.refreshFacebookStatus();

        scoreList.Clear();

        string currentUserFBId = FB.UserId;

        // The reply is expected to be a JSON object whose "data" array holds entries with a "user"
        // object (id, name) and a "score".
        Hashtable resultData = MiniJSON.jsonDecode(result.Text) as Hashtable;
        Debug.Log(result.Text);
        ArrayList dataList = (ArrayList)resultData["data"];

        object[] dataArr = dataList.ToArray();

        int position = 0;
        int validPositionNum = 0;

        gameFBIDs = new string[dataArr.Length];

        foreach(object entry in dataArr) {
        	Hashtable entryData = (Hashtable) entry;
        	Hashtable userData = (Hashtable) entryData["user"];

            string fbId = userData["id"].ToString();
            string name = userData["name"].ToString();
            int score = int.Parse(entryData["score"].ToString());

            gameFBIDs[validPositionNum] = fbId;

            // When the stored entry for this player is below the local score, the stored value is
            // recorded first so publishScore's check passes. The method returns without rendering,
            // because a successful publish calls getScores and redraws the board.
            if (currentUserFBId == fbId && scoreManager.currentScore > score)
            {
                Debug.Log("trigger this situation");
                scoreManager.setFacebookScore(score);
                publishScore(scoreManager.currentScore);

                // The later ids are kept too, so inviteFriend gets no empty slots if the new fetch fails.
                for (int i = validPositionNum + 1; i < dataArr.Length; i++) {
                    gameFBIDs[i] = ((Hashtable)((Hashtable)dataArr[i])["user"])["id"].ToString();
                }

                return;
            }

            // Entries with no score are left off the board but still advance validPositionNum, so
            // later entries keep their place in the ranking.
            if (score <= 0)
            {
                validPositionNum++;
                continue;
            }

            FacebookScore scoreEntry = new FacebookScore();
            scoreEntry.score = score;
            scoreEntry.id = fbId;
            scoreEntry.name = name;
            scoreEntry.ranking = validPositionNum + 1;

            // The player's row is labelled "Me" and remembered as position; if the player is
            // absent, position stays 0.
            if (scoreEntry.id == currentUserFBId)
            {
                position = validPositionNum;
                scoreEntry.name = "Me";
                scoreManager.setFacebookScore(scoreEntry.score);
            }

            scoreList.Add(scoreEntry);

            validPositionNum++;
        }

        // When the player is in the first six, the board keeps only the top six rows.
        if (position <= 5 && scoreList.Count > 6) {

            scoreList.RemoveRange(6, scoreList.Count - 6);
        } 

        // Otherwise the board keeps the top three plus the three rows ending at the player. With
        // 15 rows and position 9, it cuts to 10 rows and then removes indices 3 to 6, leaving 0,
        // 1, 2, 7, 8 and 9.
        if (position > 5) {
            if (position != scoreList.Count - 1) {
                scoreList.RemoveRange(position + 1, scoreList.Count - position - 1);
            }
            scoreList.RemoveRange(3, scoreList.Count - 6);
        }

        foreach (FacebookScore entry in scoreList) {
        	Debug.Log(entry.ToString());
        }

        menuManager.renderHighScore(scoreList);
    }

    public void publishScore(int score)
    {
    	// A lower score than the stored one is not posted; instead the board is refreshed, and the
    	// next check returns.
    	if(FB.IsLoggedIn && score < scoreManager.getFacebookScore()) {
    		getScores();
    	}

        if (!FB.IsLoggedIn || score < scoreManager.getFacebookScore())
        {
            return;
        }

        menuManager.refreshFacebookStatus();

        menuManager.showHomeLoading();

        // Kept until the callback, so the stored Facebook score changes only after the server
        // accepts the POST.
        currentFBScoreTemp = score;
        Dictionary<string, string> formData = new Dictionary<string, string>();
        formData.Add("score", score.ToString());
        formData.Add("access_token", FB.AccessToken);
        FB.API("/me/scores", HttpMethod.POST, PublishScoreCallback, formData);
    }

	void PublishScoreCallback(FBResult result)
	{
		menuManager.hideHomeLoading();

		Debug.Log("publish score callback result = ");

		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.LogWarning("error when publish user scores");
			return;
		}
		scoreManager.setFacebookScore(currentFBScoreTemp);

		Debug.Log(result.Text);

		// Refetching redraws the board with the newly posted score.
		getScores();
	}

    public void inviteFriend()
    {
        Debug.Log("invite friend");

        if (!FB.IsLoggedIn)
        {
            return;
        }
        Debug.Log("sending app request");


        // With no fetch done yet, a one-element array with an empty id is sent.
        if (gameFBIDs == null) {
        	gameFBIDs = new string[]{ string.Empty};
        }

        Debug.Log("gameFBIDs length = " + gameFBIDs.Length);

		FB.AppRequest("Come to play this great game with me!", null, string.Empty, gameFBIDs, null, string.Empty, string.Empty, InviteFriendCallback);
    }

    void InviteFriendCallback(FBResult result)
    {
        menuManager.hideHomeLoading();

        Debug.Log("invite friends callback");

        Debug.Log(result.Text);
    }

    public void shareScore()
    {
        if (!FB.IsLoggedIn) {
            // Login is started and the share is queued; LoginCallback calls shareScore again once
            // logged in.
            loginCallback = AfterLoginCallback.shareScore;
            login();
            return;
        }

        // Nothing is posted until saveScreenshot has produced a capture.
        if(screenshot != null) {
            menuManager.showHomeLoading();
        	WWWForm formData = new WWWForm();

        	formData.AddBinaryData("source", screenshot, "2048ScoreResult.png");
            // The score is formatted with thousands separators, for example 12345 becomes
            // "12,345".
            formData.AddField("message", "I 've just scored " + scoreManager.currentScore.ToString("#,##0") + " for playing game 2048 Fibonacci at https://play.google.com/store/apps/details?id=com.talsavia.a2048fibonacci");
        	FB.API("me/photos", HttpMethod.POST, ShareCallback, formData);
        }

    }

    public void saveScreenshot()
    {
        StartCoroutine(takeScreenshot(0.6f));
    }

    /// <summary>
    /// The delay lets the end-of-game screen settle. The ad is hidden only for the frame that is
    /// captured.
    /// </summary>
    IEnumerator takeScreenshot(float waitTime = 0f)
    {
        yield return new WaitForSeconds(waitTime);

        menuManager.showScreenshotAd();

        // The capture reads the frame once it is drawn, with the ad change in it.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        // RGB24 without mipmaps matches a full-screen capture that needs no alpha.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        screenshot = tex.EncodeToPNG();
        // Only the PNG bytes are kept, so the texture is destroyed right after encoding.
        Destroy(tex);

        menuManager.hideScreenshotAd();
    }

    void ShareCallback(FBResult result)
    {
        menuManager.hideHomeLoading();
    }
}
