/*
 * A Dictionary that Unity can save. Before serialization its pairs are copied into parallel key
 * and value lists, and after deserialization the dictionary is rebuilt from those lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace game
{
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField]
        List<TKey> keys = new List<TKey>();
        [SerializeField]
        List<TValue> values = new List<TValue>();

        public SerializableDictionary(int length):
        base (length)
        { 
        }

        // save the dictionary to lists
        public void OnBeforeSerialize()
        {
            keys.Clear();
            values.Clear();
            foreach(KeyValuePair<TKey, TValue> pair in this)
            {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
        }

        // load dictionary from lists
        public void OnAfterDeserialize()
        {
            this.Clear();

            // Mismatched counts mean one of the types did not serialize, so the pairs cannot be
            // matched by index.
            if(keys.Count != values.Count)
                throw new System.Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));

            // Null keys are dropped, and for a repeated key the first value wins.
            for(int i = 0; i < keys.Count; i++)
            	if (keys[i] != null && !this.ContainsKey(keys[i]))
                	this.Add(keys[i], values[i]);
        }

        void OnGUI()
        {
            foreach (KeyValuePair<TKey, TValue> pair in this)
                GUILayout.Label("Key: "+pair.Key + " value: " +pair.Value); 
        }
    }
}
