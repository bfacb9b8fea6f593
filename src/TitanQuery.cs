/*
 * Fetches the Facebook user's profile and posts a JSON record built from it through the given
 * GamesQuery coroutine. The work happens in the callback passed to GetUserInfo. The callback drops
 * failures and null users, fills TitanFacebookInfoObject with the advertising id and profile
 * fields, and stores the birthday month and day on UserManager when both are known. It then starts
 * the POST on this component.
 */
using Facebook;
using UnityEngine;
using User;

public class TitanQuery : MonoBehaviour
{

    public void SendFacebookInfo(GamesQuery gameQuery)
    {
        FacebookManager.sharedInstance().GetUserInfo((result, user) =>
        {
            if (result == SocialPackage.StandardResult.Failure || user == null)
            {
                return;
            }

            var titanFacebookInfoObject = new TitanFacebookInfoObject();
            titanFacebookInfoObject.uid = ApplicationGraph.GetAdvertisingIdProvider().GetAdvertisingId();

            int[] ints = ExtractBirthdayMonthDayAndYear(user);
            titanFacebookInfoObject.fid = user.id;
            titanFacebookInfoObject.gdr = user.gender;
            titanFacebookInfoObject.nm = user.name;
            titanFacebookInfoObject.by = ints[2];

            // The birthday is stored only when both month and day were present: "03/14" stores 3
            // and 14, while "1952" stores nothing.
            if(ints[0] != 0 && ints[1] != 0) {
                UserManager.GetInstance().SetUserBirthday(ints[0], ints[1]);
            }

            var infoObjectJson = JsonUtility.ToJson(titanFacebookInfoObject);
            // Started on this component, so the request stops if this object is destroyed or its
            // GameObject is deactivated.
            StartCoroutine(gameQuery.POST("https://demographics.example/demo", infoObjectJson, null, null));
        });
    }

    /// <summary>
    /// Splits on '/': "03/14/1952" gives {3, 14, 1952}, "03/14" gives {3, 14, 0} and "1952" gives
    /// {0, 0, 1952}. Null or empty text, or more than three parts, gives all zeros, and a part that
    /// is not an integer makes int.Parse throw FormatException.
    /// </summary>
    static int[] ExtractBirthdayMonthDayAndYear(FacebookUserInfo facebookUserInfo)
    {
        // Example format "03/14/1952" "03/14" "1952"
        string birthday = facebookUserInfo.birthday;
        int[] retVal = new int[3] { 0, 0, 0 };
        if (string.IsNullOrEmpty(birthday))
        {
            return retVal;
        }

        string[] splittedBirthday = birthday.Split('/');
        if (splittedBirthday.Length == 3)
        {
            retVal[0] = int.Parse(splittedBirthday[0]);
            retVal[1] = int.Parse(splittedBirthday[1]);
            retVal[2] = int.Parse(splittedBirthday[2]);
            return retVal;
        }

        if (splittedBirthday.Length == 2)
        {
            retVal[0] = int.Parse(splittedBirthday[0]);
            retVal[1] = int.Parse(splittedBirthday[1]);
            return retVal;
        }

        if (splittedBirthday.Length == 1)
        {
            retVal[2] = int.Parse(splittedBirthday[0]);
            return retVal;
        }

        return retVal;
    }

    [System.Serializable]
    private class TitanFacebookInfoObject {
        public string uid;
        public string fid;
        public string gdr;
        public string nm;
        public int by;
    }
}
