/*
 * Provides a small hand-written JSON reader and helpers for server traffic: payload signing,
 * timestamps and device description strings. JsonObj.Create first turns the text into a queue of
 * tokens, and ParseObject then consumes that queue recursively. The parsed fields go into three
 * maps, one each for strings, arrays and nested objects. jsonQuotes rewrites loosely written
 * object text by quoting its bare words. IsErrorJson parses a reply and inspects its message
 * field, and the device helpers read Unity's Application, SystemInfo and Screen state.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;


public class JujuBaseUtils
{
	public class JsonObj
	{
		// STATIC METHODS
		public static JsonObj Create ( string json )
		{
			JsonObj obj = new JsonObj();
			// Parse errors are not thrown; callers must check IsValid, and fields read before the
			// error stay in the maps.
			ParseObject( Tokenize( json ), ref obj );
			return obj;
		}

		/// <summary>
		/// Gives an empty string for a missing field and for a value written as bare null, which
		/// the tokenizer blanks; a quoted "null" stays as text.
		/// </summary>
		public string GetString ( string fieldName )
		{
			string val = string.Empty;
			if( mFields.ContainsKey( fieldName ) )
				val = mFields[ fieldName ];

			return val;
		}

		/// <summary>
		/// Gives 0 both for a missing field and for text that is not a valid int, because a failed
		/// TryParse leaves val at 0.
		/// </summary>
		public int GetInt ( string fieldName )
		{
			int val = 0;
			if( mFields.ContainsKey( fieldName ) )
				int.TryParse( mFields[fieldName], out val );

			return val;
		}

		public string[] GetArray ( string fieldName )
		{
			string[] val = new string[0];
			if( mArrayFields.ContainsKey( fieldName ) )
				val = mArrayFields[ fieldName ];

			return val;
		}

		/// <summary>
		/// Gives null rather than an empty object for a missing field, so callers must null-check
		/// before reading from the result.
		/// </summary>
		public JsonObj GetObj ( string fieldName )
		{
			JsonObj obj = null;
			if( mSubFields.ContainsKey( fieldName ) )
				obj = mSubFields[fieldName];

			return obj;
		}

		public bool IsValid
		{
			get { return mIsValid; }
		}

		// PRIVATE
		private bool mIsValid = false;

		/// <summary>
		/// A field lands only in the map for its value kind, so GetString never sees an array or an
		/// object field.
		/// </summary>
		private Dictionary<string,string> mFields = new Dictionary<string, string>();
		private Dictionary<string,string[]> mArrayFields = new Dictionary<string, string[]>();
		private Dictionary<string,JsonObj> mSubFields = new Dictionary<string, JsonObj>();

		// tokenizer
		private class Token
		{
			public enum Type
			{
				Unknown,
				Str,
				OpenBrace,
				CloseBrace,
				OpenBracket,
				CloseBracket
			};

			public Type type;
			public string str;
		};

		/// <summary>
		/// Colons, commas and whitespace are dropped, so the parser sees only braces, brackets and
		/// strings. For example {n:42} becomes OpenBrace, Str "n", Str "42", CloseBrace.
		/// </summary>
		private static Queue<Token> Tokenize ( string json )
		{
			Queue<Token> queue = new Queue<Token>();
			char[] ignored = {' ','\n','\r','\t','\0',':',','};
			// A bare value ends at any dropped character or at a closing brace or bracket.
			char[] valueEnds = (new string( ignored ) + "}]").ToCharArray();

			for( int i = 0; i < json.Length; ++i )
			{
				if( !IsIgnoredChar( json[i], ignored ) )
				{
					Token token = new Token();
					char c = json[i];
					switch( c )
					{
					case '{':
						token.type = Token.Type.OpenBrace;
						break;

					case '}':
						token.type = Token.Type.CloseBrace;
						break;

					case '[':
						token.type = Token.Type.OpenBracket;
						break;

					case ']':
						token.type = Token.Type.CloseBracket;
						break;

					default:
						token.type = Token.Type.Str;
						if( c == '"' )
						{
							// The scan skips two characters after a backslash, so an escaped quote
							// does not end the string; escapes are kept as written, not unescaped.
							int endInd = i+1;
							while( endInd < json.Length && json[endInd] != '"' ) endInd += json[endInd] == '\\' ? 2 : 1;
							if( endInd < json.Length )
							{
								token.str = json.Substring( i+1, endInd-(i+1) );
								i = endInd;
							}
							else
							{
								// In an unterminated string token.str stays null and scanning
								// stops, but the token is still queued.
								i = json.Length;
							}
						}
						else
						{
							int endInd = json.IndexOfAny( valueEnds, i );
							if (endInd >= 0)
							{
								token.str = json.Substring( i, endInd-i );
								// Steps back one position so that the loop's ++i lands on the
								// terminator, which lets a } or ] still become its own token.
								i = endInd-1;
							}
							else
							{
								i = json.Length;
							}
							// Only a bare null is blanked.
							if( string.Compare( token.str, "null" ) == 0 )
								token.str = string.Empty;
						}
						break;
					}

					queue.Enqueue( token );
				}
			}

			return queue;
		}

		private static bool IsIgnoredChar(char c, char[] a)
		{
			bool isIgnored = false;
			foreach( char i in a )
			{
				if( c==i )
				{
					isIgnored = true;
					break;
				}
			}
			return isIgnored;
		}

		/// <summary>
		/// Nested objects share the same queue, so a recursive call consumes tokens through its own
		/// close brace. Any error clears the queue, which ends every enclosing loop and fails each
		/// level's close-brace check, so invalidity reaches the top.
		/// </summary>
		private static void ParseObject ( Queue<Token> tokens, ref JsonObj jsonObjOut )
		{
			// assume the JsonObj is valid until we encounter an error
			jsonObjOut.mIsValid = true;

			// the tokens have already been stripped of unneccesary syntax chars, so the sequence of tokens tells the story:
			// Str then Str -> its a field
			// Str then Open Brace -> its a sub object
			if( tokens.Count > 0 )
			{
				Token token = tokens.Dequeue();
				if( token.type == Token.Type.OpenBrace )
				{


					while( tokens.Count != 0 && tokens.Peek().type != Token.Type.CloseBrace ) {
						// read field name
						token = tokens.Dequeue();
						if( token.type == Token.Type.Str )
						{
							string fieldName = token.str;
							if( tokens.Count > 0 ) {
								switch( tokens.Peek().type )
								{
								case Token.Type.Str: // it's a string field
									token = tokens.Dequeue();
									// A repeated field name overwrites the earlier value.
									jsonObjOut.mFields[fieldName] = token.str;
									break;

								case Token.Type.OpenBrace: // it's a sub object field
									JsonObj obj = new JsonObj();
									ParseObject( tokens, ref obj );
									jsonObjOut.mSubFields[fieldName] = obj;
									if( obj.IsValid == false )
										jsonObjOut.mIsValid = false;
									break;

								case Token.Type.OpenBracket: // it's an array field
									// Drops the open bracket; only Str tokens may follow up to the
									// close bracket.
									token = tokens.Dequeue();
									List<string> arr = new List<string>();
									while ( tokens.Count != 0 && tokens.Peek().type != Token.Type.CloseBracket )
									{
										token = tokens.Dequeue();
										if( token.type == Token.Type.Str )
										{
											arr.Add( token.str );
										}
										else
										{
											// Clearing the queue also ends this loop; the bracket
											// check below then fails, and the array is not stored.
											tokens.Clear();
											jsonObjOut.mIsValid = false;
										}
									};
									if( tokens.Count != 0 && tokens.Peek().type == Token.Type.CloseBracket )
									{
										tokens.Dequeue();
										jsonObjOut.mArrayFields[fieldName] = arr.ToArray();
									}
									else
									{
										tokens.Clear();
										jsonObjOut.mIsValid = false;
									}
									break;

								// A name followed by } or ], as in {a}, is invalid.
								default:
									tokens.Clear();
									jsonObjOut.mIsValid = false;
									break;
								}
							} else {
								tokens.Clear();
								jsonObjOut.mIsValid = false;
							}
						}
						else
						{
							tokens.Clear();
							jsonObjOut.mIsValid = false;
						}
					};

					// should be a close brace
					if( tokens.Count != 0 && tokens.Peek().type == Token.Type.CloseBrace ) {
						tokens.Dequeue();
					} else {
						tokens.Clear();
						jsonObjOut.mIsValid = false;
					}

				}
				else
				{
					tokens.Clear();
					jsonObjOut.mIsValid = false;
				}
			}
			else
			{
				// Empty input, including all-whitespace text, is invalid.
				jsonObjOut.mIsValid = false;
			}
		}
	}

	/// <summary>
	/// Quotes runs of bare characters outside quotes and inserts null after a colon that is
	/// directly followed by a comma or a close brace. For example {a:1,b:} becomes
	/// {"a":"1","b":null}.
	/// </summary>
	static public string jsonQuotes( string jsonStr )
	{
		StringBuilder sb = new StringBuilder( 512 );

		bool prevCharWasStr = false;
		bool quoteEncountered = false;
		bool escaped = false;

		for( int i = 0; i < jsonStr.Length; ++i )
		{
			char c = jsonStr[i];
			bool charIsStr = false;

			if( c == '"' && !escaped )
			{
				// note we are in or out of quotes
				quoteEncountered = !quoteEncountered;
			}
			else if( !quoteEncountered )
			{
				// String Chars!
				charIsStr = !( c=='{' || c=='}' || c==' ' || c==':' || c==',' );
				if( prevCharWasStr )
				{
					if( !charIsStr )
						sb.Append( '"' );
				}
				else if( charIsStr )
				{
					sb.Append( '"' );
				}
			}
			sb.Append( c );

			prevCharWasStr = charIsStr;
			// Tracks a backslash only inside quotes, so \" does not toggle the quote state, while
			// \\ resets it.
			escaped = quoteEncountered && c == '\\' && !escaped;

			if( c==':' && i+1 < jsonStr.Length )
			{
				if( jsonStr[i+1] == ',' || jsonStr[i+1] == '}' )
				{
					sb.Append( "null" );
				}
			}

		}

		return sb.ToString();
	}

	/// <summary>
	/// Returns false for null or unparsable text; it is true only when the message field contains
	/// ".error".
	/// </summary>
	static public bool IsErrorJson( string str )
	{
		bool errorToken = false;
		if( str != null )
		{
			JsonObj jsonObj = JsonObj.Create( str );
			if( jsonObj.IsValid )
			{
				errorToken = jsonObj.GetString( "message" ).Contains( ".error" );
			}
		}
		return errorToken;
	}

	/// <summary>
	/// Takes the SHA-1 of json followed by applicationId and returns it as 40 lowercase hex
	/// characters, two per hash byte.
	/// </summary>
	static public string GenerateSignature( string json, string applicationId )
	{
		string signthis = json + applicationId;
		SHA1Managed sha = new SHA1Managed();
		byte[] result = sha.ComputeHash( strToBytes( signthis ) );
		
		StringBuilder sb = new StringBuilder();
		foreach ( byte b in result )
		{
			sb.Append( b.ToString( "x2" ) );
		}
		
		return sb.ToString();
	}

	/// <summary>
	/// Keeps only the first byte of each char from BitConverter, which is the low byte on
	/// little-endian machines, so characters above 255 lose their high byte.
	/// </summary>
	static public byte[] strToBytes( string str )
	{
		byte[] bytes = new byte[str.Length];
		for( int i = 0; i < str.Length; ++i )
		{
			bytes[i] = BitConverter.GetBytes( str[i] )[0];
		}
		return bytes;
	}

	/// <summary>
	/// Ticks are 100 ns, so dividing by 10,000,000 gives whole seconds since 1970-01-01.
	/// </summary>
	static public int GetTimeStamp()
	{
		DateTime d = new DateTime( 1970, 1, 1, 0, 0, 0 );
		return (int)( ( DateTime.UtcNow.Ticks - d.Ticks ) / 10000000 );
	}

	/// <summary>
	/// Only Android includes the guid; the iOS prefix has no separator before the identifier.
	/// </summary>
	static public string GetDeviceId( string jujuBaseGuid )
	{
		string id = string.Empty;
		if( Application.platform == RuntimePlatform.IPhonePlayer )
			id = "iOS";
		else if( Application.platform == RuntimePlatform.Android )
			id = "Android_" + jujuBaseGuid + "_";
		else
			id = "UnknownDevice";

		return id + SystemInfo.deviceUniqueIdentifier;
	}

	static public string GetDeviceType()
	{
		return SystemInfo.deviceModel;
	}

	static public string GetPlatform()
	{
		string platform = "Unknown";
		if( Application.platform == RuntimePlatform.IPhonePlayer )
			platform = "iOS";
		else if( Application.platform == RuntimePlatform.Android )
			platform = "Android";

		return platform;
	}

	static public string GetResolution()
	{
		return Screen.width.ToString() + "x" + Screen.height.ToString();
	}

	static public string GetGraphicsAPI()
	{
		return "OpenGL ES";
	}

	static public string GetGraphicsAPIVersion()
	{
		return NordeniaSystemUtils.GetOpenGLVersion();
	}
}
