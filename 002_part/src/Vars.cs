/*
 * Holds the game's shared state as public static fields on one MonoBehaviour class with no
 * methods, so any script reads and writes them as Vars.name without needing an instance. Because
 * the fields are static, their values last for the whole run rather than living with a GameObject.
 * Loading a new scene keeps them, so any reset has to happen by assignment. The only starting
 * values come from the field initializers; every other field begins at the C# default of false, 0,
 * 0f or null. Several groups under the Track and Level comments repeat one shape of fifty fields:
 * ten blocks of five.
 */
using UnityEngine;
using System;



/// <summary>
/// Unity never serializes static fields, so neither this attribute nor placing the component on a
/// GameObject shows these values in the Inspector or saves them with a scene.
/// </summary>
[Serializable]
public class Vars : MonoBehaviour { // Init all global vars.

	/// <summary>
	/// String is the same type as string. os starts as null, so calling a member on it before it is
	/// assigned throws NullReferenceException, while string concatenation treats it as empty.
	/// </summary>
	public static String os;
    public static int formfactor;
	/// <summary>
	/// Static initializers like this run once, when the class's static data is first set up, not
	/// each time a scene loads. In the editor, if domain reload is turned off in the Enter Play
	/// Mode options, a value changed in one play session carries into the next.
	/// </summary>
	public static int advnum = 2;
	public static float worldTouchArea = .1f;
	public static bool switchctrl;
    public static bool usedcp;
	public static float checkloc;
	public static bool checkpoint;
	public static bool respawn;
	/// <summary>
	/// totallevels is a float even though it holds a whole count. The ten blocks of five in each
	/// per-level group below add up to 50, the same number. Mixing it with an int in arithmetic
	/// promotes the int to float.
	/// </summary>
	public static float totallevels = 50;
	/// <summary>
	/// highspeed starts at 30, the largest of the five rider speeds set further down (25, 20, 30,
	/// 28 and 25).
	/// </summary>
	public static float highspeed = 30;
	public static int controltipjoy;
	public static int controltiptilt;
	public static int controltipbtn;
	public static bool network;
	public static int fid;
	public static float spedometer;
	public static bool legit;
	public static int rider;
	public static int boses;
	/// <summary>
	/// The five lvlNstars values climb in steps of 10, from 10 for lvl2stars to 50 for lvl6stars.
	/// They are ints, so comparing them with int counters such as starscount is exact, with no
	/// rounding.
	/// </summary>
	public static int lvl2stars = 10;
	public static int lvl3stars = 20;
	public static int lvl4stars = 30;
	public static int lvl5stars = 40;
	public static int lvl6stars = 50;
	public static float rotspd;
	public static bool land;
	public static float sensitivity;
	public static int control;
	public static int score;
	public static bool goal;
	public static int speed;
	public static float time;
	public static bool reset;
	public static int animrec;
	public static bool playback;
	public static bool slowmo;
	public static float timeout;
	public static float timein;
	public static bool timefast;
	public static bool adv;
	public static int world;
	public static int level;
	public static bool paused;
	public static int starscount;
	public static int starstotal;
	public static bool loop;
	public static bool loop2;
	public static bool bgrounded;
	public static bool isconnected;
	public static int sound;
	public static bool playtrack;
	public static bool deleteCam;

	public static bool fromPause;

