/*
 * Builds and drives a horizontal skin chooser: a random-choice tile followed by one tile per base
 * skin, each showing its furthest unlocked evolution. Setup waits for the first OnGUI so layout
 * sizes are known, then subscribes to the skin selector's selection and mode events and mirrors
 * its current state. Clicks go to the selector, which raises events back here to update
 * highlights, the random preview and the detail panel (title, unlock text, 3D preview, lock and
 * buy button). The scroll position follows the selected tile whenever the view is enabled after
 * setup.
 */
using System.Collections.Generic;

using FendaVex;
using UnityEngine;
using UnityEngine.UI;
using User;

namespace Skins
{
    [RequireComponent(typeof(ScrollRect))]
    public class SkinChooserScrollView : MonoBehaviour, IOnSkinChooserItemClickListener, IOnRandomChooserItemClickListener
    {
        [Space(5)]
        [Header("UI")]
        public RectTransform RectTransform;
        public GameObject ScrollViewContent;
        public RectTransform ContentRectTransform;
        public SkinChooser3DPreview SkinChooser3DPreview;
        public TranslatedUIText SkinChooserTitle;
        public TranslatedUIText SkinChooserUnlockLevel;
        public SkinChooserLock SkinChooserLock;
        public GameObject RandomPreview;
        public SkinChooserBuyButton BuyButton;

        [Space(5)]
        [Header("Prefabs")]
        public GameObject SkinChooserItemPrefab;
        public GameObject RandomChooserItemPrefab;

        [Space(5)]
        [Header("Configuration")]
        public int XSpacing;
        public int ItemWidth;

        /// <summary>
        /// Set on the first OnGUI call. It guards the one-time setup and lets OnEnable scroll only
        /// once tiles exist.
        /// </summary>
        private bool _isSetup;

        private List<SkinChooserItem> _skinChooserItems;
        private RandomChooserItem _randomChooserItem;
        private ScrollRect _scrollRect;
        /// <summary>
        /// The tile currently highlighted, either the random tile or a skin tile;
        /// ScrollToSelectedItem reads its sibling index.
        /// </summary>
        private GameObject _selectedObject;
        private SkinSelector _skinSelector;
        /// <summary>
        /// The skin shown in the detail panel. It is null in random mode, which stops unlock events
        /// from refreshing the panel.
        /// </summary>
        private Skin _previewedSkin;


        #region Unity

        private void Awake()
        {
            _scrollRect = GetComponent<ScrollRect>();
            _skinSelector = ApplicationGraph.GetSkinSelector();

            // Unlock events are tracked from Awake, before setup, and removed in OnDestroy.
            UserManager.GetInstance().SkinUnlockedEvent += OnSkinUnlockedEvent;
        }

        private void OnEnable()
        {
            if (_isSetup)
            {
                // here because when _skinChooser is not enabled, its UI components are ignored so the
                // scroll to selected item won't work
                ScrollToSelectedItem();
            }
        }

        private void OnGUI()
        {
            if (_isSetup)
            {
                // unity does not allow to do this in the Start method, the setup can not be done at awake because we need to wait
                // for the UI components to be set-up to by able to reliably know their size
                return;
            }

            _isSetup = true;
            SetupWithSkins();
            _skinSelector.NewSkinSelected += OnNewSkinSelected;
            _skinSelector.NewSelectionMode += OnNewSelectionMode;

            // Mirrors the selector's state at setup time, because the selector's Awake may already
            // have restored a selection before these handlers were added. Selected-tile
            // highlighting applies only in single-pick mode; random mode highlights the random
            // tile through UpdateSelectionMode.
            SkinSelector.SelectionMode selectionMode = _skinSelector.GetSelectionMode();
            UpdateSelectionMode(selectionMode);
            UpdateSkinPreview(_skinSelector.GetSelectedSkin());
            if (selectionMode == SkinSelector.SelectionMode.SinglePick)
            {
                UpdateSelectedSkin(_skinSelector.GetSelectedSkin());
            }

            ScrollToSelectedItem();
        }

        private void OnDestroy()
        {
            _skinSelector.NewSkinSelected -= OnNewSkinSelected;
            _skinSelector.NewSelectionMode -= OnNewSelectionMode;
            UserManager.GetInstance().SkinUnlockedEvent -= OnSkinUnlockedEvent;
        }

