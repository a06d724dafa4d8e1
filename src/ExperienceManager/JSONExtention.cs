/*
 * LINQ-style helpers over SimpleJSON nodes. Both Select overloads read the node as an array and
 * map each element lazily: one casts elements to a chosen node type, the other uses AsObject.
 * AsEnumerable yields each element's string value.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;

namespace ExperienceManager
{
    public static class JSONExtention
    { 
        public static IEnumerable<T> Select<T,X>(this JSONNode array, Func<X,T> func) where X : JSONNode
        {
            // Each element is cast to X during the loop, so a mismatched element throws only when
            // the sequence is enumerated, for example at ToList.
            foreach (X node in array.AsArray)
            {
                yield return func(node);
            }
        }
        public static IEnumerable<T> Select<T>(this JSONNode array, Func<JSONObject, T> func)
        {
            foreach (JSONNode node in array.AsArray)
            {
                yield return func(node.AsObject);
            }
        }

        public static IEnumerable<string> AsEnumerable(this JSONArray array)
        {
            foreach (JSONNode node in array)
            {
                yield return node.Value;
            }
        }
    }
}
