// Part of the stand-in for Unity 4's UnityEngine: WWWForm (fields sent as application/x-www-form-urlencoded).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        // As in Unity, a null value throws (the value is encoded at once).
        public void AddField(string fieldName, string value) =>
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? throw new ArgumentNullException("s")));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }
}
