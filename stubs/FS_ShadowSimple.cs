// Stand-in for the FS_ShadowSimple blob-shadow plug-in: only what the game's scripts call. No
// shadow is drawn; girth is the shadow's size, which the scripts set.
using UnityEngine;

public class FS_ShadowSimple : MonoBehaviour {
    public float girth = 1f;
}
