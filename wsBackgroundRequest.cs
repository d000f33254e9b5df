using System.Collections;
using UnityEngine;

/// <summary>
/// This class is an helper class to do a http request in background.
/// </summary>
public class wsBackgroundRequest : MonoBehaviour
{
    /// <summary>
    /// The URL to the background request.
    /// </summary>
    public string URL;

	/// <summary>
	/// Performs the request on start.
	/// </summary>
    void Start()
    {
        // An empty or null URL does nothing, and the object stays alive.
        PerformRequest(URL);
    }

	/// <summary>
	/// Performs the specified request.
	/// </summary>
    /// <param name="url">URL which should be requested.</param>
	/// <returns>void</returns>
    private void PerformRequest(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            // Keeps the helper alive across scene loads so the request can finish; the object
            // destroys itself afterwards.
            DontDestroyOnLoad(gameObject);
            StartCoroutine(DoRequest(url));
        }
    }

	/// <summary>
	/// Does the actual request to the specified URL.
	/// </summary>
    /// <param name="url">The URL to request.</param>
	/// <returns>System.Collections.IEnumerator</returns>
    private IEnumerator DoRequest(string url)
    {
        WWW w = new WWW(url);

        // The response is never read; the request exists only for its side effect on the server.
        yield return w;

        // A short wait before disposing the WWW and destroying the helper object.
        yield return new WaitForSeconds(1f);
        w.Dispose();
        Destroy(gameObject);
    }

	/// <summary>
	/// Creates a background request helper object.
	/// </summary>
    /// <param name="url">The URL to request.</param>
	/// <returns>wsBackgroundRequest</returns>
    public static wsBackgroundRequest Create(string url)
    {
        // Creating the object with the component runs PerformRequest right away; Start then calls
        // it again with the URL field.
        GameObject go = new GameObject("BackgroundRequest",
                                    new[] { typeof(wsBackgroundRequest) });

        wsBackgroundRequest background = go.GetComponent<wsBackgroundRequest>();
        background.PerformRequest(url);

        return background;
    }
}
