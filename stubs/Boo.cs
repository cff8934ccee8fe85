// Stand-in for the Unity engine: not Unity's code. The Boo and UnityScript runtimes that the engine
// ships and that code decompiled from UnityScript calls.
using System;
using System.Collections;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        /// <summary>UnityScript's "+" where one side is a string: the two values joined.</summary>
        public static string op_Addition(object a, object b) => string.Concat(a, b);

        public static bool EqualityOperator(object a, object b) => a is UnityEngine.Object o ? o == b as UnityEngine.Object : Equals(a, b);
    }
}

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
        public static implicit operator Array(System.Array values)
        {
            var a = new Array();
            a.items.AddRange(values);
            return a;
        }
    }

    public static class Extensions
    {
        public static int get_length(System.Array a) => a.Length;
    }
}
