/*
 * Makes a physics obstacle that costs the player one life when the car chassis first hits it and
 * knocks it upward. Depending on quality, it is then removed, frozen or left in place. On quality
 * 1 and up, a warning decal follows the obstacle and plays its on animation when the tracked actor
 * comes near. That actor is _tempTarget until waitForPlayer finds an object named Car.
 */
using UnityEngine;
using System.Collections;

public class ObstacleController : MonoBehaviour 
{
    public enum TerminationMode { Sleep, Terminate, Never }

    [System.Serializable]
    public class Fx
    {
        public Transform warning;
        public float warningDist = 8f;
    }

    public TerminationMode terminationMode;
    public int TerminateTimeInSec;
    public float liftForce;
    public float cogDepth;

    [HideInInspector]
    public bool enableWarning;

    public Fx effects;

    private Transform mWarning;
    private Transform mWarningActor;
    private bool hitDetected;
    private bool showDecal;
    private bool playIdle;

    private LevelController levelControl;

    void Start()
    {
        levelControl = GameObject.Find("_logic").GetComponent<LevelController>();
        // The random suffix, 0 to 9998, helps tell obstacles apart in the log lines below.
        gameObject.name = gameObject.name + "_" + Random.Range(0, 9999);

        switch(GlobalInit.Setting.Quality)
        {
            case 0: //low
                terminationMode = TerminationMode.Terminate;
                rigidbody.interpolation = RigidbodyInterpolation.None;
            break;
            case 1: //medium
                terminationMode = TerminationMode.Sleep;
                rigidbody.interpolation = RigidbodyInterpolation.None;
            break;
            case 2: //hi
                terminationMode = TerminationMode.Never;
                rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            break;
            case 3: //hi
                terminationMode = TerminationMode.Never;
                rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            break;
            default: //low
                terminationMode = TerminationMode.Terminate;
                rigidbody.interpolation = RigidbodyInterpolation.None;
            break;
        }

        enableWarning = GlobalInit.Setting.Quality >= 1;

        if(enableWarning)
        {
            mWarning = effects.warning;
            mWarningActor = GameObject.Find("_tempTarget").transform;
            mWarning.localScale = Vector3.zero;
            mWarning.animation["warning_decal_on"].speed = 2f;
        }
        else
        {
            enableWarning = false;
            Destroy(effects.warning.gameObject);
        }

        if(cogDepth != 0f)
        {
            // Moves the center of mass up by cogDepth in the body's local space, and a negative
            // value lowers it.
            rigidbody.centerOfMass += Vector3.up * cogDepth;
        }

        StartCoroutine(waitForPlayer());
    }

    IEnumerator waitForPlayer()
    {
        // Polls once per frame until an object named Car exists, then makes it the warning's
        // distance target.
        while(!GameObject.Find("Car"))
        {    
            yield return new WaitForEndOfFrame();
        }
        
        mWarningActor = GameObject.Find("Car").transform;
    }

    void Update()
    { 
        if(hitDetected)
        {
            // Only hit obstacles are checked, so one knocked off the track is removed once it
            // falls below y -10. Destroy takes effect at the end of the frame, so the log line
            // after it can still read the name.
            if(rigidbody.transform.position.y <= -10f)
            {
                Destroy(gameObject);
                Debug.Log(gameObject.name + ": <Terminated_Out_Of_Bounds>");
            }
        }

        if(enableWarning)
        {
            var myPos = transform.position;
            // The decal tracks the obstacle's x and z but keeps its own height, and it faces the
            // camera.
            mWarning.position = new Vector3(myPos.x, mWarning.position.y, myPos.z);
            mWarning.LookAt(Camera.main.transform.position);

            var dist = Vector3.Distance(myPos, mWarningActor.transform.position);

            // The two thresholds keep the decal from flickering: with warningDist 8 it turns on
            // under 8 and off only beyond 9.6, with no change in between.
            if(!showDecal && dist < effects.warningDist)
            {
                mWarning.animation.Play("warning_decal_on");
                showDecal = true;
                playIdle = true;
            }
            else if(showDecal && dist > effects.warningDist * 1.2f)
            {
                playIdle = false;
                mWarning.animation.Play("warning_decal_off");
                showDecal = false;
            }

            // playIdle lets the idle loop start once, after the on animation has finished playing.
            if(playIdle && !mWarning.animation.isPlaying)
            {
                mWarning.animation.Play("warning_decal_idle");
                playIdle = false;
            }

            if(hitDetected)
            {
                Destroy(mWarning.gameObject);
                enableWarning = false;
            }
        }
    }

    void OnCollisionEnter(Collision collInfo)
    {
        // Layer 12 marks an obstacle that has already been hit, so only the first chassis contact
        // lifts it and starts a timer. hitDetected also guards the loss of a life.
        if(gameObject.layer != 12 && collInfo.collider.gameObject.layer == LayerMask.NameToLayer("chassie"))
        {
            gameObject.layer = 12;
            rigidbody.AddForce(Vector3.up * liftForce, ForceMode.Impulse);
            if(!hitDetected) levelControl.lifes--;
            hitDetected = true;

            if(terminationMode == TerminationMode.Terminate)
            {
                StartCoroutine(WaitForTermination());
            }
            else if(terminationMode == TerminationMode.Sleep)
            {
                StartCoroutine(WaitForSleepByTime());
            }
        }
    }

    IEnumerator WaitForTermination()
    {
        // The setting in whole seconds is the delay before removal here, and before freezing in
        // the sleep case.
        yield return new WaitForSeconds(TerminateTimeInSec);
        Destroy(gameObject);
    }

    IEnumerator WaitForSleepByTime()
    {
        yield return new WaitForSeconds(TerminateTimeInSec);
        // Sleeping keeps the obstacle visible but takes it out of physics and collisions.
        rigidbody.isKinematic = true;
        rigidbody.detectCollisions = false;
    }

}
