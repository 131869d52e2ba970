// Stand-in for NGUI, the Unity UI library (not on any registry): widgets that hold what they show,
// with no atlas or renderer behind them.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = new Color (1, 1, 1);
	public int width, height;
}

public class UILabel : UIWidget
{
	public string text = "";
	public Color effectColor;
}

public class UISprite : UIWidget
{
	public string spriteName;

	// There is no atlas to take a size from, so the size stays as it is.
	public void MakePixelPerfect () { }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 960;
}

public class UIDrawCall
{
	public enum Clipping { None, SoftClip }
}

public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.SoftClip;
}

public static class NGUITools
{
	// Sets the object's state; an object turned on whose children are all off turns them on too.
	public static void SetActive (GameObject go, bool state)
	{
		go.SetActive (state);
		if (!state) return;
		foreach (Transform child in go.transform.children) if (child.gameObject.activeSelf) return;
		foreach (Transform child in go.transform.children) SetActive (child.gameObject, true);
	}
}
