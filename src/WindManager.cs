/*
 * Every few seconds, sets the Wind parameter on the level ambience timeline from the character's
 * height, easing toward the new value rather than jumping.
 */
using UnityEngine;
using System.Collections;
using Fabric.TimelineComponent;
public class WindManager : BackBone {
    Transform m_CharacterTransform;
    TimelineParameter m_tp;
    float m_WantedValue;

    protected override void myStart()
    {
        base.myStart();
        m_CharacterTransform = CharacterManager.manager.transform;
        m_tp = SoundUtils.GetTimelineParameterByName(Fabric.FabricManager.Instance.GetComponentByName("AudioManager_AMB_Level_01_Timeline") as Fabric.TimelineComponent.TimelineComponent,
                                                                     "Wind");
        // Starting it by name lets GameEnd stop it with StopCoroutine("WindCR").
        StartCoroutine("WindCR");
    }

    IEnumerator WindCR()
    {
        float tpValue = 0.0f;
        float inc = 0f;
        while (true)
        {
            // The target is 5% of height, so y=40 gives 2.0.
            m_WantedValue = m_CharacterTransform.position.y * 0.05f;
            tpValue = m_tp.GetValue();
            inc = 0f;
            while (inc <1f)
            {
                m_tp.SetValue(Mathf.Lerp(tpValue, m_WantedValue, inc));
                // inc grows by 2 per second, so each ramp takes about 0.5 s before the 5 s wait.
                inc += Time.deltaTime * 2f;
                yield return null;
            }
            yield return new WaitForSeconds(5.0f);
        }
    }

    protected override void GameEnd()
    {
        base.GameEnd();
        StopCoroutine("WindCR");
    }

}
