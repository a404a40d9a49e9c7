using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Tree of string attributes plus child sections grouped by element name, in document order. A
/// single static root holds the loaded configuration, reached through GetRootConfig.
/// </summary>
public class ConfigData
{
    static ConfigData mRoot;

    Dictionary<string, string>    mAttributes = new Dictionary<string, string>();
    Dictionary<string, ConfigData[]> mSubData = new Dictionary<string, ConfigData[]>();	

    public ConfigData () {}

    public ConfigData (XmlNode xmlNode)
    {        
        // copy attributes
        if (xmlNode.Attributes != null)
        {
            foreach (XmlAttribute xmlAttribute in xmlNode.Attributes)
            {
                mAttributes[xmlAttribute.Name] = xmlAttribute.Value;
            }
        }

        // copy sub data
        Dictionary<string, XmlNode[]> sortedNodes = GetSortedNodes(xmlNode);
        
        foreach (KeyValuePair<string, XmlNode[]> xmlNodes in sortedNodes)
        {
            // Add cannot collide here because GetSortedNodes yields each element name once. Text
            // and comment children are grouped too, under names like "#text" and "#comment".
            mSubData.Add(xmlNodes.Key, new ConfigData[xmlNodes.Value.Length]);

            ConfigData[] subConfigs = mSubData[xmlNodes.Key];
            for (int j = 0; j < xmlNodes.Value.Length; j++)
            {
                subConfigs[j] = new ConfigData(xmlNodes.Value[j]);
            }
        }        
    }

    public string Name { get { return GetString("name"); } }

    /// <summary>
    /// True for the placeholder instances returned when a section or the root is missing, so
    /// callers can tell "absent" from "present but blank".
    /// </summary>
    public bool IsEmpty {
        get {
            return mAttributes.Count == 0 && mSubData.Count == 0;            
        }
    }

    /// <summary>
    /// Get the first sub-config for the given type
    /// </summary>
    public ConfigData GetSubConfig(string type)
    {
        // Never returns null: a missing type yields a fresh empty instance whose getters all fall
        // back to defaults. Compare the by-name overload, which returns null.
        return mSubData.ContainsKey(type) ? mSubData[type][0] : new ConfigData();          
    }

    /// <summary>
    /// Gets all sub-configs for a given type
    /// </summary>
    public ConfigData[] GetSubConfigs(string type)
    {
        return mSubData.ContainsKey(type) ? mSubData[type] : new ConfigData[0];
    }

    /// <summary>
    /// Gets a sub configuration by both type and the name attribute
    /// </summary>
    public ConfigData GetSubConfig(string type, string name)
    {
        // Stays null when the type or the name is absent; callers must check. With duplicate
        // names, the first in document order wins.
        ConfigData subConfigByName = null;

        if (mSubData.ContainsKey(type))
        {
            ConfigData[] subConfigs = mSubData[type]; 
            foreach (ConfigData subConfig in subConfigs)
            {
                if (subConfig.GetString("name") == name)
                {
                    subConfigByName = subConfig;
                    break;
                }                
            }
        }
            
        return subConfigByName;
    }
    
    /// <summary>
    /// Get the platform-specific configuration section.
    /// </summary>
    public ConfigData GetPlatform()
    {
        return GetSubConfig("android");
    }

    /// <summary>
    /// Checks to see if something exists and is enabled
    /// </summary>        
    public bool IsEnabled(string type)
    {
        bool enabled = false;
        
        if (mSubData.ContainsKey(type))
        {
            // Only the first section of the type is consulted; later duplicates are ignored. An
            // attribute other than "enabled" does not count.
            ConfigData config = mSubData[type][0];
            enabled = config.GetBoolean("enabled");
        }
        
        return enabled;
    }

    ///
    /// Attribute retrieval methods
    ///
    public string GetString(string key, string def)
    {
        return mAttributes.ContainsKey(key) ? mAttributes[key] : def;
    }
    
    public string GetString (string key)
    {
        return GetString(key, string.Empty);
    }
    
    public int GetInt (string key, int def)
    {
        string val = GetString(key);
        // An attribute present but set to "" is treated as missing and gives def. Any other
        // non-numeric text throws from int.Parse.
        return val != string.Empty ? int.Parse(val) : def;
    }

