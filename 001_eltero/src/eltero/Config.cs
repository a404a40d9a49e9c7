/*
 * Reads a small XML-like text into a tree of Config nodes, each with a tag name (Type), string
 * attributes and child nodes grouped by tag name. TokenStream turns the text into tokens ending in
 * an End marker, and ParseTag walks them recursively, returning the next token index or -1 on
 * error. The static loaders keep the result as a shared root that GetRootConfig serves, loading
 * the "config" resource on first use, while the Create methods return separate trees. Lookups give
 * an empty Config, an empty array or a default value for missing data, and MergeNode overlays one
 * tree onto another.
 */
namespace eltero
{
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;

public class Config
{
	#region tokenparser

	/// <summary>
	/// Whitespace, ':', ',' and '\0' are skipped between tokens. An unquoted literal stops at any
	/// of objNameSplitChars, so "name=x/&gt;" yields literal "name", Equals, literal "x" and
	/// SlashCloseBracket.
	/// </summary>
	class TokenStream
	{
		public enum Type {Unknown, OpenBracket, CloseBracket, OpenBracketSlash, SlashCloseBracket, StringLiteral, Equals, End};
		public struct Token
		{
			public int strIndex;
			public Type type;
			public string str;
		}

		public static Token[] GetTokens(string str)
		{
			List<Token> tokens = new List<Token>();
		    char[] ignoredChars = new char[]{' ', '\n', '\r', '\t', '\0', ':', ','};
			char[] objNameSplitChars = new char[]{' ', '\n', '\r', '\t', '\0', ':', ',', '>', '/', '='};
			for(int charStep = 0; charStep < str.Length; charStep++)
			{
				if(IsIgnoredChar(str[charStep], ignoredChars)) continue;
				
				char c = str[charStep];
				// For "<!-- ... -->", charStep is set to the final '>' of the closing marker and
				// the loop's increment moves past it. An unterminated comment logs an error and
				// ends scanning.
				if(c == '<' && ((charStep+3) < str.Length) && str[charStep+1] == '!' && str[charStep+2] == '-' && str[charStep+3] == '-')
				{
					charStep+=4;
					int commentEnders = str.IndexOf("-->", charStep);
					if(commentEnders != -1)
					{
						charStep = commentEnders + 2;
					}else
					{
						Debug.LogError("Config: couldn't parse end of comment token, started at: "+(charStep-4));
						charStep = str.Length;
					}
					continue;
				}

				Token token = new Token();
				token.strIndex = charStep;
				switch(c)
				{
				default:
					token.type = Type.StringLiteral;
					if(c == '"')
					{
						// A quoted literal is the text between the quotes, spaces included, with
						// no escapes. Without a closing quote the token is added with str left
						// null and scanning stops.
						int sePos = str.IndexOf('"', charStep+1);
						if(sePos != -1)
						{
							token.str = str.Substring(charStep+1, (sePos - (charStep+1)));
							charStep = sePos;
						}else
						{
							charStep = str.Length;
						}
					}else
					{
						int sePos = str.IndexOfAny(objNameSplitChars, charStep);
						if(sePos >= 0)
						{
							token.str = str.Substring(charStep, sePos-charStep);
							// Stepping back one makes the loop's increment land on the split
							// character, so '>', '/' or '=' becomes its own token. If no split
							// character follows, the rest of the text is dropped and str stays
							// null.
							charStep = sePos-1;
						}else
						{
							charStep = str.Length;
						}
						// Only an unquoted null becomes an empty value; a quoted "null" keeps the
						// text.
						if(string.Compare(token.str, "null")==0){token.str = string.Empty;}
					}
					break;
				case '<':
					if(charStep+1<str.Length && str[charStep+1] == '/')
					{
						token.type = Type.OpenBracketSlash;
						charStep++;
					}else{token.type = Type.OpenBracket;}
					break;
				case '>':
					token.type = Type.CloseBracket;
					break;
				case '/':
					if(charStep+1<str.Length && str[charStep+1] == '>')
					{
						token.type = Type.SlashCloseBracket;
						charStep++;
					}else
					{
						// The token is still added, with type Unknown as its default, so ParseTag
						// then fails at it.
						Debug.LogError("Config: Invalid / found at position: "+str.Substring(charStep));
					}
					break;
				case '=':
					token.type = Type.Equals;
					break;
				}
				tokens.Add(token);
			}

			Token termToken = new Token();
			termToken.type = Type.End;
			// Every check in ParseTag rejects End, so truncated input, and even empty input,
			// reports a parse error instead of reading past the array.
			tokens.Add(termToken);//append an end marker
			
			return tokens.ToArray();
		}