	// Menus, files and console controls
	public static bool debugMode;
	/// <summary>
	/// Every flag from here through fromEditor starts false, and this class never changes them, so
	/// their meaning rests entirely on the scripts that write them.
	/// </summary>
	public static bool inGame;
	public static bool controlEnabled;
	public static bool panic;
	public static bool rally;
	public static bool showMouse;
	public static bool up;
	public static bool down;
	public static bool btn1;
	public static bool btn2;
	public static bool btn3;
	public static bool btn4;
	public static bool btnL1;
	public static bool btnL2;
	public static bool btnR1;
	public static bool btnR2;
	public static bool fromEditor;
	/// <summary>
	/// savedFilename, tempWorld and levelCode start as null, unlike codeStamp below, which starts
	/// as string.Empty.
	/// </summary>
	public static string savedFilename;
	public static string tempWorld;
	public static string levelCode;
	/// <summary>
	/// Sent as "stamp" with each level-code request, so it must not be null (WWWForm.AddField throws on null).
	/// </summary>
	public static string codeStamp = string.Empty;
	/// <summary>
	/// The level-code service, on this machine.
	/// </summary>
	public static string codeGen = "http://127.0.0.1:8421/code";
	/// <summary>
	/// lang and HomePage start as null until assigned.
	/// </summary>
	public static string lang;
	public static string HomePage;
	/// <summary>
	/// These four fields hold references to Texture2D objects and start as null. Every reader
	/// shares the same object, so changing or destroying a texture through one field affects every
	/// script that uses it.
	/// </summary>
	public static Texture2D riderHead;
	public static Texture2D riderBody;
	public static Texture2D deadHead;
	public static Texture2D deadBody;
	/// <summary>
	/// Where the asset bundles are served, on this machine; the platform's bundle name follows.
	/// </summary>
	public static string assetBundlePath = "http://127.0.0.1:8421/bundles/";
	/// <summary>
	/// assetBundleURL starts as null, assetBundleVersion at 0 and assetBundleLoaded at false. This
	/// class never derives any of them from assetBundlePath, so they stay at those values until
	/// assigned.
	/// </summary>
	public static string assetBundleURL;
	public static int assetBundleVersion;
	public static bool assetBundleLoaded;
	
	// Premous Riders
	
	public static float MaverickSpeed = 25;
	public static float MaverickFlip = 10;
	public static float MimiSpeed = 20;
	public static float MimiFlip = 9;
	public static float ShadowSpeed = 30;
	public static float ShadowFlip = 8;
	public static float DixieSpeed = 28;
	public static float DixieFlip = 4;
	public static float RocketSpeed = 25;
	public static float RocketFlip = 9;
	
	
	public static float creditnum;
	
	// type handling
	public static bool cancontrol;
	public static bool forward;
	public static bool back;
	public static bool backflip;
	public static bool frontflip;
	public static bool breaks;
	public static bool jump;
	public static bool keyboard;
	public static bool bon;
	public static bool crash;
	public static bool ragdoll;
	/// <summary>
	/// store is a Vector3, a struct, so it starts as (0, 0, 0) and each read copies it. Because it
	/// is a field rather than a property, a component such as Vars.store.x can be assigned in
	/// place.
	/// </summary>
	public static Vector3 store;
	public static bool grounded;
	public static bool tireback;
	public static float nextpoint;
	public static bool canmoveZ;
	public static bool relativeloop;
	public static int anim;
	public static bool flipbackon;
	public static bool flipforwardon;
	public static int flipback;
	public static int flipforward;
	public static float rrot;
	public static float startrot;
	public static bool wheelies;
	public static bool boost;
	public static bool zoomout;
	public static bool demon;
	public static int system;
	public static float zrot;
	public static float rbav;
	public static float txtcounter;
	public static bool frontwheel;
	public static bool backwheel;
	public static bool wall;
	/// <summary>
	/// fliptext starts as null.
	/// </summary>
	public static string fliptext;
	public static int track;
	public static int stars;
	public static int highscore;
	public static int highstars;
	public static int highstarsez;


	// Controler
	public static float joyx;
	public static float joyy;
	/// <summary>
	/// trick is an int array that starts as null, so indexing it or reading Length before an array
	/// is assigned throws NullReferenceException.
	/// </summary>
	public static int[] trick;
	public static bool tricking;


	// Track 1 Level 1
	public static int sw1l1;
	public static int sw1l2;
	public static int sw1l3;
	public static int sw1l4;
	public static int sw1l5;
	
	// Track 1 Level 2
	public static int sw2l1;
	public static int sw2l2;
	public static int sw2l3;
	public static int sw2l4;
	public static int sw2l5;
	
	// Track 1 Level 3
	public static int sw3l1;
	public static int sw3l2;
	public static int sw3l3;
	public static int sw3l4;
	public static int sw3l5;
	
	// Track 1 Level 4
	public static int sw4l1;
	public static int sw4l2;
	public static int sw4l3;
	public static int sw4l4;
	public static int sw4l5;
	
	// Track 1 Level 5
	public static int sw5l1;
	public static int sw5l2;
	public static int sw5l3;
	public static int sw5l4;
	public static int sw5l5;
	
	// Track 1 Level 6
	public static int sw6l1;
	public static int sw6l2;
	public static int sw6l3;
	public static int sw6l4;
	public static int sw6l5;
	
	// Track 2 Level 1
	public static int swez1l1;
	public static int swez1l2;
	public static int swez1l3;
	public static int swez1l4;
	public static int swez1l5;
	
