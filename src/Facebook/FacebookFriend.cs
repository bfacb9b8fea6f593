/*
 * Holds one friend's id, name and picture, plus a list of progress records, one per universe.
 * scoreByUniverseId finds a record with a linear scan by universe id and turns its zero-based
 * level index into a one-based score. A friend with no record for that universe scores 1.
 */
using Score;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    public class FacebookFriend
    {
        public readonly string id;

        public string name;
        public string pictureURL;
        public UnityEngine.Sprite pictureSprite;

        public FacebookFriend(string id)
        {
            this.id = id;
            universeProgresses = new List<UniverseProgressScore>();
        }

        public List<UniverseProgressScore> universeProgresses { private set; get; }

        public int scoreByUniverseId(string universeId)
        {
            var universeProgress = universeProgressById(universeId);

            if(universeProgress == null)
            {
                return 1;
            }
            return universeProgress.levelIndex + 1;
        }

        public UniverseProgressScore universeProgressById(string universeId)
        {
            foreach (var elem in universeProgresses)
            {
                if (elem.universeId == universeId)
                {
                    return elem;
                }
            }
            return null;
        }

        /// <summary>
        /// Empties and refills the existing list, so the same list object stays in place for any
        /// code already holding it.
        /// </summary>
        public void UpdateUniverseProgresses(List<UniverseProgressScore> newProgressScores)
        {
            universeProgresses.Clear();
            universeProgresses.AddRange(newProgressScores);
        }
    }
}
