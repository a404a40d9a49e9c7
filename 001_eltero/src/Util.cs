using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;


public class Util
{
    // implementations of low level utility functions that don't belong to a specific object go here

    public static T[] concat_array<T>(T[] front, T[] back)
    {
        // Either array empty just yields a copy of the other; a null array throws.
        T[] new_array = new T[front.Length + back.Length];
        Array.Copy(front, new_array, front.Length);
        Array.Copy(back, 0, new_array, front.Length, back.Length);
        return new_array;
    }

    // Mostly based on Goldman, "Fast Point-In-Rect Test for Unit Squares"
    // client is resposible ensuring width/height > 0
    public enum RectEdge { Front, Back, Left,  Right };

    /// <summary>
    /// Returns the edge region the point falls in, judged by direction from the center, so points
    /// outside the rect are classified too.
    /// </summary>
    public static RectEdge rect_edge_of_point(Vector2 rect_center, Vector2 rect_forward, float rect_width, float rect_height, Vector2 point)
    {
        Vector2 d = point - rect_center;
        // X is forward turned 90 degrees clockwise, so a positive p.x means the point lies to the
        // right; forward is assumed to be unit length.
        Vector2 X = new Vector2(rect_forward.y, -rect_forward.x);
        Vector2 p = new Vector2(Vector2.Dot( X, d), Vector2.Dot( rect_forward, d) );
        // Scaling y by width/height maps the rect onto a square, so the diagonals through the
        // corners split the four edge regions; e.g. width 4, height 2 turns a point 1 ahead into
        // 2.
        p.y *= rect_width / rect_height;

        // A point exactly on a diagonal (|p.x| == |p.y|) counts as Front or Back, not as a side.
        if (p.y >= 0)
            return ( Mathf.Abs(p.x) > Mathf.Abs(p.y) ) ? ((p.x >= 0) ? RectEdge.Right : RectEdge.Left ) : RectEdge.Front;
        else
            return (Mathf.Abs(p.x) > Mathf.Abs(p.y)) ? ((p.x >= 0) ? RectEdge.Right : RectEdge.Left) : RectEdge.Back;
    }

    /// <summary>
    /// Returns a rect of the given dimensions with the center as the origin.
    /// </summary>
    public static Rect rect_from_point(Vector3 center, float left, float right, float bottom, float top)
    {
        return new Rect(center.x + left, center.y + bottom, right - left, top - bottom);
    }
    
    /// <summary>
    /// Returns 1 on press, -1 on release and 0 otherwise; on devices the last touch over the
    /// texture decides when several touches hit it.
    /// </summary>
    public static int gui_click_state( GUITexture texture )
    {
        int state = 0;
        if ( Application.isEditor )
        {
            if ( texture.HitTest( Input.mousePosition ) )
            {
                if ( Input.GetMouseButtonDown( 0 ) )
                    state = 1;
                else if ( Input.GetMouseButtonUp( 0 ) )
                    state = -1;
            }
        }else{
            for (int i = 0, c = Input.touchCount; i < c; ++i) {
                    Touch touch_i = Input.GetTouch(i);
                    if ( texture.HitTest( touch_i.position ) ) {
                        if (touch_i.phase == TouchPhase.Began) 
                            state = 1;
                        else if ( touch_i.phase == TouchPhase.Canceled || touch_i.phase == TouchPhase.Ended ) 
                            state = -1;
                    }
                }
        }
        return state;
    }