		static bool IsIgnoredChar(char c, char[] a)
		{
			bool returnVal = false;
			foreach(char ignoreChar in a)
			{
				if(c == ignoreChar)
				{
					returnVal = true;
					break;
				}
			}
			return returnVal;
		}
	}
	#endregion
	/// <summary>
	/// Shared root replaced by LoadFromString and read by GetRootConfig.
	/// </summary>
	static Config mRoot;
	
	readonly Dictionary<string, string> mAttributes = new Dictionary<string, string>();
	/// <summary>
	/// Children by tag name, in document order within each tag. ParseTag only stores non-empty
	/// arrays, which the [0] lookups here and in MergeNode rely on.
	/// </summary>
	readonly Dictionary<string, Config[]> mSubData = new Dictionary<string, Config[]>();
	string mType = string.Empty;
	
	public Config(){}
	
	public string Name
	{
		get{return GetString("name");}
	}
	
	public string Type
	{
		get{return mType;}
	}

	public bool Empty
	{
		get{return mAttributes.Count == 0 && mSubData.Count == 0;}
	}
	
	/// <summary>
	/// formated is only passed down to children; the output is one line. Children come out grouped
	/// by tag, so &lt;a&gt;&lt;b/&gt;&lt;c/&gt;&lt;b/&gt;&lt;/a&gt; is written with both b nodes
	/// together and c after them.
	/// </summary>
	public string GetText(bool formated)
	{
		StringBuilder configStr = new StringBuilder(512);
		
		configStr.Append('<').Append(Type).Append(' ');
		foreach(string key in mAttributes.Keys)
		{
			configStr.Append(key).Append('=').Append('"').Append(mAttributes[key]).Append('"').Append(' ');
		}
		if(mSubData.Count > 0)
		{
			configStr.Append('>');
			foreach(string type in mSubData.Keys)
			{
				foreach(Config config in mSubData[type])
				{
					configStr.Append(config.GetText(formated));
				}
			}
			configStr.Append("</").Append(Type).Append('>');
		}else
		{
			configStr.Append("/>");
		}
		
		return configStr.ToString();
	}
	
	public Config GetSubConfig(string type)
	{
		// A missing tag gives a new empty Config, not null, so chained getters return their
		// defaults; changes to it don't reach the tree. Only the first node of a tag is returned.
		return mSubData.ContainsKey(type) ? mSubData[type][0] : new Config();
	}

	public Config[] GetSubConfigs(string type)
	{
		return mSubData.ContainsKey(type) ? mSubData[type] : new Config[0];
	}

	/// <summary>
	/// Unlike the one-argument form, this returns null when no node matches; the first match wins.
	/// </summary>
	public Config GetSubConfig(string type, string name)
	{
		Config returnConfig = null;
		if(mSubData.ContainsKey(type))
		{
			Config[] configs = mSubData[type];
			foreach(Config config in configs)
			{
				if(config.GetString("name")==name)
				{
					returnConfig = config;
					break;
				}
			}
		}

		return returnConfig;
	}
	
	public Config GetPlatform()
	{
		return GetSubConfig("android");
	}

	/// <summary>
	/// Only the first node of the tag is checked, and a missing tag or "enabled" key counts as
	/// false.
	/// </summary>
	public bool Enabled(string type)
	{
		bool returnVal = false;
		if(mSubData.ContainsKey(type))
		{
			Config platformConfig = mSubData[type][0];
			returnVal = platformConfig.GetBoolean("enabled");
		}
		return returnVal;
	}

	public string GetString(string key, string def)
	{
		return mAttributes.ContainsKey(key) ? mAttributes[key] : def;
	}
	
