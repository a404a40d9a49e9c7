using UnityEngine;
using System.Collections;

/// <summary>
/// Loads a versioned bundle from cache or network, then applies the textures named "Head-"+head and
/// "Body-"+body.
/// </summary>
public class CachingLoadExample : MonoBehaviour 
{
    public string BundleURL;
    public string AssetName;
    /// <summary>
    /// Changing version makes the cached copy not match, so the bundle is downloaded again.
    /// </summary>
    public int version = 0;
    public string head;
	public string body;
	public GameObject headObj;
	public GameObject bodyObj;
	public Texture2D headTexture;
	public Texture2D bodyTexture;

    // Use this for initialization
    void Start ()
    {
		StartCoroutine( DownloadAndCache() );
	}
	
	IEnumerator DownloadAndCache ()
	{
        // Wait for the Caching system to be ready
        while (!Caching.ready)
            yield return null;

		// Load the AssetBundle file from Cache if it exists with the same version or download and store it in the cache    
		using (WWW www = WWW.LoadFromCacheOrDownload (BundleURL, version)) 
		{
			yield return www;
	        // Throwing ends the coroutine, so Change never runs after a failed download.
	        if (www.error != null)
	            throw new System.Exception("WWW download had an error:" + www.error);
	 
	        AssetBundle bundle = www.assetBundle;
	        string newHead = "Head-" +  head;
			string newBody = "Body-" + body;
	        
			headTexture = www.assetBundle.Load(newHead,typeof(Texture2D)) as Texture2D;
			bodyTexture = www.assetBundle.Load(newBody,typeof(Texture2D)) as Texture2D;
			// Unload(false) frees the bundle but keeps the loaded textures for Change.
			bundle.Unload(false);
		} 
		Change();
	}
	
	void Change()
	{
		headObj.renderer.material.mainTexture = headTexture;
		bodyObj.renderer.material.mainTexture = bodyTexture;
	}
}
