/// <summary>
/// The rules of a game mode, driven by GameManager: it builds the header and the board, moves the tiles
/// and gives the game's state to save.
/// </summary>
public abstract class BaseGamePlay
{
    public enum MoveDirection { up, down, left, right };

    protected GameManager gameManager;

    protected BaseGamePlay(GameManager manager)
    {
        gameManager = manager;
    }

    public abstract void buildGameHeader();

    public abstract void buildGameBoard();

    public abstract void processMoveTiles(MoveDirection direction);

    public abstract void firstClickTimeOver();

    public abstract GameInfo getGameInfo();
}
