/*
 * Keeps this object, which carries the CharacterManager, turned toward the wall hit by a ray cast
 * around the giant while the character is off the ground.
 */
using UnityEngine;

public class GiantRotate: MonoBehaviour {

    public GameObject GiantGO;
    public float distValue;

    void Start() {
        SnapToCollider( true );
    }

    void SnapToCollider( bool setup ) {
        Vector3 GiantPos = GiantGO.transform.position;
        GiantPos.y = transform.position.y;
        Vector3 fromGiantToMebpy = (GiantPos - transform.position).normalized;
        // A lerp factor of 0.6 gives 0.4 of the horizontal direction to the giant plus 0.6 of the
        // forward direction.
        Ray ray = new Ray( transform.position, Vector3.Lerp( fromGiantToMebpy, transform.forward, 0.6f ) );
        RaycastHit hit;
        if( Physics.Raycast( ray, out hit, float.PositiveInfinity ) ) {
            if( hit.collider.tag != "Ground" && hit.collider.tag != "interactiveObject" ) {
                Vector3 fwd = new Vector3( hit.normal.x, 0, hit.normal.z ).normalized;

                transform.position = Vector3.Lerp( transform.position, hit.point + hit.normal * 2, Time.deltaTime * 1f );
                // Eases toward a point 2 units out from the hit surface and rotates so the back
                // points along the surface's horizontal normal, which leaves the front facing the
                // wall.
                Quaternion toRotate = Quaternion.FromToRotation( -transform.forward, fwd ) * transform.rotation;
                transform.rotation = Quaternion.Slerp( transform.rotation, toRotate, Time.deltaTime * 3f );
            }
        }
    }

    void LateUpdate() {
        if( GetComponent<CharacterManager>().state != CharacterManager.STATE.grounded ) {
            SnapToCollider( false );
        }
    }
}