	public string GetString(string key)
	{return GetString(key, string.Empty);}

	public int GetInt(string key, int def)
	{
		// An attribute that is present but empty (a quoted "" or an unquoted null) also gives the
		// default.
		string val = GetString(key);
		// int.Parse and float.Parse throw on malformed text; float.Parse reads the config's dot
		// decimals whatever the device's culture.
		return val != string.Empty ? int.Parse(val) : def;
	}

	public int GetInt(string key){return GetInt(key, 0);}

	public float GetFloat(string key, float def)
	{
		string val = GetString(key);
		return val != string.Empty ? float.Parse(val, System.Globalization.CultureInfo.InvariantCulture) : def;
	}

	public float GetFloat(string key){return GetFloat(key, 0f);}
	
	public bool GetBoolean(string key, bool def)
	{
		bool returnVal = def;
		string val = GetString(key);
		// Only these four lowercase words count as true; "TRUE" or "2" read as false, and an empty
		// value gives the default.
		if(val != string.Empty){returnVal = (val == "true" || val == "yes" || val=="on" || val=="1");}
		return returnVal;
	}
	public bool GetBoolean(string key){return GetBoolean(key, false);}
	
	public bool HasField(string key)
	{
		return mAttributes.ContainsKey(key);
	}
	
	/// <summary>
	/// Deep copy: attributes and every child are copied, so the copy shares no nodes with this
	/// tree.
	/// </summary>
	public Config GetCopy()
	{
		Config copy = new Config();
		
		copy.mType = mType;
		foreach(string key in mAttributes.Keys)
		{
			copy.mAttributes.Add(key, mAttributes[key]);
		}
		foreach(string key in mSubData.Keys)
		{
			Config[] values = mSubData[key];
			Config[] subCopies = new Config[values.Length];
			for(int i=0;i<values.Length;i++)
			{
				subCopies[i] = values[i].GetCopy();
			}
			copy.mSubData.Add(key, subCopies);
		}
		
		return copy;
	}

	/// <summary>
	/// Incoming attributes overwrite or add to this node's attributes. Children under a tag absent
	/// here are deep-copied in; children under a shared tag are paired by name or by index.
	/// Incoming nodes are always merged or copied, never linked in.
	/// </summary>
	public void MergeNode(Config incomingNode)
	{
		foreach(string key in incomingNode.mAttributes.Keys)
		{
			if (mAttributes.ContainsKey(key))
			{
				mAttributes[key] = incomingNode.mAttributes[key];
			}
			else
			{
				mAttributes.Add(key, incomingNode.mAttributes[key]);
			}
		}
		
		foreach(string key in incomingNode.mSubData.Keys)
		{
			Config[] incomings = incomingNode.mSubData[key];
			if (mSubData.ContainsKey(key))
			{
				Config[] existings = mSubData[key];

				// Only the first node of each array decides the mode: if either has a "name"
				// attribute, all nodes of that tag pair by name.
				bool handleByName = incomings[0].HasField("name") || existings[0].HasField("name");
				if(handleByName)
				{
					List<Config> newConfigs = new List<Config>();
					foreach(Config incoming in incomings)
					{
						bool found = false;
						foreach(Config existing in existings)
						{
							// There is no break, so an incoming node merges into every existing
							// node with the same name. Nodes without a name all read "" and match
							// each other.
							if(existing.Name == incoming.Name)
							{
								existing.MergeNode(incoming);
								found = true;
							}
						}
						if(!found)
						{
							newConfigs.Add(incoming.GetCopy());
						}
					}
					if(newConfigs.Count > 0)
					{
						mSubData[key] = Util.concat_array(existings, newConfigs.ToArray());
					}
				}else	//by default use index which ends up merging everything
				{
					// This is the longer length: with 2 incoming and 3 existing,
					// index 0 and 1 merge and index 2 keeps the existing node.
					int maxLength = System.Math.Max(incomings.Length, existings.Length);
					Config[] joined = new Config[maxLength];
					for(int i=0;i<maxLength;i++)
					{
						if(i < incomings.Length && i < existings.Length)
						{
							existings[i].MergeNode(incomings[i]);
							joined[i] = existings[i];
						}else if(i < incomings.Length)
						{
							joined[i] = incomings[i].GetCopy();
						}else
						{
							joined[i] = existings[i];
						}
					}
					mSubData[key] = joined;
				}
			}
			else
			{
				Config[] subCopies = new Config[incomings.Length];
				for(int i=0;i<incomings.Length;i++)
				{
					subCopies[i] = incomings[i].GetCopy();
				}
				mSubData.Add(key, subCopies);
			}
		}
	}
	
