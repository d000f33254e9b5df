/*
 * Dresses an NPC car with a material that depends on quality and parks it with full brake and a
 * small random steer. At quality 1 or below it waits 2 s, moves the BecomeStatic objects out to
 * its parent, then destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class NpcController : MonoBehaviour
{
    public MeshRenderer[] ApplyMats;
    public GameObject[] BecomeStatic;
    private NpcCarController carControl;

    void Start()
    {
        var lowMat = GlobalInit.Setting.Quality <= 1;
        var mat = (Material)Resources.Load("Materials/" + (lowMat ? "npc_lo" : "npc_hi"));
        mat.mainTexture = (Texture2D)Resources.Load("Textures/" + (lowMat ? "npc_lo" : "npc_hi"));

        foreach (var renderer in ApplyMats)
        {
            // sharedMaterial makes every listed renderer use the one loaded asset rather than a
            // copy per renderer.
            renderer.sharedMaterial = mat;
        }

        carControl = GetComponent<NpcCarController>();
        carControl.npcSteer = UnityEngine.Random.Range(-0.3f, 0.3f);
        carControl.npcGas = 0f;
        carControl.npcBrake = 1f;

        if (lowMat) StartCoroutine(makeStatic());
    }

    IEnumerator makeStatic()
    {
        Debug.Log(name + " become static.");
        yield return new WaitForSeconds(2f);
        foreach (var go in BecomeStatic)
        {
            // Reparenting first keeps these objects alive when Destroy below removes this object
            // and its children.
            go.transform.parent = transform.parent;
        }
        foreach (var go in BecomeStatic)
        {
            go.transform.localScale = Vector3.one;
        }
        Destroy(gameObject);
    }
}
