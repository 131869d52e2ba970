using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The sound and music switches and the saved game, kept in PlayerPrefs. The save is JSON.
/// </summary>
public class SettingManager : MonoBehaviour
{
    /// <summary>
    /// isDefault asks for the factory setting, which is on. Otherwise the saved switch, on until it is
    /// saved off.
    /// </summary>
    public bool getSound(bool isDefault)
    {
        return isDefault || PlayerPrefs.GetInt("Sound", 1) == 1;
    }

    public bool getMusic(bool isDefault)
    {
        return isDefault || PlayerPrefs.GetInt("Music", 1) == 1;
    }

    public void setSound(bool status)
    {
        PlayerPrefs.SetInt("Sound", status ? 1 : 0);
    }

    public void setMusic(bool status)
    {
        PlayerPrefs.SetInt("Music", status ? 1 : 0);
    }

    /// <summary>
    /// null, which GameManager.getGameInfo gives for a lost game, clears the save.
    /// </summary>
    public void saveGame(GameInfo gameInfo)
    {
        if (gameInfo == null)
        {
            PlayerPrefs.DeleteKey("SaveGame");
            return;
        }

        Hashtable data = new Hashtable();
        data.Add("time", gameInfo.time);
        data.Add("move", gameInfo.move);
        data.Add("score", gameInfo.score);
        data.Add("boards", gameInfo.boards);

        PlayerPrefs.SetString("SaveGame", data.toJson());
    }

    public bool hasSaveGame()
    {
        return PlayerPrefs.HasKey("SaveGame");
    }

    public GameInfo getSaveGame()
    {
        if (!hasSaveGame())
        {
            return null;
        }

        Hashtable data = PlayerPrefs.GetString("SaveGame").hashtableFromJson();
        ArrayList boards = (ArrayList)data["boards"];

        GameInfo gameInfo = new GameInfo();
        gameInfo.time = Convert.ToSingle(data["time"]);
        gameInfo.move = Convert.ToInt32(data["move"]);
        gameInfo.score = Convert.ToInt32(data["score"]);
        gameInfo.boards = new int[boards.Count];

        for (int i = 0; i < boards.Count; i++)
        {
            gameInfo.boards[i] = Convert.ToInt32(boards[i]);
        }

        return gameInfo;
    }
}
