using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game the way the example's player does, each test with its own saved settings file.
public static class Game
{
    public const string Header = "UIRoot/GamePanel/GameHeader/";
    public const string Dialog = "UIRoot/LevelDialogPanel/";
    public static readonly string[] ContinueGame = { "tap continue", "wait 1.3" };

    // A stuck board but for one move right, which fills cell 12 with a 1 and leaves it stuck.
    public static readonly int[] NearlyStuck = { 3, 5, 3, 5, 5, 3, 5, 3, 3, 5, 3, 5, 5, 3, 5, 0 };

    public static void NewStore(string facebook = null)
    {
        string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"), table = null;
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
        if (facebook != null)
        {
            table = prefs + ".fb";
            File.WriteAllText(table, facebook);
        }
        Environment.SetEnvironmentVariable("FB_DATA", table);
    }

    public static Player Start(params string[] args)
    {
        UnityEngine.Random.seed = 7;
        return new Player(args);
    }

    // A start with this game saved, as the app left it at its last pause or quit.
    public static Player Saved(int[] boards, int score, params string[] args)
    {
        Start(args).Find("Camera").GetComponent<SettingManager>().saveGame(new GameInfo { boards = boards, score = score, move = 7, time = 65 });
        return Start(args);
    }

    public static Player Run(this Player player, params string[] lines)
    {
        foreach (string line in lines) player.Command(line);
        return player;
    }

    public static string Text(this Player player, string path) { return player.Find(path).GetComponent<UILabel>().text; }
    public static bool Shown(this Player player, string path) { return player.Find(path).activeInHierarchy; }
    public static GameManager Manager { get { return GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>(); } }
    public static int[] Board { get { return Manager.getGameInfo().boards; } }

    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); } finally { Console.SetOut(console); }
        return output.ToString();
    }
}
