/*
 * Records each entering collider's name and makes the giant grab the character on contact.
 */
using UnityEngine;

public class GiantGrab: MonoBehaviour {

    public string lastCollide;

    void OnTriggerEnter( Collider other ) {
        lastCollide = other.name;
        if( other.name == "Character" ) {
            GiantManager.manager.grabCharac( this.gameObject );
        }
    }
}
