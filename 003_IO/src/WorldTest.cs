/*
 * Steps through worlds with the arrow keys. For each world it moves the matching title back into
 * place, parks the other titles at root plus offset, and swaps the background and road textures.
 * PositionTitles runs 0.01 s after Start; it stores each title's original x and hides the title,
 * and Check later restores titles to those stored positions. World n uses ex[n-1], TexEx and
 * RoadEx, and world 1000+n uses ez[n-1], TexEz and RoadEz. CheckRider enables only the riderName
 * entry for Vars.rider.
 */
using UnityEngine;

public class WorldTest : MonoBehaviour {
    //World Text controller
    public Transform root;
    public TextMesh tm;
    public GameObject[] ex;
    public GameObject[] ez;
    public float[] origEx;
    public float[] origEz;
    public float offset;
    public GameObject bg;
    public Texture[] TexEx;
    public Texture[] TexEz;
    public Texture[] RoadEx;
    public Texture[] RoadEz;
    public GameObject[] Road;
    public GameObject[] riderName;
    void Start () {
        origEx = new float[ex.Length];
        origEz = new float[ez.Length];
        CheckRider();
        // This runs through Invoke, so Check must not run before it fills origEx and origEz, or
        // titles are restored to x 0.
        Invoke("PositionTitles", 0.01f);
    }
    void PositionTitles() {
        for (int i = 0; i < ex.Length; i++) {
            origEx[i] = ex[i].transform.position.x;
            Hide(ex[i]);
        }
        for (int i = 0; i < ez.Length; i++) {
            origEz[i] = ez[i].transform.position.x;
            Hide(ez[i]);
        }
        // In the editor, world 1001 level 1 is forced so a title shows straight away.
        if (Application.isEditor) {
            Vars.world = 1001;
            Vars.level = 1;
            Check();
        }
    }
	void Update () {
        if (Input.GetKeyDown(KeyCode.DownArrow)) {
            Vars.world++;
            Check();
        }
        if (Input.GetKeyDown(KeyCode.UpArrow)) {
            Vars.world--;
            Check();
        }
        // Worlds of 1000 and above drop the 1000, so world 1003 level 2 reads "W3 - 2".
        tm.GetComponent<TextMesh>().text = (Vars.world < 1000) ? "W" + Vars.world + " - " + Vars.level : "W" + (Vars.world - 1000) + " - " + Vars.level;
     }

    /// <summary>
    /// Only upward overflow wraps: 7 goes to 1001 and 1005 goes to 1, so the down arrow cycles 1–6,
    /// 1001–1004, then back to 1. Any level above 5 resets to 1.
    /// </summary>
    void Check() {
        if (Vars.world == 7) {
            Vars.world = 1001;
        } else if (Vars.world == 1005) {
            Vars.world = 1;
        }
        if (Vars.level > 5) {
            Vars.level = 1;
        }
        for (int i = 0; i < ex.Length; i++) {
            // ex[i] belongs to world i+1; e.g. world 3 restores ex[2] and applies TexEx[2] to the
            // background and RoadEx[2] to every road.
            if (Vars.world == i + 1) {
                Vector3 pos = ex[i].transform.position;
                pos.x = origEx[i];
                ex[i].transform.position = pos;
                bg.renderer.material.mainTexture = TexEx[i];
                for (int ii = 0; ii < Road.Length; ii++) {
                    Road[ii].renderer.material.mainTexture = RoadEx[i];
                }
            } else {
                Hide(ex[i]);
            }
        }
        for (int i = 0; i < ez.Length; i++) {
            if (Vars.world == i + 1000 + 1) {
                Vector3 pos = ez[i].transform.position;
                pos.x = origEz[i];
                ez[i].transform.position = pos;
                bg.renderer.material.mainTexture = TexEz[i];
                for (int ii = 0; ii < Road.Length; ii++) {
                    Road[ii].renderer.material.mainTexture = RoadEz[i];
                }
            } else {
                Hide(ez[i]);
            }
        }
    }

    /// <summary>
    /// Parks a title at root's x plus offset, keeping its y and z.
    /// </summary>
    void Hide(GameObject obj) {
        Vector3 pos = obj.transform.position;
        pos.x = root.transform.position.x + offset;
        obj.transform.position = pos;
    }
    void Show(GameObject obj, int num, float pos) {
        Vector3 posx = obj.transform.position;
        posx.x = pos;
        obj.transform.position = posx;
    }
    void CheckRider() {
        for (int i = 0; i < riderName.Length; i++) {
            // Vars.rider counts from 1, so rider 2 enables riderName[1] and disables the rest.
            if (Vars.rider != i + 1) {
                riderName[i].SetActive(false);
            } else {
                riderName[i].SetActive(true);
            }
        }
    }
}
