using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The classic game: Fibonacci tiles on a 4x4 board, row-major from the top left. A tile of level v
/// shows Fibonacci(v + 1). Two tiles merge when both are level 1 or their levels differ by one, into one
/// level above the higher. Making 2584 wins; a full board with no merge left is lost.
/// </summary>
public class ClassicGamePlay : BaseGamePlay
{
    // 2584 is Fibonacci(18), shown by a tile of level 17.
    const int winLevel = 17;

    int[] boards;
    int score;
    int move;

    GameTile[] tiles = new GameTile[16];

    public ClassicGamePlay(GameManager manager, GameInfo info) : base(manager)
    {
        boards = info.boards;
        score = info.score;
        move = info.move;
    }

    public override void buildGameHeader()
    {
        // A score popup left by an earlier game is hidden.
        gameManager.gameHeader.transform.FindChild("ScorePlus").gameObject.SetActive(false);
    }

    public override void buildGameBoard()
    {
        Transform container = gameManager.gameBoard.transform.FindChild("BoardTiles");

        // A new game starts with two level-1 tiles.
        if (Utils.CountValid(boards) == 0)
        {
            string[] emptyCells = getEmptyCells();
            boards[int.Parse(emptyCells[0])] = 1;
            boards[int.Parse(emptyCells[1])] = 1;
        }

        for (int i = 0; i < 16; i++)
        {
            Transform tile = container.FindChild(i.ToString());

            if (tile == null)
            {
                tile = ((GameObject)Object.Instantiate(gameManager.tilePrefab)).transform;
                tile.gameObject.name = i.ToString();
                tile.parent = container;
            }

            tiles[i] = tile.gameObject.GetComponent<GameTile>();
            tiles[i].setBoard(boards);
            tiles[i].effectCollection = gameManager.effectCollection;
            tiles[i].setPosition(i);

            NGUITools.SetActive(tile.gameObject, false);

            if (boards[i] > 0)
            {
                tiles[i].show();
            }
        }
    }

    public override void processMoveTiles(MoveDirection direction)
    {
        // target: the cell each tile slides to, or -1. changed: cells that get a new value and are
        // redrawn by changeTo. merged: cells that took a merge this move, so they merge no more.
        int[] target = new int[16];
        bool[] changed = new bool[16];
        bool[] merged = new bool[16];

        bool isMoved = false;
        bool isWin = false;
        int gained = 0;
        int mergeCount = 0;

        for (int i = 0; i < 16; i++)
        {
            target[i] = -1;
        }

        for (int line = 0; line < 4; line++)
        {
            int[] cells = getLineCells(direction, line);
            int free = 0;

            for (int k = 0; k < 4; k++)
            {
                int from = cells[k];
                int level = boards[from];

                if (level == 0)
                {
                    continue;
                }

                // The tile merges into the last placed tile, or else takes the next free cell.
                int to = free > 0 ? cells[free - 1] : -1;

                if (to >= 0 && !merged[to] && canMerge(boards[to], level))
                {
                    boards[to] = Mathf.Max(boards[to], level) + 1;
                    merged[to] = true;

                    gained += Utils.Fibonacci(boards[to] + 1);
                    mergeCount++;
                    isWin = isWin || boards[to] == winLevel;
                }
                else
                {
                    to = cells[free++];

                    if (to == from)
                    {
                        continue;
                    }

                    boards[to] = level;
                }

                boards[from] = 0;
                target[from] = to;
                changed[to] = true;
                isMoved = true;
            }
        }

        if (!isMoved)
        {
            return;
        }

        int previousScore = score;
        score += gained;
        move++;

        // The first move ends the wait for the first click, so the clock starts.
        gameManager.waitForFirstClick = -1;
        gameManager.changeToMovingStatus();

        for (int i = 0; i < 16; i++)
        {
            if (target[i] >= 0)
            {
                tiles[i].moveTo(target[i], changed[i]);
            }
        }

        for (int i = 0; i < 16; i++)
        {
            if (changed[i])
            {
                tiles[i].changeTo(merged[i]);
            }
        }

        int newCell = int.Parse(getEmptyCells()[0]);
        boards[newCell] = 1;
        tiles[newCell].show();

        gameManager.updateMove(move);

        if (gained > 0)
        {
            gameManager.updateScore(previousScore, score);
            gameManager.plusScore(gained);
        }

        gameManager.showGameNotification(mergeCount);

        if (mergeCount >= 3)
        {
            gameManager.screenShaking(mergeCount * 10);
        }

        if (isWin && !gameManager.isAfterWin)
        {
            gameManager.processWin(score, move);
        }
        else if (isLost())
        {
            gameManager.processLose(score);
        }
    }

    public override void firstClickTimeOver()
    {
        Debug.Log("no move yet: the clock starts");
    }

    public override GameInfo getGameInfo()
    {
        // A lost game leaves nothing to continue.
        if (gameManager.gameStatus == GameManager.GameStatus.lose)
        {
            return null;
        }

        GameInfo info = new GameInfo();
        info.boards = (int[])boards.Clone();
        info.score = score;
        info.move = move;

        return info;
    }

    bool canMerge(int level, int otherLevel)
    {
        return (level == 1 && otherLevel == 1) || Mathf.Abs(level - otherLevel) == 1;
    }

    bool isLost()
    {
        if (Utils.CountValid(boards) < 16)
        {
            return false;
        }

        for (int i = 0; i < 16; i++)
        {
            if ((i % 4 < 3 && canMerge(boards[i], boards[i + 1])) || (i < 12 && canMerge(boards[i], boards[i + 4])))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The cells of one row or column, from the edge the tiles slide to.
    /// </summary>
    int[] getLineCells(MoveDirection direction, int line)
    {
        int[] cells = new int[4];

        for (int k = 0; k < 4; k++)
        {
            switch (direction)
            {
                case MoveDirection.left: cells[k] = line * 4 + k; break;
                case MoveDirection.right: cells[k] = line * 4 + 3 - k; break;
                case MoveDirection.up: cells[k] = k * 4 + line; break;
                default: cells[k] = (3 - k) * 4 + line; break;
            }
        }

        return cells;
    }

    /// <summary>
    /// The empty cells' indexes, shuffled.
    /// </summary>
    string[] getEmptyCells()
    {
        List<string> emptyCells = new List<string>();

        for (int i = 0; i < 16; i++)
        {
            if (boards[i] == 0)
            {
                emptyCells.Add(i.ToString());
            }
        }

        string[] result = emptyCells.ToArray();
        Utils.Shuffle(result);

        return result;
    }
}
