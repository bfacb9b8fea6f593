/*
 * Runs the chain of popups and ads shown after a game ends, one step at a time. GameStart records
 * the new-skin list and the universe score, GameEnd works out which skins were unlocked during the
 * game and records the death in three static death trackers, and performPopupFlow then walks a set
 * of PopupDisplayState fields in a fixed order: universe unlock, new skins, evolve, store review,
 * snail offer, death interstitial, snail gift and skip-level gift. Each step either marks itself
 * WontDisplay and re-enters the chain at once, or marks DidDisplay, shows its popup or ad and
 * waits for a callback that re-enters the chain. The chain ends by raising onFlowIsOver, or it
 * hands control to the listener of onSnailUsed or onGiftSkipLevelUsed. ResetState must run before
 * each new flow, because only ResetState sets a state back to NotChecked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Consumables;
using Ltv;
using Skins;
using UnityEngine;
using User;

namespace FendaVex
{
    /// <summary>
    /// Raised when the chain has no step left to run, or right after the store review is requested.
    /// </summary>
    public delegate void OnFlowIsOver();

    /// <summary>
    /// Raised when the player accepts a snail from the use, after-video or gift popups; the chain
    /// does not resume by itself after this.
    /// </summary>
    public delegate void OnSnailUsed();

    /// <summary>
    /// Raised when the player accepts the skip-level gift; the chain does not resume by itself
    /// after this.
    /// </summary>
    public delegate void OnGiftSkipLevelUsed();

    public class EndGamePopupManager : MonoBehaviour
    {
        /// <summary>
        /// Progress of one step in the chain: NotChecked means the step has not run yet, and the
        /// other two values mean the step is finished, either skipped or shown.
        /// </summary>
        public enum PopupDisplayState
        {
            /// <summary>
            /// Being 0, this is also the default value of every state field, so a fresh component
            /// starts with all steps pending even before ResetState is called.
            /// </summary>
            NotChecked = 0,
            WontDisplay,
            DidDisplay
        }
        
        public event OnFlowIsOver             onFlowIsOver;
        public event OnSnailUsed              onSnailUsed;
        public event OnGiftSkipLevelUsed      onGiftSkipLevelUsed;

        /// <summary>
        /// Disabled while an interstitial is pending or showing, and enabled again on dismissal, on
        /// timeout or when the ad reports no display.
        /// </summary>
        public ButtonDown startButton;

        public EvolvePopupController EvolvePopupController;

        public UniverseUnlockPopupScript UniverseUnlockPopup;

        public UnicornUnlockPopupScript unicornUnlock;

        public GameObject LoadingScreen;

        public PopupGenericReward useSnailPopup;

        public PopupGenericReward inviteFriendsForSnailPopup;

        public PopupGenericReward watchVideoForSnailPopup;

        public PopupGenericReward useSnailPopupAfterVideo;

        public PopUpWinSkipLevel giftSkipLevelPopup;

        public PopupGenericReward giftSnailPopup;

        /// <summary>
        /// Each state field below is read by InternalPerformFlow to choose the next step; a step
        /// counts as done once its state is anything other than NotChecked.
        /// </summary>
        PopupDisplayState _newUniversePopupState;

        PopupDisplayState _newSkinPopupState;

        /// <summary>
        /// Skins unlocked during the last game, in list order; PopNewSkinId removes them from the
        /// front one at a time.
        /// </summary>
        List<string> _newUnlockedSkinListToDisplay;

        /// <summary>
        /// The new-skin ids captured at GameStart; GameEnd compares against them, so GameStart must
        /// run first.
        /// </summary>
        string[] _newSkinListBeforeStartGame;

        PopupDisplayState _evolvePopupState;

        PopupDisplayState _reviewPopupState;

        /// <summary>
        /// Not read or written by any of the methods in this class.
        /// </summary>
        bool _shouldDisplayReviewPopup;

        PopupDisplayState _interstitialPopupState;

        /// <summary>
        /// The running timeout coroutine; the ad callbacks stop this exact instance.
        /// </summary>
        IEnumerator _deathInterstitialTimeoutRoutine;

        /// <summary>
        /// Seconds to wait for the interstitial to report display or dismissal before the chain
        /// moves on without it.
        /// </summary>
        const float DeathInterstitialTimeout = 4.0f;

        PopupDisplayState _useAsticornPopupState;

        /// <summary>
        /// The death trackers are static, so death counts survive the component being destroyed and
        /// recreated; Awake creates each one only the first time.
        /// </summary>
        static DeathCountTracker _useAsticornDeathTracker;

        PopupDisplayState _giftAsticornPopupState;

        static DeathCountTracker _giftAsticornDeathTracker;

        /// <summary>
        /// The skip-level gift state: _giftSkipLevelPopupState drives the flow in InternalPerformFlow
        /// and DisplayGiftSkipLevel, and the other offers rule it out through it.
        /// </summary>
        PopupDisplayState _giftSkipLevelPopupState;

        /// <summary>
        /// Also supplies the value returned by GetCurrentDeathCount.
        /// </summary>
        static DeathCountTracker _giftSkipLevelDeathTracker;

        /// <summary>
        /// Set at GameStart and replaced by the death level in GameEnd; the skip-level popup uses
        /// it to build its button text.
        /// </summary>
        Level _currentLevel;

        World _currentWorld;

        string _currentUniverseId;

        /// <summary>
        /// Filled by OnUniverseUnlocked and set to null once its popup is shown, so each unlock is
        /// displayed only once.
        /// </summary>
        string _displayUniverseUnlockId = string.Empty;

        /// <summary>
        /// Universe score at the start of the game; the evolve step compares it with the current
        /// score to see whether this game crossed the threshold.
        /// </summary>
        float _lastSavedScoreUniverse = -1f;

        void Awake()
        {
            // The coroutine enumerator is kept, so StopCoroutine in the ad callbacks can stop the
            // exact instance that DisplayInterstitial started; each display creates a new one.
            _deathInterstitialTimeoutRoutine = CreateDeathInterstitialTimeoutRoutine();

            if (_giftAsticornDeathTracker == null)
            {
                _giftAsticornDeathTracker = new DeathCountTracker(DeathCountTracker.Categorie.GiftAsticorn);
            }

            if (_giftSkipLevelDeathTracker == null)
            {
                _giftSkipLevelDeathTracker = new DeathCountTracker(DeathCountTracker.Categorie.GiftSkipLevel);
            }

            if (_useAsticornDeathTracker == null)
            {
                _useAsticornDeathTracker = new DeathCountTracker(DeathCountTracker.Categorie.UseAsticorn);
            }
        }

        void Start()
        {
            // Any interstitial announced by the ad manager disables the start button, not only the
            // death interstitial started here.
            ApplicationGraph.GetAdManager().interstitialWillDisplay += OnDisplayInterstitial;
        }

        void OnDestroy()
        {
            // Unsubscribed here because the ad manager can outlive this component and would
            // otherwise call into a destroyed object.
            ApplicationGraph.GetAdManager().interstitialWillDisplay -= OnDisplayInterstitial;
        }

        public void OnDisplayInterstitial()
        {
            startButton.enabled = false;
        }

        /// <summary>
        /// Call before each performPopupFlow; without it, steps finished in an earlier flow are
        /// treated as done and skipped.
        /// </summary>
        public void ResetState()
        {
            _newUniversePopupState = PopupDisplayState.NotChecked;
            _newSkinPopupState = PopupDisplayState.NotChecked;
            _evolvePopupState = PopupDisplayState.NotChecked;
            _reviewPopupState = PopupDisplayState.NotChecked;
            _interstitialPopupState = PopupDisplayState.NotChecked;
            _useAsticornPopupState = PopupDisplayState.NotChecked;
            _giftAsticornPopupState = PopupDisplayState.NotChecked;
            _giftSkipLevelPopupState = PopupDisplayState.NotChecked;
        }

        public void GameStart(Level level, World world, string universe)
        {
            _currentLevel = level;
            _currentWorld = world;
            _currentUniverseId = universe;
            // Copied to an array so that later changes to newSkinIds do not change this snapshot.
            _newSkinListBeforeStartGame = UserManager.GetInstance().newSkinIds.ToArray();
            _lastSavedScoreUniverse = UserManager.GetInstance().GetScoreForUniverse(_currentWorld.UniverseId);
        }

        public void GameEnd(Level deathLevel)
        {
            _currentLevel = deathLevel;
            // Keeps only the ids that were absent at GameStart; for example, before {a} and now
            // {a, b, c} gives [b, c].
            _newUnlockedSkinListToDisplay = UserManager.GetInstance().newSkinIds.ToArray().Where(c => !_newSkinListBeforeStartGame.Contains(c)).ToList();

            // Each tracker records the death so that its GetIsAnyDeathTargetReached check can
            // later turn the matching offer on.
            _useAsticornDeathTracker.SetNewDeath(deathLevel);
            _giftAsticornDeathTracker.SetNewDeath(deathLevel);
            _giftSkipLevelDeathTracker.SetNewDeath(deathLevel);
        }

        public void performPopupFlow()
        {
            InternalPerformFlow();
        }

        public void OnUniverseUnlocked(string universeId)
        {
            _displayUniverseUnlockId = universeId;
        }

        public int GetCurrentDeathCount()
        {
            return _giftSkipLevelDeathTracker.GetCurrentDeathCount(ApplicationGraph.GetUniverseManager().GetCurrentUniverseId());
        }

        /// <summary>
        /// The checks run in order and each one hands off and returns, so only one step is active
        /// at a time; a step that shows nothing calls back in here at once, so one call can run
        /// several steps.
        /// </summary>
        void InternalPerformFlow()
        {
            if (_newUniversePopupState == PopupDisplayState.NotChecked)
            {
                DisplayUnlockUniversePopup();
                return;
            }

            if (_newSkinPopupState == PopupDisplayState.NotChecked)
            {
                DisplayNewSkinUnlock();
                return;
            }

            if (_evolvePopupState == PopupDisplayState.NotChecked)
            {
                DisplayEvolvePopup();
                return;
            }

            if (_reviewPopupState == PopupDisplayState.NotChecked)
            {
                DisplayReviewPopup();
                return;
            }

            // Reached on re-entry after the review was requested: DisplayReviewPopup has already
            // raised onFlowIsOver, and the chain raises it again without running the later steps.
            if (_reviewPopupState == PopupDisplayState.DidDisplay)
            {
                TriggerFlowIsOver();
                return;
            }

            // The snail offer is considered only when none of the universe, skin or evolve popups
            // was shown in this flow; otherwise the state stays NotChecked and this block is
            // passed over on every re-entry.
            if (_newUniversePopupState != PopupDisplayState.DidDisplay &&
                _newSkinPopupState != PopupDisplayState.DidDisplay &&
                _evolvePopupState != PopupDisplayState.DidDisplay &&
                _useAsticornPopupState == PopupDisplayState.NotChecked)
            {

                if (_useAsticornPopupState == PopupDisplayState.NotChecked &&
                    _useAsticornDeathTracker.GetIsAnyDeathTargetReached())
                {
                    UseSnailFlow();
                    return;
                }
                else
                {
                    // Death target not reached, so the offer is closed for this flow.
                    _useAsticornPopupState = PopupDisplayState.WontDisplay;
                }
            }

            if (_interstitialPopupState == PopupDisplayState.NotChecked)
            {
                DisplayInterstitial();
                return;
            }

            if (_giftAsticornPopupState == PopupDisplayState.NotChecked)
            {
                DisplayGiftAsticorn();
                return;
            }

            if (_giftSkipLevelPopupState == PopupDisplayState.NotChecked)
            {
                DisplayGiftSkipLevel();
                return;
            }

            // Every step has finished, either skipped or shown.
            TriggerFlowIsOver();
        }

        void TriggerFlowIsOver()
        {
            if (onFlowIsOver != null)
            {
                onFlowIsOver();
            }
        }

        void TriggerSnailUsed()
        {
            if (onSnailUsed != null)
            {
                onSnailUsed();
            }
        }

        void DisplayUnlockUniversePopup()
        {
            // An id is present only if OnUniverseUnlocked was called since the last time this
            // popup was shown.
            if (!string.IsNullOrEmpty(_displayUniverseUnlockId))
            {
                // The handler unsubscribes itself on close, so repeated flows do not stack
                // subscriptions.
                UniverseUnlockPopup.onPopupDidCloseEvent += OnDisplayUnlockUniversePopupClose;
                UniverseUnlockPopup.ShowPopup(_displayUniverseUnlockId);
                _displayUniverseUnlockId = null;
                _newUniversePopupState = PopupDisplayState.DidDisplay;
            }
            else
            {
                _newUniversePopupState = PopupDisplayState.WontDisplay;
                InternalPerformFlow();
            }
        }

        void OnDisplayUnlockUniversePopupClose()
        {
            UniverseUnlockPopup.onPopupDidCloseEvent -= OnDisplayUnlockUniversePopupClose;
            InternalPerformFlow();
        }

        /// <summary>
        /// Returns null when the list is empty, which the caller takes as the signal that the skin
        /// step is finished.
        /// </summary>
        String PopNewSkinId()
        {
            if (_newUnlockedSkinListToDisplay.Count == 0)
            {
                return null;
            }
            string firstSkinId = _newUnlockedSkinListToDisplay.First();
            _newUnlockedSkinListToDisplay.RemoveAt(0);
            return firstSkinId;
        }

        /// <summary>
        /// Shows skins one at a time: each dismissal calls back here to pop the next id, and the
        /// chain resumes only once the list is empty.
        /// </summary>
        void DisplayNewSkinUnlock()
        {
            string skinId = PopNewSkinId();
            if (skinId != null)
            {
                _newSkinPopupState = PopupDisplayState.DidDisplay;
                // With no unlock popup assigned, the chain moves on after popping one id, and any
                // other ids stay in the list.
                if (unicornUnlock == null)
                {
                    InternalPerformFlow();
                    return;
                }
                unicornUnlock.onPopupDidCloseEvent += OnNewSkinPopupDidDismiss;
                unicornUnlock.gameObject.SetActive(true);
                unicornUnlock.ShowPopup(skinId);
            }
            else
            {
                // Only a state still at NotChecked becomes WontDisplay, so after at least one skin
                // is shown the state stays DidDisplay when the list runs out.
                if (_newSkinPopupState == PopupDisplayState.NotChecked)
                {
                    _newSkinPopupState = PopupDisplayState.WontDisplay;
                }
                InternalPerformFlow();
            }
        }

        void OnNewSkinPopupDidDismiss()
        {
            unicornUnlock.onPopupDidCloseEvent -= OnNewSkinPopupDidDismiss;
            DisplayNewSkinUnlock();
        }

        void DisplayEvolvePopup()
        {
            var unlockEvolve = GameModels.EvolveUnicorn;
            float score = UserManager.GetInstance().GetScoreForUniverse(_currentWorld.UniverseId);
            // Shows only when this game crossed the threshold: with a minimum of 100, a start
            // score of 80 and a current score of 120 it shows, but a start score of 120 does not;
            // it also needs the evolved skin to be unavailable.
            if (_currentWorld.UniverseId == unlockEvolve.UniverseUnlockId &&
                score >= unlockEvolve.MandatoryMinimumScore &&
                _lastSavedScoreUniverse < unlockEvolve.MandatoryMinimumScore &&
                !UserManager.GetInstance().IsSkinAvailable(ApplicationGraph.GetSkinSelector().GetSkinById(unlockEvolve.EvolvedSkinId)))
            {
                EvolvePopupController.DisplayEvolve();
                EvolvePopupController.SetDatas(ApplicationGraph.GetSkinSelector().GetSkinById(unlockEvolve.BaseSkinId),
                    ApplicationGraph.GetSkinSelector().GetSkinById(unlockEvolve.EvolvedSkinId));

                // Both buttons close the popup, mark it as shown and resume the chain.
                EvolvePopupController.onCollectClicked += () =>
                {
                    EvolvePopupController.HideEvolve();
                    _evolvePopupState = PopupDisplayState.DidDisplay;
                    InternalPerformFlow();
                };

                EvolvePopupController.onSkipClicked += () =>
                {
                    EvolvePopupController.HideEvolve();
                    _evolvePopupState = PopupDisplayState.DidDisplay;
                    InternalPerformFlow();
                };
            }
            else
            {
                _evolvePopupState = PopupDisplayState.WontDisplay;
                InternalPerformFlow();
            }
        }

        void DisplayReviewPopup()
        {
            UserManager userManager = UserManager.GetInstance();
            Level level = userManager.GetLastAvailableLevel("CLASSICAL_MUSIC_UNIVERSE");

            // Progress is measured by the index of the last available level in that universe;
            // below 14 the review step is skipped.
            int index = GameModels.GetLevelIndexWithinUniverse(level);

            if (index < 14)
            {
                _reviewPopupState = PopupDisplayState.WontDisplay;
                InternalPerformFlow();
                return;
            }

            // The review is requested only when a universe or skin popup was shown in this flow;
            // it also closes the interstitial step and ends the flow at once.
            if (_newUniversePopupState == PopupDisplayState.DidDisplay || _newSkinPopupState == PopupDisplayState.DidDisplay)
            {
                StoreReviews.RequestReview();
                _reviewPopupState = PopupDisplayState.DidDisplay;
                _interstitialPopupState = PopupDisplayState.WontDisplay;
                TriggerFlowIsOver();
            }
            else
            {
                _reviewPopupState = PopupDisplayState.WontDisplay;
                InternalPerformFlow();
            }
        }

        void DisplayInterstitial()
        {
            DeathInterstitialController deathInterstitialController = DeathInterstitialController.sharedInstance();
            if (deathInterstitialController.shouldBeDisplayedForWorld(_currentWorld))
            {
                // Marked as shown before the ad call, so any re-entry from a callback or the
                // timeout skips this step.
                _interstitialPopupState = PopupDisplayState.DidDisplay;
                startButton.enabled = false;
                LoadingScreen.SetActive(true);
                ObdeRexManager adManager = ApplicationGraph.GetMediationManager();
                // If the ad system reports no display, the loading screen and the button are
                // unlocked and the flow moves on to the later steps.
                bool displayed = adManager.displayInterstitial(FenroVioAds.AdsConstant.deathInterstitialPlacement,
                    OnDeathInterstitialDismissed,
                    OnDeathInterstitialDisplayed);
                if (displayed)
                {
                    // A new enumerator is created for each display, because one that has already
                    // finished cannot be started again.
                    _deathInterstitialTimeoutRoutine = CreateDeathInterstitialTimeoutRoutine();
                    StartCoroutine(_deathInterstitialTimeoutRoutine);
                }
                else
                {
                    LoadingScreen.SetActive(false);
                    startButton.enabled = true;
                    InternalPerformFlow();
                }
            }
            else
            {
                _interstitialPopupState = PopupDisplayState.WontDisplay;
                InternalPerformFlow();
            }
        }

        void OnDeathInterstitialDisplayed(string placementId)
        {
            // The ad reported in time, so the timeout must not run; the start button stays
            // disabled until dismissal.
            StopCoroutine(_deathInterstitialTimeoutRoutine);
            // The loading screen is hidden one second after the ad appears.
            StartCoroutine(HideLoadingScreenWithDelay(1.0f));
            DeathInterstitialController.sharedInstance().onDisplay();
        }

        /// <summary>
        /// Dismissal is where the chain resumes after a shown interstitial; audio is reset before
        /// the flow continues.
        /// </summary>
        void OnDeathInterstitialDismissed(string placementId)
        {
            StopCoroutine(_deathInterstitialTimeoutRoutine);
            startButton.enabled = true;
            LoadingScreen.SetActive(false);
            ApplicationGraph.GetMusicPlayer().resetAudio();
            InternalPerformFlow();
        }

        IEnumerator HideLoadingScreenWithDelay(float delayInSeconds)
        {
            yield return new WaitForSeconds(delayInSeconds);
            LoadingScreen.SetActive(false);
        }

        /// <summary>
        /// Fallback used when the ad neither shows nor is dismissed within
        /// DeathInterstitialTimeout: it unlocks the UI and resumes the chain without the ad.
        /// </summary>
        IEnumerator CreateDeathInterstitialTimeoutRoutine()
        {
            yield return new WaitForSeconds(DeathInterstitialTimeout);
            startButton.enabled = true;
            LoadingScreen.SetActive(false);
            InternalPerformFlow();
        }

        /// <summary>
        /// Taking the snail offer closes both gift steps for this flow, so none of the three offers
        /// follows another.
        /// </summary>
        void UseSnailFlow()
        {
            _useAsticornPopupState = PopupDisplayState.DidDisplay;
            _giftAsticornPopupState = PopupDisplayState.WontDisplay;
            _giftSkipLevelPopupState = PopupDisplayState.WontDisplay;

            // The popup is chosen by snail count and social status: with snails owned it offers to
            // use one, with none while connected it offers to invite friends, otherwise it offers
            // a reward video.
            int snailCount = ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<SnailBonus>().CurrentAmount;
            if (snailCount > 0)
            {
                useSnailPopup.SetCount(snailCount.ToString());
                useSnailPopup.gameObject.SetActive(true);
                // Removing each handler before adding it keeps a single subscription even when the
                // popup was set up in an earlier flow; removing a handler that is absent has no
                // effect.
                useSnailPopup.onPositiveAnswer -= OnUseSnailPositiveAnswer;
                useSnailPopup.onNegativeAnswer -= OnUseSnailNegativeAnswer;
                useSnailPopup.onPositiveAnswer += OnUseSnailPositiveAnswer;
                useSnailPopup.onNegativeAnswer += OnUseSnailNegativeAnswer;
                ApplicationGraph.GetLtvEventSender().SendPopupDisplayEvent(PopupPlacementName.useSnailAfterFailPopup);
            }
            else if (UserManager.GetInstance().SocialModule.connectionStatus == UserSocialModule.ConnectionStatus.connected)
            {
                inviteFriendsForSnailPopup.SetCount(snailCount.ToString());
                inviteFriendsForSnailPopup.gameObject.SetActive(true);
                inviteFriendsForSnailPopup.onPositiveAnswer -= OnInviteFriendsForSnailPositiveAnswer;
                inviteFriendsForSnailPopup.onNegativeAnswer -= OnInviteFriendsForSnailNegativeAnswer;
                inviteFriendsForSnailPopup.onPositiveAnswer += OnInviteFriendsForSnailPositiveAnswer;
                inviteFriendsForSnailPopup.onNegativeAnswer += OnInviteFriendsForSnailNegativeAnswer;
                ApplicationGraph.GetLtvEventSender().SendPopupDisplayEvent(PopupPlacementName.inviteFriendsAfterFailPopup);
            }
            else
            {
                watchVideoForSnailPopup.SetCount(snailCount.ToString());
                watchVideoForSnailPopup.gameObject.SetActive(true);
                watchVideoForSnailPopup.onPositiveAnswer -= OnWatchVideoForSnailPositiveAnswer;
                watchVideoForSnailPopup.onNegativeAnswer -= OnWatchVideoForSnailNegativeAnswer;
                watchVideoForSnailPopup.onPositiveAnswer += OnWatchVideoForSnailPositiveAnswer;
                watchVideoForSnailPopup.onNegativeAnswer += OnWatchVideoForSnailNegativeAnswer;
                ApplicationGraph.GetLtvEventSender().SendPopupDisplayEvent(PopupPlacementName.winSnailRewardVideoAfterFailPopup);
            }
        }

        /// <summary>
        /// Accepting does not resume the chain; the onSnailUsed listener takes over.
        /// </summary>
        void OnUseSnailPositiveAnswer()
        {
            ApplicationGraph.GetLtvEventSender().SendPopupActionEvent(PopupPlacementName.useSnailAfterFailPopup);
            TriggerSnailUsed();
        }

        void OnUseSnailNegativeAnswer()
        {
            ApplicationGraph.GetLtvEventSender().SendPopupDismissEvent(PopupPlacementName.useSnailAfterFailPopup);
            InternalPerformFlow();
        }

        void OnInviteFriendsForSnailPositiveAnswer()
        {
            ApplicationGraph.GetLtvEventSender().SendPopupActionEvent(PopupPlacementName.inviteFriendsAfterFailPopup);
            // The chain resumes when the invite call reports back, whatever value that callback
            // receives.
            UserManager.GetInstance().SocialModule.InviteFriends(should =>
            {
                InternalPerformFlow();
            });
        }

        void OnInviteFriendsForSnailNegativeAnswer()
        {
            ApplicationGraph.GetLtvEventSender().SendPopupDismissEvent(PopupPlacementName.inviteFriendsAfterFailPopup);
            InternalPerformFlow();
        }

        void OnWatchVideoForSnailPositiveAnswer()
        {
            ApplicationGraph.GetLtvEventSender().SendPopupActionEvent(PopupPlacementName.winSnailRewardVideoAfterFailPopup);
            // The loading screen covers the wait until the video is shown, fails or completes.
            LoadingScreen.SetActive(true);
            ApplicationGraph.GetMediationManager().displayRewardVideoAd(FenroVioAds.AdsConstant.snailAfterMultipleFails, OnVideoForSnailWatched, OnVideoForSnailWatchedFailed, OnVideoForSnailDisplayed);
        }

        void OnWatchVideoForSnailNegativeAnswer()
        {
            ApplicationGraph.GetLtvEventSender().SendPopupDismissEvent(PopupPlacementName.winSnailRewardVideoAfterFailPopup);
            InternalPerformFlow();
        }

        /// <summary>
        /// A completed video grants one snail and shows a follow-up popup; the chain resumes only
        /// through that popup's negative answer.
        /// </summary>
        void OnVideoForSnailWatched(string placement)
        {
            useSnailPopupAfterVideo.SetCount("+1");
            useSnailPopupAfterVideo.gameObject.SetActive(true);
            ApplicationGraph.GetLtvEventSender().SendPopupDisplayEvent(PopupPlacementName.useSnailAfterVideoPopup);
            useSnailPopupAfterVideo.onPositiveAnswer -= OnUseSnailPopupAfterVideoPositive;
            useSnailPopupAfterVideo.onNegativeAnswer -= OnUseSnailPopupAfterVideoNegative;
            useSnailPopupAfterVideo.onPositiveAnswer += OnUseSnailPopupAfterVideoPositive;
            useSnailPopupAfterVideo.onNegativeAnswer += OnUseSnailPopupAfterVideoNegative;
            LoadingScreen.SetActive(false);
            SnailBonusRewarder.sharedInstance().rewardSnails(1);
        }

        /// <summary>
        /// A failed video skips the reward and resumes the chain.
        /// </summary>
        void OnVideoForSnailWatchedFailed(string placement)
        {
            LoadingScreen.SetActive(false);
            InternalPerformFlow();
        }

        /// <summary>
        /// Only hides the loading screen; the chain waits for the completion or failure callback.
        /// </summary>
        void OnVideoForSnailDisplayed(string placement)
        {
            LoadingScreen.SetActive(false);
        }

        void OnUseSnailPopupAfterVideoPositive()
        {
            ApplicationGraph.GetLtvEventSender().SendPopupActionEvent(PopupPlacementName.useSnailAfterVideoPopup);
            TriggerSnailUsed();
        }

        void OnUseSnailPopupAfterVideoNegative()
        {
            ApplicationGraph.GetLtvEventSender().SendPopupDismissEvent(PopupPlacementName.useSnailAfterVideoPopup);
            InternalPerformFlow();
        }

        void DisplayGiftAsticorn()
        {
            // The snail is granted when the popup is shown, before the player answers, and the
            // skip-level gift is closed for this flow.
            if (_giftAsticornDeathTracker.GetIsAnyDeathTargetReached())
            {
                _giftSkipLevelPopupState = PopupDisplayState.WontDisplay;
                _giftAsticornPopupState = PopupDisplayState.DidDisplay;

                SnailBonusRewarder.sharedInstance().rewardSnails(1);

                giftSnailPopup.gameObject.SetActive(true);
                giftSnailPopup.SetCount("+1");
                giftSnailPopup.onPositiveAnswer -= OnGiftSnailAccepted;
                giftSnailPopup.onNegativeAnswer -= OnGiftSnailRefused;
                giftSnailPopup.onPositiveAnswer += OnGiftSnailAccepted;
                giftSnailPopup.onNegativeAnswer += OnGiftSnailRefused;

                ApplicationGraph.GetLtvEventSender().SendPopupDisplayEvent(PopupPlacementName.giftSnailAfterFailPopup);
            }
            else
            {
                _giftAsticornPopupState = PopupDisplayState.WontDisplay;
                InternalPerformFlow();
            }

        }

        void OnGiftSnailAccepted()
        {
            ApplicationGraph.GetLtvEventSender().SendPopupActionEvent(PopupPlacementName.giftSnailAfterFailPopup);
            TriggerSnailUsed();
        }

        /// <summary>
        /// Refusing resumes the chain; the skip-level step then finds its state already set and is
        /// skipped.
        /// </summary>
        void OnGiftSnailRefused()
        {
            ApplicationGraph.GetLtvEventSender().SendPopupDismissEvent(PopupPlacementName.giftSnailAfterFailPopup);
            _giftSkipLevelPopupState = PopupDisplayState.WontDisplay;
            InternalPerformFlow();
        }

        void DisplayGiftSkipLevel()
        {
            // Runs only when the snail gift was not shown, since a shown gift leaves its state at
            // DidDisplay.
            if (_giftAsticornPopupState != PopupDisplayState.WontDisplay)
            {
                _giftSkipLevelPopupState = PopupDisplayState.WontDisplay;
                InternalPerformFlow();
                return;
            }

            if (!_giftSkipLevelDeathTracker.GetIsAnyDeathTargetReached())
            {
                _giftSkipLevelPopupState = PopupDisplayState.WontDisplay;
                InternalPerformFlow();
                return;
            }

            _giftSkipLevelPopupState = PopupDisplayState.DidDisplay;

            giftSkipLevelPopup.SetCount("+1");
            // The button shows the level number as index plus one, padded to two digits: index 4
            // gives "05" and index 11 gives "12".
            int displayLevel = GameModels.GetLevelIndexWithinUniverse(_currentLevel) + 1;
            giftSkipLevelPopup.SetPositiveAnswerText(StringExtensions.translate("skip_level_popup_top_button_text")+" " + (displayLevel >= 10 ? displayLevel.ToString() : "0" + displayLevel));

            giftSkipLevelPopup.gameObject.SetActive(true);
            // Both handlers remove themselves once the player answers.
            giftSkipLevelPopup.onPositiveAnswer += OnGiftSkipLevelPositiveAnswer;
            giftSkipLevelPopup.onNegativeAnswer += OnGiftSkipLevelNegativeAnswer;

            ApplicationGraph.GetLtvEventSender().SendPopupDisplayEvent(PopupPlacementName.giftSkipLevelAfterFailPopup);
        }

        void OnGiftSkipLevelPositiveAnswer()
        {
            ApplicationGraph.GetLtvEventSender().SendPopupActionEvent(PopupPlacementName.giftSkipLevelAfterFailPopup);

            giftSkipLevelPopup.onPositiveAnswer -= OnGiftSkipLevelPositiveAnswer;
            giftSkipLevelPopup.onNegativeAnswer -= OnGiftSkipLevelNegativeAnswer;

            // Adds one skip-level item, then hands off to the onGiftSkipLevelUsed listener instead
            // of resuming the chain.
            ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<SkipLevel>().AddToAmount(1);

            if (onGiftSkipLevelUsed != null)
            {
                onGiftSkipLevelUsed();
            }
        }

        void OnGiftSkipLevelNegativeAnswer()
        {
            ApplicationGraph.GetLtvEventSender().SendPopupDismissEvent(PopupPlacementName.giftSkipLevelAfterFailPopup);

            giftSkipLevelPopup.onPositiveAnswer -= OnGiftSkipLevelPositiveAnswer;
            giftSkipLevelPopup.onNegativeAnswer -= OnGiftSkipLevelNegativeAnswer;

            // One skip-level item is added here as well, and the chain then resumes, which ends
            // the flow because this is the last step.
            ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<SkipLevel>().AddToAmount(1);

            InternalPerformFlow();
        }
    }
}
