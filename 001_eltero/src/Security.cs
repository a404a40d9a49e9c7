/*
 * Wraps strings for storage. Encode shifts each printable character by a repeating table of
 * offsets and prefixes a fixed header plus a salted SHA-1 hex of the shifted text, giving header,
 * 40 hex characters, '|' and then the data. Decode recomputes the hash with the same salt and
 * undoes the shift only on a match. Text without the header, or with a failed check, is returned
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Security
{
	private const string EncodedHeader = "BjBinaryData";

	static ASCIIEncoding mAscii = new ASCIIEncoding();
	static SHA1Managed mSha1 = new SHA1Managed();

	static public string Encode( string str, string salt )
	{
		string xorStr = GetXor( str, true );
		string hash = ComputeHash( strToBytes( xorStr ), strToBytes( salt ) );
		StringBuilder result = new StringBuilder( 2048 );
		result.Append( EncodedHeader );
		result.Append( hash );
		result.Append( '|' );
		result.Append( xorStr );
		return result.ToString();
	}
	
	static public string Decode( string str, string salt )
	{
		if( IsEncoded( str ) )
		{
			// Takes the first bar; hex contains none, and bars inside the data are left alone.
			int eolInd = str.IndexOf( '|' );
			if( eolInd != -1 )
			{
				int hashStart = EncodedHeader.Length;
				string hash = str.Substring( hashStart, eolInd-hashStart );
				int dataStart = eolInd + 1;
				string dataStr = str.Substring( dataStart, str.Length-dataStart );
				string recalculatedHash = ComputeHash( strToBytes( dataStr ), strToBytes( salt ) );
				if( recalculatedHash == hash )
				{
					str = GetXor( dataStr, false );
				}
				else
				{
					// On a mismatch the full encoded string, header included, is returned.
					Debug.LogWarning ("Security: decode hash match failed for string: " + str + " LENGTH " + str.Length);
				}
			}
			else
			{
				Debug.LogWarning( "Security: couldn't find hash end in: " + str );
			}
		}
		return str;
	}
	
	/// <summary>
	/// str must not be null; strings shorter than the header never count as encoded.
	/// </summary>
	static public bool IsEncoded( string str )
	{
		bool isEncoded = false;
		if( str.Length >= EncodedHeader.Length )
		{
			string subStr = str.Substring( 0, EncodedHeader.Length );
			isEncoded = ( subStr == EncodedHeader );
		}
		return isEncoded;
	}

	static public string GetXor( string str, bool encode )
	{
		int[] localTbl = { 10, 11, 12 };
		// The offsets follow the concatenation order below, not the order in which the tables are
		// declared.
		int[] fullTbl = new int[ xorTbl1.Length + localTbl.Length + xorTbl2.Length + xorTbl3.Length ];
		
		// compose the full xor roll table as a concatenation of all the smaller tables
		xorTbl1.CopyTo( fullTbl, 0 );
		localTbl.CopyTo( fullTbl, xorTbl1.Length );
		xorTbl2.CopyTo( fullTbl, xorTbl1.Length + localTbl.Length );
		xorTbl3.CopyTo( fullTbl, xorTbl1.Length + localTbl.Length + xorTbl2.Length );

		char[] chars = new char[ str.Length ];

		if( encode ) {
			for( int i = 0; i < str.Length; ++i )
			{
				// With an n-entry table, character i uses entry i mod n; decoding negates the same
				// entry, so it reverses encoding.
				chars[i] = rollChar( str[i], fullTbl[i % fullTbl.Length] );
			}
		} else {
			for( int i = 0; i < str.Length; ++i )
			{
				chars[i] = rollChar( str[i], -fullTbl[i % fullTbl.Length] );
			}
		}

		return new string( chars );
	}
	
	static public string ComputeHash( byte[] str, byte[] salt )
	{
		// Salt bytes go before the data, so the same data with a different salt hashes
		// differently.
		byte[] combined = new byte[ str.Length + salt.Length ];
		salt.CopyTo( combined, 0 );
		str.CopyTo( combined, salt.Length );
		
		byte[] result = mSha1.ComputeHash( combined );

		StringBuilder stringResult = new StringBuilder( result.Length );
		for( int i = 0; i < result.Length; ++i )
		{
			stringResult.Append( result[i].ToString( "x2" ) );
		}

		return stringResult.ToString();
	}

	static public byte[] strToBytes( string str )
	{
		// Characters outside ASCII become '?' in the bytes that are hashed.
		return mAscii.GetBytes( str );
	}
	
	static public string bytesToStr( byte[] bytes )
	{
		return mAscii.GetString( bytes );
	}

	static public string ConfigSalt
	{
		get { return "CONFIG_SALT_PLACEHOLDER"; }
	}

	// utility functions
	static char rollChar( char character, int roll ) 
	{
		if( character >= 32 && character < 127 )
		{
			int rolled = (int)character;
			rolled = ( ( (rolled-32) + roll ) % 95 );
			// In C#, % keeps the dividend's sign, so a negative result is wrapped back into range
			// here.
			if( rolled < 0 )
				rolled = 95 - -rolled;

			character = (char)((byte)( rolled + 32 ));
		}
		return character;
	}
	
	static private int[] xorTbl1 = { 1, 2, 3 };
	static private int[] xorTbl3 = { 4, 5, 6 };
	static private int[] xorTbl2 = { 7, 8, 9 };
}
