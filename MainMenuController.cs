/*
 * Drives a 3D main menu made of several text-button menus: main, options, control size, credits,
 * car selection, difficulty and missions. Each menu's `active` flag decides which block of Update
 * reads mouse clicks and the Escape key. Moving between menus starts one Vis coroutine that flies
 * the old menu out and another that flies the new one in. The incoming menu waits MenuOutTime,
 * staggers its buttons by BlendInOffset through Shwubble, and sets its flag last. csIndex is
 * shared by car selection, spawnCar and LateUpdate: it picks the entry whose camera points the
 * camera eases toward, and from 1 upward it also picks car csIndex - 1 in GlobalInit.CarStates.
 * The mission menu shows six missions per page and, on a click, stores car, mission and difficulty
 * in GlobalInit.GameState before loading the "loader" scene.
 */
using UnityEngine;
using System.Collections;

public class MainMenuController : MonoBehaviour
{
    #region CLASSES

    /// <summary>
    /// Inspector references for the main menu; its active flag is set at the end of VisMainMenu and
    /// gates the main-menu block in Update.
    /// </summary>
    [System.Serializable]
    public class MainMenuProps
    {
        /// <summary>
        /// Start, Options, Credits and Exit fly in and out through Shwubble, which also toggles
        /// their clickable flag.
        /// </summary>
        public MenuTextButton Start;
        public MenuTextButton Options;
        public MenuTextButton Credits;
        public MenuTextButton Exit;
        public GUIText Version;
        /// <summary>
        /// More, Fakkebuk and AdSet are hit-tested in Update; Fakkebuk and AdSet respond only while
        /// their texture is enabled.
        /// </summary>
        public GUITexture More;
        public GUITexture Fakkebuk;
        public GUITexture AdSet;   
        public bool active;
    }

    /// <summary>
    /// Each setting has a label button and a switch button. A click on either one changes the
    /// setting, and the switch shows the new value through SwitchAltCaption, with the setting value
    /// used as the caption index.
    /// </summary>
    [System.Serializable]
    public class OptionsMenuProps
    {
        public MenuTextButton SoundFx, SoundFxSwitch;
        public MenuTextButton MusicMenu, MusicMenuSwitch;
        public MenuTextButton Quality, QualitySwitch;
        public MenuTextButton MirrorHud, MirrorHudSwitch;
        public MenuTextButton InputType, InputTypeSwitch;
        public MenuTextButton AutoRev, AutoRevSwitch;
        public MenuTextButton SetControlSize;
        public MenuTextButton Back;
        public bool active;
        public bool stateSoundFx;
        public bool stateMusic;
        public int stateQuality;
   }

    /// <summary>
    /// Node is switched on and off through SetActivity in VisControlMenu; Back returns to the
    /// options menu.
    /// </summary>
    [System.Serializable]
    public class ControlSizeMenuProps
    {
        public MenuTextButton Back;
        public SetupControlSizes Node;
        public bool active;
    }

    /// <summary>
    /// The texts fly in one by one in VisCredits, while the three logos are plain textures toggled
    /// through enabled.
    /// </summary>
    [System.Serializable]
    public class CreditsMenuProps
    {
        public MenuTextButton header, names;
        public MenuTextButton stHeader, stNames;
        public MenuTextButton disclaimer;
        public MenuTextButton back;
        public GUITexture logoA, logoB, logoC;
        public bool active;
    }

    /// <summary>
    /// rankBase shows stars earned against stars possible for the selected car and is blended in or
    /// out by refreshCarState.
    /// </summary>
    [System.Serializable]
    public class SelectionMenuProps
    {
        public MenuTextButton carName;
        public MenuTextButton next;
        public MenuTextButton previous;
        public MenuTextButton start;
        public MenuTextButton back;
        public HudElement rankBase;
        public bool active;
    }

    /// <summary>
    /// rankEasy and rankNormal are filled from the stats last read for the selected car when the
    /// menu opens; underlay is enabled only while the menu is shown.
    /// </summary>
    [System.Serializable]
    public class DifficultyMenuProps
    {
        public MenuTextButton title;
        public MenuTextButton easy;
        public MenuTextButton normal;
        public MenuTextButton back;
        public HudElement underlay;        
        public HudElement rankEasy;
        public HudElement rankNormal;
        public bool active;
    }

    /// <summary>
    /// The six ComplexButtons are the six mission slots of the current page, and slot n stands for
    /// mission n + pageIndex * 6.
    /// </summary>
    [System.Serializable]
    public class MissionMenuProps
    {
        public Texture2D overlay;
        /// <summary>
        /// Created at runtime in Start from overlay, so it is hidden in the inspector and stays
        /// null when overlay is not assigned.
        /// </summary>
        [HideInInspector] public GUITexture guiOverlay;
        public MenuTextButton name;
        public MenuTextButton back;
        public MenuTextButton previous;
        public MenuTextButton next;
        public ComplexButton mButtonA;
        public ComplexButton mButtonB;
        public ComplexButton mButtonC;
        public ComplexButton mButtonD;
        public ComplexButton mButtonE;
        public ComplexButton mButtonF;
        public bool active;
    }

    [System.Serializable]
    public class NoticePop
    {
        public HudTexButton qualityPop;
        public HudTexButton rankingPop;
    }

    /// <summary>
    /// One camera stop, optionally with a car. LateUpdate moves the camera and its look target to
    /// CamPos and TarPos. The car drops at spawnPoint when selected and is parked kinematic at
    /// storePoint otherwise. Entries whose visual is null serve only as camera stops.
    /// </summary>
    [System.Serializable]
    public class EntryProps
    {
        public string name;
        public GameObject visual;
        public Rigidbody rigidbody;
        public Transform shadow;
        public Transform spawnPoint;
        public Transform storePoint;
        public Transform CamPos;
        public Transform TarPos;
        public Renderer rBody;
        public Renderer rLights;
        public Renderer rShadow;
        public Renderer[] rWheels;
        public Texture2D BodyTex;
        public Texture2D AlphaTex;
        public Texture2D WheelTex;
        public bool active;
    }

    /// <summary>
    /// Template materials. spawnCar clones Body, Lights, Shadow and Wheel for the selected car and
    /// gives every other car Hidden; the hold fields keep the clones of the last spawn so the next
    /// spawn can destroy them.
    /// </summary>
    [System.Serializable]
    public class CarMaterials
    {
        public Material Body;
        public Material Lights;
        public Material Shadow;
        public Material Wheel;
        public Material Hidden;
        [HideInInspector] public Material holdBody, holdLights, holdShadow, holdWheel;
    }

    #endregion

