/*
 * Keeps the pending friend-join reward, made of the new friend names and a snail count, in a JSON
 * file under the app's persistent data folder. The file is loaded once when the storage is
 * created, and Append and Consume each change the in-memory copy and then rewrite the whole file.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserGift
{
    public class UserGiftStorage
    {
        private static readonly string FilePath = Application.persistentDataPath + "/user-gifts.dat";

        private UserGiftStorageFile persistenceFile;

        public UserGiftStorage()
        {
            this.persistenceFile = UserGiftStorageFile.LoadFromFile(FilePath);
        }

        public List<string> NewFriendsNames()
        {
            // Returns the stored list itself; Consume clears this same list, so read it before
            // consuming.
            return this.persistenceFile.newFriendsNames;
        }

        public int NumSnailsToReward()
        {
            return this.persistenceFile.numSnailsToReward;
        }

        /// <summary>
        /// Accumulates: with names [X] and a count of 1, Append([Y], 2) gives names [X, Y] and a
        /// count of 3.
        /// </summary>
        public void Append(List<string> newFriendsNames, int numSnailsToReward)
        {
            var currentNewFriendsNames = this.persistenceFile.newFriendsNames;
            currentNewFriendsNames.AddRange(newFriendsNames);
            this.persistenceFile.newFriendsNames = currentNewFriendsNames;

            var currentNumSnailsToReward = this.persistenceFile.numSnailsToReward;
            currentNumSnailsToReward += numSnailsToReward;
            this.persistenceFile.numSnailsToReward = currentNumSnailsToReward;
            
            this.persistenceFile.SaveToFile(FilePath);
        }
        
        public void Consume()
        {
            this.persistenceFile.newFriendsNames.Clear();
            this.persistenceFile.numSnailsToReward = 0;

            this.persistenceFile.SaveToFile(FilePath);
        }
    }
}