    public static int gui_click_state( Collider collider )
    {
        int state = 0;
        RaycastHit hit;
        // Uses the mouse position on every platform, so it relies on touch input being reported as
        // mouse input.
        if ( collider.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, 9999999f ) )
        {
            if ( Input.GetMouseButtonDown( 0 ) )
                state = 1;
            else if ( Input.GetMouseButtonUp( 0 ) )
                state = -1;
        }
        return state;
    }

    // convert float to hex format -- http://en.wikipedia.org/wiki/IEEE_754-1985
    public static string float_to_hex( float val )
    {
        double val_double = val; // explcit for purpose of comment
        // The float is widened to double first, so the hex is the 64-bit double pattern, not the
        // 32-bit float one; hex_to_float must read it back as a double.
        System.Int64 flt_bit_val_int64 = BitConverter.DoubleToInt64Bits( val_double );
        
        string hex = flt_bit_val_int64.ToString("X");
                
        return hex;
    }
    
    // convert hex to floa -- http://en.wikipedia.org/wiki/IEEE_754-1985
    public static float hex_to_float( string hex )
    {
        Int64 flt_bit_val_in64 = System.Convert.ToInt64( hex, 16 );
        
        double flt_returned = BitConverter.Int64BitsToDouble( flt_bit_val_in64 );
        return (float)flt_returned;
    }

    /// <summary>
    /// Get the platform-specific URI addressing a file or directory in StreaminAssets
    /// </summary>
    public static string make_streaming_assets_uri( string file_name )
    {
        // if an absolute file path is already passed in, ignore streamingAssetsPath
        if (!file_name.Contains(Application.streamingAssetsPath)) {
            file_name = Path.Combine( Application.streamingAssetsPath, file_name );
        }
        string path_str = string.Empty;
        // Android streaming asset paths already carry their own scheme, so only other platforms
        // get the file scheme prefix.
        if (Application.platform != RuntimePlatform.Android)
            path_str = "file://";
        path_str += file_name;
        return path_str;
    }
    
    public static uint unix_timestamp(DateTime time)
    {
        // The epoch is converted to local time so it can be subtracted from the local DateTime.Now
        // without an offset.
        var epoch = new DateTime(1970, 1,1,0,0,0,0).ToLocalTime();
        var diff = time - epoch;
        // Times before the epoch give a negative difference, which this unsigned cast does not
        // keep.
        return (uint)diff.TotalSeconds;
    }

    public static uint unix_timestamp() { return unix_timestamp(System.DateTime.Now); }
    
    /// <summary>
    /// Loads a sprite from streaming assets folder.
    /// </summary>
    /// <returns>
    /// The sprite.
    /// </returns>
    /// <param name='file_path'>
    /// The file path relative to the streaming assets folder.
    /// </param>
    public static Sprite load_streaming_assets_sprite( string file_path )
    {
        Texture2D texture = load_streaming_assets_texture( file_path );
        // use the default pivot because that defines the center of rotation -- the centroid. Sprite.Create() also defaults to Center.
        return Sprite.Create( texture, new Rect( 0, 0, texture.width, texture.height ), new Vector2( 0.5f, 0.5f ), 100.0f );
    }
    
    /// <summary>
    /// Loads a texture from streaming assets folder.
    /// </summary>
    /// <returns>
    /// The texture.
    /// </returns>
    /// <param name='file_path'>
    /// The file path relative to the streaming assets folder.
    /// </param>
    public static Texture2D load_streaming_assets_texture( string file_path )
    {
        Texture2D texture = null;
        
        if ( Application.platform == RuntimePlatform.Android )
        {
            WWW www = new WWW( make_streaming_assets_uri( file_path ) );
            // This busy-waits on the main thread until the request finishes, blocking the frame
            // for the whole load.
            while (!www.isDone)
            {
                Debug.Log("waiting to load streaming assets texture...");
            }
            texture = www.texture;
        }
        else
        {
            // Unlike the Android branch, a missing file here throws to the caller instead of
            // giving null.
            byte[] bytes = System.IO.File.ReadAllBytes( Path.Combine( Application.streamingAssetsPath, file_path ) );
            // The 2x2 size is only a placeholder; LoadImage resizes the texture to the image.
            texture = new Texture2D(2,2);
            texture.LoadImage( bytes );
        }
        
        if ( texture != null )
        {
            // botton to top is true, useMipMaps is true
            texture.Apply( false, true );
        }
        return texture;
    }

    /// <summary>
    /// Loads a text file from streaming assets folder.
    /// </summary>
    /// <returns>
    /// The text.
    /// </returns>
    public static string load_streaming_assets_text( string file_path )
    {
        if ( Application.platform == RuntimePlatform.Android )
        {
            WWW www = new WWW(make_streaming_assets_uri(file_path));
            while (!www.isDone)
            {
                Debug.Log("waiting to load streaming assets text...");
            }
            // On a failed request the Android branch falls through and returns null, the same as a
            // caught exception elsewhere.
            if (String.IsNullOrEmpty(www.error)) {
                return www.text;
            }
        }
        else
        {
            try {
                return System.IO.File.ReadAllText(Path.Combine( Application.streamingAssetsPath, file_path ));
            } catch( Exception e )
            {
                Debug.LogWarning("load_streaming_assets_text: " + e.ToString() );
            }
        }
        return null;
    
    }
    
    public static byte[] load_streaming_assets_bytes( string file_path )
    {
        if ( Application.platform == RuntimePlatform.Android )
        {
            WWW www = new WWW(make_streaming_assets_uri(file_path));
            while (!www.isDone)
            {
                Debug.Log("waiting to load streaming assets bytes...");
            }
            if (String.IsNullOrEmpty(www.error)) {
                return www.bytes;
            }
        }
        else
        {
            try {
                return System.IO.File.ReadAllBytes(Path.Combine( Application.streamingAssetsPath, file_path ));
            } catch( Exception e )
            {
                Debug.LogWarning("load_streaming_assets_bytes: " + e.ToString() );
            }
        }
        return null;
    }

    public static BinaryReader streaming_assets_binary_reader( string file_path )
    {
        byte[] bytes = load_streaming_assets_bytes( file_path );
        // A null from a failed load makes the MemoryStream constructor throw here.
        return new BinaryReader( new MemoryStream(bytes) );
    }
    
    public static BinaryReader binary_reader( string file_path )
    {
        return new BinaryReader(File.Open(file_path, FileMode.Open));
    }
    public static BinaryReader binary_reader( byte[] bytes )
    {
        return new BinaryReader( new MemoryStream( bytes) );
    }
    
    public static BinaryWriter binary_writer( string file_path )
    {
        return new BinaryWriter(File.Open(file_path, FileMode.Create ) );
    }

    /// <summary>
    /// Creates the material from streaming assets.
    /// </summary>
    /// <returns>
    /// The material with specified texture loaded and the given shader name ("Unlit/Texture" by default)
    /// </returns>
    /// <param name='file_path'>
    /// The file path file_path needs to be inside the streaming assets folder
    /// </param>
    /// <param name='shader_name'>
    /// Shader name. e.g., "Unlit/Texture", "Unlit/Transparent Colored", ...
    /// </param>
    public static Material create_streaming_assets_material( string file_path, string shader_name = "Unlit/Texture" )
    {
        Material material = new Material( Shader.Find( shader_name ) );
        material.mainTexture = load_streaming_assets_texture( file_path );
        return material;
    }

	#region Device/Info Helpers
	
	public static string GetPlatform()
	{
		string platform = "Unknown";
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			platform = "iOS";
		else if(Application.platform == RuntimePlatform.Android)
			platform = "Android";
		else if(Application.platform == RuntimePlatform.FlashPlayer)
			platform = "Flash";
		else if (Application.platform == RuntimePlatform.OSXWebPlayer)
			platform = "OSX";
		else if (Application.platform == RuntimePlatform.WindowsWebPlayer)
			platform = "Win";
			
		return platform;
	}
	
	public static string GetDeviceType()
	{
		// The model string is wrapped in double quotes, so callers receive it already quoted.
		return "\"" + SystemInfo.deviceModel + "\"";
	}

	public static string GetResolution()
	{
		return Screen.width.ToString() + "x" + Screen.height.ToString();
	}
	
	public static string GetOSVersion()
	{
		return "\"" + SystemInfo.operatingSystem + "\"";
	}
	
	public static string GetBuildVersion()
	{
		return "0.0.0";
	}
	
	public static string GetUniqueDeviceID()
	{
		return NordeniaSystemUtils.GetDeviceGUID();
	}
	
	
	#endregion
	
	#region Md5
	/// <summary>
	/// Md5 plain text into 32-character hexadecimal Md5 hash.
	/// </summary>
	/// <param name="strToEncrypt">
	/// A <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.String"/>
	/// </returns>
	public static string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // encrypt bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the encrypted bytes back to a string (base 16)
        string hashString = "";
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, so the 16-byte hash always gives 32
            // characters.
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
        return hashString.PadLeft(32, '0');
    }
    #endregion
	
	#region Str2Hex & Hex2Str
	public static string Str2Hex(string str)
    {
		string returnString = string.Empty;
		
		foreach (char c in str)
		{
			int charCode = c;
			// Each char is written as at least two hex digits; chars above 0xFF give more digits,
			// which Hex2Str cannot read back.
			returnString += string.Format("{0:x2}", Convert.ToUInt32(charCode.ToString()));
		}	
		return returnString;
    }
	
	
	public static string Hex2Str(string HexValue)
	{
		try {
			string StrValue = string.Empty;
			
			// Consumes two hex digits per char; an odd-length string fails on its last step.
			while (HexValue.Length > 0)
			{
				StrValue += System.Convert.ToChar(System.Convert.ToUInt32(HexValue.Substring(0, 2), 16)).ToString();
				HexValue = HexValue.Substring(2, HexValue.Length - 2);
			}
			return StrValue;
		}
		catch (Exception)
		{
			if(Application.isEditor)
            	Debug.Log("Error converting Hex to String");
			return null;
		}
	}
	#endregion
	
	#region Base64
	public static string Base64(string data) {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
		return Convert.ToBase64String (bytes);
    }
	
	public static string Base64decode(string data) {
        byte[] barray = Convert.FromBase64String(data);
        string outString = System.Text.Encoding.UTF8.GetString(barray);		
		if (Application.isEditor) 
        	Debug.Log("Decoded: " + outString);
		return outString;
    }
	#endregion
}
