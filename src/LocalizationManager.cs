/*
 * Keeps a persistent singleton of translation tables loaded from JSON text assets under
 * Resources/i18n. The system language's table is the primary lookup and an English table is the
 * fallback. GetLocalizedValue checks the primary table, then the English one, and otherwise
 * returns the key itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationManager : MonoBehaviour
{

    public static LocalizationManager instance;

    private Dictionary<string, string> localizedText;
    private Dictionary<string, string> defaultlocalizedText;
    private bool isReady = false;


    void Awake()
    {
        // The first instance claims the static slot; later copies destroy their game object.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        LoadLocalizedText(Application.systemLanguage);
    }

    public void LoadLocalizedText(SystemLanguage language)
    {
        localizedText = new Dictionary<string, string>();
        defaultlocalizedText = new Dictionary<string, string>();

        // The asset name is the enum name; for example, SystemLanguage.French loads "i18n/French".
        TextAsset t = Resources.Load("i18n/" + language.ToString()) as TextAsset;
        if (t)
        {

            string dataAsJson = t.text;
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);


            // Dictionary.Add throws on a repeated key, so each key must appear only once per file.
            for (int i = 0; i < loadedData.items.Length; i++)
            {
                localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
            }

            Debug.Log("Data loaded, dictionary contains: " + localizedText.Count + " entries");

            if (language == SystemLanguage.English) {
                // English shares one dictionary for both lookups instead of loading the same file
                // twice.
                defaultlocalizedText = localizedText;
            }
            else {
                //Load english
                TextAsset englishAsset = Resources.Load("i18n/" + SystemLanguage.English.ToString()) as TextAsset;
                if (englishAsset) {

                    string englishJSON = englishAsset.text;
                    LocalizationData englishData = JsonUtility.FromJson<LocalizationData>(englishJSON);


                    for (int i = 0; i < englishData.items.Length; i++)
                    {
                        defaultlocalizedText.Add(englishData.items[i].key, englishData.items[i].value);
                    }
                }
            }
        }
        else
        {
            if(language != SystemLanguage.English) {
                Debug.LogWarning("Cannot find file! Using English");
                // Retries with English, which fills both tables with English. The recursive call
                // also sets isReady.
                LoadLocalizedText(SystemLanguage.English);
            }
            else {
                Debug.LogWarning("Cannot find file!");
            }
        }
        // Set even when no file was found. In that case both tables are empty and every lookup
        // returns the key.
        isReady = true;
    }

    public string GetLocalizedValue(string key)
    {
        if (localizedText.ContainsKey(key))
        {
            return localizedText[key];
        }
        else if (defaultlocalizedText.ContainsKey(key))
        {
            return defaultlocalizedText[key];
        }

        // Missing keys fall through to the key text itself; for example, an untranslated
        // "play_level_button" shows as-is.
        return key;
    }

    public bool GetIsReady()
    {
        return isReady;
    }
}