    #region VARIABLES
    ////////////////////VARIABLES FLOAT ////////////////////////////
    public float Version;
    /// <summary>
    /// Delay between starting the fly animation of one button and the next; Start clamps it to 0.05
    /// to 5 seconds.
    /// </summary>
    public float BlendInOffset;
    /// <summary>
    /// Wait before a menu starts to fly in, leaving room for the menu that is flying out at the
    /// same time.
    /// </summary>
    public float MenuOutTime;
    ////////////////////VARIABLES INTEGER ////////////////////////////
    [HideInInspector] public int csIndex;
    /// <summary>
    /// Highest entry index, entry.Length - 1; next and previous wrap within 1..csLength.
    /// </summary>
    private int csLength;
    /// <summary>
    /// useBackLink is the stored integer that picks both the version suffix and the page opened by
    /// More. pageIndex is the current mission page. lastQuality holds the quality setting as it was
    /// when the scene started.
    /// </summary>
    private int getRank,lastQuality,pageIndex,useBackLink;
    /// <summary>
    /// Filled by readStats: stars earned per difficulty, and the maximum of three stars per
    /// mission.
    /// </summary>
    private int carsEasyRank,carsNormalRank,possibleStarsEasy,possibleStarsNormal;
    /////////////////////VARIABLES BOOLEAN ///////////////////////////
    private bool commingSoonState, lockedState, easyMode,waitThruBlend;
    /////////////////////VARIABLES TRANSFORM ///////////////////////////
    public Transform camTarget;
    /// <summary>
    /// camPos is this object's transform, which LateUpdate moves; alignShadow and activeCar are the
    /// shadow and body of the car spawned last.
    /// </summary>
    private Transform camPos, alignShadow, activeCar;
    //////////////////////VARIABLES CLASS ///////////////////////////
    public AudioSource Music;
    public MainMenuProps mainMenu;
    public OptionsMenuProps optionMenu;
    public ControlSizeMenuProps controlMenu;
    public CreditsMenuProps creditsMenu;
    public SelectionMenuProps carSelectionMenu;
    public DifficultyMenuProps difficultyMenu;
    public MissionMenuProps MissionMenu;
    public NoticePop noticePopup;
    /// <summary>
    /// LateUpdate reads entry[csIndex] every frame, so the array needs at least one element with
    /// camera points.
    /// </summary>
    public EntryProps[] entry;
    public CarMaterials CarMat;

    private float fbGrown, fbShrink;
    private Rect fbRect;
    /// <summary>
    /// Passed as the first argument to each GlobalInit.LogActionCall in this class.
    /// </summary>
    public string lac = string.Empty;
    #endregion

    #region MONO
    void Start()
    {
        // Keeps the stagger between buttons from being zero or huge; for example, an inspector
        // value of 0 becomes 0.05 seconds.
        BlendInOffset = Mathf.Clamp(BlendInOffset, 0.05f, 5.0f);
        
        GlobalInit.GameState.checkUpdatedMissions();

        if (MissionMenu.overlay != null)
        {
            // The overlay covers the whole screen in pixels and starts with alpha 0, so it stays
            // invisible until MissionMenusOverlay fades it.
            GameObject overlayGo = new GameObject("missionsOverlay");
            Rect pixels = new Rect(0, 0, Screen.width, Screen.height);
            Color col = new Color(0.5f, 0.5f, 0.5f, 0.0f);

            overlayGo.AddComponent("GUITexture");
            overlayGo.guiTexture.texture = MissionMenu.overlay;
            overlayGo.guiTexture.pixelInset = pixels;
            overlayGo.guiTexture.color = col;

            MissionMenu.guiOverlay = overlayGo.guiTexture;
        }

        // The camera is moved through this object's transform, and csIndex 0 starts it toward
        // entry 0's camera points.
        camPos = this.transform;
        csIndex = 0;
        csLength = entry.Length - 1;

        // All logos are off on start up
        creditsMenu.logoA.enabled = creditsMenu.logoB.enabled = creditsMenu.logoC.enabled = false;

        pageIndex = 0;

        // The stored integer 0, 1 or 2 becomes a one-letter suffix for the version text, and any
        // other value becomes "undefined"; a missing key reads as 0.
        useBackLink = PlayerPrefs.GetInt("GsSBL");
        string bl;
        switch (useBackLink)
        {
            case 0: bl = "g"; break;
            case 1: bl = "s"; break;
            case 2: bl = "w"; break;
            default: bl = "undefined"; break;
        }

        // The version line joins the inspector Version number, the upper-cased suffix and the
        // upper-cased size mode from the settings.
        mainMenu.Version.text = "© 2015-2017 QUASAVIO STUDIOS - VERSION " + Version + " " + bl.ToUpper() + GlobalInit.Setting.SizeMode().ToUpper();

        // Every car starts parked at its store point and kinematic, so physics does not move it
        // until spawnCar selects it.
        for (int i = 0; i < entry.Length; i++)
        {
            if (entry[i].visual != null)
            {
                entry[i].rigidbody.isKinematic = true;
                entry[i].rigidbody.transform.position = entry[i].storePoint.position;
            }
        }

        // Music starts silent and is faded up by VisMainMenu; when music is off in the settings it
        // is also stopped.
        Music.volume = 0.0f;

        if (GlobalInit.Setting.Music == 0)
        {
            Music.Stop();
        }

        // Snapshot compared with the current quality when the options menu is left.
        lastQuality = GlobalInit.Setting.Quality;

        difficultyMenu.underlay.guiTexture.enabled = false;
        // On first launch a quality notice comes before the main menu; the key is written only
        // after the notice is gone.
        if (!PlayerPrefs.HasKey("YouKnowAboutQuality"))
            StartCoroutine(showPopup());
        else
        {
            StartCoroutine(VisMainMenu(true));
        }
    }

    IEnumerator showPopup()
    {
        // Polls every frame for the instantiated notice by its clone name, so the main menu
        // appears only once that object has been destroyed.
        Instantiate(Resources.Load("Prefabs/notice_quality"));
        while (GameObject.Find("notice_quality(Clone)"))
            yield return new WaitForEndOfFrame();
        PlayerPrefs.SetInt("YouKnowAboutQuality", 1);
        StartCoroutine(VisMainMenu(true));
    }

