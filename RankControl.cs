/*
 * Shows the end-of-run star rating on GUITexture overlays and, when the current car has earned
 * enough stars, an unlock banner for the next car. Start picks HD or LD textures, centres them
 * with pixel insets and hides them all. callRankAnim then clamps the rank and runs animateNow,
 * which reveals the stars one by one with sounds and, for the top rank, launches PerfectCharge,
 * which in turn starts Rumble. The unlock check runs after the star sequence, and a PlayerPrefs
 * key per car keeps the banner from showing twice.
 */
using System.Collections;
using UnityEngine;

public class RankControl : MonoBehaviour
{
    // Star Rank
    public GUITexture StarA;
    public GUITexture StarB;
    public GUITexture StarC;
    public GUITexture Perfect;
    public GUITexture PerfectEffect;
    // Unlock Car
    public GUITexture UnlockCar;

    public Texture StarLD;
    public Texture StarHD;
    public Texture PerfectLD;
    public Texture PerfectHD;
    public Texture PerfectFx;
    public Texture UnlockCarLD;
    public Texture UnlockCarHD;
    public AudioSource AudioStar;
    public AudioSource AudioPerfect;

    bool hd = false;

	// Use this for initialization
	void Start ()
    {
        hd = GlobalInit.Setting.IsHD;

        // Negative half-size offsets centre each texture on its transform's position; a 128 by 128
        // star gets the inset (-64, -64, 128, 128).
        Rect starInset = hd ? new Rect(-(StarHD.width / 2f), -(StarHD.height / 2f), StarHD.width, StarHD.height) : new Rect(-(StarLD.width / 2f), -(StarLD.height / 2f), StarLD.width, StarLD.height);
        StarA.texture = StarC.texture = StarB.texture = hd ? StarHD : StarLD;
        StarA.pixelInset = StarC.pixelInset = StarB.pixelInset = starInset;
        Rect perfectInset = hd ? new Rect(-(PerfectHD.width / 2f), -(PerfectHD.height / 2f), PerfectHD.width, PerfectHD.height) : new Rect(-(PerfectLD.width / 2f), -(PerfectLD.height / 2f), PerfectLD.width, PerfectLD.height);
        Perfect.texture = hd ? PerfectHD : PerfectLD;
        Perfect.pixelInset = perfectInset;
        // The effect starts as an empty rectangle; PerfectCharge resizes it every frame.
        PerfectEffect.pixelInset = new Rect(0, 0, 0, 0);
        // Centred horizontally like the others but offset vertically by the screen height minus
        // the texture height, so on a 768-pixel screen a 200-pixel banner is offset by 568 pixels.
        Rect unlockInset = hd ? new Rect(-(UnlockCarHD.width / 2f), Screen.height - UnlockCarHD.height, UnlockCarHD.width, UnlockCarHD.height) : new Rect(-(UnlockCarLD.width / 2f), Screen.height - UnlockCarLD.height, UnlockCarLD.width, UnlockCarLD.height);
        UnlockCar.texture = hd ? UnlockCarHD : UnlockCarLD;
        UnlockCar.pixelInset = unlockInset;

        StarA.enabled = StarC.enabled = StarB.enabled = Perfect.enabled = PerfectEffect.enabled = UnlockCar.enabled = false;
	}

    public void callRankAnim (int rank)
    {
        // Out-of-range ranks are pulled to the nearest case, so 0 plays one star and 7 plays the
        // perfect sequence.
        rank = Mathf.Clamp(rank, 1, 4);

        // Nothing stops an earlier run, so two calls play two sequences on the same textures at
        // once.
        StartCoroutine(animateNow(rank));
    }

