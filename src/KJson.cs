/*
 * Converts string dictionaries and string arrays to and from JSON with Newtonsoft's JObject and
 * JArray. The writers return an empty string for null or empty input, and the readers return null.
 * A jagged array is written as an array of JSON strings, each holding one inner array's JSON text.
 * Json2Arrays parses each element's text back into an array, so the two round-trip.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace kcontextmenu
{
    public class KJson
    {

        public static string Map2Json(Dictionary<string, string> map)
        {
            if (map == null || map.Count <= 0)
            {
                return "";
            }
            JObject obj = new JObject();

            foreach (KeyValuePair<string, string> pair in map)
            {
                // Every value must be non-null, since ToString is called on it; keys are unique
                // because they come from a dictionary.
                obj.Add(pair.Key, pair.Value.ToString());
            }

            return obj.ToString();
        }

        public static Dictionary<String, String> Json2Map(String json)
        {
            if (json == null || json.Length == 0)
            {
                return null;
            }
            Dictionary<string, string> map = new Dictionary<string, string>();

            JObject obj = JObject.Parse(json);
            using ( IEnumerator<JProperty>  et =  obj.Properties().GetEnumerator())
            {
                while (et.MoveNext())
                {
                    // Nested objects or arrays are stored as their JSON text rather than expanded.
                    map.Add(et.Current.Name, et.Current.Value.ToString());
                }
            }

            return map;
        }

        public static String[] Json2Array(String json)
        {
            if (json == null || json.Length == 0)
            {
                return null;
            }

            JArray array = JArray.Parse(json);

            IJEnumerable<JToken> set = array.Children().Values();
            ArrayList list = new ArrayList();
            using (IEnumerator<JToken> it = set.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    // JValue.ToString gives a string element's text without quotes, so ["a","b"]
                    // returns {a, b}.
                    list.Add(it.Current.ToString());
                }
            }
            return (String[])list.ToArray(typeof(System.String));
        }

        public static String Array2Json(String[] arrays)
        {

            if (arrays == null || arrays.Length == 0)
            {
                return "";

            }

            JArray list = new JArray(arrays);
            return list.ToString();

        }
        public static String Arrays2Json(String[][] arrays)
        {
            if (arrays == null || arrays.Length == 0)
            {
                return "";
            }

            JArray result = new JArray();
            foreach (String[] item in arrays)
            {
                // Example: {{"x","y"}} yields an outer array whose single element is the string
                // form of ["x","y"], not a nested array.
                result.Add(Array2Json(item));
            }

            return result.ToString();
        }

        public static String[][] Json2Arrays(String json)
        {
            if (json == null || json.Length == 0)
            {
                return null;
            }
            JArray array = JArray.Parse(json);
            // Sized from the element count, so each parsed inner array lands at its own index.
            String[][] result = new String[array.Count][];
            int index = 0;
            using (IEnumerator<JToken> it = array.GetEnumerator())
            {
                while (it.MoveNext())
                {

                    result[index] = KJson.Json2Array(it.Current.ToString());
                    index++;
                }
            }
            return result;
        }
    }
}
