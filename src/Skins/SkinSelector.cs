/*
 * Owns the current skin selection and its mode, random or single pick, and announces changes
 * through events. Awake restores the last single-pick skin from a small file, or falls back to a
 * random pick among available skins. Start builds the per-skin unlock titles that GetUnlockTitle
 * reads, so that method needs Start to have run. Storage is written whenever a mode is activated,
 * with random mode stored as the text "null".
 */
using System;
using System.Collections.Generic;
using System.IO;

using FendaVex;

using UnityEngine;

using User;

using Random = System.Random;

namespace Skins
{
    public class SkinSelector : MonoBehaviour
    {
        public delegate void OnNewSkinClicked(Skin clickedSkin);
        public delegate void OnNewSkinSelected(Skin newSelectedSkin, OverboardSkin overboard);
        public delegate void OnNewSelectionMode(SelectionMode selectionMode);
        public enum SelectionMode
        {
            Random,
            SinglePick
        }
        public event OnNewSkinClicked NewSkinClicked;
        public event OnNewSkinSelected NewSkinSelected;
        public event OnNewSelectionMode NewSelectionMode;
        public Skin[] BaseSkins;
        public Skin[] AllSkins;
        public OverboardSkin OverboardSkin;
        public UniverseManager UniverseManager;

        private Skin _selectedSkin;
        private Random _random;
        private UserManager _userManager;
        private SelectionMode _selectionMode;
        private SkinSelectorStorage _skinSelectorStorage;
        /// <summary>
        /// Maps a skin id to a text made of the universe title and the level number that unlocks
        /// it.
        /// </summary>
        private Dictionary<string, string> _skinUnlockLevelTitles;
        #region Unity

        private void Awake()
        {
            _random = new Random();
            _userManager = UserManager.GetInstance();
            _skinSelectorStorage = new SkinSelectorStorage();
            // Runs in Awake, before other components have subscribed, so they read GetSelectedSkin
            // and GetSelectionMode afterwards instead of relying on these first events.
            RestoreLastSelection();
        }

