using UnityEngine;

/// <summary>
/// Keeps the best score and the score last known on Facebook in PlayerPrefs. With Google Play Games on
/// and signed in, submitted scores go to the leaderboard and a win unlocks the achievement.
/// </summary>
public class ScoreManager : MonoBehaviour
{
    public bool isEnableGPG = false;
    public string leaderBoardId = "best_score";
    public string winAchievementId = "reach_2584";

    /// <summary>
    /// The score of the last game submitted in this run.
    /// </summary>
    public int currentScore;

    public int getHighScore()
    {
        return PlayerPrefs.GetInt("HighScore", 0);
    }

    public void submitScore(int score)
    {
        currentScore = score;

        if (score > getHighScore())
        {
            PlayerPrefs.SetInt("HighScore", score);
        }

        if (isEnableGPG && Social.localUser.authenticated)
        {
            Social.ReportScore(score, leaderBoardId, OnReported);
        }
    }

    public void submitWin(int score, float time, int move)
    {
        submitScore(score);

        Debug.Log("win with score " + score + " in " + move + " moves, " + Mathf.FloorToInt(time) + " seconds");

        if (isEnableGPG && Social.localUser.authenticated)
        {
            Social.ReportProgress(winAchievementId, 100.0, OnReported);
        }
    }

    void OnReported(bool success)
    {
        Debug.Log("GPG report success = " + success);
    }

    public int getFacebookScore()
    {
        return PlayerPrefs.GetInt("FacebookScore", 0);
    }

    public void setFacebookScore(int score)
    {
        PlayerPrefs.SetInt("FacebookScore", score);
    }
}
