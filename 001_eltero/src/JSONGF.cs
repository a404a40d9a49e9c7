/*
 * Converts between objects and JSON text by hand. Encode recurses through encodeable objects,
 * dictionaries, strings and other enumerables. Decode walks the text one character at a time,
 * keeping a stack of parent containers, and returns nested dictionaries and lists. Every leaf
 * value it returns is a string, including numbers and bare tokens such as true or null. Encode
 * uses EscapeString for both keys and string values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class JSONGF {
	
	public static string EscapeString(string s) {
		if(s == null)
			return null;
		StringBuilder sb = new StringBuilder();
		for(int i = 0; i < s.Length; i++) {
			char c = s[i];
			switch( c ) {
			case '\"':
				sb.Append("\\\"");
				break;
			case '\\':
				sb.Append("\\\\");
				break;
			case '\b':
				sb.Append("\\b");
				break;
			case '\f':
				sb.Append("\\f");
				break;
			case '\n':
				sb.Append("\\n");
				break;
			case '\r':
				sb.Append("\\r");
				break;
			case '\t':
				sb.Append("\\t");
				break;
			case '/':
				sb.Append("\\/");
				break;
			default:
				if(c >= '\x00' && c <= '\x1F') {
					int num = (int) c;
					string hexidecimalString = num.ToString("X4");
					sb.Append(@"\u");
					for(int h = 0; h < 4 - hexidecimalString.Length; h++)
						sb.Append('0');
					sb.Append(hexidecimalString.ToUpper());
				} else
					sb.Append(c);
				break;
			}
		}
		return sb.ToString();
	}
	
	
	public static string Encode(object ob) {
		string str = string.Empty;
		// Encodeable objects supply their own text and skip the rules below.
		if(ob is IJSONEncodeable) {
			IJSONEncodeable json = ob as IJSONEncodeable;
			str = json.ToJSON();
		} else {
			if(ob is IDictionary) {
				IDictionary dict = ob as IDictionary;
				IDictionaryEnumerator dictEnumerator = dict.GetEnumerator();
				while(dictEnumerator.MoveNext()) {
					if(str != string.Empty)
						str += ", ";
					str += "\"" + EscapeString(dictEnumerator.Key.ToString()) + "\": " + Encode(dictEnumerator.Value);
				}
				str = "{ " + str + " }";
			} else if(ob is string) {
				// Strings are tested before IEnumerable, because a string is itself enumerable and
				// would otherwise be written as a list of characters.
				str = '"' + EscapeString(ob as string) + '"';					
			} else if(ob is IEnumerable) {
				IEnumerable enumerator = ob as IEnumerable;
				IEnumerator e = enumerator.GetEnumerator();
				while(e.MoveNext()) {
					if(str != string.Empty)
						str += ", ";
					str += Encode(e.Current);
				}
				str = "[ " + str + " ]";
			} else if(ob != null) {
				// Any other non-null value is written through ToString as a quoted string, so 5
				// becomes "5" and true becomes "True".
				str = '"' + EscapeString(ob.ToString()) + '"';
			} else {
				str = "null";
			}	
		}
		return str;
	}
	
	public static IDictionary<string, object> Decode(string json) {
		IDictionary<string, object> jsonObject = new Dictionary<string, object>();
		
		//Keeping track of where we are and where we are going
		List<object> tracker = new List<object>();
		List<object> list = new List<object>();
		
		//These two properties control the switching logic between characters
		//while we are inside a string we handle the chracters different to 
		//when we are outside the string.
		char stringHandler = '"';
		bool handleString = false;
		bool closedString = false;
		
		//The current string that we're working on.
		string current = string.Empty;
		//holds the key names while we're decoding.
		string rootKey = string.Empty;
		//this is to mark what the type of parent we're inside of
		bool parentList = false;
		
		//This flag is set when the escape character \ is used
		//allowing us to be able to handle it properly when making
		//our strings.
		char escapeHandler = '\\'; //the Backslash = \
		bool escapeNext = false;
		
		//We start the loop after the first character ( { )
		//and finish it before the last  ( } ); a top level list is read as the empty key's value
		json = json.Trim();
		// Wrapping a top-level array makes it parse as the value of the empty key, so [1,2] is
		// returned as a list under that key.
		if(json.StartsWith("["))
			json = "{\"\": " + json + "}";
		for (int i = 1; i < json.Length - 1; i++) {
			char ch = json[i];
			
			// If the current character is an escape character, then we keep
			// track of it and set the flag so the next pass handles the escaped
			// character correctly
			if(ch == escapeHandler) {
				// A second backslash clears the flag and falls through, so it is appended as a
				// literal backslash.
				if(escapeNext) {
					escapeNext = false;
				} else {
					escapeNext = true;
					continue;
				}
			}
			
			//Start of a string or the termination of the string.
			//We use a new flag closedString to differentiate between an empty string
			//and no characters.
			if (ch == stringHandler) {
				if (handleString) {
					if(escapeNext) {
						current += stringHandler;
					} else {
						handleString = false;
						// closedString tells an empty quoted value apart from no value at all: for
						// {"a": ""} it makes a map to an empty string. It also stops stray
						// characters after a closing quote from being appended.
						closedString = true;
					}
				} else if(!escapeNext){
					handleString = true;
					current = string.Empty;
				}
			} else if (escapeNext && ch == 'u') {
				current += (char) Convert.ToInt32(json.Substring(i + 1, 4), 16);
				i += 4;
			} else if (handleString || escapeNext) {
				// An escaped b, f, n, r or t becomes its control character. Any other escaped
				// character, such as a slash, is kept as it is.
				int escapeIndex = escapeNext ? "bfnrt".IndexOf(ch) : -1;
				current += escapeIndex >= 0 ? "\b\f\n\r\t"[escapeIndex] : ch;
			} else {
				//Process the new object parent (new KV store for JSON pairs)
				if (ch == '{') {
					// An object inside a list is appended to that list, and the list is pushed. An
					// object inside an object is stored under the pending key, and the outer
					// object is pushed.
					if(parentList) {
						jsonObject = new Dictionary<string, object>();
						list.Add(jsonObject);
						tracker.Add(list);
						parentList = false;
					} else {
						jsonObject[rootKey] = new Dictionary<string, object>();
						tracker.Add(jsonObject);
						jsonObject = jsonObject[rootKey] as Dictionary<string, object>;
						rootKey = string.Empty;
					}
				//Process a new list (or set)
				} else if(ch == '[') {
					if(parentList) {
						List<object> newList = new List<object>();
						list.Add(newList);
						tracker.Add(list);
						list = newList;
					} else {
						list = new List<object>();
						tracker.Add(jsonObject);
						jsonObject[rootKey] = list;
						rootKey = string.Empty;
					}
					parentList = true;
				} else if(ch == ']' || ch == '}') {
					// If this was the end of a string, clear out the buffer contents
					// and push them to the dictionary or list, depending on where we
					// currently are.
					if(closedString || current != string.Empty) {
						if(parentList) {
							list.Add(current);
						} else {
							jsonObject[rootKey] = current;
							rootKey = string.Empty;
						}
						closedString = false;
						current = string.Empty;
					}
					
					//If we are finishing a bracket, then we want to delete the last object
					//off of the stack and step down into the outer scope.
					object last = tracker[tracker.Count - 1];
					tracker.RemoveAt(tracker.Count-1);
					if(last is IDictionary<string, object>) {
						jsonObject = last as IDictionary<string, object>;
						parentList = false;
					} else {
						list = last as List<object>;
						parentList = true;
					}
				//Ending the key name, start using this for the value
				} else if (ch == ':') {
					// The text read so far becomes the key for the next value.
					rootKey = current;
					closedString = false;
					current = string.Empty;
				//End the value and store it in the KV store / append
				//it to the list
				} else if (ch == ',') {
					if(closedString || current != string.Empty) {
						if(parentList) {
							list.Add(current);
						} else {
							jsonObject[rootKey] = current;
							rootKey = string.Empty;
						}
						closedString = false;
						current = string.Empty;
					}
				} else if(!closedString && !char.IsWhiteSpace(ch)) {
					current += ch;
				}
			}
			
			// Reset after every handled character, so an escape affects only the character right
			// after it.
			escapeNext = false;
			
		}
		
		
		//If for some reason it didn't hit any ending character, we need 
		//to store our most recent string anyway.
		//In some cases this is safety code because we should never really need this.
		if(closedString || current != string.Empty) {
			if(parentList) {
				list.Add(current);
			} else {
				jsonObject[rootKey] = current;
				rootKey = string.Empty;
			}
			closedString = false;
		}
		
		return jsonObject;
	}
	
}
