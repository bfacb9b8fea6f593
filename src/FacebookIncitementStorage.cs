/*
 * Keeps two display counters, each in its own file under Unity's persistent data path as
 * invariant-culture decimal text. Each counter has a get, a save and an increment method, and
 * increment reads the stored value, adds one and rewrites the file. A missing or unparsable file
 * counts as zero, so the first increment writes 1.
 */
#region

using System.Globalization;
using System.IO;
using UnityEngine;

#endregion

public class FacebookIncitementStorage
{

    private static readonly string NbDisplayFbConnectFilePath = 
        Application.persistentDataPath + "/facebook-connect-incitement-nb-display.dat";

    private static readonly string NbDisplayInviteFriendsFilePath =
        Application.persistentDataPath + "/invite-friend-incitement-nb-display.dat";

    public void IncrementNbFbConnectDisplayed()
    {
        // Example: a file holding "4" gives 5, which is written back, and a missing file gives 0 +
        // 1 = 1.
        int nbDisplay = GetNbFbConnectDisplayed() + 1;
        SaveNbFbConnectDisplayed(nbDisplay);
    }

    public void SaveNbFbConnectDisplayed(int nbDisplay)
    {
        // File.Create truncates an existing file, so the new count replaces the old text instead
        // of being appended to it.
        using (var file = System.IO.File.Create (NbDisplayFbConnectFilePath))
        using (var writer = new StreamWriter (file))
        {
            writer.Write (nbDisplay.ToString (CultureInfo.InvariantCulture));
        }
    }

    public int GetNbFbConnectDisplayed()
    {
        // No file yet means nothing has been counted, which avoids opening a path that does not
        // exist.
        if (!System.IO.File.Exists(NbDisplayFbConnectFilePath))
        {
            return 0;
        }
        
        int result;
        using (var file = System.IO.File.OpenRead(NbDisplayFbConnectFilePath))
        using (var reader = new StreamReader (file))
        {
            // NumberStyles.Integer allows whitespace around the number, and empty, non-numeric or
            // out-of-range text falls back to 0.
            if (!int.TryParse (reader.ReadToEnd (), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                result = 0;
            }
        }
        
        return result;
    }

    /// <summary>
    /// Same read, add and rewrite sequence as the connect counter, on its own file.
    /// </summary>
    public void IncrementNbInviteFriendsDisplayed()
    {
        int nbDisplay = GetNbInviteFriendsDisplayed() + 1;
        SaveNbInviteFriendsDisplayed(nbDisplay);
    }

    public void SaveNbInviteFriendsDisplayed(int nbDisplay)
    {
        using (var file = System.IO.File.Create (NbDisplayInviteFriendsFilePath))
        using (var writer = new StreamWriter (file))
        {
            writer.Write (nbDisplay.ToString (CultureInfo.InvariantCulture));
        }
    }

    public int GetNbInviteFriendsDisplayed()
    {
        if (!System.IO.File.Exists(NbDisplayInviteFriendsFilePath))
        {
            return 0;
        }
        
        int result;
        using (var file = System.IO.File.OpenRead(NbDisplayInviteFriendsFilePath))
        using (var reader = new StreamReader (file))
        {
            if (!int.TryParse (reader.ReadToEnd (), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                result = 0;
            }
        }
        
        return result;
    }
}
