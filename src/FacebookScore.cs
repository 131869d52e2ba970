/// <summary>
/// One row of the friends' score board, filled from the app's Facebook score feed.
/// </summary>
public class FacebookScore
{
    public string id;
    public string name;
    public int score;
    public int ranking;

    public override string ToString()
    {
        return ranking + ". " + name + " (" + id + "): " + score;
    }
}
