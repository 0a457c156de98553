/*
 * Drives the glow of two materials by lerping their color between a dim grey and white. The
 * m_LierreMat material pulses throughout play and brightens fully while the character is in a
 * wall-grip interaction zone. The destructible material pulses while the character is inside the
 * destruct zone. Each effect is a coroutine that moves a 0 to 1 value every frame. Play resets
 * state and restarts the grass pulse, Menu drops the interaction subscriptions, and destroying the
 * rock or the player dying stops the pulses.
 */
using UnityEngine;
using System.Collections;

public class FXManager: BackBone {
    public static FXManager manager;

    public Material m_LierreMat;
    public AnimationCurve GlowValue;
    public Material m_DestructibleMat;

    Color m_LightMaxColor = new Color( 1f, 1f, 1f );
    Color m_LightMinColor = new Color( 0.6f, 0.6f, 0.6f );

    float m_CurrentValueGrassColor;
    float m_CurrentValueRockColor;

    bool m_DestructHasBeenDestroyed;

    /// <summary>
    /// The first instance is kept across scene loads; any later copy destroys its own object.
    /// </summary>
    void Awake() {
        if( !manager ) {
            manager = this;
            DontDestroyOnLoad( this.gameObject );
        } else {
            Destroy( this.gameObject );
        }
        isReady = true;
    }

    protected override void myStart() {
        base.myStart();
        ScenarioManager.manager.PlayerDied += OnPlayerDied;
        CharacterManager.manager.ExitDestructZone += OnExitDestructZone;
        CharacterManager.manager.EnterDestructZone += OnEnterDestructZone;
    }

    protected override void Play() {
        base.Play();
        m_LierreMat = LevelManager.manager.currentLevelParameter.LierreMat;
        CharacterRayManager.EnterInteractionZone += onEnterIZ;
        CharacterRayManager.LeaveInteractionZone += onExitIZ;
        // Coroutines are started and stopped by name because StopCoroutine with a string only
        // stops coroutines that were started with that string.
        StopCoroutine( "EnlightGrass" );
        StopCoroutine( "PulseLightGrass" );
        StartCoroutine( "PulseLightGrass" );
        m_DestructHasBeenDestroyed = false;
    }

    protected override void Menu() {
        base.Menu();
        CharacterRayManager.EnterInteractionZone -= onEnterIZ;
        CharacterRayManager.LeaveInteractionZone -= onExitIZ;
    }

    void onEnterIZ( LEVEL_INTERACTION li ) {
        if( li == LEVEL_INTERACTION.WALL_GRIP ) {
            StopCoroutine( "PulseLightGrass" );
            StartCoroutine( "EnlightGrass" );
        }
    }

    void onExitIZ( LEVEL_INTERACTION li ) {
        if( li == LEVEL_INTERACTION.WALL_GRIP ) {
            StopCoroutine( "EnlightGrass" );
            StartCoroutine( "PulseLightGrass" );
        }
    }

    IEnumerator EnlightGrass() {
        // The value rises at 2.25 per second and is used directly, not through the curve. From 0
        // it reaches 1 in about 0.44 s; then the coroutine ends and the color holds at white.
        while( m_CurrentValueGrassColor < 1f ) {
            if( GameManager.manager.isPaused ) {
                yield return null;
            }
            m_CurrentValueGrassColor += 2.25f * Time.deltaTime;
            m_LierreMat.color = Color.Lerp( m_LightMinColor, m_LightMaxColor, m_CurrentValueGrassColor );
            yield return null;
        }
    }

    IEnumerator PulseLightGrass() {
        // The value starts falling and flips direction only after it crosses below 0 or above 1.
        // After EnlightGrass the value is at least 1, so the pulse begins by dimming.
        bool shouldIlluminate = false;
        while( true ) {
            if( GameManager.manager.isPaused ) {
                yield return null;
            }
            if( m_CurrentValueGrassColor > 1f ) {
                shouldIlluminate = false;
            } else if( m_CurrentValueGrassColor < 0f ) {
                shouldIlluminate = true;
            }

            if( shouldIlluminate ) {
                // At 1.25 per second a full sweep from 0 to 1 takes 0.8 s. GlowValue reshapes the
                // value before Color.Lerp, which clamps its factor to 0 to 1.
                m_CurrentValueGrassColor += 1.25f * Time.deltaTime;
                float valueFromCurve = GlowValue.Evaluate( m_CurrentValueGrassColor );
                m_LierreMat.color = Color.Lerp( m_LightMinColor, m_LightMaxColor, valueFromCurve );
            } else {
                m_CurrentValueGrassColor -= 1.25f * Time.deltaTime;
                float valueFromCurve = GlowValue.Evaluate( m_CurrentValueGrassColor );
                m_LierreMat.color = Color.Lerp( m_LightMinColor, m_LightMaxColor, valueFromCurve );
            }
            yield return null;
        }
    }

    IEnumerator PulseRock() {
        bool shouldIlluminate = false;
        while( true ) {
            if( GameManager.manager.isPaused ) {
                yield return null;
            }
            if( m_CurrentValueRockColor > 1f ) {
                shouldIlluminate = false;
            } else if( m_CurrentValueRockColor < 0f ) {
                shouldIlluminate = true;
            }

            if( shouldIlluminate ) {
                // Same scheme as the grass pulse, but at 5 per second a sweep takes 0.2 s.
                m_CurrentValueRockColor += 5f * Time.deltaTime;
                float valueFromCurve = GlowValue.Evaluate( m_CurrentValueRockColor );
                m_DestructibleMat.color = Color.Lerp( m_LightMinColor, m_LightMaxColor, valueFromCurve );
            } else {
                m_CurrentValueRockColor -= 5f * Time.deltaTime;
                float valueFromCurve = GlowValue.Evaluate( m_CurrentValueRockColor );
                m_DestructibleMat.color = Color.Lerp( m_LightMinColor, m_LightMaxColor, valueFromCurve );
            }

            yield return null;
        }
    }

    protected void OnEnterDestructZone() {
        // After the rock is destroyed, entering or leaving the zone no longer touches its pulse.
        if( !m_DestructHasBeenDestroyed ) {
            StartCoroutine( "PulseRock" );
        }
    }

    protected void OnExitDestructZone() {
        if( !m_DestructHasBeenDestroyed ) {
            StopCoroutine( "PulseRock" );
        }
    }

    /// <summary>
    /// The flag stops the destruct zone events from restarting the pulse afterwards, leaving the
    /// rock at full brightness until the next level starts.
    /// </summary>
    public void OnDestructDestroyed() {
        StopCoroutine( "PulseRock" );
        m_DestructibleMat.color = m_LightMaxColor;
        m_DestructHasBeenDestroyed = true;
    }

    protected void OnPlayerDied() {
        // Stops every coroutine, the grass pulse included, which stays off until the next Play
        // restarts it.
        StopAllCoroutines();
    }
}
