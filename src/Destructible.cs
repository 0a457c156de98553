/*
 * Tracks the hit points of a breakable wall. Every physical collision starts a damage coroutine
 * that lowers HP, reports it, pulses the wall's drop animation and bounces the character. At zero
 * HP the wall hides, an anchor appears, the volcano is set to kill with fire, the boulders are
 * released and the character is thrown upward. Entering the destruct zone swaps in the punch hint.
 */
using UnityEngine;
using System.Collections;

public class Destructible: MonoBehaviour {
    public delegate void DestructibleEvent();
    public event DestructibleEvent OnDestroyed;
    public delegate void TakeDamageDlg(int hp);
    public event TakeDamageDlg TookDmg;

    public GameObject invisibleAnchor;

    public int HP = 3;

    public GameObject GFXWall;
    public Eruption Volcano;
    public Scorpion TargetedScorpion;
    public GameObject BouldersContainer;
    Rigidbody[] Boulders;

    void Start() {
        Boulders = BouldersContainer.GetComponentsInChildren<Rigidbody>();
        CharacterManager.manager.EnterDestructZone += OnCharacterEnterDestructZone;
    }

    void OnCollisionEnter( Collision other )
    {
        StartCoroutine( TakeDmg() );
    }

    public IEnumerator TakeDmg() {

        // With the default HP of 3, the third hit brings it to 0 and runs the destruction branch
        // below.
        HP--;

        if( TookDmg != null ) {
            TookDmg(HP);
        }

        Animator wallAnimator = GFXWall.GetComponent<Animator>();
        wallAnimator.SetBool( "isDrop", true );
        Fabric.EventManager.Instance.PostEvent( "SFX_BigStoneFall", Fabric.EventAction.PlaySound );
        // isDrop stays true only until the end of the frame, so the animator sees a one-frame
        // pulse rather than a held state.
        yield return new WaitForEndOfFrame();
        wallAnimator.SetBool( "isDrop", false );
        CharacterManager.manager.Bounce();

        // Bits of Wall drop
        
        if (HP <= 0)
        {

            transform.parent.gameObject.SetActive(false);
            GFXWall.SetActive(false);

            invisibleAnchor.SetActive(true);

            Volcano.killWithFire = true;
            for (int i = 0; i < Boulders.Length; i++)
            {
                Boulders[i].isKinematic = false;
                // The boulders were kinematic until now. The negative vertical factor pushes each
                // one downward, with a random sideways part of up to 2 along its right axis.
                Boulders[i].AddForce(Vector3.up * Random.Range(-5f, -7.5f) + Boulders[i].transform.right * Random.Range(-2f, 2f));

                // Only the first boulder decides the outcome. With the scorpion hidden,
                // OnDestroyed is raised; with it visible, that boulder is launched at it at 20
                // units per second instead.
                if (i == 0)
                {
                    if (!TargetedScorpion.m_visible)
                    {
                        if(OnDestroyed != null) {
                            OnDestroyed();
                        }
                    }
                    else
                    {
                        Boulders[i].rigidbody.velocity = (TargetedScorpion.transform.position - Boulders[i].transform.position).normalized * 20f;
                    }
                }
            }

            if (!CharacterManager.manager.rigidbody.isKinematic)
            {
                CharacterManager.manager.rigidbody.velocity = Vector3.up * 15f;
            }

            FXManager.manager.OnDestructDestroyed();
        }
    }

    void OnCharacterEnterDestructZone()
    {
        HintManager.SetActiveHint(HintManager.Texts.NONE);
        HintManager.SetActiveHint(HintManager.Texts.L2_PUNCHONE);
    }
}