    void Update()
    {
        // Event queries
        if (mainMenu.active)
        {
            if (Input.GetMouseButtonDown(0) && mainMenu.Start.guiText.HitTest(Input.mousePosition))
            {
                // The first name shown is car 0, which matches csIndex 1 set just below.
                carSelectionMenu.carName.guiText.text =  GlobalInit.CarStates[0].Name;
                StartCoroutine(VisMainMenu(false));
                StartCoroutine(VisCarSelection(true));
                // VisCarSelection reads the car state only after MenuOutTime, by which time
                // csIndex is already 1.
                csIndex = 1;
                spawnCar();
            }

            if (Input.GetMouseButtonDown(0) && mainMenu.Options.guiText.HitTest(Input.mousePosition))
            {
                StartCoroutine(VisMainMenu(false));
                StartCoroutine(VisOptions(true));
            }

            if (Input.GetMouseButtonDown(0) && mainMenu.Credits.guiText.HitTest(Input.mousePosition))
            {
                StartCoroutine(VisMainMenu(false));
                StartCoroutine(VisCredits(true));
            }

            // On the main menu Escape quits as well, but only while the Exit button is not in a
            // fly animation.
            if ((Input.GetMouseButtonDown(0) && mainMenu.Exit.guiText.HitTest(Input.mousePosition)) || Input.GetKeyUp(KeyCode.Escape))
            {
                if (mainMenu.Exit.clickable) Application.Quit();
            }

            if (Input.GetMouseButtonDown(0) && mainMenu.More.HitTest(Input.mousePosition))
            {
                GlobalInit.LogActionCall(lac, ActionName.MoreGamesButton);

                // The same integer as in Start picks the page to open; every value other than 0
                // and 1 opens the last page.
                switch (useBackLink)
                {
                    case 0: Application.OpenURL("https://play.google.com/store/apps/developer?id=Quasavio+Studios"); break;
                    case 1: Application.OpenURL("http://slideme.org/user/quasaviostudios"); break;
                    case 2: Application.OpenURL("http://www.quasavio-studios.example"); break;
                    default: Application.OpenURL("http://www.quasavio-studios.example"); break;
                }
            }

            // Logs the action and opens a fixed external page, but only while the texture is
            // enabled.
            if (Input.GetMouseButtonDown(0) && mainMenu.Fakkebuk.HitTest(Input.mousePosition) && mainMenu.Fakkebuk.enabled)
            {
                GlobalInit.LogActionCall(lac, ActionName.Fasche);
                Application.OpenURL("https://www.facebook.com/QuasavioStudios");
            }

            // Clears the consent flag and loads the policy scene.
            if (Input.GetMouseButtonDown(0) && mainMenu.AdSet.HitTest(Input.mousePosition) && mainMenu.AdSet.enabled)
            {
                GlobalInit.PolicyConsented = false;
                Application.LoadLevel("loader_policy");
            }
        }

        if (optionMenu.active)
        {
            // Leaving options with a changed quality: with SysMem 1 the menu scene is reloaded
            // through "loader_mm"; otherwise the quality goes back to the value from scene start
            // and the main menu returns as usual.
            if ((Input.GetMouseButtonDown(0) && optionMenu.Back.guiText.HitTest(Input.mousePosition)) || Input.GetKeyUp(KeyCode.Escape))
            {
                if (optionMenu.Back.clickable)
                {
                    if (lastQuality != GlobalInit.Setting.Quality)
                    {
                        if (GlobalInit.Setting.SysMem == 1)
                        {
                            Application.LoadLevel("loader_mm");
                        }

                        else
                        {
                            GlobalInit.Setting.Quality = lastQuality;

                            StartCoroutine(VisMainMenu(true));
                            StartCoroutine(VisOptions(false));
                        }
                    }
                    else
                    {
                        StartCoroutine(VisMainMenu(true));
                        StartCoroutine(VisOptions(false));
                    }
                }
            }

            if (Input.GetMouseButtonDown(0) && (optionMenu.SoundFx.guiText.HitTest(Input.mousePosition) || optionMenu.SoundFxSwitch.guiText.HitTest(Input.mousePosition)))
            {
                // Toggle: 0 or below becomes 1, and 1 or above becomes 0.
                GlobalInit.Setting.Sound = GlobalInit.Setting.Sound < 1 ? 1 : 0;
                optionMenu.SoundFxSwitch.SwitchAltCaption(GlobalInit.Setting.Sound);
            }

            if (Input.GetMouseButtonDown(0) && (optionMenu.MusicMenu.guiText.HitTest(Input.mousePosition) || optionMenu.MusicMenuSwitch.guiText.HitTest(Input.mousePosition)))
            {
                GlobalInit.Setting.Music = GlobalInit.Setting.Music < 1 ? 1 : 0;
                optionMenu.MusicMenuSwitch.SwitchAltCaption(GlobalInit.Setting.Music);
                
                // Music is paused rather than stopped, so turning it back on resumes where it left
                // off.
                if (Music.isPlaying && GlobalInit.Setting.Music == 0)
                {
                    Music.Pause();
                }
                else if (!Music.isPlaying && GlobalInit.Setting.Music == 1)
                {
                    Music.Play();
                }
            }

            if (Input.GetMouseButtonDown(0) && (optionMenu.Quality.guiText.HitTest(Input.mousePosition) || optionMenu.QualitySwitch.guiText.HitTest(Input.mousePosition)))
            {
                // Cycles 0, 1, 2, 3 and back to 0; the value is only checked against lastQuality
                // when options is left.
                GlobalInit.Setting.Quality = GlobalInit.Setting.Quality < 3 ? GlobalInit.Setting.Quality + 1 : 0;

                optionMenu.QualitySwitch.SwitchAltCaption(GlobalInit.Setting.Quality);
            }

            if (Input.GetMouseButtonDown(0) && (optionMenu.MirrorHud.guiText.HitTest(Input.mousePosition) || optionMenu.MirrorHudSwitch.guiText.HitTest(Input.mousePosition)))
            {
                GlobalInit.Setting.MirrorHud = GlobalInit.Setting.MirrorHud < 1 ? 1 : 0;
                optionMenu.MirrorHudSwitch.SwitchAltCaption(GlobalInit.Setting.MirrorHud);
            }

            if (Input.GetMouseButtonDown(0) && (optionMenu.InputType.guiText.HitTest(Input.mousePosition) || optionMenu.InputTypeSwitch.guiText.HitTest(Input.mousePosition)))
            {
                // Cycles three input types, 0 to 2, then back to 0.
                GlobalInit.Setting.InputHud = GlobalInit.Setting.InputHud < 2 ? GlobalInit.Setting.InputHud + 1 : 0;
                optionMenu.InputTypeSwitch.SwitchAltCaption(GlobalInit.Setting.InputHud);
            }

            if (Input.GetMouseButtonDown(0) && (optionMenu.AutoRev.guiText.HitTest(Input.mousePosition) || optionMenu.AutoRevSwitch.guiText.HitTest(Input.mousePosition)))
            {
                GlobalInit.Setting.AutoReverse = GlobalInit.Setting.AutoReverse < 1 ? 1 : 0;
                optionMenu.AutoRevSwitch.SwitchAltCaption(GlobalInit.Setting.AutoReverse);
            }

            // Options flies out while the control size menu flies in.
            if (Input.GetMouseButtonDown(0) && optionMenu.SetControlSize.guiText.HitTest(Input.mousePosition))
            {
                StartCoroutine(VisControlMenu(true));
                StartCoroutine(VisOptions(false));
            }
        }
        if (controlMenu.active)
        {
            // Logs the control size action each time the control menu is left.
            if ((Input.GetMouseButtonDown(0) && controlMenu.Back.guiText.HitTest(Input.mousePosition)) || Input.GetKeyUp(KeyCode.Escape))
            {
                if (controlMenu.Back.clickable)
                {
                    GlobalInit.LogActionCall(lac, ActionName.SetButtonScale);
                    StartCoroutine(VisOptions(true));
                    StartCoroutine(VisControlMenu(false));
                }
            }
        }
        if (creditsMenu.active)
        {
            if ((Input.GetMouseButtonDown(0) && creditsMenu.back.guiText.HitTest(Input.mousePosition)) || Input.GetKeyUp(KeyCode.Escape))
            {
                if (creditsMenu.back.clickable)
                {
                    StartCoroutine(VisMainMenu(true));
                    StartCoroutine(VisCredits(false));
                }
            }

            
        }
        if (carSelectionMenu.active)
        {
            if ((Input.GetMouseButtonDown(0) && carSelectionMenu.back.guiText.HitTest(Input.mousePosition)) || Input.GetKeyUp(KeyCode.Escape))
            {
                if (carSelectionMenu.back.clickable)
                {
                    StartCoroutine(VisMainMenu(true));
                    StartCoroutine(VisCarSelection(false));
                    // Resetting to 0 sends the camera back toward entry 0's view.
                    csIndex = 0;
                }
            }

            if (Input.GetMouseButtonDown(0) && carSelectionMenu.next.guiText.HitTest(Input.mousePosition) && carSelectionMenu.next.clickable && !waitThruBlend)
            {
                // Wraps forward: with csLength 3, csIndex goes 1, 2, 3, 1. The name shown is
                // CarStates[csIndex - 1], so entries 1..csLength line up with cars 0..csLength -
                // 1.
                csIndex = csIndex < csLength ? Mathf.Clamp(csIndex + 1, 1, csLength) : 1;
                carSelectionMenu.carName.guiText.text = GlobalInit.CarStates[csIndex - 1].Name;
                spawnCar();
                refreshCarState();
            }

            if (Input.GetMouseButtonDown(0) && carSelectionMenu.previous.guiText.HitTest(Input.mousePosition) && carSelectionMenu.previous.clickable && !waitThruBlend)
            {
                // Wraps backward: from 1 to csLength, otherwise one step down.
                csIndex = csIndex > 1 ? Mathf.Clamp(csIndex - 1, 1, csLength) : csLength;
                carSelectionMenu.carName.guiText.text = GlobalInit.CarStates[csIndex - 1].Name;
                spawnCar();
                refreshCarState();
            }

            // Start goes ahead only for a car that is neither locked nor coming soon, as set by
            // the last refreshCarState, and mission paging restarts at page 0.
            if (Input.GetMouseButtonDown(0) && !lockedState && !commingSoonState && carSelectionMenu.start.guiText.HitTest(Input.mousePosition))
            {
                pageIndex = 0;
                StartCoroutine(VisCarSelection(false));
                StartCoroutine(VisDifficultyMenu(true));
            }
        }


        if (difficultyMenu.active)
        {
            // Escape here returns to car selection.
            if ((Input.GetMouseButtonDown(0) && difficultyMenu.back.guiText.HitTest(Input.mousePosition)) || Input.GetKeyUp(KeyCode.Escape))
            {
                if (difficultyMenu.back.clickable)
                {
                    StartCoroutine(VisCarSelection(true));
                    StartCoroutine(VisDifficultyMenu(false));
                }
            }

            if (Input.GetMouseButtonDown(0) && difficultyMenu.easy.guiText.HitTest(Input.mousePosition))
            {
                // easyMode drives the caption, the stars and the mission ranks shown in the
                // mission menu.
                easyMode = true;
                StartCoroutine(VisDifficultyMenu(false));
                StartCoroutine(VisMissionMenu(true));
            }

            if (Input.GetMouseButtonDown(0) && difficultyMenu.normal.guiText.HitTest(Input.mousePosition))
            {
                easyMode = false;
                StartCoroutine(VisDifficultyMenu(false));
                StartCoroutine(VisMissionMenu(true));
            }
        }

        if (MissionMenu.active)
        {
            // Back returns straight to car selection, without passing through the difficulty menu.
            if ((Input.GetMouseButtonDown(0) && MissionMenu.back.guiText.HitTest(Input.mousePosition)) || Input.GetKeyUp(KeyCode.Escape))
            {
                if (MissionMenu.back.clickable)
                {
                    StartCoroutine(VisMissionMenu(false));
                    StartCoroutine(VisCarSelection(true));
                }
            }

            // switchPage ignores a step onto a page that would hold no mission.
            if (Input.GetMouseButtonDown(0) && MissionMenu.previous.guiText.HitTest(Input.mousePosition))
            {
                switchPage(-1);
            }

            if (Input.GetMouseButtonDown(0) && MissionMenu.next.guiText.HitTest(Input.mousePosition))
            {
                switchPage(1);
            }


            // Slot A is mission 1 + pageIndex * 6, so page 1 gives mission 7. The mission loads
            // only when getRank for the car name on screen returns 0 or more. LoadCar keeps
            // csIndex, which is one above the CarStates index, and audio is muted for the loading
            // scene.
            if (Input.GetMouseButtonDown(0) && MissionMenu.mButtonA.count.element.guiText.HitTest(Input.mousePosition))
            {
                int x = 1 + pageIndex * 6;
                if (GlobalInit.GameState.getRank(carSelectionMenu.carName.guiText.text, x, easyMode) >= 0)
                {
                    GlobalInit.GameState.LoadCar = csIndex;
                    GlobalInit.GameState.LoadMission = x;
                    GlobalInit.GameState.LoadAsEasy = easyMode ? 1 : 0;
                    AudioListener.volume = 0.0f;
                    Application.LoadLevel("loader");
                }
            }

            // Same as slot A with offset 2; for example, page 2 gives mission 14.
            if (Input.GetMouseButtonDown(0) && MissionMenu.mButtonB.count.element.guiText.HitTest(Input.mousePosition))
            {
                int x = 2 + pageIndex * 6;
                if (GlobalInit.GameState.getRank(carSelectionMenu.carName.guiText.text, x, easyMode) >= 0)
                {
                    GlobalInit.GameState.LoadCar = csIndex;
                    GlobalInit.GameState.LoadMission = x;
                    GlobalInit.GameState.LoadAsEasy = easyMode ? 1 : 0;
                    AudioListener.volume = 0.0f;
                    Application.LoadLevel("loader");
                }
            }

            // Offset 3; for example, page 0 gives mission 3.
            if (Input.GetMouseButtonDown(0) && MissionMenu.mButtonC.count.element.guiText.HitTest(Input.mousePosition))
            {
                int x = 3 + pageIndex * 6;
                if (GlobalInit.GameState.getRank(carSelectionMenu.carName.guiText.text, x, easyMode) >= 0)
                {
                    GlobalInit.GameState.LoadCar = csIndex;
                    GlobalInit.GameState.LoadMission = x;
                    GlobalInit.GameState.LoadAsEasy = easyMode ? 1 : 0;
                    AudioListener.volume = 0.0f;
                    Application.LoadLevel("loader");
                }
            }

            if (Input.GetMouseButtonDown(0) && MissionMenu.mButtonD.count.element.guiText.HitTest(Input.mousePosition))
            {
                int x = 4 + pageIndex * 6;
                if (GlobalInit.GameState.getRank(carSelectionMenu.carName.guiText.text, x, easyMode) >= 0)
                {
                    GlobalInit.GameState.LoadCar = csIndex;
                    GlobalInit.GameState.LoadMission = x;
                    GlobalInit.GameState.LoadAsEasy = easyMode ? 1 : 0;
                    AudioListener.volume = 0.0f;
                    Application.LoadLevel("loader");
                }
            }

            if (Input.GetMouseButtonDown(0) && MissionMenu.mButtonE.count.element.guiText.HitTest(Input.mousePosition))
            {
                int x = 5 + pageIndex * 6;
                if (GlobalInit.GameState.getRank(carSelectionMenu.carName.guiText.text, x, easyMode) >= 0)
                {
                    GlobalInit.GameState.LoadCar = csIndex;
                    GlobalInit.GameState.LoadMission = x;
                    GlobalInit.GameState.LoadAsEasy = easyMode ? 1 : 0;
                    AudioListener.volume = 0.0f;
                    Application.LoadLevel("loader");
                }
            }

            // Offset 6, the last slot; for example, page 1 gives mission 12.
            if (Input.GetMouseButtonDown(0) && MissionMenu.mButtonF.count.element.guiText.HitTest(Input.mousePosition))
            {
                int x = 6 + pageIndex * 6;
                if (GlobalInit.GameState.getRank(carSelectionMenu.carName.guiText.text, x, easyMode) >= 0)
                {
                    GlobalInit.GameState.LoadCar = csIndex;
                    GlobalInit.GameState.LoadMission = x;
                    GlobalInit.GameState.LoadAsEasy = easyMode ? 1 : 0;
                    AudioListener.volume = 0.0f;
                    Application.LoadLevel("loader");
                }
            }
        }

        // Outside the main menu the shadow follows the spawned car on the ground at height 0.1 and
        // turns only with its yaw, so pitch and roll of the body do not tilt it.
        if (!mainMenu.active && alignShadow!=null && activeCar!=null)
        {
            alignShadow.position = new Vector3(activeCar.position.x,0.1f,activeCar.position.z);
            alignShadow.rotation = Quaternion.Euler(0, activeCar.rotation.eulerAngles.y, 0);
        }
    }

