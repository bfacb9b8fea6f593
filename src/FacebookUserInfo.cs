/*
 * Holds the /me profile fields that FacebookManager.GetUserInfo parses with JsonUtility.
 */
using System;
using UnityEngine;

[ Serializable ]
public class FacebookUserInfo {
    public string id;
    public string name;
    public string gender;
    public string birthday;
}