	// Track 2 Level 2
	public static int swez2l1;
	public static int swez2l2;
	public static int swez2l3;
	public static int swez2l4;
	public static int swez2l5;
	
	// Track 2 Level 3
	public static int swez3l1;
	public static int swez3l2;
	public static int swez3l3;
	public static int swez3l4;
	public static int swez3l5;
	
	// Track 2 Level 4
	public static int swez4l1;
	public static int swez4l2;
	public static int swez4l3;
	public static int swez4l4;
	public static int swez4l5;


	// Time
	// Track 1 Level 1 (World 1)
	public static float tw1l1;
	public static float tw1l2;
	public static float tw1l3;
	public static float tw1l4;
	public static float tw1l5;
	
	// Track 1 Level 2 (World 2)
	public static float tw2l1;
	public static float tw2l2;
	public static float tw2l3;
	public static float tw2l4;
	public static float tw2l5;
	
	// Track 1 Level 3 (World 3)
	public static float tw3l1;
	public static float tw3l2;
	public static float tw3l3;
	public static float tw3l4;
	public static float tw3l5;
	
	// Track 1 Level 4 (World 4)
	public static float tw4l1;
	public static float tw4l2;
	public static float tw4l3;
	public static float tw4l4;
	public static float tw4l5;
	
	// Track 1 Level 5 (World 5)
	public static float tw5l1;
	public static float tw5l2;
	public static float tw5l3;
	public static float tw5l4;
	public static float tw5l5;
	
	// Track 1 Level 6 (World 6)
	public static float tw6l1;
	public static float tw6l2;
	public static float tw6l3;
	public static float tw6l4;
	public static float tw6l5;
	
	// Track 2 Level 1 (World 7)
	public static float twez1l1;
	public static float twez1l2;
	public static float twez1l3;
	public static float twez1l4;
	public static float twez1l5;
	
	// Track 2 Level 2 (World 8)
	public static float twez2l1;
	public static float twez2l2;
	public static float twez2l3;
	public static float twez2l4;
	public static float twez2l5;
	
	// Track 2 Level 3 (World 9)
	public static float twez3l1;
	public static float twez3l2;
	public static float twez3l3;
	public static float twez3l4;
	public static float twez3l5;
	
	// Track 2 Level 4 (World 10)
	public static float twez4l1;
	public static float twez4l2;
	public static float twez4l3;
	public static float twez4l4;
	public static float twez4l5;
	
	// Stars
	
	// Track 1 (Earth)
	public static int starw1l1;
	public static int starw1l2;
	public static int starw1l3;
	public static int starw1l4;
	public static int starw1l5;
	
	public static int starw2l1;
	public static int starw2l2;
	public static int starw2l3;
	public static int starw2l4;
	public static int starw2l5;
	
	public static int starw3l1;
	public static int starw3l2;
	public static int starw3l3;
	public static int starw3l4;
	public static int starw3l5;
	
	public static int starw4l1;
	public static int starw4l2;
	public static int starw4l3;
	public static int starw4l4;
	public static int starw4l5;
	
	public static int starw5l1;
	public static int starw5l2;
	public static int starw5l3;
	public static int starw5l4;
	public static int starw5l5;
	
	public static int starw6l1;
	public static int starw6l2;
	public static int starw6l3;
	public static int starw6l4;
	public static int starw6l5;
	
	// Track 2 (Extrablock Zone)
	
	public static int starwez1l1;
	public static int starwez1l2;
	public static int starwez1l3;
	public static int starwez1l4;
	public static int starwez1l5;
	
	public static int starwez2l1;
	public static int starwez2l2;
	public static int starwez2l3;
	public static int starwez2l4;
	public static int starwez2l5;
	
	public static int starwez3l1;
	public static int starwez3l2;
	public static int starwez3l3;
	public static int starwez3l4;
	public static int starwez3l5;
	
	public static int starwez4l1;
	public static int starwez4l2;
	public static int starwez4l3;
	public static int starwez4l4;
	public static int starwez4l5;
	// Stat handler
	
	
	// Track 1
	// Maverick
	// World 1
	public static int Mavw1l1;
	public static int Mavw1l2;
	public static int Mavw1l3;
	public static int Mavw1l4;
	public static int Mavw1l5;
	
	public static int Mavw2l1;
	public static int Mavw2l2;
	public static int Mavw2l3;
	public static int Mavw2l4;
	public static int Mavw2l5;
	
