/*
 * Runs one driving mission scene from setup to result. Start reads the chosen car, mission and
 * difficulty from GlobalInit, keeps only that mission's object group, spawns the car, applies the
 * audio settings and starts the Countdown coroutine, which sets levelHasStarted at its end. From
 * then on Update runs the mission and sector timers, refreshes the lifes and zones HUD, and ends
 * the level on zero lifes, expired time or zero remaining zones by starting the failed or the
 * victory dialog coroutine. Those dialogs fly their buttons in with Shwubble, work out rank and
 * reason texts, and only then set their active flag. Update checks that flag before it reacts to
 * clicks that reload the scene or return to the menu through requestLoader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Advertisements;

public class LevelController : MonoBehaviour {

    /// <summary>
    /// When true, Start takes the car from the Car prefab's name and the mission from LoadMissionID
    /// instead of from GlobalInit.GameState.
    /// </summary>
    public bool loadOverride;
    /// <summary>
    /// Entered 1-based, like GameState.LoadMission. Start makes it 0-based and clamps it to the
    /// mission array, and from then on it indexes Missions and the CarStates condition arrays.
    /// </summary>
    public int LoadMissionID;
    /// <summary>
    /// Prefab spawned at "_startPos". Its name is also used to find the clone, to pick the car
    /// index under loadOverride, and as the key for saved ranks.
    /// </summary>
    public GameObject Car;
    /// <summary>
    /// 0-based index into GlobalInit.CarStates, taken from the 1-based GameState.LoadCar.
    /// </summary>
    private int LoadCarID;

    /// <summary>
    /// Scene objects for both difficulties. Start destroys the top group of the unused difficulty
    /// and every mission group except the loaded one.
    /// </summary>
    [System.Serializable]public class MissionProps
    {
        public GameObject topEasyGroup;
        public GameObject topNormalGroup;
            [System.Serializable]
            public class EasyProp
            {
                public string Name;
                public GameObject Group;
                /// <summary>
                /// Seeds the runtime zonesToComplete, which Countdown then lowers by one.
                /// </summary>
                public int zonesToComplete=1;
            }
        /// <summary>
        /// Indexed by LoadMissionID, so its order has to match the car's MissionEasyConditions.
        /// </summary>
        public EasyProp[] Easy;
            [System.Serializable]
            public class NormalProp
            {
                public string Name;
                public GameObject Group;
                public int zonesToComplete = 1;
            }
        /// <summary>
        /// Indexed by LoadMissionID, so its order has to match the car's MissionConditions.
        /// </summary>
        public NormalProp[] Normal;
    }
    public MissionProps Missions;

    /// <summary>
    /// The first entry is a full-screen overlay that fades out over 3 seconds. Each later entry is
    /// shown for one second in turn, and then every entry is destroyed.
    /// </summary>
    public GUITexture[] StartCounter;

    [System.Serializable]
    public class PauseDialogProps
    {
        public MenuTextButton Head;
        public MenuTextButton Continue;
        public MenuTextButton Restart;
        public MenuTextButton Exit;
        public GUITexture Overlay;
        /// <summary>
        /// Set while the pause dialog is open. Update hides the HUD while it is set and forces time
        /// scale and volume to 0.
        /// </summary>
        [HideInInspector]
        public bool active;
    }
    public PauseDialogProps PauseDialog;

    [System.Serializable]
    public class FinishFailedProps
    {
        public MenuTextButton Head;
        public MenuTextButton Restart;
        public MenuTextButton Exit;
        public GUITexture Overlay;
        public AudioSource Audio;
        /// <summary>
        /// Set only after every button has flown in. Update accepts Restart and Exit clicks only
        /// while it is set.
        /// </summary>
        [HideInInspector]
        public bool active;
    }
    public FinishFailedProps FinishFailed;

    [System.Serializable]
    public class FinishVictoryProps
    {
        public MenuTextButton Head;
        public MenuTextButton Restart;
        public MenuTextButton Exit;
        public MenuTextButton Next;
        /// <summary>
        /// Plays the rank animation once deterRank has a result. Its star and perfect audio objects
        /// keep playing when the victory music mutes the rest.
        /// </summary>
        public RankControl rankControl;
        public GUITexture Overlay;
        public AudioSource Audio;
        [HideInInspector]
        public bool active;
    }
    public FinishVictoryProps FinishVictory;

    [System.Serializable]
    public class OutHUD
    {
        public HudElement Lifes;
        public HudElement SectorTime;
        public HudElement Reason;
        public HudElement Zones;
    }
    public OutHUD outHUD;
    
    /// <summary>
    /// Starts at 1. The HUD shows zoneID - 1 as the number of zones reached, so a value of 1
    /// displays as 0.
    /// </summary>
    [HideInInspector]
    public int zoneID=1;
    /// <summary>
    /// Remaining-zone count fixed when the countdown ends, shown as the denominator on the HUD.
    /// </summary>
    private int zonesTotal;
    /// <summary>
    /// Value from the previous frame. A difference triggers a rumble on the zones element.
    /// </summary>
    private int lastZone;
    /// <summary>
    /// Value from the previous frame. A difference triggers a rumble on the lifes element.
    /// </summary>
    private int lastLife;

    [HideInInspector]
    public bool levelHasStarted;
    [HideInInspector]
    public bool levelHasFinished;

    /// <summary>
    /// Set in Start from the mission conditions. Update treats a value of exactly 0 as failure.
    /// </summary>
    [HideInInspector]
    public int lifes;
    /// <summary>
    /// Zones still needed. Update declares victory on the frame it reads 0.
    /// </summary>
    [HideInInspector]
    public int zonesToComplete; 

    /// <summary>
    /// When set, deterReason shows the ramp text instead of the zero-lifes text.
    /// </summary>
    [HideInInspector]
    public bool failByRamp; 

    /// <summary>
    /// total and current default to 15 seconds. offset is the level time at which the sector began,
    /// set by sectorTimeOffset.
    /// </summary>
    [System.Serializable]
    public class SectorTimer
    {
        public bool enabled;
        public bool failed;
        public float total=15;
        public float current=15;
        public float offset;
    }
    [HideInInspector]
    public SectorTimer sectorTimer;
    /// <summary>
    /// Set by deterSectorTimer. With it set, a failed sector turns the perfect and gold results in
    /// deterRank into 0.
    /// </summary>
    private bool deterSectorTime;
    [HideInInspector]
    public float startTimeOffset;                                                              
    /// <summary>
    /// Seconds left: timeTotal minus the time since the countdown ended.
    /// </summary>
    private float currentTime;
    private float timeTotal;

    /// <summary>
    /// Set as the last step of deterRank. dialogFinishVictory waits on it, and Update accepts
    /// victory clicks only after it is set.
    /// </summary>
    private bool determineRank;
    private int determinedRank; 

    [HideInInspector]
    public GameObject Player;

    /// <summary>
    /// Stays false until the countdown ends and is passed to the lifes rumble.
    /// </summary>
    private bool enableMistakeSound;
    /// <summary>
    /// Language name matched in every switch that picks a multiLangStrings translation.
    /// </summary>
    private string language;
    /// <summary>
    /// MobileCarController on the object named "Car", used to hide and show the driving HUD.
    /// </summary>
    private MobileCarController hudControl;

    void Start()
    {
        // A LoadAsEasy value of 1 selects the Easy arrays everywhere below.
        isEasy = (GlobalInit.GameState.LoadAsEasy == 1);
        // Under loadOverride the index comes from the prefab name, and a name that is not listed
        // gives 0.
        LoadCarID = loadOverride == false ? GlobalInit.GameState.LoadCar-1 : GetIdFromString(Car.name);
        LoadMissionID = loadOverride == false ? GlobalInit.GameState.LoadMission : LoadMissionID;
        LoadMissionID = LoadMissionID - 1;
        // Example: LoadMission 7 with five Easy missions becomes 6 and is clamped to 4. A value of
        // 0 becomes -1 and is clamped to 0.
        LoadMissionID = Mathf.Clamp(LoadMissionID, 0, isEasy==true? Missions.Easy.Length-1 : Missions.Normal.Length-1);

        if (isEasy == true)
        {
            lifes = GlobalInit.CarStates[LoadCarID].MissionEasyConditions[LoadMissionID].Lifes;
            // Both start from the mission's limit. Update recomputes currentTime every frame.
            timeTotal = currentTime = GlobalInit.CarStates[LoadCarID].MissionEasyConditions[LoadMissionID].TimeLimit;
            zonesToComplete = Missions.Easy[LoadMissionID].zonesToComplete;

            // DestroyImmediate removes the other difficulty at once. The unused missions of this
            // difficulty go through Destroy, which takes effect at the end of the frame.
            DestroyImmediate(Missions.topNormalGroup);
            for (int g = 0; g < Missions.Easy.Length; g++)
            {
                // The loaded group and all of its descendants are activated recursively, so the
                // groups can be stored inactive in the scene.
                if (g != LoadMissionID)
                    Destroy(Missions.Easy[g].Group);
                else
                    SetAllChildActive(Missions.Easy[g].Group, true);
            }
        }
        else
        {
            lifes = GlobalInit.CarStates[LoadCarID].MissionConditions[LoadMissionID].Lifes;
            timeTotal = currentTime = GlobalInit.CarStates[LoadCarID].MissionConditions[LoadMissionID].TimeLimit;
            zonesToComplete = Missions.Normal[LoadMissionID].zonesToComplete;

            DestroyImmediate(Missions.topEasyGroup);
            for (int h = 0; h < Missions.Normal.Length; h++)
            {
                if (h != LoadMissionID)
                    Destroy(Missions.Normal[h].Group);
                else
                    SetAllChildActive(Missions.Normal[h].Group, true);
            }
        }

        // The scene needs an object named "_startPos". Its position and rotation place the car.
        Transform StartPos = GameObject.Find("_startPos").transform;
        Instantiate(Car, StartPos.position, StartPos.rotation);
        // Instantiate names the copy after the prefab with "(Clone)" appended, and this lookup
        // depends on that name. The copy is then renamed "Player".
        Player = GameObject.Find(Car.name + "(Clone)");
        Player.name = "Player";
        // Looks the object up by the exact name "Car".
        hudControl = GameObject.Find("Car").GetComponent<MobileCarController>();
        // Extends two pixels past every screen edge. Example: on 800x480 the inset starts at
        // (-2,-2) and measures 804x484.
        Rect overlayInset = new Rect(-2, -2, Screen.width + 4, Screen.height + 4);
        PauseDialog.Overlay.pixelInset = FinishVictory.Overlay.pixelInset = FinishFailed.Overlay.pixelInset = overlayInset;
        // All three overlays start hidden. The dialogs and showLoadOverlay enable them.
        PauseDialog.Overlay.guiTexture.enabled = FinishVictory.Overlay.guiTexture.enabled = FinishFailed.Overlay.guiTexture.enabled = false;
        PauseDialog.Overlay.transform.position = new Vector3(0, 0, 4);
        // Stays hidden until showLoadOverlay runs just before a reload.
        simLoad.gameObject.SetActive(false);

        language = GlobalInit.Setting.SysLang;
        // A Music setting of 0 mutes and stops the AudioSource on each object tagged "Music".
        // Tagged objects without a source are skipped.
        if (GlobalInit.Setting.Music == 0)
        {
            GameObject[] muted = GameObject.FindGameObjectsWithTag("Music");
            foreach (GameObject mute in muted)
            {
                if (mute.GetComponent<AudioSource>() != null)
                {
                    mute.audio.mute = true;
                    mute.audio.Stop();
                }
            }
        }
        // The same for objects tagged "SoundFx" when the Sound setting is 0.
        if (GlobalInit.Setting.Sound == 0)
        {
            GameObject[] muted = GameObject.FindGameObjectsWithTag("SoundFx");
            foreach (GameObject mute in muted)
            {
                if (mute.GetComponent<AudioSource>() != null)
                {
                    mute.audio.mute = true;
                    mute.audio.Stop();
                }
            }
        }

        // Initializes Unity Ads so requestLoader can show an ad. The false argument turns test
        // mode off.
        Advertisement.Initialize("YOUR_GAME_ID", false);
        // Stops both finish sounds, so they play only when a dialog starts them.
        FinishFailed.Audio.Stop(); FinishVictory.Audio.Stop();
        GlobalInit.LogLevelStatus(lga, LevelLogState.Start);
        // Until Countdown sets levelHasStarted, Update neither runs the timers nor checks for the
        // end of the level.
        StartCoroutine(Countdown());
    }

    /// <summary>
    /// Runs the start sequence and then arms the level. The second loop spends one second on each
    /// entry after the first, so four entries take three seconds.
    /// </summary>
    private IEnumerator Countdown()
    {
        // Restores the volume, because the button handlers set it to 0 before reloading.
        AudioListener.volume = 1;
        Resources.UnloadUnusedAssets();
        hudControl.hudVisibility(false);
        for (int i = 0; i < StartCounter.Length; i++)
        {
            if (i == 0)
            {
                StartCounter[i].pixelInset = new Rect(0, 0, Screen.width + 5, Screen.height + 5);
                // Fades the first entry from visible to invisible over 3 seconds while the
                // numbered entries run.
                StartCoroutine(dialogOverlay(false, 3.0f, StartCounter[i]));
            }
            else
            {
                // Each numbered entry gets a 245 by 165 inset centred on its position and starts
                // hidden.
                StartCounter[i].pixelInset=new Rect(-122.5f, -82.5f, 245, 165);
                StartCounter[i].enabled = false;
            }
        }
        for(int i=0;i<StartCounter.Length;i++)
        {
            if (i != 0)
            {
                StartCounter[i].enabled = true;
                yield return new WaitForSeconds(1);
                StartCounter[i].enabled = false;
            }
        }

        foreach (GUITexture elem in StartCounter)
        {
            DestroyImmediate(elem.gameObject);
        }
        // The mission timer is measured from here. Example: the countdown ends at 4.2 s, so at
        // 10.2 s currentTime is timeTotal minus 6.
        startTimeOffset = Time.timeSinceLevelLoad;
        // Example: a mission configured with 3 zones leaves 2 here, and the HUD starts at 0/2.
        zonesToComplete--;
        zonesTotal = zonesToComplete;
        // Clears the dialog flags, which until now hold their serialized values.
        PauseDialog.active = FinishFailed.active = FinishVictory.active = false;
        hudControl.hudVisibility(true);
        levelHasStarted = enableMistakeSound = true;
    }

    /// <summary>
    /// Restarts the sector countdown from total at the current level time.
    /// </summary>
    public void sectorTimeOffset()
    {
        sectorTimer.offset = Time.timeSinceLevelLoad;
    }

    void Update()
    {
        if (levelHasStarted == true && levelHasFinished == false)
        {
            currentTime = timeTotal - (Time.timeSinceLevelLoad - startTimeOffset);
            // The sector countdown runs only while it is enabled and has not failed. Otherwise a
            // visible sector element gets its closing text and fades out.
            if (sectorTimer.enabled == true && sectorTimer.failed==false)
            {
                if (outHUD.SectorTime.visible == false && levelHasStarted==true)
                    outHUD.SectorTime.blend(true);
                // Example: total 15, offset 20 and a level time of 27 leave 8 seconds.
                sectorTimer.current = sectorTimer.total - (Time.timeSinceLevelLoad - sectorTimer.offset);
                // Rounded and clamped to 0..1000, so a slightly negative value shows as 0.
                outHUD.SectorTime.setText(Mathf.Clamp(Mathf.RoundToInt(sectorTimer.current), 0, 1000), "sec", true);
                // Once set, the flag keeps this branch from running again, and the else branch
                // takes over on the next frame.
                sectorTimer.failed = sectorTimer.current <= 0.0f;
            }
            else if (outHUD.SectorTime.visible == true)
            {
                // A failed sector shows multiLangStrings entry 0. A translation of one character
                // or less falls back to English.
                if (sectorTimer.failed == true)
                {
                    switch (language)
                    {
                        case "English":
                            outHUD.SectorTime.setText(-1, multiLangStrings[0].English);
                            break;
                        case "German":
                            outHUD.SectorTime.setText(-1, multiLangStrings[0].German.Length > 1 ? multiLangStrings[0].German : multiLangStrings[0].English);
                            break;
                        case "French":
                            outHUD.SectorTime.setText(-1, multiLangStrings[0].French.Length > 1 ? multiLangStrings[0].French : multiLangStrings[0].English);
                            break;
                        case "Russian":
                            outHUD.SectorTime.setText(-1, multiLangStrings[0].Russian.Length > 1 ? multiLangStrings[0].Russian : multiLangStrings[0].English);
                            break;
                        default:
                            outHUD.SectorTime.setText(-1, multiLangStrings[0].English);
                            break;
                    }
                }
                outHUD.SectorTime.blend(false);
            }
        }

        // The HUD elements show only after the countdown and while no dialog is active.
        bool showHud = !PauseDialog.active && !FinishVictory.active && !FinishFailed.active && levelHasStarted;

        outHUD.Lifes.gameObject.SetActive(showHud); outHUD.SectorTime.gameObject.SetActive(showHud); outHUD.Zones.gameObject.SetActive(showHud);
        // Compares with the previous frame, so any change to lifes, from here or elsewhere,
        // rumbles once.
        if (lifes != lastLife)
            outHUD.Lifes.doRumble(enableMistakeSound);
        // Negative counts display as 0.
        outHUD.Lifes.setText(Mathf.Max(lifes, 0), string.Empty);

        lastLife = lifes;

        // A change in the reached zone count rumbles the zones element once. Its argument is
        // always false here.
        if (zoneID - 1 != lastZone)
            outHUD.Zones.doRumble(false);
        outHUD.Zones.setText(zoneID - 1, "/" + zonesTotal.ToString());

        lastZone = zoneID - 1;

        if (levelHasStarted == true && levelHasFinished == false)
        {
            // Failure is tested first, so losing the last life or running out of time on the frame
            // the last zone completes counts as a failure.
            if (lifes == 0 || zonesToComplete == 0 || currentTime <= 0)
            {///levelLog
                // Set before the dialog coroutine starts, so this block runs only once per level.
                levelHasFinished = true;
                if (lifes == 0 || currentTime <= 0)
                {//fail
                    GlobalInit.LogLevelStatus(lga, LevelLogState.Fail);
                    StartCoroutine(dialogFinishFailed(true));
                }
                else if (zonesToComplete == 0)
                {//success
                    GlobalInit.LogLevelStatus(lga, LevelLogState.Success);
                    StartCoroutine(dialogFinishVictory(true));
                }
            }
        }

    ///FinishDialogFailed
        if (FinishFailed.active == true)
        {
            // Restart reloads the current scene, and Exit loads "loader_mm". Time scale goes back
            // to 1, and the listener stays muted until Countdown restores it after the load.
            if (Input.GetMouseButtonDown(0) && FinishFailed.Restart.guiText.HitTest(Input.mousePosition))
            {
                Time.timeScale = 1;
                AudioListener.volume = 0;
                GlobalInit.LogLevelStatus(lga, LevelLogState.RestartOnFail);
                showLoadOverlay();
                requestLoader(false);
            }
            if (Input.GetMouseButtonDown(0) && FinishFailed.Exit.guiText.HitTest(Input.mousePosition))
            {
                Time.timeScale = 1;
                AudioListener.volume = 0;
                requestLoader(true);
            }
        }

        // Victory buttons respond only after deterRank has finished.
        if (FinishVictory.active == true && determineRank==true)
        {
            // Next needs a further mission in the car's condition array. It advances
            // GameState.LoadMission, which Start reads after the reload, and the VAC counter that
            // requestLoader checks.
            if (Input.GetMouseButtonDown(0) && FinishVictory.Next.guiText.HitTest(Input.mousePosition) && LoadMissionID + 1 < (isEasy == true ? GlobalInit.CarStates[LoadCarID].MissionEasyConditions.Length : GlobalInit.CarStates[LoadCarID].MissionConditions.Length))
            {
                Time.timeScale = 1;
                AudioListener.volume = 0;
                GlobalInit.GameState.LoadMission++; GlobalInit.GameState.VAC++;
                showLoadOverlay();
                requestLoader(false);
            }
            if (Input.GetMouseButtonDown(0) && FinishVictory.Restart.guiText.HitTest(Input.mousePosition))
            {
                Time.timeScale = 1;
                AudioListener.volume = 0;
                GlobalInit.LogLevelStatus(lga, LevelLogState.RestartOnSuccess);
                showLoadOverlay();
                requestLoader(false);
            }
            if (Input.GetMouseButtonDown(0) && FinishVictory.Exit.guiText.HitTest(Input.mousePosition))
            {
                Time.timeScale = 1;
                AudioListener.volume = 0;
                requestLoader(true);
            }
        }

    ///PauseDialog
        if (Input.GetKeyUp(KeyCode.Escape) && levelHasFinished==false)
        {
            PauseDialog.active = true;
            hudControl.hudVisibility(false);
        } 
        // While paused, time scale and volume are forced to 0 and the dialog is shown again on
        // every frame.
        if (PauseDialog.active)
        {
            Time.timeScale = 0;
            AudioListener.volume = 0;
            PauseDialog.Overlay.guiTexture.enabled = PauseDialog.Exit.guiText.enabled = PauseDialog.Restart.guiText.enabled = PauseDialog.Continue.guiText.enabled = PauseDialog.Head.guiText.enabled = true;
            if (Input.GetMouseButtonDown(0) && PauseDialog.Exit.guiText.HitTest(Input.mousePosition))
            {
                Time.timeScale = 1;
                GlobalInit.LogLevelStatus(lga, LevelLogState.Cancel);
                requestLoader(true);
            }
            if (Input.GetMouseButtonDown(0) && PauseDialog.Restart.guiText.HitTest(Input.mousePosition))
            {
                Time.timeScale = 1;
                GlobalInit.LogLevelStatus(lga, LevelLogState.RestartOnPause);
                showLoadOverlay();
                requestLoader(false);
            }
            if (Input.GetMouseButtonDown(0) && PauseDialog.Continue.guiText.HitTest(Input.mousePosition))
            {
                // Continue hides the dialog and restores time and volume. The driving HUD returns
                // only if the countdown has ended.
                PauseDialog.Overlay.guiTexture.enabled = PauseDialog.active = PauseDialog.Restart.guiText.enabled = PauseDialog.Exit.guiText.enabled = PauseDialog.Continue.guiText.enabled = PauseDialog.Head.guiText.enabled = false;
                if (levelHasStarted)
                    hudControl.hudVisibility(true);
                AudioListener.volume = 1; Time.timeScale = 1;
            }
        }///PauseDialog
    }

    /// <summary>
    /// Mutes and stops every AudioSource whose object name differs from the fail music's object,
    /// then plays that music. All of this happens only if the music is not already playing.
    /// </summary>
    private IEnumerator dialogFinishFailed(bool visible)
    {
        if (FinishFailed.Audio.isPlaying == false)
        {
            AudioSource[] activeAudios = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
            foreach (AudioSource audio in activeAudios)
            {
                if (audio.gameObject.name != FinishFailed.Audio.gameObject.name)
                {
                    audio.mute = true;
                    audio.Stop();
                }
            }
            FinishFailed.Audio.Play();
        }
        hudControl.hudVisibility(false);
        FinishFailed.Overlay.guiTexture.enabled = true;
        StartCoroutine(dialogOverlay(visible, 1, FinishFailed.Overlay));
        // Head, Restart and Exit fly in BlendInOffset apart, and each Shwubble also waits its own
        // CallOffset.
        StartCoroutine(Shwubble(FinishFailed.Head, visible, FinishFailed.Head.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(FinishFailed.Restart, visible, FinishFailed.Restart.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(FinishFailed.Exit, visible, FinishFailed.Exit.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        // Set after three waits of 0.5 s, so clicks register about 1.5 s after the failure.
        // deterReason reads this flag to choose its texts.
        FinishFailed.active = visible;
        deterReason();
    }
    private IEnumerator dialogFinishVictory(bool visible)
    {
        // Also spares objects named like the rank control's star and perfect audio, so rank sounds
        // can play over the victory music.
        if (FinishVictory.Audio.isPlaying == false && FinishVictory.Audio != null)
        {
            AudioSource[] activeAudios = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
            foreach (AudioSource audio in activeAudios)
            {
                if (audio.gameObject.name != FinishVictory.Audio.gameObject.name
                    && audio.gameObject.name != FinishVictory.rankControl.AudioStar.name
                    && audio.gameObject.name != FinishVictory.rankControl.AudioPerfect.name)
                {
                    audio.mute = true;
                    audio.Stop();
                }
            }
            FinishVictory.Audio.Play();
        }
        hudControl.hudVisibility(false);
        FinishVictory.Overlay.guiTexture.enabled = true;
        StartCoroutine(dialogOverlay(visible, 1, FinishVictory.Overlay));
        StartCoroutine(Shwubble(FinishVictory.Head, visible, FinishVictory.Head.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        // The rank is worked out between the head and the buttons. The loop polls once per frame
        // until deterRank sets determineRank.
        StartCoroutine(deterRank());
        while(determineRank==false)
        {
            yield return new WaitForEndOfFrame();
        }
        StartCoroutine(Shwubble(FinishVictory.Restart, visible, FinishVictory.Restart.shwubbleParameter.fromToSide));

        // Next flies in only if the car has a further mission of this difficulty, the same test
        // Update applies to the click.
        if (isEasy == true)
        {
            if (LoadMissionID + 1 < GlobalInit.CarStates[LoadCarID].MissionEasyConditions.Length)
            {
                yield return new WaitForSeconds(BlendInOffset);
                StartCoroutine(Shwubble(FinishVictory.Next, visible, FinishVictory.Next.shwubbleParameter.fromToSide));
            }
        }
        else
        {
            if (LoadMissionID + 1 < GlobalInit.CarStates[LoadCarID].MissionConditions.Length)
            {
                yield return new WaitForSeconds(BlendInOffset);
                StartCoroutine(Shwubble(FinishVictory.Next, visible, FinishVictory.Next.shwubbleParameter.fromToSide));
            }
        }
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(FinishVictory.Exit, visible, FinishVictory.Exit.shwubbleParameter.fromToSide));
        // deterReason reads this flag to choose the victory texts.
        FinishVictory.active = visible;
        deterReason();
    }

    /// <summary>
    /// Turns on the sector check in deterRank for the rest of the scene.
    /// </summary>
    public void deterSectorTimer()
    {
        deterSectorTime=true;
    }

    /// <summary>
    /// Rank 4 is perfect, 3 gold, 2 silver, 1 a plain win, and 0 means no rank. Elapsed time is
    /// timeTotal - currentTime, and each lower tier is tried only while determinedRank is still 0.
    /// </summary>
    private IEnumerator deterRank()
    {
        //PERFECT
            if (isEasy == true)
            {
                // Example: Lifes 3, TimePerfect 30 and TimeGold 45. Finishing with 3 lifes after
                // 25 s gives 4; after 40 s the gold block gives 3.
                if (lifes == GlobalInit.CarStates[LoadCarID].MissionEasyConditions[LoadMissionID].Lifes &&
                timeTotal - currentTime <= GlobalInit.CarStates[LoadCarID].MissionEasyConditions[LoadMissionID].TimePerfect)
                {
                    // With the sector check on, a failed sector writes 0 here and leaves the
                    // decision to the lower tiers.
                    if (deterSectorTime == true)
                        determinedRank = sectorTimer.failed == true ? 0 : 4;
                    else
                        determinedRank = 4;
                }
            }
            else
            {
                if (lifes == GlobalInit.CarStates[LoadCarID].MissionConditions[LoadMissionID].Lifes &&
                timeTotal - currentTime <= GlobalInit.CarStates[LoadCarID].MissionConditions[LoadMissionID].TimePerfect)
                {
                    if (deterSectorTime == true)
                        determinedRank = sectorTimer.failed == true ? 0 : 4;
                    else
                        determinedRank = 4;
                }
            }//PERFECT

        //GOLD
            if (isEasy == true)
            {
                if (determinedRank == 0 && lifes == GlobalInit.CarStates[LoadCarID].MissionEasyConditions[LoadMissionID].Lifes && timeTotal - currentTime <= GlobalInit.CarStates[LoadCarID].MissionEasyConditions[LoadMissionID].TimeGold)
                {
                    if (deterSectorTime == true)
                        determinedRank = sectorTimer.failed == true ? 0 : 3;
                    else
                        determinedRank = 3;
                }
            }
            else
            {
                if (determinedRank == 0 && lifes == GlobalInit.CarStates[LoadCarID].MissionConditions[LoadMissionID].Lifes && timeTotal - currentTime <= GlobalInit.CarStates[LoadCarID].MissionConditions[LoadMissionID].TimeGold)
                {
                    if (deterSectorTime == true)
                        determinedRank = sectorTimer.failed == true ? 0 : 3;
                    else
                        determinedRank = 3;
                }
            }
        //GOLD

        //SILVER
            if (isEasy == true)
            {
                if (determinedRank == 0)
                {
                    // Silver needs only one condition: no life lost, or elapsed time within
                    // TimeGold. It ignores the sector. Example: 2 of 3 lifes after 40 s with
                    // TimeGold 45 gives 2.
                    if (lifes == GlobalInit.CarStates[LoadCarID].MissionEasyConditions[LoadMissionID].Lifes || timeTotal - currentTime <= GlobalInit.CarStates[LoadCarID].MissionEasyConditions[LoadMissionID].TimeGold)
                    {
                        determinedRank = 2;
                    }
                }
            }
            else
            {
                if (determinedRank == 0)
                {
                    if (lifes == GlobalInit.CarStates[LoadCarID].MissionConditions[LoadMissionID].Lifes || timeTotal - currentTime <= GlobalInit.CarStates[LoadCarID].MissionConditions[LoadMissionID].TimeGold)
                    {
                        determinedRank = 2;
                    }
                }
            }
        //SILVER

        //WON
            if (determinedRank == 0)
            {
                // Any remaining life gives 1; otherwise the rank stays 0.
                if (lifes > 0)
                    determinedRank = 1;
            }
        //WON

        if (determinedRank > GlobalInit.GameState.getRank(Car.name, LoadMissionID + 1, isEasy))
        {
            // Saved only when it beats the stored rank for this car and 1-based mission, so a
            // weaker run keeps the best rank.
            GlobalInit.GameState.setRank(Car.name, LoadMissionID + 1, determinedRank, isEasy);
        }
        // Waits a frame before starting the animation. Setting determineRank last releases
        // dialogFinishVictory and the victory buttons.
        yield return new WaitForEndOfFrame();
        FinishVictory.rankControl.callRankAnim(determinedRank);
        determineRank=true;
    }

    /// <summary>
    /// Collects the texts from multiLangStrings entries 2 to 6 whose conditions hold for the
    /// finished run, then keeps only those that match the open dialog. A translation of length 0 or
    /// 1 falls back to English.
    /// </summary>
    private void deterReason()
    {
        string sectorfailed = string.Empty;
        string zerolifes = string.Empty;
        string PerfectFailed = string.Empty;
        string TimeFail = string.Empty;
        string RampFail = string.Empty;

        // Entry 3 applies when every life is gone.
        if (lifes == 0)
        {
            int which = 3;
            switch (language)
            {
                case "English":
                    zerolifes = multiLangStrings[which].English;
                    break;
                case "German":
                    zerolifes = multiLangStrings[which].German.Length > 1 ? multiLangStrings[which].German : multiLangStrings[which].English;
                    break;
                case "French":
                    zerolifes = multiLangStrings[which].French.Length > 1 ? multiLangStrings[which].French : multiLangStrings[which].English;
                    break;
                case "Russian":
                    zerolifes = multiLangStrings[which].Russian.Length > 1 ? multiLangStrings[which].Russian : multiLangStrings[which].English;
                    break;
                default:
                    zerolifes = multiLangStrings[which].English;
                    break;
            }
        }
        // Entry 6 applies when another component marked the failure as caused by a ramp.
        if (failByRamp == true)
        {
            int which = 6;
            switch (language)
            {
                case "English":
                    RampFail = multiLangStrings[which].English;
                    break;
                case "German":
                    RampFail = multiLangStrings[which].German.Length > 1 ? multiLangStrings[which].German : multiLangStrings[which].English;
                    break;
                case "French":
                    RampFail = multiLangStrings[which].French.Length > 1 ? multiLangStrings[which].French : multiLangStrings[which].English;
                    break;
                case "Russian":
                    RampFail = multiLangStrings[which].Russian.Length > 1 ? multiLangStrings[which].Russian : multiLangStrings[which].English;
                    break;
                default:
                    RampFail = multiLangStrings[which].English;
                    break;
            }
        }
        if (isEasy == true)
        {
            // Entry 5 applies when the elapsed time reached TimeGold. Example: TimeGold 45 and a
            // finish after 45 s or later.
            if (timeTotal - currentTime >= GlobalInit.CarStates[LoadCarID].MissionEasyConditions[LoadMissionID].TimeGold)
            {
                int which = 5;
                switch (language)
                {
                    case "English":
                        TimeFail = multiLangStrings[which].English;
                        break;
                    case "German":
                        TimeFail = multiLangStrings[which].German.Length > 1 ? multiLangStrings[which].German : multiLangStrings[which].English;
                        break;
                    case "French":
                        TimeFail = multiLangStrings[which].French.Length > 1 ? multiLangStrings[which].French : multiLangStrings[which].English;
                        break;
                    case "Russian":
                        TimeFail = multiLangStrings[which].Russian.Length > 1 ? multiLangStrings[which].Russian : multiLangStrings[which].English;
                        break;
                    default:
                        TimeFail = multiLangStrings[which].English;
                        break;
                }
            }
        }
        else
        {
            if (timeTotal - currentTime >= GlobalInit.CarStates[LoadCarID].MissionConditions[LoadMissionID].TimeGold)
            {
                int which = 5;
                switch (language)
                {
                    case "English":
                        TimeFail = multiLangStrings[which].English;
                        break;
                    case "German":
                        TimeFail = multiLangStrings[which].German.Length > 1 ? multiLangStrings[which].German : multiLangStrings[which].English;
                        break;
                    case "French":
                        TimeFail = multiLangStrings[which].French.Length > 1 ? multiLangStrings[which].French : multiLangStrings[which].English;
                        break;
                    case "Russian":
                        TimeFail = multiLangStrings[which].Russian.Length > 1 ? multiLangStrings[which].Russian : multiLangStrings[which].English;
                        break;
                    default:
                        TimeFail = multiLangStrings[which].English;
                        break;
                }
            }
        }
        if (isEasy == true)
        {
            // Entry 4 applies when at least one life was lost but not all of them.
            if (lifes < GlobalInit.CarStates[LoadCarID].MissionEasyConditions[LoadMissionID].Lifes && lifes > 0)
            {
                int which = 4;
                switch (language)
                {
                    case "English":
                        PerfectFailed = multiLangStrings[which].English;
                        break;
                    case "German":
                        PerfectFailed = multiLangStrings[which].German.Length > 1 ? multiLangStrings[which].German : multiLangStrings[which].English;
                        break;
                    case "French":
                        PerfectFailed = multiLangStrings[which].French.Length > 1 ? multiLangStrings[which].French : multiLangStrings[which].English;
                        break;
                    case "Russian":
                        PerfectFailed = multiLangStrings[which].Russian.Length > 1 ? multiLangStrings[which].Russian : multiLangStrings[which].English;
                        break;
                    default:
                        PerfectFailed = multiLangStrings[which].English;
                        break;
                }
            }
        }
        else
        {
            if (lifes < GlobalInit.CarStates[LoadCarID].MissionConditions[LoadMissionID].Lifes && lifes > 0)
            {
                int which = 4;
                switch (language)
                {
                    case "English":
                        PerfectFailed = multiLangStrings[which].English;
                        break;
                    case "German":
                        PerfectFailed = multiLangStrings[which].German.Length > 1 ? multiLangStrings[which].German : multiLangStrings[which].English;
                        break;
                    case "French":
                        PerfectFailed = multiLangStrings[which].French.Length > 1 ? multiLangStrings[which].French : multiLangStrings[which].English;
                        break;
                    case "Russian":
                        PerfectFailed = multiLangStrings[which].Russian.Length > 1 ? multiLangStrings[which].Russian : multiLangStrings[which].English;
                        break;
                    default:
                        PerfectFailed = multiLangStrings[which].English;
                        break;
                }
            }
        }
        // Entry 2 applies when the last computed sector time reached 0.
        if (sectorTimer.current <= 0)
        {
            int which = 2;
            switch (language)
            {
                case "English":
                    sectorfailed = multiLangStrings[which].English;
                    break;
                case "German":
                    sectorfailed = multiLangStrings[which].German.Length > 1 ? multiLangStrings[which].German : multiLangStrings[which].English;
                    break;
                case "French":
                    sectorfailed = multiLangStrings[which].French.Length > 1 ? multiLangStrings[which].French : multiLangStrings[which].English;
                    break;
                case "Russian":
                    sectorfailed = multiLangStrings[which].Russian.Length > 1 ? multiLangStrings[which].Russian : multiLangStrings[which].English;
                    break;
                default:
                    sectorfailed = multiLangStrings[which].English;
                    break;
            }
        }
        // The fail dialog lists the zero-lifes text, except when a ramp caused the failure, and
        // the ramp text. Victory lists the time, lost-life and sector texts. Each text ends with a
        // newline.
        string toWrite =
            (zerolifes.Length > 0 && FinishFailed.active==true && failByRamp==false ? zerolifes + "\n" : string.Empty) +
            (RampFail.Length > 0 && FinishFailed.active == true ? RampFail + "\n" : string.Empty) +
            (TimeFail.Length > 0 && FinishVictory.active==true ? TimeFail + "\n" : string.Empty) +
            (PerfectFailed.Length > 0 && FinishVictory.active == true ? PerfectFailed + "\n" : string.Empty) +
            (sectorfailed.Length > 0 && FinishVictory.active == true ? sectorfailed + "\n" : string.Empty) +
        string.Empty;

        // With nothing to show, the Reason element is destroyed rather than hidden.
        if (toWrite.Length <= 0)
        {
            Destroy(outHUD.Reason.gameObject);
        }
        else
        {
            outHUD.Reason.setText(-1, toWrite, false);
            outHUD.Reason.blend(true);
        }
    }


    /// <summary>
    /// Load indicator, inactive from Start until showLoadOverlay.
    /// </summary>
    public MenuTextButton simLoad;

    /// <summary>
    /// Reuses the pause overlay as an opaque grey backdrop at z 20 behind simLoad before the scene
    /// reloads.
    /// </summary>
    private void showLoadOverlay()
    {
        simLoad.gameObject.SetActive(true);
        PauseDialog.Overlay.color = new Color(0.5f, 0.5f, 0.5f, 1);
        PauseDialog.Overlay.transform.position = new Vector3(0, 0, 20);
        PauseDialog.Overlay.guiTexture.enabled = true;
    }
 
    /// <summary>
    /// Fades the element's alpha over duration seconds of level time, then sets its enabled state
    /// to enable. A true enable fades toward 1 and a false one toward 0. Example: hiding over 3 s,
    /// after 1 s the ratio is 2/3 and alpha is about 0.67.
    /// </summary>
    private IEnumerator dialogOverlay(bool enable, float duration, GUITexture element)
    {
        float timeOffset = Time.timeSinceLevelLoad;
        float durationTotal = duration;
        
        Color color = enable ? new Color(0.5f,0.5f,0.5f,0) : new Color(0.5f,0.5f,0.5f,0.5f);
        element.color = color;

        // Stops once less than 0.01 s remains, so the last alpha written is close to the target
        // but not exactly on it.
        while (duration > 0.01f)
        {
            // Time.timeSinceLevelLoad follows Time.timeScale, so the fade stops advancing while
            // time scale is 0.
            duration = durationTotal - (Time.timeSinceLevelLoad - timeOffset);
            color.a = enable ? Mathf.Lerp(1, 0, duration / durationTotal) : Mathf.Lerp(0, 1, duration / durationTotal);
            element.color = color;
            yield return new WaitForEndOfFrame();
        }
        element.enabled = enable;
    }

    /// <summary>
    /// Delay in seconds between consecutive dialog elements.
    /// </summary>
    private float BlendInOffset=0.5f;

    /// <summary>
    /// Slides a button along one axis between its Position and a point outside it, fading it in or
    /// out. Left/Right move x and Top/Bottom move y.
    /// </summary>
    private IEnumerator Shwubble(MenuTextButton button, bool flyIn, MenuTextButton.ShwubbleProps.Side dir)
    {
        Color MyColor = button.fonts.CustomColor;
        float myLerp = 0;

        // The slide takes about 1/DriveSpeed seconds, so the clamp allows 0.1 to 10 s. Example: a
        // speed of 2 gives about 0.5 s.
        float DriveSpeed = Mathf.Clamp(button.shwubbleParameter.DriveSpeed, 0.1f, 10);

        Vector2 origine = new Vector2(button.Position.x, button.Position.y);
        float outside, from, to;
        if (dir == MenuTextButton.ShwubbleProps.Side.Left || dir == MenuTextButton.ShwubbleProps.Side.Right)
        {
            // Example: origin x 0.4 and DistanceInPercent 1 give a start point of -1.4 for Left
            // and 1.4 for Right.
            outside = dir == MenuTextButton.ShwubbleProps.Side.Left ? -(origine.x + button.shwubbleParameter.DistanceInPercent) : (origine.x + button.shwubbleParameter.DistanceInPercent);
            from = flyIn ? outside : origine.x; to = flyIn ? origine.x : outside;
        }
        else
        {
            outside = dir == MenuTextButton.ShwubbleProps.Side.Bottom ? -(origine.y + button.shwubbleParameter.DistanceInPercent) : (origine.y + button.shwubbleParameter.DistanceInPercent);
            from = flyIn ? outside : origine.y; to = flyIn ? origine.y : outside;
        }

        // The button appears only after its own CallOffset.
        yield return new WaitForSeconds(button.shwubbleParameter.CallOffset);
        button.guiText.material.color = flyIn ? new Color(MyColor.r, MyColor.g, MyColor.b, 0) : new Color(MyColor.r, MyColor.g, MyColor.b, 1);
        button.guiText.enabled = true;
        // Mathf.Lerp clamps its factor, so overshooting 1 on the last frame still lands exactly on
        // the target.
        while (myLerp < 1)
        {
            myLerp += Time.deltaTime * DriveSpeed;
            button.transform.position = dir == MenuTextButton.ShwubbleProps.Side.Left || dir == MenuTextButton.ShwubbleProps.Side.Right
                                        ? new Vector3(Mathf.Lerp(from, to, myLerp), origine.y, button.Position.zOrder)
                                        : new Vector3(origine.x, Mathf.Lerp(from, to, myLerp), button.Position.zOrder);
            // Flying in, alpha rises as the square of progress. Flying out, it drops linearly from
            // the font colour's alpha.
            button.guiText.material.color = flyIn
                                           ? new Color(MyColor.r, MyColor.g, MyColor.b, Mathf.Pow(myLerp, 2))
                                           : new Color(MyColor.r, MyColor.g, MyColor.b, MyColor.a - myLerp);
            yield return new WaitForEndOfFrame();
        }
        // The button component ends enabled after flying in and disabled after flying out.
        button.enabled = flyIn;
    }

    /// <summary>
    /// Maps a car prefab name to its index. A name that is not listed returns 0, the same as
    /// "Compact".
    /// </summary>
    private int GetIdFromString(string name)
    {
        int output=0;
        switch (name)
        {
            case "Compact":
                output = 0;
                break;
            case "Elegant":
                output = 1;
                break;
            case "Mountain":
                output = 2;
                break;
            case "Country":
                output = 3;
                break;
            case "Villian":
                output = 4;
                break;
        }
        return output;
    }

    /// <summary>
    /// One UI text in four languages. Entries are picked by fixed index in Update and deterReason,
    /// and a translation of length 0 or 1 falls back to English.
    /// </summary>
    [System.Serializable]
    public class multiLangString
    {
        public string usingName;
        public string English;
        public string German;
        public string French;
        public string Russian;
    }
    public multiLangString[] multiLangStrings;

    /// <summary>
    /// Set in Start from GameState.LoadAsEasy. It picks the Easy or Normal arrays throughout the
    /// class.
    /// </summary>
    private bool isEasy;
    private ShowResult vaRespond;
    /// <summary>
    /// When the VAC counter is 4 or more, it is reset to 0 and an ad is shown if Unity Ads is
    /// initialized and ready. Either way the method then loads "loader_mm" for the menu or reloads
    /// the current scene. The ad result is stored in vaRespond through the callback.
    /// </summary>
    void requestLoader(bool menu)
    {
        if (GlobalInit.GameState.VAC >= 4)
        {
            GlobalInit.GameState.VAC = 0;
            if (Advertisement.isInitialized && Advertisement.IsReady())
            {
                Advertisement.Show(string.Empty, new ShowOptions { resultCallback = result => { vaRespond = result; } });
            }
            if (menu == true)
                Application.LoadLevel("loader_mm");
            else
                Application.LoadLevel(Application.loadedLevel);
        }
        else
        {
            if (menu == true)
                Application.LoadLevel("loader_mm");
            else
                Application.LoadLevel(Application.loadedLevel);
        }
    }

    /// <summary>
    /// Recursively sets this object and every descendant to the same active state.
    /// </summary>
    void SetAllChildActive(GameObject go, bool state)
    {
        go.SetActive(state);
        foreach(Transform child in go.transform)
        {
            SetAllChildActive(child.gameObject, state);
        }
    }

    /// <summary>
    /// Passed with each level state to GlobalInit.LogLevelStatus.
    /// </summary>
    public string lga;
}
