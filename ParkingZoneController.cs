/*
 * Drives one numbered parking zone in a level's ordered sequence. Each zone registers with
 * LevelController. Once the car's front and rear points exist, it compares them each frame with
 * its own test markers and shows a decal texture and tint for the state: next, wrong, here, turn
 * around, align, waiting or cleared. Holding both points within precision for clearingTime seconds
 * clears the zone. That advances LevelController's zoneID so the next zone takes over, and then
 * this component removes itself.
 */
using UnityEngine;
using System.Collections;

public class ParkingZoneController : MonoBehaviour
{
    /// <summary>
    /// Decal transform and textures for each zone state. texWait holds the countdown frames shown
    /// while the car holds its position.
    /// </summary>
    [System.Serializable]
    public class ParkZoneDecal
    {
        public Transform element;
        public Texture2D texWrong;
        public Texture2D texTurn;
        public Texture2D texHere;
        public Texture2D texMatch;
        public Texture2D texClear;
        public Texture2D texNext;
        public Texture2D[] texWait;
    }

    public int id;
    public float precision = 0.15f;
    public float clearingTime = 5f;
    public Transform test_front;
    public Transform test_rear;
    public Color baseColor;
    public Color matchColor;
    public Color waitColor;
    public Color clearedColor;
    public Color wrongColor;
    public Color turnColor;
    public Color nextColor = new Color(0.627f, 0.588f, 0.471f, 0f);

    public ParkZoneDecal parkZoneDecal;

    private LevelController levelControl;

    private Transform cars_front;
    private Transform cars_rear;
    public bool frontChecked;
    public bool rearChecked;
    private float timeToClear;
    private float timeArrived;
    private float finalValue;
    private bool requestOffset;
    private bool wrongTurn;
    private bool pointsIdentified;
    [HideInInspector] public bool passed;

    private Material decalTex;

    void Start()
    {
        levelControl = GameObject.Find("_logic").GetComponent<LevelController>();

        // Raises the decal 1.9 units above the zone. renderer.material then gives this zone its
        // own decal material, so its texture changes affect no other zone.
        parkZoneDecal.element.position += Vector3.up * 1.9f;
        decalTex = parkZoneDecal.element.renderer.material;
        decalTex.mainTexture = null;

        if(levelControl.zoneID == id)
        {
            decalTex.mainTexture = parkZoneDecal.texHere;
        }

        // Any precision under 0.4, including the 0.15 default, is replaced: 0.6 in easy mode,
        // otherwise 0.4.
        if(precision < 0.4f) precision = GlobalInit.GameState.LoadAsEasy == 1 ? 0.6f : 0.4f;

        // Each zone counts itself in here, and clearing it counts back down.
        levelControl.zonesToComplete++;
        StartCoroutine(waitForPoints());
    }

    void requestTimeOffset()
    {
        requestOffset = true;
        timeArrived = Time.time;
    }

    IEnumerator waitForPoints()
    {
        // The loop ends as soon as either point object exists.
        while(!GameObject.Find("point_frontal") && !GameObject.Find("point_rear"))
        {    
            yield return new WaitForEndOfFrame();
        }

        cars_front = GameObject.Find("point_frontal").transform;
        cars_rear = GameObject.Find("point_rear").transform;
        pointsIdentified = true;
    }

