/*
 * Lays out the player and their friends as markers along a horizontal bar from minPosX to maxPosX.
 * Each marker is a friendPrefab instance with its own copy of the material, tinted playerColor or
 * otherColor and given a photo. PrepareForLeaderBoard removes earlier markers and sorts friends by
 * score in ascending order. It then shows the player alone in the middle, the player and one
 * friend at the two ends, or, for two or more friends, pinned extremes with the rest placed by
 * score interpolation. The player's picture is fetched once and cached in profileTexture.
 */
using Facebook;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class FacebookLeaderBoardBar : MonoBehaviour
{
    /// <summary>
    /// Left and right x of the bar; marker centers are found with Mathf.Lerp between these two, so
    /// fraction 0 is the minPosX end and 1 the maxPosX end.
    /// </summary>
    public float minPosX;
    public float maxPosX = 1015f;
    /// <summary>
    /// Width and height of every marker; offsets put size / 2 on each side of a center.
    /// </summary>
    public float size = 75f;
    /// <summary>
    /// Gap kept between neighbouring markers, also used to reserve room next to pinned markers.
    /// </summary>
    public float minMargin = 10f;
    public Color playerColor;
    public Color otherColor;
    public GameObject friendPrefab;

    /// <summary>
    /// Player's photo, kept across calls once getUserPicture returns one, so later rebuilds set it
    /// at once without another request.
    /// </summary>
    private Texture profileTexture;

    // Use this for initialization
    void Start()
    {

    }
	
    /// <summary>
    /// Rebuilds every marker from scratch; friends are compared with myScore through
    /// scoreByUniverseId, which gives 1 for a friend with no record for universeId.
    /// </summary>
    public void PrepareForLeaderBoard(FacebookFriend[] friends, float myScore, string universeId)
    {
        GameObject playerObject = null;

        //restar do leadearboard, se já existirem jogadores criados
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;

            // Only children with PlayerImageScript are removed, so other children of the bar stay.
            // Each marker's material is destroyed too because every marker gets its own copy.
            // Destroy is deferred to the end of the frame, so childCount does not shrink while
            // this loop runs.
            if (child.GetComponent<PlayerImageScript>() != null)
            {
                Destroy(child.GetComponent<Image>().material);
                Destroy(child);
            }
        }

        // Ascending order, so First() is the lowest-scoring friend and Last() the highest. OrderBy
        // is lazy, so each Count(), First() and Last() below sorts again and recomputes scores.
        var orderedFriends = new List<FacebookFriend>(friends).OrderBy(o => o.scoreByUniverseId(universeId));

        if (orderedFriends.Count() == 0)
        {
            // No friends: the player sits at the bar's midpoint and is ranked #1. With minPosX 0,
            // maxPosX 1015 and size 75, the center is 507.5 and the offsets run from 470 to 545.
            playerObject = Instantiate(friendPrefab, this.gameObject.transform);

            playerObject.GetComponent<RectTransform>().offsetMin = new Vector2(Mathf.Lerp(minPosX, maxPosX, 0.5f) - size / 2, -size / 2);
            playerObject.GetComponent<RectTransform>().offsetMax = new Vector2(Mathf.Lerp(minPosX, maxPosX, 0.5f) + size / 2, size / 2);

            // Copying the material keeps the tint and photo of this marker off the prefab's shared
            // material and off the other markers.
            playerObject.GetComponent<Image>().material = new Material(playerObject.GetComponent<Image>().material);
            playerObject.GetComponent<Image>().material.SetColor("_Color", playerColor);

            // Blank placeholder photo until the profile picture is available.
            playerObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", new Texture());

            if (profileTexture == null)
            {
                // The callback may run after this call returns, even after the object has been
                // destroyed by a later rebuild; the texture is then only cached.
                FacebookManager.sharedInstance().getUserPicture((result, pic) =>
                {
                    if (pic != null)
                    {
                        profileTexture = pic.texture;
                        if (playerObject != null)
                        {
                            playerObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", pic.texture);
                        }
                    }
                });
            }
            else
            {
                playerObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", profileTexture);
            }

            // The int cast truncates the score, so 12.7 shows as 12.
            playerObject.GetComponent<PlayerImageScript>().topText.text = ((int)myScore).ToString();
            playerObject.GetComponent<PlayerImageScript>().topText.gameObject.SetActive(true);

            playerObject.GetComponent<PlayerImageScript>().bottomText.text = "#1";
            playerObject.GetComponent<PlayerImageScript>().backgroundBottom.gameObject.SetActive(true);
        }
        else if (orderedFriends.Count() < 2)
        {
            // Exactly one friend: the player and the friend take the two ends of the bar.
            playerObject = Instantiate(friendPrefab, this.gameObject.transform);

            GameObject otherObject = Instantiate(friendPrefab, this.gameObject.transform);

            playerObject.GetComponent<PlayerImageScript>().topText.text = ((int)myScore).ToString();
            playerObject.GetComponent<PlayerImageScript>().topText.gameObject.SetActive(true);
            playerObject.GetComponent<PlayerImageScript>().backgroundBottom.gameObject.SetActive(true);

            // The friend's label shows the one-based score from scoreByUniverseId.
            otherObject.GetComponent<PlayerImageScript>().topText.text = orderedFriends.First().scoreByUniverseId(universeId).ToString();
            otherObject.GetComponent<PlayerImageScript>().topText.gameObject.SetActive(true);
            otherObject.GetComponent<PlayerImageScript>().backgroundBottom.gameObject.SetActive(true);

            playerObject.GetComponent<Image>().material = new Material(playerObject.GetComponent<Image>().material);
            playerObject.GetComponent<Image>().material.SetColor("_Color", playerColor);

            playerObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", new Texture());

            if (profileTexture == null)
            {
                FacebookManager.sharedInstance().getUserPicture((result, pic) =>
                {
                    if (pic != null)
                    {
                        profileTexture = pic.texture;
                        if (playerObject != null)
                        {
                            playerObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", pic.texture);
                        }
                    }
                });
            }
            else
            {
                playerObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", profileTexture);
            }

            otherObject.GetComponent<Image>().material = new Material(otherObject.GetComponent<Image>().material);
            // The photo is set only when the friend has a sprite with a texture; otherwise the
            // copied material keeps the prefab's photo.
            if (orderedFriends.First().pictureSprite != null && orderedFriends.First().pictureSprite.texture != null)
            {
                otherObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", orderedFriends.First().pictureSprite.texture);
            }
            otherObject.GetComponent<Image>().material.SetColor("_Color", otherColor);

            // A friend strictly above the player gets the maxPosX end and #1. On a tie or a lower
            // score, the player gets that end and #1, and the friend gets #2.
            if (orderedFriends.First().scoreByUniverseId(universeId) > myScore)
            {
                playerObject.GetComponent<RectTransform>().offsetMin = new Vector2(Mathf.Lerp(minPosX, maxPosX, 0f) - size / 2, -size / 2);
                playerObject.GetComponent<RectTransform>().offsetMax = new Vector2(Mathf.Lerp(minPosX, maxPosX, 0f) + size / 2, size / 2);
                playerObject.GetComponent<PlayerImageScript>().bottomText.text = "#2";

                otherObject.GetComponent<RectTransform>().offsetMin = new Vector2(Mathf.Lerp(minPosX, maxPosX, 1f) - size / 2, -size / 2);
                otherObject.GetComponent<RectTransform>().offsetMax = new Vector2(Mathf.Lerp(minPosX, maxPosX, 1f) + size / 2, size / 2);
                otherObject.GetComponent<PlayerImageScript>().bottomText.text = "#1";
            }
            else
            {
                playerObject.GetComponent<RectTransform>().offsetMin = new Vector2(Mathf.Lerp(minPosX, maxPosX, 1f) - size / 2, -size / 2);
                playerObject.GetComponent<RectTransform>().offsetMax = new Vector2(Mathf.Lerp(minPosX, maxPosX, 1f) + size / 2, size / 2);
                playerObject.GetComponent<PlayerImageScript>().bottomText.text = "#1";

                otherObject.GetComponent<RectTransform>().offsetMin = new Vector2(Mathf.Lerp(minPosX, maxPosX, 0f) - size / 2, -size / 2);
                otherObject.GetComponent<RectTransform>().offsetMax = new Vector2(Mathf.Lerp(minPosX, maxPosX, 0f) + size / 2, size / 2);
                otherObject.GetComponent<PlayerImageScript>().bottomText.text = "#2";
            }
        }
        else
        {
            // Two or more friends. currentMinPosX and currentMaxPosX start at the bar's ends and
            // move inward when an extreme friend is pinned, which keeps the player clear of that
            // marker.
            float currentMinPosX = minPosX;
            float currentMaxPosX = maxPosX;

            // Friends still to be placed; pinned extremes are taken out of this sequence.
            IEnumerable<FacebookFriend> remainingFriends = orderedFriends;


            // The highest friend, if strictly above the player, is pinned at the maxPosX end as
            // #1.
            if (orderedFriends.Last().scoreByUniverseId(universeId) > myScore)
            {
                GameObject otherObject = Instantiate(friendPrefab, this.gameObject.transform);
                otherObject.GetComponent<RectTransform>().offsetMin = new Vector2(Mathf.Lerp(minPosX, maxPosX, 1f) - size / 2, -size / 2);
                otherObject.GetComponent<RectTransform>().offsetMax = new Vector2(Mathf.Lerp(minPosX, maxPosX, 1f) + size / 2, size / 2);

                otherObject.GetComponent<Image>().material = new Material(otherObject.GetComponent<Image>().material);
                otherObject.GetComponent<Image>().material.SetColor("_Color", otherColor);
                if (orderedFriends.Last().pictureSprite != null && orderedFriends.Last().pictureSprite.texture != null)
                {
                    otherObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", orderedFriends.Last().pictureSprite.texture);
                }

                otherObject.GetComponent<PlayerImageScript>().topText.text = orderedFriends.Last().scoreByUniverseId(universeId).ToString();
                otherObject.GetComponent<PlayerImageScript>().topText.gameObject.SetActive(true);

                otherObject.GetComponent<PlayerImageScript>().bottomText.text = "#1";
                otherObject.GetComponent<PlayerImageScript>().backgroundBottom.gameObject.SetActive(true);


                // Reserves three marker widths and three margins at the right. With the default
                // values: 1015 − 225 − 30 = 760.
                currentMaxPosX = maxPosX - 3 * size - minMargin * 3;
                // Drops the last, highest-scoring, element of the sorted sequence.
                remainingFriends = remainingFriends.Reverse().Skip(1).Reverse();
            }
            // The lowest friend, if strictly below the player, is pinned at the minPosX end; its
            // bottom label is not set or shown.
            if (orderedFriends.First().scoreByUniverseId(universeId) < myScore)
            {
                GameObject otherObject = Instantiate(friendPrefab, this.gameObject.transform);
                otherObject.GetComponent<RectTransform>().offsetMin = new Vector2(Mathf.Lerp(minPosX, maxPosX, 0f) - size / 2, -size / 2);
                otherObject.GetComponent<RectTransform>().offsetMax = new Vector2(Mathf.Lerp(minPosX, maxPosX, 0f) + size / 2, size / 2);

                otherObject.GetComponent<Image>().material = new Material(otherObject.GetComponent<Image>().material);
                otherObject.GetComponent<Image>().material.SetColor("_Color", otherColor);
                if (orderedFriends.First().pictureSprite != null && orderedFriends.First().pictureSprite.texture != null)
                {
                    otherObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", orderedFriends.First().pictureSprite.texture);
                }

                otherObject.GetComponent<PlayerImageScript>().topText.text = orderedFriends.First().scoreByUniverseId(universeId).ToString();
                otherObject.GetComponent<PlayerImageScript>().topText.gameObject.SetActive(true);

                // Matching reservation on the left: with minPosX 0 this gives 0 + 225 + 30 = 255.
                currentMinPosX = minPosX + 3 * size + minMargin * 3;
                remainingFriends = remainingFriends.Skip(1);
            }


            // The player's fraction along the bar is (myScore − lowest) / (highest − lowest), kept
            // between the reserved limits expressed as fractions. Example: lowest 2, highest 10
            // and myScore 9 give 0.875. If the top friend was pinned, this is capped at 760 / 1015
            // ≈ 0.749. A myScore below the lowest gives a negative ratio that is raised to the
            // left limit.
            float minMaxMean = Mathf.Max(Mathf.Min((myScore - orderedFriends.First().scoreByUniverseId(universeId)) / (orderedFriends.Last().scoreByUniverseId(universeId) - (float)orderedFriends.First().scoreByUniverseId(universeId)), (currentMaxPosX - minPosX) / (maxPosX - minPosX)), (currentMinPosX - minPosX) / (maxPosX - minPosX));

            // x holds the player marker's left edge and y its right edge.
            Vector2 playerPositions = new Vector2(Mathf.Lerp(minPosX, maxPosX, minMaxMean) - size / 2, Mathf.Lerp(minPosX, maxPosX, minMaxMean) + size / 2);

            // Center positions and score range for friends below the player. The band runs from
            // just right of a marker at minPosX to just left of the player, each with one margin
            // gap.
            float[] minAndMaxPos = { minPosX + size + minMargin, playerPositions.x - size / 2 - minMargin };
            float[] minAndMaxScore = { orderedFriends.First().scoreByUniverseId(universeId), myScore };

            // Matching band and score range for friends at or above the player. It runs from just
            // right of the player to just left of a marker at maxPosX.
            float[] minAndMaxPosBetweenMe = { playerPositions.y + size / 2 + minMargin, maxPosX - size - minMargin };
            float[] minAndMaxScoreBetweenMe = { myScore, orderedFriends.Last().scoreByUniverseId(universeId) };

            playerObject = Instantiate(friendPrefab, this.gameObject.transform);
            playerObject.GetComponent<RectTransform>().offsetMin = new Vector2(playerPositions.x, -size / 2);
            playerObject.GetComponent<RectTransform>().offsetMax = new Vector2(playerPositions.y, size / 2);

            playerObject.GetComponent<Image>().material = new Material(playerObject.GetComponent<Image>().material);
            playerObject.GetComponent<Image>().material.SetColor("_Color", playerColor);

            playerObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", new Texture());

            // Here the score is shown without the int cast used in the other two layouts.
            playerObject.GetComponent<PlayerImageScript>().topText.text = myScore.ToString();
            playerObject.GetComponent<PlayerImageScript>().topText.gameObject.SetActive(true);

            // Rank is one plus the number of friends strictly above myScore, so ties do not push
            // the player down. Friend scores 3, 5, 8 and myScore 5 give #2.
            playerObject.GetComponent<PlayerImageScript>().bottomText.text = "#" + (orderedFriends.Count(elem => elem.scoreByUniverseId(universeId) > myScore) + 1);
            playerObject.GetComponent<PlayerImageScript>().backgroundBottom.gameObject.SetActive(true);


            if (profileTexture == null)
            {
                FacebookManager.sharedInstance().getUserPicture((result, pic) =>
                {
                    if (pic != null)
                    {
                        profileTexture = pic.texture;
                        if (playerObject != null)
                        {
                            playerObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", pic.texture);
                        }
                    }
                });
            }
            else
            {
                playerObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", profileTexture);
            }


            // Nearest neighbours of the player among unpinned friends. The first friend above is
            // the lowest such, and the last at or below is the highest such, because the sequence
            // is ascending.
            FacebookFriend firstFriend = remainingFriends.FirstOrDefault(friend => friend.scoreByUniverseId(universeId) > myScore);
            FacebookFriend lastFriend = remainingFriends.LastOrDefault(friend => friend.scoreByUniverseId(universeId) <= myScore);

            if (firstFriend != null)
            {
                // Except compares by reference here, since FacebookFriend does not override
                // Equals. As a set operation, it also yields each remaining element only once.
                remainingFriends = remainingFriends.Except(new List<FacebookFriend>() { firstFriend });

                GameObject otherObject = Instantiate(friendPrefab, this.gameObject.transform);
                // Placed directly right of the player with one margin gap; these offsets are
                // edges, not centers.
                otherObject.GetComponent<RectTransform>().offsetMin = new Vector2(playerPositions.y + minMargin, -size / 2);
                otherObject.GetComponent<RectTransform>().offsetMax = new Vector2(playerPositions.y + minMargin + size, size / 2);

                otherObject.GetComponent<Image>().material = new Material(otherObject.GetComponent<Image>().material);
                otherObject.GetComponent<Image>().material.SetColor("_Color", otherColor);
                if (firstFriend.pictureSprite != null && firstFriend.pictureSprite.texture != null)
                {
                    otherObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", firstFriend.pictureSprite.texture);
                }

                otherObject.GetComponent<PlayerImageScript>().topText.text = firstFriend.scoreByUniverseId(universeId).ToString();
                otherObject.GetComponent<PlayerImageScript>().topText.gameObject.SetActive(true);

                // Labelled with the count of friends above the player, the rank just ahead of the
                // player's own.
                otherObject.GetComponent<PlayerImageScript>().bottomText.text = "#" + orderedFriends.Count(elem => elem.scoreByUniverseId(universeId) > myScore);
                otherObject.GetComponent<PlayerImageScript>().backgroundBottom.gameObject.SetActive(true);

                // The upper band now starts one marker plus a margin further right, and its score
                // range starts at this friend's score, so other friends above stay clear of it.
                minAndMaxPosBetweenMe[0] += size + minMargin;

                minAndMaxScoreBetweenMe[0] = firstFriend.scoreByUniverseId(universeId);
            }

            if (lastFriend != null)
            {
                remainingFriends = remainingFriends.Except(new List<FacebookFriend>() { lastFriend });

                GameObject otherObject = Instantiate(friendPrefab, this.gameObject.transform);
                // Placed directly left of the player with one margin gap.
                otherObject.GetComponent<RectTransform>().offsetMin = new Vector2(playerPositions.x - minMargin - size, -size / 2);
                otherObject.GetComponent<RectTransform>().offsetMax = new Vector2(playerPositions.x - minMargin, size / 2);

                otherObject.GetComponent<Image>().material = new Material(otherObject.GetComponent<Image>().material);
                otherObject.GetComponent<Image>().material.SetColor("_Color", otherColor);
                if (lastFriend.pictureSprite != null && lastFriend.pictureSprite.texture != null)
                {
                    otherObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", lastFriend.pictureSprite.texture);
                }

                otherObject.GetComponent<PlayerImageScript>().topText.text = lastFriend.scoreByUniverseId(universeId).ToString();
                otherObject.GetComponent<PlayerImageScript>().topText.gameObject.SetActive(true);

                // Labelled two past the count of friends above the player, the rank just behind
                // the player's own.
                otherObject.GetComponent<PlayerImageScript>().bottomText.text = "#" + (orderedFriends.Count(elem => elem.scoreByUniverseId(universeId) > myScore) + 2);
                otherObject.GetComponent<PlayerImageScript>().backgroundBottom.gameObject.SetActive(true);

                // The lower band now ends one marker plus a margin further left, and its score
                // range ends at this friend's score.
                minAndMaxPos[1] -= size + minMargin;

                minAndMaxScore[1] = lastFriend.scoreByUniverseId(universeId);
            }

            // Each remaining friend is centered by linear interpolation of its score within its
            // band. Example: lower band 85 to 400 and score range 2 to 6 put a score of 4 at
            // 242.5.
            foreach (var elem in remainingFriends)
            {
                GameObject otherObject = Instantiate(friendPrefab, this.gameObject.transform);

                // Friends strictly below the player use the lower band; friends equal to or above
                // it use the upper band.
                if (elem.scoreByUniverseId(universeId) < myScore)
                {
                    float value = 0f;
                    // An empty score range leaves the center at x 0 instead of dividing by zero.
                    if ((minAndMaxScore[1] - minAndMaxScore[0]) != 0f)
                    {
                        value = Mathf.Lerp(minAndMaxPos[0], minAndMaxPos[1], (elem.scoreByUniverseId(universeId) - minAndMaxScore[0]) / (minAndMaxScore[1] - minAndMaxScore[0]));
                    }

                    otherObject.GetComponent<RectTransform>().offsetMin = new Vector2(value - size / 2, -size / 2);
                    otherObject.GetComponent<RectTransform>().offsetMax = new Vector2(value + size / 2, size / 2);

                    // Only when exactly one friend remains does its bottom label show, and it
                    // shows the friend's score rather than a rank.
                    if (remainingFriends.Count() == 1)
                    {
                        otherObject.GetComponent<PlayerImageScript>().bottomText.text = elem.scoreByUniverseId(universeId).ToString();
                        otherObject.GetComponent<PlayerImageScript>().backgroundBottom.gameObject.SetActive(true);
                    }
                }
                else
                {
                    float value = 0f;
                    // Same zero-range case for the upper band: the center stays at x 0.
                    if ((minAndMaxScoreBetweenMe[1] - minAndMaxScoreBetweenMe[0]) != 0f)
                    {
                        value = Mathf.Lerp(minAndMaxPosBetweenMe[0], minAndMaxPosBetweenMe[1], (elem.scoreByUniverseId(universeId) - minAndMaxScoreBetweenMe[0]) / (minAndMaxScoreBetweenMe[1] - minAndMaxScoreBetweenMe[0]));
                    }

                    otherObject.GetComponent<RectTransform>().offsetMin = new Vector2(value - size / 2, -size / 2);
                    otherObject.GetComponent<RectTransform>().offsetMax = new Vector2(value + size / 2, size / 2);

                    if (remainingFriends.Count() == 1)
                    {
                        otherObject.GetComponent<PlayerImageScript>().bottomText.text = elem.scoreByUniverseId(universeId).ToString();
                        otherObject.GetComponent<PlayerImageScript>().backgroundBottom.gameObject.SetActive(true);
                    }
                }

                // Each marker gets its own material copy, as elsewhere, so its tint and photo do
                // not spread to other markers.
                otherObject.GetComponent<Image>().material = new Material(otherObject.GetComponent<Image>().material);
                otherObject.GetComponent<Image>().material.SetColor("_Color", otherColor);
                if (elem.pictureSprite != null && elem.pictureSprite.texture != null)
                {
                    otherObject.GetComponent<Image>().material.SetTexture("_PlayerPhoto", elem.pictureSprite.texture);
                }
            }
        }
    }
}
