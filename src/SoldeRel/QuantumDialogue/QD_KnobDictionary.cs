using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoldeRel.QuantumDialogue
{
    [Serializable]
    public class QD_IntList
    {
        public List<int> Array;
        public QD_IntList(List<int> array)
        {
            Array = array;
        }
    }

    [Serializable]
    public class QD_KnobDictionary : ISerializationCallbackReceiver
    {
        public List<int> keys = new List<int>();
        public List<QD_IntList> values = new List<QD_IntList>();
        public Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>(); //Dictionary<int ID, List<int> connectedIDs>

        public void OnBeforeSerialize()    //Called to prepare data for serialization. Have to convert dictionary into arrays because Unity doesn't support serialization of jagged arrays, dictionaries, or multi-dimensional arrays.
        {
            //Convert dictionary into 2 arrays (keys & values)
            keys.Clear();
            values.Clear();
            foreach (KeyValuePair<int, List<int>> kvp in dictionary)
            {
                keys.Add(kvp.Key);
                // Each list is wrapped in QD_IntList because Unity cannot serialize a list of
                // lists; keys[i] always pairs with values[i].
                values.Add(new QD_IntList(kvp.Value));
            }
        }

        public void OnAfterDeserialize()      //Called after deserialization. Convert arrays back into a dictionary
        {
            dictionary = new Dictionary<int, List<int>>();
            // Min keeps mismatched list lengths from indexing out of range; surplus entries in the
            // longer list are dropped. A repeated key makes Add throw.
            for (int i = 0; i != Mathf.Min(keys.Count, values.Count); i++) //Iterate through keys, adding each to the dictionary, with it's associated value
                dictionary.Add(keys[i], values[i].Array);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an absent key; check ContainsKey first.
        /// </summary>
        public List<int> Get(int key) { return dictionary[key]; }
        public int Count { get { return dictionary.Count; } }
        public bool ContainsKey(int key) { return dictionary.ContainsKey(key); }
        /// <summary>
        /// Throws if the key is already present.
        /// </summary>
        public void Add(int key, List<int> value) { dictionary.Add(key, value); }
        public void Remove(int key) { dictionary.Remove(key); }
    }
}
