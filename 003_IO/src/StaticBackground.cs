/*
 * Before the attached camera renders, copies any assigned background texture onto the active
 * render target.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/Static Background")]
[ExecuteInEditMode]
public class StaticBackground : MonoBehaviour {
	public Texture2D background;

    void OnPreRender() {
        if(background != null)
		    Graphics.Blit(background, RenderTexture.active);
	}
}