    void LateUpdate()
    {
        // Lerp with deltaTime * 4 closes a fixed share of the remaining gap each frame, about 6.7%
        // at 60 fps, so the camera eases in rather than moving at constant speed. LookAt runs
        // after both moves so it aims at the updated target.
        float camSpeed = Time.deltaTime * 4;
        camPos.position = Vector3.Lerp(camPos.position, entry[csIndex].CamPos.position, camSpeed);
        camTarget.position = Vector3.Lerp(camTarget.position, entry[csIndex].TarPos.position, camSpeed);

        camPos.LookAt(camTarget.position);
    }
    #endregion

    #region METHODES

    private void spawnCar()
    {
        // Ignored during the half second after the previous spawn.
        if(!waitThruBlend)
        {
        for (int i = 0; i < entry.Length; i++)
        {
            if (entry[i].visual != null)
            {
                // Entries without a visual are skipped here, though LateUpdate still uses their
                // camera points.
                if (i == csIndex)
                {
                    // Destroying the clones from the last spawn leaves one set of instanced
                    // materials alive; the hold fields are cleared so this check fails until new
                    // clones exist.
                    if (CarMat.holdBody != null)
                    {
                        DestroyImmediate(CarMat.holdBody); DestroyImmediate(CarMat.holdLights); DestroyImmediate(CarMat.holdShadow); DestroyImmediate(CarMat.holdWheel);
                        CarMat.holdWheel = CarMat.holdShadow = CarMat.holdLights = CarMat.holdBody = null;
                    }

                    // Clones of the templates receive this car's textures, and lights and shadow
                    // share AlphaTex.
                    Material newBody = (Material)Instantiate(CarMat.Body), newLights = (Material)Instantiate(CarMat.Lights), newShadow = (Material)Instantiate(CarMat.Shadow), newWheel = (Material)Instantiate(CarMat.Wheel);
                    CarMat.holdBody = newBody; CarMat.holdLights = newLights; CarMat.holdShadow = newShadow; CarMat.holdWheel = newWheel;

                    newBody.mainTexture = entry[i].BodyTex;
                    newLights.mainTexture = newShadow.mainTexture = entry[i].AlphaTex;
                    newWheel.mainTexture = entry[i].WheelTex;

                    entry[i].rBody.material = newBody; entry[i].rLights.material = newLights; entry[i].rShadow.material = newShadow;
                    foreach (Renderer curWheel in entry[i].rWheels)
                    {
                        curWheel.material = newWheel;
                    }


                    // The selected car is placed upright at its spawn point and made non-kinematic
                    // so it drops under physics; its shadow and body become the pair that Update
                    // keeps aligned.
                    entry[i].rigidbody.transform.position = entry[i].spawnPoint.position;
                    entry[i].rigidbody.transform.rotation = Quaternion.identity;

                    alignShadow = entry[i].shadow; activeCar = entry[i].rigidbody.transform;

                    entry[i].rigidbody.isKinematic = false;
                }
                else
                {
                    // Every other car gets the shared Hidden material, is frozen at its store
                    // point, and has its shadow reset under it.
                    entry[i].rBody.sharedMaterial = entry[i].rLights.sharedMaterial = entry[i].rShadow.sharedMaterial = CarMat.Hidden;
                    foreach (Renderer curWheel in entry[i].rWheels)
                    {
                        curWheel.sharedMaterial = CarMat.Hidden;
                    }

                    entry[i].rigidbody.isKinematic = true;
                    entry[i].rigidbody.transform.position = entry[i].storePoint.position;
                    entry[i].rigidbody.transform.rotation = Quaternion.identity;
                    entry[i].shadow.localPosition = Vector3.zero;
                }
            }
        }
        // Starts the half-second lock checked by next, previous and spawnCar.
        StartCoroutine(waitBetween());
        }
    }