	public static int Mavw3l1;
	public static int Mavw3l2;
	public static int Mavw3l3;
	public static int Mavw3l4;
	public static int Mavw3l5;
	
	public static int Mavw4l1;
	public static int Mavw4l2;
	public static int Mavw4l3;
	public static int Mavw4l4;
	public static int Mavw4l5;
	
	public static int Mavw5l1;
	public static int Mavw5l2;
	public static int Mavw5l3;
	public static int Mavw5l4;
	public static int Mavw5l5;
	
	public static int Mavw6l1;
	public static int Mavw6l2;
	public static int Mavw6l3;
	public static int Mavw6l4;
	public static int Mavw6l5;
	
	// World 2
	public static int MavEZw1l1;
	public static int MavEZw1l2;
	public static int MavEZw1l3;
	public static int MavEZw1l4;
	public static int MavEZw1l5;
	
	public static int MavEZw2l1;
	public static int MavEZw2l2;
	public static int MavEZw2l3;
	public static int MavEZw2l4;
	public static int MavEZw2l5;
	
	public static int MavEZw3l1;
	public static int MavEZw3l2;
	public static int MavEZw3l3;
	public static int MavEZw3l4;
	public static int MavEZw3l5;
	
	public static int MavEZw4l1;
	public static int MavEZw4l2;
	public static int MavEZw4l3;
	public static int MavEZw4l4;
	public static int MavEZw4l5;
	
	// Mimi
	// World 1
	public static int Mimw1l1;
	public static int Mimw1l2;
	public static int Mimw1l3;
	public static int Mimw1l4;
	public static int Mimw1l5;
	
	public static int Mimw2l1;
	public static int Mimw2l2;
	public static int Mimw2l3;
	public static int Mimw2l4;
	public static int Mimw2l5;
	
	public static int Mimw3l1;
	public static int Mimw3l2;
	public static int Mimw3l3;
	public static int Mimw3l4;
	public static int Mimw3l5;
	
	public static int Mimw4l1;
	public static int Mimw4l2;
	public static int Mimw4l3;
	public static int Mimw4l4;
	public static int Mimw4l5;
	
	public static int Mimw5l1;
	public static int Mimw5l2;
	public static int Mimw5l3;
	public static int Mimw5l4;
	public static int Mimw5l5;
	
	public static int Mimw6l1;
	public static int Mimw6l2;
	public static int Mimw6l3;
	public static int Mimw6l4;
	public static int Mimw6l5;
	
	// World 2
	public static int MimEZw1l1;
	public static int MimEZw1l2;
	public static int MimEZw1l3;
	public static int MimEZw1l4;
	public static int MimEZw1l5;
	
	public static int MimEZw2l1;
	public static int MimEZw2l2;
	public static int MimEZw2l3;
	public static int MimEZw2l4;
	public static int MimEZw2l5;
	
	public static int MimEZw3l1;
	public static int MimEZw3l2;
	public static int MimEZw3l3;
	public static int MimEZw3l4;
	public static int MimEZw3l5;
	
	public static int MimEZw4l1;
	public static int MimEZw4l2;
	public static int MimEZw4l3;
	public static int MimEZw4l4;
	public static int MimEZw4l5;
	
	// Shadow
	// World 1
	public static int Shdw1l1;
	public static int Shdw1l2;
	public static int Shdw1l3;
	public static int Shdw1l4;
	public static int Shdw1l5;
	
	public static int Shdw2l1;
	public static int Shdw2l2;
	public static int Shdw2l3;
	public static int Shdw2l4;
	public static int Shdw2l5;
	
	public static int Shdw3l1;
	public static int Shdw3l2;
	public static int Shdw3l3;
	public static int Shdw3l4;
	public static int Shdw3l5;
	
	public static int Shdw4l1;
	public static int Shdw4l2;
	public static int Shdw4l3;
	public static int Shdw4l4;
	public static int Shdw4l5;
	
	public static int Shdw5l1;
	public static int Shdw5l2;
	public static int Shdw5l3;
	public static int Shdw5l4;
	public static int Shdw5l5;
	
	public static int Shdw6l1;
	public static int Shdw6l2;
	public static int Shdw6l3;
	public static int Shdw6l4;
	public static int Shdw6l5;
	
	// World 2
	public static int ShdEZw1l1;
	public static int ShdEZw1l2;
	public static int ShdEZw1l3;
	public static int ShdEZw1l4;
	public static int ShdEZw1l5;
	
