/*
 * Stores string pairs and flattens them into one length-prefixed string, written as key, ':',
 * value length, ':', value, with no separator between entries. The string is rebuilt only when a
 * setter has marked the map dirty. Assigning SerializedState parses the map back. Values may
 * contain colons because lengths say where they end, but keys may not.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SerializeUtil
{
	// CONSTRUCTION
	public SerializeUtil() {}
	public SerializeUtil( string serializedState ) { SerializedState = serializedState; }
	
	// PUBLIC
	public void Clear() { mMap.Clear( ); mSerializedString = string.Empty; mIsDirty = false; }
	
	public string GetString( string key )
	{
		string outString;
		mMap.TryGetValue( key, out outString );
		// A missing key leaves null, which is turned into an empty string.
		if( outString == null ) outString = string.Empty;
		return outString;
	}
	public void SetString( string key, string val ) { mMap[key] = val; mIsDirty = true; }
	
	public int GetInt( string key )
	{
		int outVal = 0;
		string outString = string.Empty;
		if (mMap.TryGetValue( key, out outString )) {
			// A missing key gives 0, but a stored non-numeric value makes int.Parse throw.
			outVal = int.Parse( outString );
		}
		return outVal;
	}
	public void SetInt( string key, int val ) { mMap[key] = val.ToString(); mIsDirty = true; }
	
	/// <summary>
	/// Writes the count, then length:text for each element. For example ["ab","c:d"] gives
	/// "2:2:ab3:c:d", and an empty array gives "0:".
	/// </summary>
	public void SetArray( string key, string[] strs )
	{
		if( strs.Length > 0 ) {
			StringBuilder sb = new StringBuilder();
			
			sb.Append( strs.Length.ToString() );
			sb.Append( ":" );
			for( int i = 0; i < strs.Length; ++i ) {
				sb.Append( strs[i].Length );
				sb.Append( ":" );
				sb.Append( strs[i] );
			}
			mMap[key] = sb.ToString();
		} else {
			mMap[key] = "0:";
		}
		mIsDirty = true;
	}

	/// <summary>
	/// Reads the count, then for each element a length up to the next colon and exactly that many
	/// characters, so colons inside elements are stepped over. A missing key gives an empty array.
	/// </summary>
	public string[] GetArray( string key )
	{
		string[] arr;
		string outString = GetString( key );
		if( outString != string.Empty ) {
			int ind = 0;
			string chunk = GetNextChunk( outString, ind, out ind );
			int numStrs = int.Parse( chunk );
			if( numStrs > 0 ) {
				arr = new string[numStrs];
				for( int i = 0; i < numStrs; ++i ) {
					string lengthStr = GetNextChunk( outString, ind, out ind );
					int strLength = int.Parse( lengthStr );
					arr[i] = outString.Substring( ind, strLength );
					ind = ind + strLength;
				}
			} else {
				arr = new string[0];
			}
		} else {
			arr = new string[0];
		}
		return arr;
	}

	public string SerializedState
	{
		// For example, a map holding name=bob yields "name:3:bob".
		get {
			if( mIsDirty ) {
				StringBuilder result = new StringBuilder( 1024 );
				foreach( KeyValuePair<string,string> kv in mMap )
				{
					result.Append( kv.Key );
					result.Append( ":" );
					result.Append( kv.Value.Length.ToString() );
					result.Append( ":" );
					result.Append( kv.Value );
				}
				
				mSerializedString = result.ToString();
				mIsDirty = false;
			}
			return mSerializedString;
		}
		set {
			string serializedState = value;
			mMap.Clear();

			int nextInd = 0;
			// Parsing stops when a separator is missing; a length larger than the remaining text
			// makes Substring throw.
			for( int i = 0; i < serializedState.Length; i = nextInd ) {
				string key = GetNextChunk( serializedState, nextInd, out nextInd );
				if( nextInd == -1 ) break;
				string length = GetNextChunk( serializedState, nextInd, out nextInd );
				if( nextInd == -1 ) break;
				int lengthVal = int.Parse( length );
				string val = serializedState.Substring( nextInd, lengthVal );
				mMap[key] = val;
				nextInd = nextInd + lengthVal;
			}
			// The input string is cached as given, so reading SerializedState returns it unchanged
			// until a setter runs.
			mSerializedString = serializedState;
			mIsDirty = false;
		}
	}
	
	// PRIVATE
	static private string GetNextChunk( string strIn, int ind, out int nextInd ) {
		string result = string.Empty;
		int foundInd = strIn.IndexOf( ':', ind );
		if( foundInd >= 0 ) {
			result = strIn.Substring( ind, foundInd - ind );
			nextInd = foundInd+1;
		} else {
			Debug.LogWarning( "error deserializing separator" );
			nextInd = -1; // indicates caller to stop
		}
		
		return result;
	}
	
	// DATA MEMBERS
	private Dictionary<string,string> mMap = new Dictionary<string, string>();
	/// <summary>
	/// Stays null on a default-built instance until Clear, a parse, or a read after a setter, so
	/// SerializedState can return null.
	/// </summary>
	private string mSerializedString;
	private bool mIsDirty = false;
}
