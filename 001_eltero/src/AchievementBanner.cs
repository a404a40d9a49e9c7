/*
 * Animates a banner that drops from StartY to EndY, stays, then rises back and destroys itself.
 * All timing uses Time.realtimeSinceStartup, so the banner keeps moving when Time.timeScale is
 * zero. Start may add an icon plane built from a Resources texture, then places the banner and
 * launches DropCoroutine. DropCoroutine calls OnFinished just before Destroy.
 */
using UnityEngine;

public class AchievementBanner : MonoBehaviour
{
    public TextMesh TitleText;
    public TextMesh DescText;
    public TextMesh PtsText;
    public string IconTexture;
    public Vector3 IconPosition;
    public Material IconMaterial;
    public Vector3 IconTestSize;
    
    public float StartY;
    public float EndY;
    public float ZOffset;

    public float DropDelay;
    public float DropTime;
    public float DownTime;
    public float RiseTime;

    public delegate void FinishedDelegate();
    /// <summary>
    /// Invoked once, at the end of the rise and right before the banner object is destroyed; if
    /// left null it is skipped.
    /// </summary>
    public FinishedDelegate OnFinished;


    void Start()
    {
        if(IconTexture != string.Empty)
        {
            Texture2D image = Resources.Load(IconTexture, typeof(Texture2D)) as Texture2D;
            if(image != null)
            {
                GameObject iconObj = eltero.AchievementBanner.CreatePlaneObject(image, IconMaterial, 0, 0);
                iconObj.transform.localPosition = Vector3.zero;
                iconObj.transform.parent = gameObject.transform;
                // The local position is set again after parenting so the icon ends at IconPosition
                // relative to the banner. Copying the layer keeps the icon visible to cameras that
                // render the banner's layer.
                iconObj.transform.localPosition = IconPosition;
                iconObj.layer = gameObject.layer;
            }
            else
            {
                Debug.LogWarning("AchievmentBanner: couldn't spawn banner with texture name; " + IconTexture);
            }
        }
        
        // x is always 0 here and in every animation frame; only y moves, and z stays at ZOffset.
        gameObject.transform.position = new Vector3(0, StartY, ZOffset);
        StartCoroutine(DropCoroutine());
    }

    System.Collections.IEnumerator DropCoroutine()
    {
        float waitEnd = Time.realtimeSinceStartup + DropDelay;
        while(Time.realtimeSinceStartup < waitEnd)
            yield return null;

        float startTime = Time.realtimeSinceStartup;
        float endTime = Time.realtimeSinceStartup + DropTime;
        while(Time.realtimeSinceStartup < endTime)
        {
            // This is the fraction of DropTime elapsed, from 0 to just under 1. With StartY 10,
            // EndY 6 and DropTime 0.5, at 0.25 s it is 0.5 and y is 8. A DropTime of 0 skips the
            // loop, so the division never runs.
            float curTime = (Time.realtimeSinceStartup - startTime) / DropTime;
            gameObject.transform.position = new Vector3(0, Mathf.Lerp(StartY, EndY, curTime), ZOffset);
            yield return null;
        }
        // Snaps to EndY because the last loop frame stops short of fraction 1.
        gameObject.transform.position = new Vector3(0, EndY, ZOffset);

        waitEnd = Time.realtimeSinceStartup + DownTime;
        while(Time.realtimeSinceStartup < waitEnd)
            yield return null;

        startTime = Time.realtimeSinceStartup;
        endTime = Time.realtimeSinceStartup + RiseTime;
        while(Time.realtimeSinceStartup < endTime)
        {
            float curTime = (Time.realtimeSinceStartup - startTime) / RiseTime;
            gameObject.transform.position = new Vector3(0, Mathf.Lerp(EndY, StartY, curTime), ZOffset);
            yield return null;
        }

        if(OnFinished != null)
        {
            OnFinished();
        }
        Destroy(gameObject);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(gameObject.transform.position + IconPosition, IconTestSize);
    }
}