    void Update()
    {
        parkZoneDecal.element.LookAt(Camera.main.transform.position);

        if(pointsIdentified)
        {
            // Only the current zone runs the fine checks, while it is not yet passed and the car's
            // front is within 3 units. From 3 to 12 units only the direction is checked. Anything
            // else shows the zone's place in the sequence.
            if(levelControl.zoneID == id && !passed && Vector3.Distance(cars_front.position, transform.position) < 3f)
            {
                var frontDist = Vector3.Distance(cars_front.position, test_front.position);
                var rearDist = Vector3.Distance(cars_rear.position, test_rear.position);
                // DeltaAngle gives the signed yaw difference from -180 to 180, and beyond 110
                // either way the car faces the wrong way. A car at yaw 10 against a marker at 190
                // gives 180, so the turn decal is shown.
                var dif = Mathf.DeltaAngle(cars_front.rotation.eulerAngles.y, test_front.rotation.eulerAngles.y);
                
                frontChecked = frontDist < precision;
                rearChecked = rearDist < precision;
                wrongTurn = dif > 110f || dif < -110f;

                // Each texture change first compares against the current texture, so it runs once
                // per change of state, not every frame. The tint goes to this object's own
                // renderer, and the texture goes to the decal element's material.
                if(wrongTurn && decalTex.mainTexture != parkZoneDecal.texTurn)
                {
                    decalTex.mainTexture = parkZoneDecal.texTurn;
                    renderer.material.SetColor("_TintColor", turnColor);
                }

                if(!frontChecked || !rearChecked)
                {
                    if(!wrongTurn && decalTex.mainTexture != parkZoneDecal.texMatch)
                    {
                        decalTex.mainTexture = parkZoneDecal.texMatch;
                        renderer.material.SetColor("_TintColor", matchColor);
                    }
                }

                // This uses the previous frame's timeToClear, so the countdown shows only from the
                // second aligned frame.
                if(frontChecked && rearChecked && timeToClear > 0.01f)
                {
                    // Maps elapsed time to 8 wait frames: the slope is 8 / clearingTime. With
                    // clearingTime 5, 2.5 s gives 4.0, so frame 4, clamped to the last texture.
                    finalValue = timeToClear * (8f / clearingTime);

                    decalTex.mainTexture = parkZoneDecal.texWait[Mathf.Clamp(Mathf.FloorToInt(finalValue), 0, parkZoneDecal.texWait.Length - 1)];
                    renderer.material.SetColor("_TintColor", waitColor);
                }

                if(frontChecked && rearChecked)
                {
                    // The arrival time is taken on the first aligned frame only. Losing either
                    // point resets it, so the wait must be unbroken.
                    if(!requestOffset) requestTimeOffset();
                    timeToClear = Time.time - timeArrived;

                    // The zone passes once the car has stayed aligned longer than clearingTime, 5
                    // s by default.
                    passed = timeToClear > clearingTime;
                }
                else
                {
                    timeToClear = 0f;
                    requestOffset = false;
                }
            }
            else if(levelControl.zoneID == id && !passed && Vector3.Distance(cars_front.position, transform.position) < 12f)
            {
                var dif = Mathf.DeltaAngle(cars_front.rotation.eulerAngles.y, test_front.rotation.eulerAngles.y);
                wrongTurn = dif > 110f || dif < -110f;
                
                if(wrongTurn && decalTex.mainTexture != parkZoneDecal.texTurn)
                {
                    decalTex.mainTexture = parkZoneDecal.texTurn;
                    renderer.material.SetColor("_TintColor", turnColor);
                }

                if(!wrongTurn && decalTex.mainTexture != parkZoneDecal.texHere)
                {
                    decalTex.mainTexture = parkZoneDecal.texHere;
                    renderer.material.SetColor("_TintColor", baseColor);
                }
            } 
            else
            {
                // For zones after the current one, the next one reads as next and all later ones
                // as wrong. Earlier zones keep their current texture.
                if(levelControl.zoneID + 1 == id && decalTex.mainTexture != parkZoneDecal.texNext)
                {
                    decalTex.mainTexture = parkZoneDecal.texNext;
                    renderer.material.SetColor("_TintColor", nextColor);
                }

                if(levelControl.zoneID == id && decalTex.mainTexture != parkZoneDecal.texHere)
                {
                    decalTex.mainTexture = parkZoneDecal.texHere;
                    renderer.material.SetColor("_TintColor", baseColor);
                }
    
                if(levelControl.zoneID + 1 < id && decalTex.mainTexture != parkZoneDecal.texWrong)
                {
                    decalTex.mainTexture = parkZoneDecal.texWrong;
                    renderer.material.SetColor("_TintColor", wrongColor);
                }
            }

            // Runs in the frame the zone is passed, and Destroy(this) at the end keeps it from
            // running again.
            if(passed && decalTex.mainTexture != parkZoneDecal.texClear)
            {
                decalTex.mainTexture = parkZoneDecal.texClear;
                renderer.material.SetColor("_TintColor", clearedColor);
                // Advancing zoneID hands the active state to the zone with the next id.
                levelControl.zoneID ++;
                levelControl.zonesToComplete--;
                parkZoneDecal.element.animation.Play();
                switch (GlobalInit.Setting.SysLang)
                    {
                        case "English":
                            levelControl.outHUD.SectorTime.setText(-1, levelControl.multiLangStrings[1].English, false);
                            break;
                        case "German":
                            // A translation of one character or less counts as missing, and the
                            // English text is shown instead.
                            levelControl.outHUD.SectorTime.setText(-1, levelControl.multiLangStrings[1].German.Length > 1 ? levelControl.multiLangStrings[1].German : levelControl.multiLangStrings[1].English, false);
                            break;
                        case "French":
                            levelControl.outHUD.SectorTime.setText(-1, levelControl.multiLangStrings[1].French.Length > 1 ? levelControl.multiLangStrings[1].French : levelControl.multiLangStrings[1].English, false);
                            break;
                        case "Russian":
                            levelControl.outHUD.SectorTime.setText(-1, levelControl.multiLangStrings[1].Russian.Length > 1 ? levelControl.multiLangStrings[1].Russian : levelControl.multiLangStrings[1].English, false);
                            break;
                        default:
                            levelControl.outHUD.SectorTime.setText(-1, levelControl.multiLangStrings[1].English, false);
                            break;
                    }
                levelControl.sectorTimer.enabled = false;
                GameObject.Find("audio_env").GetComponent<AudioEnvironment>().playIndirect("zoneComplete");
                Destroy(this);
            }

        }

    }

}
