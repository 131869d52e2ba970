using UnityEngine;

/// <summary>
/// The action word of a tappable button. MenuManager reads it from every collider a tap hits.
/// </summary>
public class ButtonId : MonoBehaviour
{
    public string who;
}
