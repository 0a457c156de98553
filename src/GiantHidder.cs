using UnityEngine;

/// <summary>
/// Data holder: where the giant hides and whether hiding also breaks the link.
/// </summary>
public class GiantHidder: MonoBehaviour {

    public Transform hidePoint;
    public bool breaker;
}