	public static Config GetRootConfig(string type)
	{
		// The first call loads the "config" resource. A missing section then gives an empty Config
		// through GetSubConfig.
		if(mRoot == null)
		{
			//default load
			LoadFromTextResource("config");
			if(mRoot == null)
			{
				Debug.LogWarning("Config: not initialized yet!  empty config data");
				mRoot = new Config();
			}
		}
		return mRoot.GetSubConfig(type);
	}

	#region loading

	/// <summary>
	/// ParseTag reads only the first tag; any tokens after its closing tag are ignored. On a parse
	/// error the root becomes an empty Config instead of a partial tree.
	/// </summary>
	public static void LoadFromString(string xmlString)
	{
		if(mRoot != null)
		{
			Debug.LogWarning("Config: overwriting previously loaded config");
		}

		TokenStream.Token[] tokens = TokenStream.GetTokens(xmlString);
		int lastTokenIndex = ParseTag(out mRoot, tokens, 0, xmlString);
		if(lastTokenIndex == -1)
		{
			Debug.LogWarning("Config: Could not parse xmlString: "+xmlString);
			mRoot = new Config();
		}
	}

	/// <summary>
	/// Leaves the shared root unchanged and returns null on a parse error.
	/// </summary>
	public static Config CreateFromString(string xmlString)
	{
		Config root = null;

		TokenStream.Token[] tokens = TokenStream.GetTokens(xmlString);
		int lastTokenIndex = ParseTag(out root, tokens, 0, xmlString);
		if(lastTokenIndex == -1)
		{
			Debug.LogWarning("Config: Could not parse xmlString: "+xmlString);
			root = null;
		}
		return root;
	}
	
	public static void LoadFromTextResource(string xmlResourceName)
	{
		TextAsset xmlFile = Resources.Load(xmlResourceName, typeof(TextAsset)) as TextAsset;
		string xmlStr = Security.Decode(xmlFile.text, Security.ConfigSalt);
		LoadFromString(xmlStr);
	}
	
	public static bool LoadFromFile(string xmlFileName)
	{
		bool returnVal = false;
		
		try 
		{
			// If reading fails the exception is logged and false is returned, as it is when the
			// text doesn't parse.
			using(TextReader fileReader = new StreamReader(xmlFileName))
			{
				LoadFromString(fileReader.ReadToEnd());
			}
			// A failed parse leaves an empty Config whose Type is string.Empty, so this returns
			// false.
			returnVal = mRoot.Type != string.Empty;
		} 
		catch (System.Exception e) 
		{
			Debug.LogError("Couldn't open file "+xmlFileName+" because of "+e.ToString());
		}
		
		return returnVal;
	}

	/// <summary>
	/// Returns null when the file can't be read or its text doesn't parse; the shared root is not
	/// touched.
	/// </summary>
	public static Config CreateFromFile(string xmlFileName)
	{
		Config root = null;

		try 
		{
			using(TextReader fileReader = new StreamReader(xmlFileName))
			{
				root = CreateFromString(fileReader.ReadToEnd());
			}
		} 
		catch (System.Exception e) 
		{
			Debug.LogError("Couldn't open file "+xmlFileName+" because of "+e.ToString());
		}
		
		return root;
	}
	#endregion
	
	#region private parsing functions
	/// <summary>
	/// Logs the text from the failing token onward and returns -1, so callers can return its result
	/// directly.
	/// </summary>
	static int ParsingError(string error, TokenStream.Token token, string originalString)
	{
		Debug.LogError(error+" at "+originalString.Substring(token.strIndex));
		return -1;
	}
	
