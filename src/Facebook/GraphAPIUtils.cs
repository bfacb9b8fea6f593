using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    public static class GraphAPIUtils
    {
        /// <summary>
        /// Reads picture.data.url from a Graph API object (the /me result or one friend entry);
        /// null when the object has no picture.
        /// </summary>
        public static string DeserializePictureURL(object graphObject)
        {
            var graphDictionary = graphObject as IDictionary<string, object>;
            object picture;
            if (graphDictionary == null || !graphDictionary.TryGetValue("picture", out picture))
            {
                return null;
            }
            var pictureDictionary = picture as IDictionary<string, object>;
            object data;
            if (pictureDictionary == null || !pictureDictionary.TryGetValue("data", out data))
            {
                return null;
            }
            var dataDictionary = data as IDictionary<string, object>;
            object url;
            return dataDictionary != null && dataDictionary.TryGetValue("url", out url) ? url as string : null;
        }

        /// <summary>
        /// Downloads the image and hands it on as a sprite, or null when it can't be loaded.
        /// </summary>
        public static void LoadImgFromURL(string url, Action<Sprite> callback)
        {
            if (string.IsNullOrEmpty(url))
            {
                callback(null);
                return;
            }
            Coroutiner.StartCoroutine(LoadImg(url, callback));
        }

        private static IEnumerator LoadImg(string url, Action<Sprite> callback)
        {
            var imageLoader = new WWW(url);
            yield return imageLoader;
            if (!string.IsNullOrEmpty(imageLoader.error))
            {
                callback(null);
                yield break;
            }
            Texture2D texture = imageLoader.texture;
            callback(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
        }
    }
}
