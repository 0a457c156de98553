/*
 * Pre-creates a pool of inactive projectiles at this object's position and fires them at a target.
 * While killWithFire is set and the game is not paused, it launches projByShoot pooled projectiles
 * every delay seconds. The end-of-level event clears killWithFire, which stops further volleys.
 */
using UnityEngine;
using System.Collections.Generic;

public class Eruption : MonoBehaviour
{
    public float delay;
    private float timer;
    public int projByShoot;
    public Transform target;

    public int projectilesPool;
    private int poolIndex = -1;
    public GameObject projectileGO;
    public List<Projectile> projectiles = new List<Projectile>();


    public bool killWithFire;

    void Start() 
    {
       
        Vector3 startPos = transform.position;
        for (int i = 0; i < projectilesPool; i++)
        {
            Projectile proj = ((GameObject)(Instantiate(projectileGO, transform.position, transform.rotation))).GetComponent<Projectile>();
            proj.initPos = startPos;
            projectiles.Add((proj).GetComponent<Projectile>());
            // Pooled projectiles stay inactive until Update picks them for a volley.
            proj.gameObject.SetActive(false);
        }
        CharacterManager.manager.CharacterReachedEndOfLevel += OnCharacterReachedEndOfLevel;
    }

    void Update()
    {

        if (killWithFire && !GameManager.manager.isPaused)
        {
            timer -= Time.deltaTime;
            // timer starts at 0, so the first volley fires on the first eligible frame.
            if (timer <= 0)
            {
                for (int i = 0; i < projByShoot; i++)
                {
                    // Cycles through the pool and wraps after the last slot; with a pool of 4 and
                    // 3 per shot, volleys use slots 0,1,2 then 3,0,1.
                    if (poolIndex < projectilesPool - 1)
                        poolIndex++;
                    else
                        poolIndex = 0;


                    projectiles[poolIndex].gameObject.SetActive(true);
                    projectiles[poolIndex].startAnim(target.position);
                }
                timer = delay;
            }
        }
    }
    void OnCharacterReachedEndOfLevel()
    {
        killWithFire = false; 
    }
		
}