        private void Start()
        {
            _skinUnlockLevelTitles = new Dictionary<string, string>();
            foreach (Universe universe in GameModels.GetAllUniverses())
            {
                // Level numbers run across all worlds of a universe and restart at 1 for each
                // universe. With worlds of 10 levels, the third level of the second world is 13. A
                // later level with the same skin id overwrites the earlier title.
                int levelIndex = 1;
                foreach (World world in universe.Worlds)
                {
                    foreach (Level level in world.Levels)
                    {
                        if(level.IdOfSkinToUnlock != null)
                        {
                            _skinUnlockLevelTitles[level.IdOfSkinToUnlock] = universe.Title + "\n" + "skin_selector_level".translate()  + " " + levelIndex;
                        }
                        levelIndex++;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Valid only in random mode. Each available base skin contributes its furthest unlocked
        /// evolution, and one is picked uniformly. At least one base skin must be available, since
        /// an empty list makes the index access throw.
        /// </summary>
        public void SelectRandomSkin()
        {
            if (_selectionMode != SelectionMode.Random)
            {
                throw new ArgumentException("Wrong selection mode. Expect Random, found: " + _selectionMode);
            }

            List<Skin> availableSkins = new List<Skin>();
            foreach (Skin baseSkin in BaseSkins)
            {
                if (_userManager.IsSkinAvailable(baseSkin))
                {
                    availableSkins.Add(GetMaxEvolution(baseSkin));
                }
            }

            int randomIndex = _random.Next(0, availableSkins.Count);

            SelectSkin(availableSkins[randomIndex]);
        }

        /// <summary>
        /// Switching to random does not pick a new skin by itself; the current one stays selected
        /// until SelectRandomSkin runs.
        /// </summary>
        public void ActivateRandomMode()
        {
            SetSelectionMode(SelectionMode.Random);
            _skinSelectorStorage.SaveLastSinglePickSelectedId(null);
        }

        /// <summary>
        /// Raises the mode event before the selection event, then stores the id so the next launch
        /// restores this skin.
        /// </summary>
        public void ActivateSinglePickMode(Skin skin)
        {
            SetSelectionMode(SelectionMode.SinglePick);
            SelectSkin(skin);
            _skinSelectorStorage.SaveLastSinglePickSelectedId(skin.Id);
        }

        /// <summary>
        /// Changes the selected skin without changing the mode or the stored id. Unknown ids throw
        /// from GetSkinById.
        /// </summary>
        public void ForceSelectedSkin(string skinId)
        {
            Skin selectedSkin = GetSkinById(skinId);
            SelectSkin(selectedSkin);
        }

        public Skin GetSelectedSkin()
        {
            return _selectedSkin;
        }

        public Skin[] GetBaseSkins()
        {
            return BaseSkins;
        }

        /// <summary>
        /// Checks in order: available skins get an empty text, and the skin with id "skin_11" gets
        /// the buy text. Next comes a level title if one was recorded, then the default-skin text.
        /// Every other locked skin gets the Facebook-connect text.
        /// </summary>
        public string GetUnlockTitle(Skin skin)
        {
            if (UserManager.GetInstance().IsSkinAvailable(skin))
            {
                return string.Empty;
            }
                
            if (skin.Id.Equals("skin_11"))
            {
                return "skin_selector_buy".translate();
            }
            if (_skinUnlockLevelTitles.ContainsKey(skin.Id)) {
                return _skinUnlockLevelTitles[skin.Id];
            }
            if (skin.DefaultSkin)
            {
                return "skin_selector_default".translate();
            }

            return "skin_selector_facebook_connect".translate();
        }

        public Skin GetSkinById(string skinId)
        {
            foreach (Skin skin in AllSkins)
            {
                if (skin.Id.Equals(skinId))
                {
                    return skin;
                }
            }
                
            throw new ArgumentException("Unknown skin id. Found: " + skinId);
        }

        public SelectionMode GetSelectionMode()
        {
            return _selectionMode;
        }

        public void OnSkinItemClick(Skin skin)
        {
            NewSkinClicked?.Invoke(skin);
        }

        /// <summary>
        /// Only the universe with id "COSMOS_UNIVERSE" gets the overboard skin; elsewhere null is
        /// sent with each selection event.
        /// </summary>
        public OverboardSkin GetOverboardSkin()
        {
            if (this.UniverseManager.GetCurrentUniverseId() == "COSMOS_UNIVERSE")
                return this.OverboardSkin;

            return null;
        }

        /// <summary>
        /// A missing file yields null, which matches no skin id, and the stored "null" text only
        /// matches a skin with that id. Both cases lead to random mode and a fresh random pick.
        /// </summary>
        private void RestoreLastSelection()
        {
            string lastSinglePickSelectedId = _skinSelectorStorage.GetLastSinglePickSelectedId();
            Skin lastSinglePickSkin = null;
            foreach (Skin skin in this.AllSkins)
            {
                if (skin.Id.Equals(lastSinglePickSelectedId))
                {
                    lastSinglePickSkin = skin;
                    break;
                }
            }

            if (lastSinglePickSkin == null)
            {
                ActivateRandomMode();
                SelectRandomSkin();
            }
            else
            {
                ActivateSinglePickMode(lastSinglePickSkin);
            }
        }

        private void SetSelectionMode(SelectionMode selectionMode)
        {
            _selectionMode = selectionMode;
            if (NewSelectionMode != null)
            {
                NewSelectionMode(_selectionMode);
            }
        }

        private void SelectSkin(Skin newSkin)
        {
            _selectedSkin = newSkin;
            if (NewSkinSelected != null)
            {
                NewSkinSelected(_selectedSkin, GetOverboardSkin());
            }
        }

        /// <summary>
        /// Same walk as the scroll view's copy: it follows Evolution while the next step is
        /// available.
        /// </summary>
        private Skin GetMaxEvolution(Skin skin)
        {
            while (true)
            {
                if (skin.Evolution == null)
                {
                    return skin;
                }

                if (!_userManager.IsSkinAvailable(skin.Evolution))
                {
                    return skin;
                }

                skin = skin.Evolution;
            }
        }
    }

    /// <summary>
    /// Persists a single line holding the last single-pick skin id under Unity's persistent data
    /// path.
    /// </summary>
    internal class SkinSelectorStorage
    {
        private static readonly string LastSinglePickSelectedFilePath = Application.persistentDataPath + "/last-single-pick-selected.dat";

        internal void SaveLastSinglePickSelectedId(string id)
        {
            // Null is written as the text "null" so the file always holds one line; reading it
            // back returns that text, not null.
            if (id == null) id = "null";
            // File.Create replaces any previous content.
            using (FileStream fileStream = File.Create(LastSinglePickSelectedFilePath))
            {
                StreamWriter streamWriter = new StreamWriter(fileStream);
                streamWriter.WriteLine(id);
                streamWriter.Close();
            }
        }

        internal string GetLastSinglePickSelectedId()
        {
            // No file means nothing was stored yet, which is reported as null.
            if (!File.Exists(LastSinglePickSelectedFilePath))
            {
                return null;
            }

            using (FileStream fileStream = File.OpenRead(LastSinglePickSelectedFilePath))
            {
                StreamReader streamReader = new StreamReader(fileStream);
                string id = streamReader.ReadLine();
                streamReader.Close();
                return id;
            }
        }
    }
}
