/*
 * Declares enumerations with explicit integer values for ad banner layout and targeting, tween
 * direction and enable or disable conditions, a native dialog mode, and achievement type and
 * state.
 */
using UnityEngine;
using NativeDialogModes;

public enum AdGender
{
	UNKNOWN = 0,
	MALE = 1,
	FEMALE = 2
}

public enum AdHorizontalPosition
{
	CENTER_HORIZONTAL = 0,
	LEFT = 1,
	RIGHT = 2
}

public enum AdMockupStyle
{
	DARK = 0,
	LIGHT = 1
}

public enum AdOrientation
{
	HORIZONTAL = 0,
	VERTICAL = 1
}

public enum AdSize
{
	BANNER = 0,
	IAB_MRECT = 1,
	IAB_BANNER = 2,
	IAB_LEADERBOARD = 3,
	SMART_BANNER = 4
}

public enum AdVerticalPosition
{
	CENTER_VERTICAL = 0,
	TOP = 1,
	BOTTOM = 2
}

namespace AnimationOrTween
{
	/// <summary>
	/// Reverse and Forward are -1 and 1, so the sign gives the direction and zero is Toggle.
	/// </summary>
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1
	}

	/// <summary>
	/// Uses the same -1, 0, 1 values as Direction.
	/// </summary>
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1
	}

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1
	}
}

namespace NativeDialogModes
{
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE = 0,
		FAST_APP_SWITCH_SHARE_DIALOG = 1
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Internal, so visible only within this assembly.
	/// </summary>
	internal enum GPGACType
	{
		Type_Standard = 0x0,
		Type_Incremental = 0x1
	}
	
	internal enum GPGACState
	{
		State_Unlocked = 0x0,
		State_Revealed = 0x1,
		State_Hidden  =  0x2
	}
}
