using UnityEngine;
using System.Linq;

/// <summary>
/// Keeps the app in immersive mode on Android while this component is enabled.
/// See
///   https://developer.android.com/training/system-ui/immersive.html
/// for details on immersive mode for Android.
/// 
/// Add to the first scene.
/// </summary>
public class ImmersiveMode : MonoBehaviour
{
    public bool DoNotDestroy = true;
    private bool isDuplicate;

    void Awake()
    {
        // Destroy duplicates (e.g. when returning to the title scene); a duplicate's OnDisable
        // leaves immersive mode alone.
        if (FindObjectsOfType<ImmersiveMode>().Any(o => o != this && !o.isDuplicate))
        {
            isDuplicate = true;
            Destroy(gameObject);
        }
        else
        {
            // Runs only for the first instance, so native preparation happens once.
            AppManager.Prepare();
            // Do not destroy this object on scene switch
            if (DoNotDestroy) DontDestroyOnLoad(gameObject);
        }
    }

    void OnEnable()
    {
        AppManager.SetImmersiveMode(true);
    }

    void OnDisable()
    {
        if (!isDuplicate) AppManager.SetImmersiveMode(false);
    }

    void OnApplicationPause(bool pauseState)
    {
        // Immersive mode is applied again on resume, since the system bars may show again after
        // the app comes back.
        if (!pauseState) AppManager.SetImmersiveMode(true);
    }
}
