// Stand-in for the AdMob banner plug-in (an ad service, not rebuilt): it only prints when the banner
// shows or hides.
using UnityEngine;

public class AdMobPlugin : MonoBehaviour
{
	bool visible;

	public void Show ()
	{
		visible = true;
		Debug.Log ("[ad] banner shown");
	}

	public void Hide ()
	{
		visible = false;
		Debug.Log ("[ad] banner hidden");
	}

	public bool IsVisible () { return visible; }
}