    IEnumerator waitBetween()
    {
        waitThruBlend = true;
        yield return new WaitForSeconds(0.5f);
        waitThruBlend = false;
    }

    #region VISUALISIES

    IEnumerator VisMainMenu(bool visible)
    {
        // Restores the global listener volume. When showing, this also fades music to 0.15 and
        // waits MenuOutTime plus half a second before the buttons fly in.
        AudioListener.volume = 1.0f;

        if (visible)
        {
            StartCoroutine(MusicVolumeFade(0.15f));
            yield return new WaitForSeconds(MenuOutTime + 0.5f);
        }

        StartCoroutine(Shwubble(mainMenu.Start, visible, mainMenu.Start.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(mainMenu.Options, visible, mainMenu.Options.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(mainMenu.Credits, visible, mainMenu.Credits.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(mainMenu.Exit, visible, mainMenu.Exit.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        // Fakkebuk and More blend through their HudElement, and Version is toggled directly.
        // active is set after the last button, so clicks are read only once the whole menu is in
        // place.
        mainMenu.Fakkebuk.GetComponent<HudElement>().blend(visible);
        mainMenu.More.GetComponent<HudElement>().blend(visible);
        mainMenu.Version.enabled = visible;
        mainMenu.active = visible;
    }

    IEnumerator VisOptions(bool visible)
    {
        // Captions are synced with the current settings before any button moves, so the switches
        // show values even if they were changed elsewhere.
        optionMenu.SoundFxSwitch.SwitchAltCaption(GlobalInit.Setting.Sound);
        optionMenu.MusicMenuSwitch.SwitchAltCaption(GlobalInit.Setting.Music);
        optionMenu.QualitySwitch.SwitchAltCaption(GlobalInit.Setting.Quality);
        optionMenu.MirrorHudSwitch.SwitchAltCaption(GlobalInit.Setting.MirrorHud);
        optionMenu.InputTypeSwitch.SwitchAltCaption(GlobalInit.Setting.InputHud);
        optionMenu.AutoRevSwitch.SwitchAltCaption(GlobalInit.Setting.AutoReverse);

        if (visible)
        {
            yield return new WaitForSeconds(MenuOutTime);
        }
        else
        {
            // Hiding clears active at once, so the leaving menu stops reading clicks during its
            // fly-out.
            optionMenu.active = visible;
        }

        StartCoroutine(Shwubble(optionMenu.SoundFx, visible, optionMenu.SoundFx.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(optionMenu.MusicMenu, visible, optionMenu.MusicMenu.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(optionMenu.Quality, visible, optionMenu.Quality.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(optionMenu.InputType, visible, optionMenu.InputType.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(optionMenu.MirrorHud, visible, optionMenu.MirrorHud.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(optionMenu.AutoRev, visible, optionMenu.AutoRev.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(optionMenu.SetControlSize, visible, optionMenu.SetControlSize.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);

        // The six switches fly together after all their labels.
        StartCoroutine(Shwubble(optionMenu.SoundFxSwitch, visible, optionMenu.SoundFxSwitch.shwubbleParameter.fromToSide));
        StartCoroutine(Shwubble(optionMenu.MusicMenuSwitch, visible, optionMenu.MusicMenuSwitch.shwubbleParameter.fromToSide));
        StartCoroutine(Shwubble(optionMenu.QualitySwitch, visible, optionMenu.QualitySwitch.shwubbleParameter.fromToSide));
        StartCoroutine(Shwubble(optionMenu.InputTypeSwitch, visible, optionMenu.InputTypeSwitch.shwubbleParameter.fromToSide));
        StartCoroutine(Shwubble(optionMenu.MirrorHudSwitch, visible, optionMenu.MirrorHudSwitch.shwubbleParameter.fromToSide));
        StartCoroutine(Shwubble(optionMenu.AutoRevSwitch, visible, optionMenu.AutoRevSwitch.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(optionMenu.Back, visible, optionMenu.Back.shwubbleParameter.fromToSide));

        optionMenu.active = visible;
    }

    IEnumerator VisControlMenu(bool visible)
    {
        if (visible)
        {
            yield return new WaitForSeconds(MenuOutTime);
        }
        else
        {
            controlMenu.active = visible;
        }

        StartCoroutine(Shwubble(controlMenu.Back, visible, controlMenu.Back.shwubbleParameter.fromToSide));
        // The control size node is shown or hidden together with Back, without a stagger.
        controlMenu.Node.SetActivity(visible);
        
        controlMenu.active = visible;
    }

    IEnumerator VisCredits(bool visible)
    {
        if (visible)
        {
            yield return new WaitForSeconds(MenuOutTime);
        }
        else
        {
            creditsMenu.active = visible;
        }

        StartCoroutine(Shwubble(creditsMenu.header, visible, creditsMenu.header.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(creditsMenu.names, visible, creditsMenu.names.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(creditsMenu.stHeader, visible, creditsMenu.header.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(creditsMenu.stNames, visible, creditsMenu.names.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(creditsMenu.disclaimer, visible, creditsMenu.disclaimer.shwubbleParameter.fromToSide));
        // After the disclaimer the three logos appear 0.25 seconds apart.
        yield return new WaitForSeconds(BlendInOffset + 0.5f);
        creditsMenu.logoA.enabled = visible;
        yield return new WaitForSeconds(0.25f);
        creditsMenu.logoB.enabled = visible;
        yield return new WaitForSeconds(0.25f);
        creditsMenu.logoC.enabled = visible;
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(creditsMenu.back, visible, creditsMenu.back.shwubbleParameter.fromToSide));
        creditsMenu.active = visible;
    }

    IEnumerator VisCarSelection(bool visible)
    {
        if (visible)
        {
            // Music rises to 0.3 here. refreshCarState runs after the wait, so the start caption
            // and rankBase reflect the csIndex set by the Start click.
            StartCoroutine(MusicVolumeFade(0.3f));
            yield return new WaitForSeconds(MenuOutTime);
            refreshCarState();

        }
        else
        {
            carSelectionMenu.active = visible;
            if (carSelectionMenu.rankBase.visible)
                carSelectionMenu.rankBase.blend(false);
        }

        StartCoroutine(Shwubble(carSelectionMenu.carName, visible, carSelectionMenu.carName.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(carSelectionMenu.next, visible, carSelectionMenu.next.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(carSelectionMenu.previous, visible, carSelectionMenu.previous.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(carSelectionMenu.start, visible, carSelectionMenu.start.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(carSelectionMenu.back, visible, carSelectionMenu.back.shwubbleParameter.fromToSide));

        carSelectionMenu.active = visible;
    }

    IEnumerator VisDifficultyMenu(bool visible)
    {
        
        if (visible)
        {
            // Uses the stars from the last readStats, which refreshCarState ran for this car
            // because start accepts only unlocked cars; for example, 8 stars earned over 5 easy
            // missions shows 8 and "/15".
            difficultyMenu.rankEasy.setText(carsEasyRank, "/" + possibleStarsEasy.ToString(), false);
            difficultyMenu.rankNormal.setText(carsNormalRank, "/" + possibleStarsNormal.ToString(), false);

            yield return new WaitForSeconds(MenuOutTime);

            if (!difficultyMenu.rankEasy.visible)
                difficultyMenu.rankEasy.blend(true);

            if (!difficultyMenu.rankNormal.visible)
                difficultyMenu.rankNormal.blend(true);
        }
        else
        {
            if (difficultyMenu.rankEasy.visible)
                difficultyMenu.rankEasy.blend(false); 

            if (difficultyMenu.rankNormal.visible)
                difficultyMenu.rankNormal.blend(false);

            difficultyMenu.active = visible;
        }

        // Fades only the overlay and leaves the mission buttons untouched.
        StartCoroutine(MissionMenusOverlay(visible,true));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(difficultyMenu.title, visible, difficultyMenu.title.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(difficultyMenu.easy, visible, difficultyMenu.easy.shwubbleParameter.fromToSide));
        StartCoroutine(Shwubble(difficultyMenu.normal, visible, difficultyMenu.normal.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(difficultyMenu.back, visible, difficultyMenu.back.shwubbleParameter.fromToSide));

        difficultyMenu.underlay.guiTexture.enabled = visible;

        difficultyMenu.active = visible;
    }

    IEnumerator VisMissionMenu(bool visible)
    {
        // Writes the car name and difficulty into the English text of caption 0, then switches to
        // caption 0 so the new text shows, for example the name followed by "'s Missions - Easy".
        MissionMenu.name.caption.alts[0].English = GlobalInit.CarStates[csIndex - 1].Name + "'s Missions " + (easyMode ? "- Easy" : "- Normal");
        MissionMenu.name.SwitchAltCaption(0);

        if (visible)
        {
            yield return new WaitForSeconds(MenuOutTime);
        }
        else
        {
            StartCoroutine(MissionMenusOverlay(visible,false));
            MissionMenu.active = visible;
        }

        // Fades the overlay in or out and, once the fade ends, sets up the six mission slots for
        // the current page.
        StartCoroutine(MissionMenusOverlay(visible,false));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(MissionMenu.name, visible, MissionMenu.name.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(MissionMenu.previous, visible, MissionMenu.previous.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(MissionMenu.next, visible, MissionMenu.next.shwubbleParameter.fromToSide));
        yield return new WaitForSeconds(BlendInOffset);
        StartCoroutine(Shwubble(MissionMenu.back, visible, MissionMenu.back.shwubbleParameter.fromToSide));
        MissionMenu.active = visible;
    }

    #endregion
    #endregion

    #region ROUTINES

    /// <summary>
    /// Fades guiOverlay alpha from 0 to 1 when enabling, or from 1 to 0 otherwise, in about half a
    /// second (deltaTime * 2). It needs the guiOverlay that Start creates from an assigned overlay
    /// texture. After the fade, unless overlayOnly is set, each slot gets the rank of its mission,
    /// its mission number and the enable flag.
    /// </summary>
    IEnumerator MissionMenusOverlay(bool enable, bool overlayOnly)
    {
        float bCount = 0.0f;
        Color col = enable ? new Color(0.5f, 0.5f, 0.5f, 0.0f) : new Color(0.5f, 0.5f, 0.5f, 1.0f);

        MissionMenu.guiOverlay.color = col;

        while (bCount < 1.0f)
        {
            bCount += Time.deltaTime * 2.0f;
            col.a = enable ? bCount : 1.0f - bCount;
            MissionMenu.guiOverlay.color = col;
            yield return new WaitForEndOfFrame();
        }

        if (!overlayOnly)
        {
            string selCar = carSelectionMenu.carName.guiText.text;
            MissionMenu.mButtonA.call(GlobalInit.GameState.getRank(selCar, 1 + (pageIndex * 6), easyMode), 1 + (pageIndex * 6), enable);
            MissionMenu.mButtonB.call(GlobalInit.GameState.getRank(selCar, 2 + (pageIndex * 6), easyMode), 2 + (pageIndex * 6), enable);
            MissionMenu.mButtonC.call(GlobalInit.GameState.getRank(selCar, 3 + (pageIndex * 6), easyMode), 3 + (pageIndex * 6), enable);
            MissionMenu.mButtonD.call(GlobalInit.GameState.getRank(selCar, 4 + (pageIndex * 6), easyMode), 4 + (pageIndex * 6), enable);
            MissionMenu.mButtonE.call(GlobalInit.GameState.getRank(selCar, 5 + (pageIndex * 6), easyMode), 5 + (pageIndex * 6), enable);
            MissionMenu.mButtonF.call(GlobalInit.GameState.getRank(selCar, 6 + (pageIndex * 6), easyMode), 6 + (pageIndex * 6), enable);
        }
    }

    /// <summary>
    /// Flies one text button between its resting position and a point past the screen edge named by
    /// dir, fading its alpha along the way. The button is unclickable from the call until the
    /// animation ends, and the clickable checks in Update rely on this.
    /// </summary>
    IEnumerator Shwubble(MenuTextButton button, bool flyIn, MenuTextButton.ShwubbleProps.Side dir)
    {
        Color col = button.fonts.CustomColor;
        float bcount = 0.0f;
        float driveSpeed = Mathf.Clamp(button.shwubbleParameter.DriveSpeed, 0.1f, 10.0f);
        Vector2 origine = new Vector2(button.Position.x, button.Position.y);
        button.clickable = false;

        // Set border pixels and variables
        float outside;
        float fromPos;
        float toPos;
        if (dir == MenuTextButton.ShwubbleProps.Side.Left || dir == MenuTextButton.ShwubbleProps.Side.Right)
        {
            // outside lies past the resting coordinate by DistanceInPercent and is mirrored into
            // negatives for Left and Bottom; for example, x 0.3 and distance 1 give -1.3 for Left
            // and 1.3 for Right.
            outside = dir == MenuTextButton.ShwubbleProps.Side.Left ? -(origine.x + button.shwubbleParameter.DistanceInPercent) : origine.x + button.shwubbleParameter.DistanceInPercent;
            fromPos = flyIn ? outside : origine.x;
            toPos = flyIn ? origine.x : outside;
        }
        else
        {
            outside = dir == MenuTextButton.ShwubbleProps.Side.Bottom ? -(origine.y + button.shwubbleParameter.DistanceInPercent) : origine.y + button.shwubbleParameter.DistanceInPercent;
            fromPos = flyIn ? outside : origine.y;
            toPos = flyIn ? origine.y : outside;
        }

        // The delay comes after clickable is cleared, so the button is unclickable during it too.
        yield return new WaitForSeconds(button.shwubbleParameter.CallOffset);

        button.guiText.material.color = flyIn ? new Color(col.r, col.g, col.b, 0.0f) : new Color(col.r, col.g, col.b, 1.0f);
        button.guiText.enabled = true;

        // driveSpeed sets the duration to about 1 / driveSpeed seconds, so 2 gives half a second;
        // Lerp clamps the last, overshooting step to toPos.
        while (bcount < 1.0f)
        {
            bcount += Time.deltaTime * driveSpeed;

            button.transform.position = dir == MenuTextButton.ShwubbleProps.Side.Left || dir == MenuTextButton.ShwubbleProps.Side.Right ? new Vector3(Mathf.Lerp(fromPos, toPos, bcount),
                    origine.y, button.Position.zOrder) :
                    new Vector3(origine.x, Mathf.Lerp(fromPos, toPos, bcount), button.Position.zOrder);

            // Flying in, alpha rises as bcount squared, slowly at first; flying out, it falls
            // linearly from the font color's alpha.
            button.guiText.material.color = flyIn ? new Color(col.r, col.g, col.b, Mathf.Pow(bcount, 2.0f)) : new Color(col.r, col.g, col.b, col.a - bcount);
            yield return new WaitForEndOfFrame();
        }

        button.clickable = true;
        // At the end the button component stays enabled only after a fly-in.
        button.enabled = flyIn;
    }

    /// <summary>
    /// Moves music volume from its current value to newVolume over about one second; Lerp clamps
    /// once lerpA passes 1.
    /// </summary>
    IEnumerator MusicVolumeFade(float newVolume)
    {
        float currentVolume = Music.volume;
        float lerpA = 0.0f;

        while (lerpA <= 1.0f)
        {
            lerpA += Time.deltaTime;
            Music.volume = Mathf.Lerp(currentVolume, newVolume, lerpA);
            yield return new WaitForEndOfFrame();
        }

    }

    #endregion

    #region METHODS

    private void switchPage(int direction)
    {
        int hPageIndex = pageIndex;
        // The mission count comes from the easy or normal condition list of the selected car.
        int missionCount = easyMode ? GlobalInit.CarStates[csIndex - 1].MissionEasyConditions.Length : GlobalInit.CarStates[csIndex - 1].MissionConditions.Length;

        // The target page is clamped to 0..100 and taken if it holds at least one mission, e.g. 14
        // missions allow pages 0 to 2 (missions 13 and 14 on page 2), and page 3 is refused.
        int selPageIndex = Mathf.Clamp(pageIndex + direction, 0, 100);
        if (selPageIndex * 6 < missionCount)
        { pageIndex = selPageIndex; }

        // Slots are refreshed only when the page actually changed, and they stay enabled because
        // the menu is already shown.
        if (pageIndex != hPageIndex)
        {
            string selCar = GlobalInit.CarStates[csIndex - 1].Name;

            MissionMenu.mButtonA.call(GlobalInit.GameState.getRank(selCar, 1 + (pageIndex * 6), easyMode), 1 + (pageIndex * 6), true);
            MissionMenu.mButtonB.call(GlobalInit.GameState.getRank(selCar, 2 + (pageIndex * 6), easyMode), 2 + (pageIndex * 6), true);
            MissionMenu.mButtonC.call(GlobalInit.GameState.getRank(selCar, 3 + (pageIndex * 6), easyMode), 3 + (pageIndex * 6), true);
            MissionMenu.mButtonD.call(GlobalInit.GameState.getRank(selCar, 4 + (pageIndex * 6), easyMode), 4 + (pageIndex * 6), true);
            MissionMenu.mButtonE.call(GlobalInit.GameState.getRank(selCar, 5 + (pageIndex * 6), easyMode), 5 + (pageIndex * 6), true);
            MissionMenu.mButtonF.call(GlobalInit.GameState.getRank(selCar, 6 + (pageIndex * 6), easyMode), 6 + (pageIndex * 6), true);
        }
    }

    private void refreshCarState()
    {
        // csIndex is one above the CarStates index.
        int carIndex = csIndex - 1;
        string selCar = GlobalInit.CarStates[carIndex].Name;
        commingSoonState = GlobalInit.CarStates[carIndex].CommingSoon;
        lockedState = GlobalInit.GameState.checkLock(carIndex);

        // Three cases: an available, unlocked car shows its total stars and caption 0; a locked
        // car shows caption 1 with a star count; a coming-soon car hides rankBase.
        if (!commingSoonState && !lockedState)
        {
            Debug.Log("Selected car: " + GlobalInit.CarStates[carIndex].Name);
            readStats(selCar, carIndex);
            carSelectionMenu.start.SwitchAltCaption(0);

            // Total across both difficulties; for example, 7 easy plus 5 normal stars out of 15 +
            // 15 shows 12 and "/30".
            carSelectionMenu.rankBase.setText(carsEasyRank + carsNormalRank, "/" + (possibleStarsEasy + possibleStarsNormal).ToString(), false);
            if (!carSelectionMenu.rankBase.visible)
                carSelectionMenu.rankBase.blend(true);
        }
        else if (!commingSoonState)
        {
            readStats(GlobalInit.CarStates[carIndex - 1].Name, carIndex - 1);
            carSelectionMenu.start.SwitchAltCaption(1);
            // Locked cars show the stars earned with the car before them, which unlock them, against
            // the required count, appended to the alternate caption.
            carSelectionMenu.start.guiText.text += "(" + (carsEasyRank + carsNormalRank) + "/" + GlobalInit.CarStates[csIndex - 1].requiredStars + ")";
            if (carSelectionMenu.rankBase.visible)
                carSelectionMenu.rankBase.blend(false);
        }
        else
        {
            if (carSelectionMenu.rankBase.visible)
                carSelectionMenu.rankBase.blend(false);
        }
    }

    private void readStats(string car, int index)
    {
        // Three stars per mission, so 4 easy missions give 12 possible easy stars; the earned
        // totals come from GameState by car name.
        possibleStarsEasy = GlobalInit.CarStates[index].MissionEasyConditions.Length * 3;
        possibleStarsNormal = GlobalInit.CarStates[index].MissionConditions.Length * 3;
        carsEasyRank = GlobalInit.GameState.getRankTotalBase(car, true);
        carsNormalRank = GlobalInit.GameState.getRankTotalBase(car, false);
    }

    #endregion

}
