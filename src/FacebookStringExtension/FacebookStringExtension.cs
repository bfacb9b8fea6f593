/*
 * Builds a Graph API path with a fields query, joining the names with commas: "/me" with
 * ["id","name"] becomes "/me?fields=id,name".
 */
using System.Collections.Generic;
using Facebook.Unity;

namespace FacebookStringExtension {
    public static class FacebookStringExtension {
        public static string queryWithFields(this string str, string[] fields) {
            string url = str + "?fields=";
            
            foreach(string field in fields) {
                url += field+",";
            }
            // Drops the trailing comma; with no fields it drops the "=" instead.
            url = url.Remove(url.Length-1);

            return url;
        }
    }
}
