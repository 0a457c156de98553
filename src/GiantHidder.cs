using UnityEngine;

/// <summary>
/// The character entering the zone sends the giant to hide at hidePoint; breaker also breaks the link.
/// </summary>
public class GiantHidder: MonoBehaviour {

    public Transform hidePoint;
    public bool breaker;

    void OnTriggerEnter( Collider other ) {
        if( other.name == "Character" ) {
            GiantManager.manager.GoHide( hidePoint.position, breaker );
        }
    }
}
