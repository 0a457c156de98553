/*
 * Flies a projectile from initPos to a random point near a target along a constant-acceleration
 * arc, then moves it in further hops until it has dropped 120 units in y, and then deactivates it.
 * startAnim picks the landing point and starts the outer coroutine, which runs the single-hop
 * coroutine once per hop. The end-of-level subscription is added in Awake and removed in
 * OnDestroy. GameEnd stops every running flight.
 */
using System.Collections;
using UnityEngine;
using Fabric;

public class Projectile : BackBone
{
    public float radius;
    public Vector3 initPos;
    public float rotationSpeed;

    public Transform cube;
    public GameObject coliderGO;
	
    void Awake()
    {
		CharacterManager.manager.CharacterReachedEndOfLevel += OnCharacterReachedEndOfLevel;
    }
    
    protected override void OnDestroy()
    {
    	base.OnDestroy();
       	CharacterManager.manager.CharacterReachedEndOfLevel -= OnCharacterReachedEndOfLevel;
    }

    public void startAnim(Vector3 centerTarget)
    {
        setInitPos();
        // Flight time lies between 3 and 5 seconds.
        float time = Random.value * 2f + 3f;

        // Arguments are packed into one object[] for the string-named coroutine; false turns off
        // square-root easing.
        StartCoroutine("AnimateGravityCoroutine", new object[]{getTarget(centerTarget), time, false});
    }

    public void OnCharacterReachedEndOfLevel()
    {
        FabricManager.Instance.GetComponentByName("AudioManager_SFX_BigStoneFall").Volume = 0.1f;
    }

    public void setInitPos()
    {
        transform.position = initPos;
    }

    Vector3 getTarget(Vector3 centerTarget)
    {
        // Picks a point within radius of the target in the XY plane, then casts along +Z to land
        // it on a surface; if nothing is hit, the point is kept.
        Vector2 randomPos = Random.insideUnitCircle * radius;
        Vector3 target = new Vector3(randomPos.x, randomPos.y, 0) + centerTarget;
        Ray ray = new Ray(target, Vector3.forward);
        RaycastHit hit;

        if(Physics.Raycast(ray, out hit))
            target = hit.point;

        return target;
    }

    IEnumerator AnimateGravityCoroutine(object[] parameters)
    {
        Vector3 dest = (Vector3)parameters[0];
        // Each later hop keeps dest's x and z and lowers y by 7 more; from a gap of 60 it takes 9
        // hops to pass 120.
        float distanceY = initPos.y - dest.y;

        yield return StartCoroutine("AnimateGravitySingleCoroutine", new object[]{parameters[0], parameters[1], parameters[2]});

        while(distanceY < 120)
        {
             
            Vector3 nextPos = dest;
            distanceY += 7;
            nextPos.y = initPos.y - distanceY;

            float duration = Random.value * 2f + 3f; 

            yield return StartCoroutine("AnimateGravitySingleCoroutine", new object[]{nextPos, duration, parameters[2]});
        }


        gameObject.SetActive(false);      
    }
        
    IEnumerator AnimateGravitySingleCoroutine(object[] parameters)
    {
        // Waits one frame before starting, but only when the game is not paused.
        if(!GameManager.manager.isPaused) yield return null;
                
        Vector3 targetPos = (Vector3)parameters[0];
        float duration = (float)parameters[1];
        bool applySqrt = (bool)parameters[2];
        Vector3 rotationVel = Random.insideUnitSphere * rotationSpeed;
        float elapsedTime = 0.0f;

        // Hop start point, shadowing the initPos field.
        Vector3 initPos = transform.position;

        // Solves p = p0 + v0·t + ½·a·t² for v0 with a = (0,0,g); for g 9.81, 4 s and no z gap,
        // v0.z = -19.62.
        Vector3 velocity0 = (targetPos - initPos - 1f / 2f * duration * duration * new Vector3 (0, 0, Physics.gravity.magnitude)) / duration;
        
        coliderGO.GetComponent<FS_ShadowSimple>().girth = 0;
        while(elapsedTime < duration)
        {
            float k = Mathf.Clamp01( elapsedTime / duration);
            if(applySqrt)
                k = Mathf.Sqrt(k);
            
            float abstractElapsedTime = k * duration;

            // The shadow girth stays 0 for the first half of the hop and then follows elapsed
            // time.
            if(elapsedTime > duration/2)
            	coliderGO.GetComponent<FS_ShadowSimple>().girth = (elapsedTime);

            transform.position = initPos + velocity0 * abstractElapsedTime + 1f / 2f * abstractElapsedTime * abstractElapsedTime * (new Vector3(0, 0, Physics.gravity.magnitude));
            cube.rotation *= Quaternion.Euler(rotationVel);

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        EventManager.Instance.PostEvent("SFX_BigStoneFall");
        // Snaps to the exact target, since the last frame can stop short of it.
        transform.position = targetPos;
    }

    protected override void GameEnd()
    {
        base.GameEnd();

        StopAllCoroutines();
    }
}
