/*
 * The JSON shape of the gift storage, with loading and saving of the whole record as one file.
 */
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UserGift
{
    [System.Serializable]
    public class UserGiftStorageFile
    {
        public List<string> newFriendsNames;
        public int numSnailsToReward;
        
        /// <summary>
        /// Json.NET builds objects through this constructor, so fields missing from the file keep
        /// these empty defaults.
        /// </summary>
        public UserGiftStorageFile()
        {
            this.newFriendsNames = new List<string>();
            this.numSnailsToReward = 0;
        }
        
        public static UserGiftStorageFile LoadFromFile(string path)
        {
            // A missing file, malformed JSON, or a file holding JSON null each give a fresh empty
            // record; I/O exceptions are not caught.
            if (File.Exists(path)) {
                try {
                    var storedFile = JsonConvert.DeserializeObject<UserGiftStorageFile>(File.ReadAllText(path));
                    if (storedFile != null) {
                        return storedFile;
                    }
                } catch (JsonException) {
                }
            }

            return new UserGiftStorageFile();
        }

        public void SaveToFile(string path)
        {
            // Overwrites the whole file with the current state.
            File.WriteAllText(path, JsonConvert.SerializeObject(this));
        }
    }
}