	public static int ShdEZw2l1;
	public static int ShdEZw2l2;
	public static int ShdEZw2l3;
	public static int ShdEZw2l4;
	public static int ShdEZw2l5;
	
	public static int ShdEZw3l1;
	public static int ShdEZw3l2;
	public static int ShdEZw3l3;
	public static int ShdEZw3l4;
	public static int ShdEZw3l5;
	
	public static int ShdEZw4l1;
	public static int ShdEZw4l2;
	public static int ShdEZw4l3;
	public static int ShdEZw4l4;
	public static int ShdEZw4l5;
	
	// Dixie
	// World 1
	public static int Dixw1l1;
	public static int Dixw1l2;
	public static int Dixw1l3;
	public static int Dixw1l4;
	public static int Dixw1l5;
	
	public static int Dixw2l1;
	public static int Dixw2l2;
	public static int Dixw2l3;
	public static int Dixw2l4;
	public static int Dixw2l5;
	
	public static int Dixw3l1;
	public static int Dixw3l2;
	public static int Dixw3l3;
	public static int Dixw3l4;
	public static int Dixw3l5;
	
	public static int Dixw4l1;
	public static int Dixw4l2;
	public static int Dixw4l3;
	public static int Dixw4l4;
	public static int Dixw4l5;
	
	public static int Dixw5l1;
	public static int Dixw5l2;
	public static int Dixw5l3;
	public static int Dixw5l4;
	public static int Dixw5l5;
	
	public static int Dixw6l1;
	public static int Dixw6l2;
	public static int Dixw6l3;
	public static int Dixw6l4;
	public static int Dixw6l5;
	
	// World 2
	public static int DixEZw1l1;
	public static int DixEZw1l2;
	public static int DixEZw1l3;
	public static int DixEZw1l4;
	public static int DixEZw1l5;
	
	public static int DixEZw2l1;
	public static int DixEZw2l2;
	public static int DixEZw2l3;
	public static int DixEZw2l4;
	public static int DixEZw2l5;
	
	public static int DixEZw3l1;
	public static int DixEZw3l2;
	public static int DixEZw3l3;
	public static int DixEZw3l4;
	public static int DixEZw3l5;
	
	public static int DixEZw4l1;
	public static int DixEZw4l2;
	public static int DixEZw4l3;
	public static int DixEZw4l4;
	public static int DixEZw4l5;
	
	// Rocket
	// World 1
	public static int Rktw1l1;
	public static int Rktw1l2;
	public static int Rktw1l3;
	public static int Rktw1l4;
	public static int Rktw1l5;
	
	public static int Rktw2l1;
	public static int Rktw2l2;
	public static int Rktw2l3;
	public static int Rktw2l4;
	public static int Rktw2l5;
	
	public static int Rktw3l1;
	public static int Rktw3l2;
	public static int Rktw3l3;
	public static int Rktw3l4;
	public static int Rktw3l5;
	
	public static int Rktw4l1;
	public static int Rktw4l2;
	public static int Rktw4l3;
	public static int Rktw4l4;
	public static int Rktw4l5;
	
	public static int Rktw5l1;
	public static int Rktw5l2;
	public static int Rktw5l3;
	public static int Rktw5l4;
	public static int Rktw5l5;
	
	public static int Rktw6l1;
	public static int Rktw6l2;
	public static int Rktw6l3;
	public static int Rktw6l4;
	public static int Rktw6l5;
	
	// World 2
	public static int RktEZw1l1;
	public static int RktEZw1l2;
	public static int RktEZw1l3;
	public static int RktEZw1l4;
	public static int RktEZw1l5;
	
	public static int RktEZw2l1;
	public static int RktEZw2l2;
	public static int RktEZw2l3;
	public static int RktEZw2l4;
	public static int RktEZw2l5;
	
	public static int RktEZw3l1;
	public static int RktEZw3l2;
	public static int RktEZw3l3;
	public static int RktEZw3l4;
	public static int RktEZw3l5;
	
	/// <summary>
	/// RktEZw4l5 closes the last table. The class ends with 250 per-rider int fields after the
	/// three fifty-field groups sw/swez, tw/twez and starw/starwez.
	/// </summary>
	public static int RktEZw4l1;
	public static int RktEZw4l2;
	public static int RktEZw4l3;
	public static int RktEZw4l4;
	public static int RktEZw4l5;
}