    IEnumerator animateNow (int rank)
    {
        string starsIn = hd ? "rank_star_in_hd" : "rank_star_in_ld";
        string starsIdle = hd ? "rank_star_idle_hd" : "rank_star_idle_ld";

        switch (rank)
        {
            // One star uses only StarB at its scene position, and its sound plays after the 0.6
            // second entry rather than with it.
            case 1:
                StarB.enabled = true;
                StarB.animation.Play(starsIn);
                yield return new WaitForSeconds(0.6f);
                StarB.animation.Play(starsIdle);
                AudioStar.Play();
                break;
            case 2:
                StarA.enabled = true;
                // Only the two-star case moves the stars, to x 0.425 and 0.575 either side of
                // centre; the three- and four-star cases do not set positions.
                StarA.transform.position = new Vector3(0.425f, 0.5f, 4);
                StarA.animation.Play(starsIn);
                AudioStar.Play();
                yield return new WaitForSeconds(0.3f);
                StarB.enabled = true;
                StarB.transform.position = new Vector3(0.575f, 0.5f, 4);
                StarB.animation.Play(starsIn);
                AudioStar.Play();
                yield return new WaitForSeconds(0.6f);
                StarA.animation.Play(starsIdle);
                StarB.animation.Play(starsIdle);
                break;
            case 3:
                StarA.enabled = true;
                StarA.animation.Play(starsIn);
                AudioStar.Play();
                yield return new WaitForSeconds(0.3f);
                StarB.enabled = true;
                StarB.animation.Play(starsIn);
                AudioStar.Play();
                yield return new WaitForSeconds(0.3f);
                StarC.enabled = true;
                StarC.animation.Play(starsIn);
                AudioStar.Play();
                yield return new WaitForSeconds(0.6f);
                StarA.animation.Play(starsIdle);
                StarB.animation.Play(starsIdle);
                StarC.animation.Play(starsIdle);
                break;
            case 4:
                StarA.enabled = true;
                StarA.animation.Play(starsIn);
                AudioStar.Play();
                yield return new WaitForSeconds(0.2f);
                StarB.enabled = true;
                StarB.animation.Play(starsIn);
                AudioStar.Play();
                yield return new WaitForSeconds(0.2f);
                StarC.enabled = true;
                StarC.animation.Play(starsIn);
                AudioStar.Play();
                yield return new WaitForSeconds(0.3f);
                // PerfectCharge runs alongside this coroutine, so the perfect sound and the idle
                // clips start at once while the flash grows.
                StartCoroutine(PerfectCharge());
                AudioPerfect.Play();
                StarA.animation.Play(starsIdle);
                StarB.animation.Play(starsIdle);
                StarC.animation.Play(starsIdle);
                break;
        }
        // The current car is CarStates[LoadCar - 1], and its two star totals are compared with the
        // requiredStars of CarStates[LoadCar], the next entry; with LoadCar 2, the second car's
        // totals are measured against the third car's requirement.
        switch (GlobalInit.GameState.LoadCar)
        {
            case 1:
                if (!PlayerPrefs.HasKey("ElegantE"))
                {
                    if (GlobalInit.GameState.getRankTotalBase(GlobalInit.CarStates[GlobalInit.GameState.LoadCar-1].Name, true) + GlobalInit.GameState.getRankTotalBase(GlobalInit.CarStates[GlobalInit.GameState.LoadCar-1].Name, false) >= GlobalInit.CarStates[GlobalInit.GameState.LoadCar].requiredStars)
                    {
                        UnlockCar.enabled = true;
                        UnlockCar.animation.Play();
                        // Only HasKey is tested, so storing the key with any value marks the
                        // banner as shown.
                        PlayerPrefs.SetInt("ElegantE", 0);
                    }
                }
                break;
            case 2:
                if (!PlayerPrefs.HasKey("MountainE"))
                {
                    if (GlobalInit.GameState.getRankTotalBase(GlobalInit.CarStates[GlobalInit.GameState.LoadCar-1].Name, true) + GlobalInit.GameState.getRankTotalBase(GlobalInit.CarStates[GlobalInit.GameState.LoadCar-1].Name, false) >= GlobalInit.CarStates[GlobalInit.GameState.LoadCar].requiredStars)
                    {
                        UnlockCar.enabled = true;
                        UnlockCar.animation.Play();
                        PlayerPrefs.SetInt("MountainE", 0);
                    }
                }
                break;
            case 3:
                if (!PlayerPrefs.HasKey("CountryE"))
                {
                    if (GlobalInit.GameState.getRankTotalBase(GlobalInit.CarStates[GlobalInit.GameState.LoadCar-1].Name, true) + GlobalInit.GameState.getRankTotalBase(GlobalInit.CarStates[GlobalInit.GameState.LoadCar-1].Name, false) >= GlobalInit.CarStates[GlobalInit.GameState.LoadCar].requiredStars)
                    {
                        UnlockCar.enabled = true;
                        UnlockCar.animation.Play();
                        PlayerPrefs.SetInt("CountryE", 0);
                    }
                }
                break;
            case 4:
                if (!PlayerPrefs.HasKey("VillainE"))
                {
                    if (GlobalInit.GameState.getRankTotalBase(GlobalInit.CarStates[GlobalInit.GameState.LoadCar - 1].Name, true) + GlobalInit.GameState.getRankTotalBase(GlobalInit.CarStates[GlobalInit.GameState.LoadCar - 1].Name, false) >= GlobalInit.CarStates[GlobalInit.GameState.LoadCar].requiredStars)
                    {
                        UnlockCar.enabled = true;
                        UnlockCar.animation.Play();
                        PlayerPrefs.SetInt("VillainE", 0);
                    }
                }
                break;
        }
    }

    IEnumerator PerfectCharge ()
    {
        Color initColor = new Color(0.5f, 0.5f, 0.5f, 0);
        PerfectEffect.color = initColor;
        PerfectEffect.enabled = true;
        float lerpA = 0;
        while (lerpA <= 1)
        {
            // At 2.5 per second the growth takes about 0.4 seconds.
            lerpA += Time.deltaTime*2.5f;
            // The square's side reaches twice the screen width, about 2048 pixels on a 1024-pixel
            // screen, and stays centred through the negative half offsets.
            float charge = Screen.width * 2 * lerpA;
            PerfectEffect.color = new Color(0.5f, 0.5f, 0.5f, 0.65f * lerpA);
            PerfectEffect.pixelInset = new Rect(-charge * 0.5f, -charge * 0.5f, charge, charge);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.5f);
        Perfect.enabled = true;
        Perfect.animation.Play();
        StartCoroutine(Rumble(Perfect.transform, 1));
        // The fade starts from the last alpha, about 0.65, and at 0.5 per second lasts roughly 1.3
        // seconds.
        float lerpB = PerfectEffect.color.a;
        while (lerpB > 0)
        {
            lerpB -= Time.deltaTime * 0.5f;
            PerfectEffect.color = new Color(0.5f, 0.5f, 0.5f, lerpB);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Shakes a transform for duration seconds, then puts it back exactly where it started.
    /// </summary>
    IEnumerator Rumble (Transform element, float duration)
    {
        Vector3 origine = element.position;

        while (duration > 0)
        {
            duration -= Time.deltaTime;
            // Each frame blends from the saved origin rather than from the current spot, so the
            // offsets never build up; with Time.deltaTime as the blend, at 60 frames per second
            // the shake is at most about 0.008 units.
            element.position = Vector3.Lerp(origine, origine + (Random.insideUnitSphere * 0.5f), Time.deltaTime);			
            yield return new WaitForEndOfFrame();
        }
        element.position = origine;
    }
}