	/// <summary>
	/// Expects '&lt;' name, then name = value pairs, then either "/&gt;" or '&gt;' followed by
	/// child tags and "&lt;/" name '&gt;'. Returns the index just past the tag or -1. node is
	/// always assigned, and on failure it may be partly filled.
	/// </summary>
	static int ParseTag(out Config node, TokenStream.Token[] tokens, int tokIndex, string originalString)
	{
		node = new Config();
		
		if(tokens[tokIndex].type != TokenStream.Type.OpenBracket)
		{
			return ParsingError("Config: no opening bracket", tokens[tokIndex], originalString);
		}
		tokIndex += 1;//next
		
		if(tokens[tokIndex].type != TokenStream.Type.StringLiteral)
		{
			return ParsingError("Config: no tag name specified", tokens[tokIndex], originalString);
		}
		node.mType = tokens[tokIndex].str;//specifies what type of config this is
		tokIndex += 1;//next
		
		while(tokens[tokIndex].type == TokenStream.Type.StringLiteral)
		{
			string key = tokens[tokIndex].str;
			tokIndex += 1;//next
			
			if(tokens[tokIndex].type != TokenStream.Type.Equals)
			{
				return ParsingError("Config: missing = sign in attributes", tokens[tokIndex], originalString);
			}
			tokIndex += 1;//next
			
			if(tokens[tokIndex].type != TokenStream.Type.StringLiteral)
			{
				return ParsingError("Config: missing attribute value", tokens[tokIndex], originalString);
			}
			string val = tokens[tokIndex].str;
	
			// A repeated attribute key in one tag is a parse error, not an overwrite.
			if(node.mAttributes.ContainsKey(key))
			{
				return ParsingError("Config: duplicate attribute", tokens[tokIndex], originalString);
			}
			node.mAttributes.Add(key, val);
			tokIndex += 1;//next
		}
		if(tokens[tokIndex].type == TokenStream.Type.SlashCloseBracket)
		{
			tokIndex += 1;//next
			return tokIndex;
		}
		
		if(tokens[tokIndex].type != TokenStream.Type.CloseBracket)
		{
			return ParsingError("Config: missing closing bracket", tokens[tokIndex], originalString);
		}
		tokIndex += 1;//next
		
		var subConfigs = new Dictionary<string, List<Config>>();
		// Children of the same tag keep their order in their list, so <a><b name="x"/><c/><b
		// name="y"/></a> gives b = [x, y] and c = [that c].
		while(tokens[tokIndex].type != TokenStream.Type.OpenBracketSlash)
		{
			if(tokens[tokIndex].type != TokenStream.Type.OpenBracket)
			{
				return ParsingError("Config: expecting open bracket", tokens[tokIndex], originalString);
			}
			Config subTag;
			tokIndex = ParseTag(out subTag, tokens, tokIndex, originalString);
			// A child's failure ends the whole parse at once, without reaching the closing-tag
			// checks.
			if(tokIndex == -1){return -1;}
			if(!subConfigs.ContainsKey(subTag.Type))
			{
				subConfigs.Add(subTag.Type, new List<Config>());
			}
			subConfigs[subTag.Type].Add(subTag);
		}
		foreach(string key in subConfigs.Keys)
		{
			node.mSubData.Add(key, subConfigs[key].ToArray());
		}
		
		if(tokens[tokIndex].type != TokenStream.Type.OpenBracketSlash)
		{
			return ParsingError("Config: no closing tag", tokens[tokIndex], originalString);
		}
		tokIndex += 1;//next
		
		if(tokens[tokIndex].type != TokenStream.Type.StringLiteral)
		{
			return ParsingError("Config: expected close tag name", tokens[tokIndex], originalString);
		}
		// The closing name must equal the opening one exactly, so <a></A> fails.
		if(tokens[tokIndex].str != node.mType)
		{
			return ParsingError("Config: close tag name does not match", tokens[tokIndex], originalString);
		}
		tokIndex += 1;//next
		
		if(tokens[tokIndex].type != TokenStream.Type.CloseBracket)
		{
			return ParsingError("Config: expecting close brace", tokens[tokIndex], originalString);
		}
		tokIndex += 1;//next
	
		return tokIndex;
	}
	#endregion
}
}
