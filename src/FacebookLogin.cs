/*
 * Lists the Facebook read permissions: profile, email, friends and birthday.
 */
using System.Collections.Generic;

public static class FacebookLogin
{
    public static readonly List<string> ReadPermissions = new List<string> { "public_profile", "email", "user_friends", "user_birthday" };
}
