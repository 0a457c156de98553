/*
 * Relays this collider's trigger callbacks as events. Enter is raised only for the character's
 * object, while stay and exit are raised for any collider.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class DistantTrigger: MonoBehaviour {
    public delegate void TriggerEvent( Collider other );
    public event TriggerEvent OnEnter;
    public event TriggerEvent OnStay;
    public event TriggerEvent OnExit;

    void OnTriggerEnter( Collider other ) {
        if( other.gameObject == CharacterManager.manager.gameObject ) {
            if( OnEnter != null ) { OnEnter( other ); }
        }
    }


    void OnTriggerStay( Collider other ) {
        if( OnStay != null ) { OnStay( other ); }
    }


    void OnTriggerExit( Collider other ) {
        if( OnExit != null ) { OnExit( other ); }
    }
}