    public int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    public float GetFloat(string key, float def)
    {
        string val = GetString(key);
        // The config writes decimals with a dot, whatever the device's culture.
        return val != string.Empty ? float.Parse(val, System.Globalization.CultureInfo.InvariantCulture) : def;
    }

    public float GetFloat(string key)
    {
        return GetFloat(key, 0f);
    }
        
    public bool GetBoolean (string key, bool def)
    {     
        bool boolean = def;
        string val = GetString(key);
        
        if (val != string.Empty)
        {
            // Matching is exact and case-sensitive: "True" or "YES" give false, not def. Only an
            // empty or missing value falls back to def.
            boolean = val == "true" || val == "yes" || val == "on" || val == "1";
        }
    
        return boolean;
    }
    
    public bool GetBoolean (string key)
    {
        return GetBoolean(key, false);
    }    
    
    /// <summary>
    /// Returns whether the node has a particular field
    /// </summary>
    public bool HasField(string key)
    {
        return mAttributes.ContainsKey(key);
    }

    ///    
    /// Static functions
    ///    
    
    /// <summary>
    /// Get a root-level ConfigData structure given a specific type
    /// </summary>
    public static ConfigData GetRootConfig(string type)
    {
        // if the root config data doesn't exist, create one!
        if (mRoot == null)
        {
            // Lookups before Load still work and return empty sections, so defaults silently
            // apply; the empty root is replaced once Load runs.
            UnityEngine.Debug.LogWarning("ConfigData: not initialized yet!  empty config data");
            mRoot = new ConfigData();
        }
        
        return mRoot.GetSubConfig(type);
    }

    /// <summary>
    /// Loads a configuration from a specified XmlNode
    /// </summary>    
    public static void Load (XmlNode xmlRoot)
    {        
        if (mRoot != null)
        {
            UnityEngine.Debug.LogWarning("ConfigData: overwriting previously loaded config");        
        }
        
        mRoot = new ConfigData(xmlRoot);
    }
    