        #endregion

        /// <summary>
        /// The preview follows every click, but only an unlocked skin becomes the selection;
        /// ActivateSinglePickMode raises the mode and selection events that update the highlights
        /// here. A locked skin only hides the random preview and leaves the current selection in
        /// place. NewSkinClicked is raised in both cases.
        /// </summary>
        public void OnSkinChooserItemClicked(SkinChooserItem skinChooserItem)
        {
            Skin skin = skinChooserItem.GetModel();
            UpdateSkinPreview(skin);

            bool unlocked = UserManager.GetInstance().IsSkinAvailable(skin);
            if (unlocked)
            {
                _skinSelector.ActivateSinglePickMode(skinChooserItem.GetModel());
            }
            else
            {
                RandomPreview.SetActive(false);
            }

            _skinSelector.OnSkinItemClick(skin);
        }

        /// <summary>
        /// Activating random mode raises the mode event, which highlights the random tile and
        /// clears the skin tiles. The clicked event carries null, and clearing the previewed skin
        /// also clears the buy button.
        /// </summary>
        public void OnRandomChooserItemClicked(RandomChooserItem randomChooserItem)
        {
            SkinChooserLock.OnRandomModelSelected();
            _skinSelector.ActivateRandomMode();
            _skinSelector.OnSkinItemClick(null);
            _previewedSkin = null;
            BuyButton.SetPreviewedSkin(_previewedSkin);
        }

        /// <summary>
        /// Tiles take the scroll view's height and ItemWidth, and the content width counts one
        /// ItemWidth plus XSpacing per tile. With ItemWidth 200, XSpacing 20 and 5 base skins, that
        /// is 6 × 220 = 1320.
        /// </summary>
        private void SetupWithSkins()
        {
            _skinChooserItems = new List<SkinChooserItem>();
            HorizontalLayoutGroup contentHorizontalLayoutGroup = ScrollViewContent.AddComponent<HorizontalLayoutGroup>();
            contentHorizontalLayoutGroup.spacing = XSpacing;

            float height = RectTransform.rect.height;
            int width = ItemWidth;
            Vector2 skinItemWish = new Vector2(width, height);

            float contentWidth = 0;

            // The random tile is created first, so it has sibling index 0, which
            // ScrollToSelectedItem relies on.
            GameObject randomGameObject = Instantiate(RandomChooserItemPrefab, ScrollViewContent.transform);
            RectTransform randomRectTransform = randomGameObject.GetComponent<RectTransform>();
            randomRectTransform.sizeDelta = skinItemWish;
            contentWidth += width + XSpacing;
            _randomChooserItem = randomGameObject.GetComponent<RandomChooserItem>();
            _randomChooserItem.SetOnRandomChooserItemClickListener(this);

            Skin[] baseSkins = _skinSelector.GetBaseSkins();
            foreach (Skin baseSkin in baseSkins)
            {
                Skin maxEvolution = GetMaxEvolution(baseSkin);
                GameObject gameObject = Instantiate(SkinChooserItemPrefab, ScrollViewContent.transform);
                RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
                rectTransform.sizeDelta = skinItemWish;
                contentWidth += width + XSpacing;

                SkinChooserItem skinChooserItem = gameObject.GetComponent<SkinChooserItem>();
                skinChooserItem.SetModel(maxEvolution);
                skinChooserItem.SetOnSkinChooserItemClickListener(this);
                _skinChooserItems.Add(skinChooserItem);
            }

            ContentRectTransform.sizeDelta = new Vector2(contentWidth, 0);
        }

        /// <summary>
        /// Follows the Evolution chain while the next step is available and stops at the first
        /// unavailable one or at the end. For A → A2 → A3 with A2 available and A3 not, it returns
        /// A2. The starting skin itself is not checked.
        /// </summary>
        private static Skin GetMaxEvolution(Skin skin)
        {
            while (true)
            {
                if (skin.Evolution == null)
                {
                    return skin;
                }

                if (!UserManager.GetInstance().IsSkinAvailable(skin.Evolution))
                {
                    return skin;
                }

                skin = skin.Evolution;
            }
        }

