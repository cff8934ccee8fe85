// Stand-in for the Unity engine: not Unity's code. The UnityScript runtime's array, which the engine
// ships and the game's code uses.
using System;
using System.Collections;

namespace UnityScript.Lang
{
    /// <summary>UnityScript's growable array.</summary>
    public class Array
    {
        readonly ArrayList items = new ArrayList();
        public Array() { }
        public int length => items.Count;
        public void Add(object value) { items.Add(value); }
        public System.Array ToBuiltin(Type type) => items.ToArray(type);
    }
}
