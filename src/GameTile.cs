/*
 * Shows one cell of the 4x4 board, and its GameObject name is its board index. Its value is read
 * from the shared boards array passed in by setBoard. moveTo tweens the tile toward a target cell
 * and, unless told otherwise, calls updateTile at the end. updateTile snaps the tile back to its
 * own index, then redraws or hides it from the current board value. show and changeTo delay that
 * work so it lands after a move finishes.
 */
using System.Collections;
using UnityEngine;

public class GameTile : MonoBehaviour
{
    public enum TileStatus { idle, moving, merging };

    UISprite background;
    UILabel numberText;

    /// <summary>
    /// Set by changeTo so the next updateTile plays the merge effect once.
    /// </summary>
    bool isMergeTemp;

    /// <summary>
    /// This array is shared, not owned: tiles read values from it and never write to it.
    /// </summary>
    int[] boards;

    public SpriteAnimationCollection effectCollection;

    TileStatus status;

    void Awake()
    {
        status = TileStatus.idle;
    }
    
    void Start()
    {
        gameObject.transform.localScale = new Vector3(1, 1);
    }

    UISprite getBackground()
    {
        if (background == null)
        {
            background = gameObject.transform.FindChild("Background").gameObject.GetComponent<UISprite>();
        }

        return background;
    }
    
    UILabel getNumberLabel()
    {
        if (numberText == null)
        {
            numberText = gameObject.transform.FindChild("Number").gameObject.GetComponent<UILabel>();
        }

        return numberText;
    }

    /// <summary>
    /// Cells are 156 units apart, starting from the top-left at (-230, 235). Index 5 is column 1,
    /// row 1, giving (-74, 79).
    /// </summary>
    Vector3 getPosition(int boardIndex)
    {
        int baseXPos = -230;
        int baseYPos = 235;

        return new Vector3(
            (baseXPos + (boardIndex % 4) * 156) * 1f,
            (baseYPos - Mathf.FloorToInt(boardIndex / 4) * 156) * 1f            
            );
    }

    public void setBoard(int[] boardsValue)
    {
        boards = boardsValue;       
    }

    public void setPosition(int boardIndex)
    {
        Vector3 pos = getPosition(boardIndex);

        Utils.SetPosition(gameObject, iTween.Hash(new object[] { "x", Mathf.FloorToInt(pos.x), "y", Mathf.FloorToInt(pos.y) }));
    }

    public void setTile(int boardValue)
    {
        UISprite background = getBackground();
        background.spriteName = "btn_tile_" + boardValue.ToString();
        // The board value is an index: the sprite uses it directly, and the label shows
        // Utils.Fibonacci(value + 1).
        getNumberLabel().text = Utils.Fibonacci(boardValue + 1).ToString();
    }

    public void show()
    {
        Invoke("showComplete", 0.2f);
    }

    public void showComplete()
    {
        // While a move tween runs, the check repeats every 0.01 seconds, so a new tile does not
        // appear before the move finishes.
        if (status == TileStatus.moving)
        {
            Invoke("showComplete", 0.01f);
            return;
        }

        int boardValue = boards[int.Parse(gameObject.name)];

        setTile(boardValue);

        NGUITools.SetActive(gameObject, true);

        gameObject.transform.localScale = new Vector3(.5f, .5f);

        iTween.ScaleTo(gameObject, iTween.Hash(new object[] { "x", 1f, "y", 1f, "time", 0.2f, "islocal", true, "easeType", "easeOutExpo" }));
    }

    public void updateTile()
    {
        if (status == TileStatus.moving)
        {
            status = TileStatus.idle;
        }

        int boardValue = boards[int.Parse(gameObject.name)];

        // After a move, the tile returns to the cell matching its own name, so each object always
        // stands for the same board index.
        setPosition(int.Parse(gameObject.name));

        if (boardValue > 0)
        {
            setTile(boardValue);

            NGUITools.SetActive(gameObject, true);

            if (isMergeTemp)
            {
                effectCollection.playAtPos(gameObject.transform.localPosition);
                isMergeTemp = false;
            }
        }
        else
        {
            // A value of 0 marks an empty cell, so the tile is hidden.
            NGUITools.SetActive(gameObject, false); 
        }
    }

    public void moveTo(int boardIndex, bool ignoreUpdate = false)
    {
        status = TileStatus.moving;
        Vector3 pos = getPosition(boardIndex);

        Hashtable tweenArgs = iTween.Hash(new object[] { "x", pos.x, "y", pos.y, "time", 0.2f, "islocal", true, "easeType", "linear" });

        // With ignoreUpdate set, nothing resets the moving status or redraws the tile when the
        // tween ends.
        if (ignoreUpdate)
        {
            iTween.MoveTo(gameObject, tweenArgs);
        }
        else
        {
            tweenArgs.Add("oncomplete", "updateTile");
            tweenArgs.Add("oncompletetarget", gameObject);

            iTween.MoveTo(gameObject, tweenArgs);
        }
    }

    public void changeTo(bool isMerge = false)
    {
        isMergeTemp = isMerge;

        // The 0.2-second delay matches the moveTo tween time.
        Invoke("updateTile", 0.2f);
    }
}