        /// <summary>
        /// Maps the selected tile's sibling index to a normalized scroll position, pinning the
        /// first tile to 0 and the last to 1. With 5 skin tiles there are 6 items, and index 3
        /// gives 3 / 6 = 0.5.
        /// </summary>
        private void ScrollToSelectedItem()
        {
            int selectedIndex = _selectedObject.transform.GetSiblingIndex();
            int numberOfItems = this._skinChooserItems.Count + 1;
            if (selectedIndex == 0)
            {
                this._scrollRect.horizontalNormalizedPosition = 0f;
            }
            else if (selectedIndex == numberOfItems - 1)
            {
                this._scrollRect.horizontalNormalizedPosition = 1f;
            }
            else
            {
                this._scrollRect.horizontalNormalizedPosition = selectedIndex / (float)numberOfItems;
            }
        }

        #region SkinSelector.NewSkinSelected

        private void OnNewSkinSelected(Skin newSelectedSkin, OverboardSkin overboard)
        {
            UpdateSelectedSkin(newSelectedSkin);
        }

        #endregion

        #region SkinSelector.NewSelectionMode

        private void OnNewSelectionMode(SkinSelector.SelectionMode selectionMode)
        {
            UpdateSelectionMode(selectionMode);
        }

        /// <summary>
        /// Random mode shows the random preview, highlights the random tile and clears skin
        /// highlights. Single-pick mode only hides the preview and leaves skin highlighting to
        /// UpdateSelectedSkin.
        /// </summary>
        private void UpdateSelectionMode(SkinSelector.SelectionMode selectionMode)
        {
            switch (selectionMode)
            {
                case SkinSelector.SelectionMode.Random:
                    RandomPreview.SetActive(true);
                    _randomChooserItem.SetSelected(true);
                    _selectedObject = _randomChooserItem.gameObject;
                    UnSelectAllSkinChooserItems();
                    break;
                case SkinSelector.SelectionMode.SinglePick:
                    RandomPreview.SetActive(false);
                    _randomChooserItem.SetSelected(false);
                    break;
            }
        }

        /// <summary>
        /// Fills every detail element from the same skin, hands it to the buy button, and records
        /// it for unlock refreshes.
        /// </summary>
        private void UpdateSkinPreview(Skin skin)
        {
            SkinChooserTitle.text = skin.Name;
            SkinChooserUnlockLevel.text = ApplicationGraph.GetSkinSelector().GetUnlockTitle(skin);
            SkinChooser3DPreview.SetModel(skin);
            SkinChooserLock.SetModel(skin);
            _previewedSkin = skin;
            BuyButton.SetPreviewedSkin(_previewedSkin);
        }

        #endregion

        /// <summary>
        /// Tiles hold the furthest unlocked evolution of each base skin, so the selected skin is
        /// mapped the same way before ids are compared. The matching tile is highlighted and
        /// recorded for scrolling; all others are cleared.
        /// </summary>
        private void UpdateSelectedSkin(Skin skin)
        {
            string maxEvolutionId = GetMaxEvolution(skin).Id;
            foreach (SkinChooserItem skinChooserItem in this._skinChooserItems)
            {
                bool isSameId = skinChooserItem.GetModel().Id.Equals(maxEvolutionId);
                skinChooserItem.SetSelected(isSameId);
                if (isSameId)
                {
                    _selectedObject = skinChooserItem.gameObject;
                }
            }

            UpdateSkinPreview(skin);
        }

        private void UnSelectAllSkinChooserItems()
        {
            foreach (SkinChooserItem skinChooserItem in this._skinChooserItems)
            {
                // deselect all skin chooser items
                skinChooserItem.SetSelected(false);
            }
        }

        /// <summary>
        /// Refreshes the panel when the previewed skin or its direct evolution unlocks, since the
        /// unlock title, lock and buy button depend on availability.
        /// </summary>
        private void OnSkinUnlockedEvent(string skinUnlockedId)
        {
            if (this._previewedSkin == null)
            {
                return;
            }
                
            if (this._previewedSkin.Id.Equals(skinUnlockedId))
            {
                UpdateSkinPreview(this._previewedSkin);
            }
            else if (this._previewedSkin.Evolution != null && this._previewedSkin.Evolution.Id.Equals(skinUnlockedId))
            {
                UpdateSkinPreview(this._previewedSkin);
            }
        }
    }
}