    /// <summary>
    /// Loads a configuration from a specified XML file
    /// </summary>    
    /// <param name="fileName">File to load</param>
    public static void Load (string fileName)
    {
        XmlDocument xmlDoc = new XmlDocument();    
        // With no resolver, external DTDs and entities are not fetched while parsing.
        xmlDoc.XmlResolver = null;
        // Resources.Load returns null when no asset of that name exists, and encodedFile.text then
        // throws.
        UnityEngine.TextAsset encodedFile = UnityEngine.Resources.Load(fileName, typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;
        string decodedXML = Security.Decode(encodedFile.text, Security.ConfigSalt);
        xmlDoc.LoadXml(decodedXML);

        // The document element must be named "config"; otherwise the indexer yields null and the
        // constructor throws reading its attributes.
        Load(xmlDoc["config"]);
    }

    /// <summary>
    /// Recursively sets XmlAttributes and XmlNodes to a destination XmlNode if they
    /// don't already exist
    /// </summary>
    public static void OverwriteXmlNode(XmlDocument dstDoc, XmlNode dstNode, XmlNode srcNode)
    {
        // text content has no attributes or children: the source's text replaces the destination's
        if (srcNode.Attributes == null)
        {
            dstNode.Value = srcNode.Value;
            return;
        }

        // for each attribute in the source node
        foreach (XmlAttribute srcAttribute in srcNode.Attributes)
        {
            // if the destination node does not have this attribute, append it!
            if (dstNode.Attributes[srcAttribute.Name] == null)
            {
                // ImportNode is required because attributes from another document cannot be
                // appended directly. Existing attributes are overwritten below, so the source wins
                // despite the summary.
                dstNode.Attributes.Append(dstDoc.ImportNode(srcAttribute, true) as XmlAttribute);
            }
            else
            {
                dstNode.Attributes[srcAttribute.Name].Value = srcAttribute.Value;
            }
        }

        // Both groupings are taken before any append, so nodes imported during this pass are not
        // matched again by later keys.
        Dictionary<string, XmlNode[]> sortedDstNodes = GetSortedNodes(dstNode);    // first level nodes the destination node
        Dictionary<string, XmlNode[]> sortedSrcNodes = GetSortedNodes(srcNode);    // first level nodes in the source xml node
        foreach (KeyValuePair<string, XmlNode[]> pair in sortedSrcNodes)
        {
            string key = pair.Key;

            // ignore comments!
            if (key == "#comment")
            {
                continue;
            }

            XmlNode[] srcNodesOfType = pair.Value;

            // check to see if this node exists already, overwrite
            if (sortedDstNodes.ContainsKey(key))
            {
                // node of type already exists in destination
                XmlNode[] dstNodesOfType = sortedDstNodes[key];

                // check to see if the type is a named node
                if (srcNodesOfType[0].Attributes != null && srcNodesOfType[0].Attributes["name"] != null)
                {
                    // nodes will be named, in most cases, names should exist
                    foreach (XmlNode srcNodeOfType in srcNodesOfType)
                    {
                        bool matched = false;

                        if (srcNodeOfType.Attributes["name"] != null)
                        {
                            // run through dest node of type, check to see if exists already
                            foreach (XmlNode dstNodeOfType in dstNodesOfType)
                            {
                                // if it exists already, resursively decend and check attributes
                                if (dstNodeOfType.Attributes["name"] != null && dstNodeOfType.Attributes["name"].Value == srcNodeOfType.Attributes["name"].Value)
                                {
                                    // this is a valid src node, recursively decend
                                    OverwriteXmlNode(dstDoc, dstNodeOfType, srcNodeOfType);

                                    // No break, so every destination node sharing the name
                                    // receives the merge.
                                    matched = true;
                                }
                            }
                        }
                        
                        // finally, if it wasn't matched by name, just append it
                        if (!matched)
                        {
                            dstNode.AppendChild(dstDoc.ImportNode(srcNodeOfType, true));
                        }
                    }
                }
                else
                {
                    // not a named node, check if destination count is >= source count, if so, decend tree
                    for (int i = 0; i < srcNodesOfType.Length; i++)
                    {                        
                        // Unnamed nodes pair up by position: two source and one destination merges
                        // index 0 and appends index 1. Extra destination nodes are kept unchanged.
                        if (i < dstNodesOfType.Length)
                        {
                            // has the same count, recursively decend                           
                            OverwriteXmlNode(dstDoc, dstNodesOfType[i], srcNodesOfType[i]);
                        }
                        else
                        {
                            // does not have the same count, import node
                            dstNode.AppendChild(dstDoc.ImportNode(srcNodesOfType[i], true));
                        }
                    }
                }
            }
            else
            {
                // nodes of this type do not exist, just append
                foreach (XmlNode srcNodeOfType in srcNodesOfType)
                {
                    // Text nodes also arrive here under "#text" and are appended, so source text
                    // adds to destination text rather than replacing it.
                    dstNode.AppendChild(dstDoc.ImportNode(srcNodeOfType, true));
                }
            }
        }
    }

    /// <summary>
    /// Groups direct children by Name, keeping document order within each group. It takes one
    /// counting pass and then one scan of the children per distinct name.
    /// </summary>
    static Dictionary<string, XmlNode[]> GetSortedNodes(XmlNode xmlNode)
    {
        Dictionary<string, XmlNode[]> sortedNodes = new Dictionary<string, XmlNode[]>();        

        // sort the nodes based on count
        Dictionary<string, int> nodeTypeCounter = new Dictionary<string, int>();

        foreach (XmlNode node in xmlNode.ChildNodes)
        {
            if (!nodeTypeCounter.ContainsKey(node.Name))
            {
                nodeTypeCounter.Add(node.Name, 1);
            }
            else
            {
                nodeTypeCounter[node.Name] = nodeTypeCounter[node.Name] + 1;
            }
        }

        // for each type, create dictionary
        foreach (string type in nodeTypeCounter.Keys)
        {
            sortedNodes.Add(type, new XmlNode[nodeTypeCounter[type]]);            

            XmlNode[] xmlNodesOfType = sortedNodes[type];
            int iCounter = 0;

            // fill out
            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                if (node.Name == type)
                {
                    xmlNodesOfType[iCounter++] = node;
                }                
            }
        }

        return sortedNodes;
    }
}
