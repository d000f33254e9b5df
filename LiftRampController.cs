/*
 * Moves this object up by Height and back down forever, each leg timed by the public fields. Start
 * fixes both end points, then a chain of coroutines runs: each one, when done, starts the next, so
 * it travels to the top, waits, travels down, waits, and repeats. Only the first cycle is preceded
 * by StartOffsetTime, and WaitAtStartTime applies from the second cycle on.
 */
using UnityEngine;
using System.Collections;

public class LiftRampController : MonoBehaviour {

    private Transform Element;
    private Vector3 EndVector = new Vector3(4f, 0, 0);
    private Vector3 StartVector = new Vector3(-4f, 0, 0);

    public float Height;
    public float StartOffsetTime;
    public float WaitAtStartTime;
    public float TravelStartToEndTime;
    public float WaitAtEndTime;
    public float TravelEndToStartTime;

    void Start()
    {
        Element = transform;
        // Start and end are world positions, as the travel coroutines move the world position.
        StartVector = transform.position;
        EndVector = transform.position + Vector3.up * Height;
        StartCoroutine(Delay());
    }

    public IEnumerator Delay()
    {
        if (StartOffsetTime > 0f) yield return new WaitForSeconds(StartOffsetTime);
        StartCoroutine(TravelToEnd(Element, EndVector, TravelStartToEndTime));
    }

    public IEnumerator TravelToEnd(Transform transform, Vector3 position, float timeToMove)
    {
        var currentPos = transform.position;
        var t = 0f;
        while (t < 1)
        {
            // Steps t by the share of timeToMove this frame covers: with timeToMove 2 and a 0.02 s
            // frame that is 0.01 per frame, about 100 frames. Lerp clamps t to 1, so the last step
            // lands exactly on the target even when t overshoots.
            t += Time.deltaTime / timeToMove;
            transform.position = Vector3.Lerp(currentPos, position, t);
            yield return new WaitForEndOfFrame();
        }
        StartCoroutine(WaitAtEndPosition());
    }

   public IEnumerator WaitAtEndPosition()
   {
       yield return new WaitForSeconds(WaitAtEndTime);
       StartCoroutine(TravelToStart(Element, StartVector, TravelEndToStartTime));
   }

   public IEnumerator TravelToStart(Transform transform, Vector3 position, float timeToMove)
   {
       var currentPos = transform.position;
       var t = 0f;
       while (t < 1)
       {
           t += Time.deltaTime / timeToMove;
           transform.position = Vector3.Lerp(currentPos, position, t);
           yield return new WaitForEndOfFrame();
       }
       StartCoroutine(WaitAtStartPosition());
   }

   public IEnumerator WaitAtStartPosition()
   {
       yield return new WaitForSeconds(WaitAtStartTime);
       StartCoroutine(TravelToEnd(Element, EndVector, TravelStartToEndTime));
   }
}
