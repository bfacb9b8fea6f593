/*
 * Runs a chain of popups when the universe selection scene starts, with one popup shown at a time.
 * Start picks the first case that applies: the first-run congratulations popup, the daily snail
 * bonus, snails earned because friends joined, or else the push registration prompt. Each close
 * handler unsubscribes itself and opens the next step. The congratulations path ends with the
 * after-congratulations prompt, and the other paths end with the regular prompt. Friend rewards
 * are read from UserGiftModule storage, which is emptied once the reward popup is shown.
 */
using Consumables;
using End;
using UnityEngine;
using UserGift;

namespace UniversesSelectionScene
{
    public class UniversesSelectionScenePopupFlowController : MonoBehaviour
    {

        public GameObject CongratulationsPopup;

        public NotifactionAskRegistrationPopupScript AfterCongratulationsAskPushRegistrationPopup;
        public NotifactionAskRegistrationPopupScript AskPushRegistrationPopup;

        public SnailBonusCollector SnailBonusCollector;

        public PopupGenericReward NewFriendsConnectedPopup;

        /// <summary>
        /// Awake runs before Start, so the friends popup stays hidden unless
        /// ShowNewFriendsInvitedRewardPopup activates it.
        /// </summary>
        private void Awake()
        {
            NewFriendsConnectedPopup.gameObject.SetActive(false);
        }

        private void Start()
        {
            // A first-run user only gets the congratulations popup. The seen flag is written when
            // the popup closes, not here, so quitting before closing it brings it back on the next
            // launch.
            if(!User.UserManager.GetInstance().HasSeenReadyForAdventureScreen())
            {
                var congratulationCtrl = CongratulationsPopup.GetComponent<CongratulationsPopupHandler>();

                congratulationCtrl.Content.SetActive(true);
                congratulationCtrl.OnPopupCloseButtonEvent += OnCloseCongratulationsPopup;
            }
            else if(SnailBonusCollector.ShouldCollectSnailBonus())
            {
                SnailBonusCollector.CollectSnailBonus();
                
                var popUpWinSnailBonus = SnailBonusCollector.PopUpWinSnailBonus;
                popUpWinSnailBonus.SetDisplayMode(PopUpWinSnailBonus.DisplayMode.DailySnailCollect);
                popUpWinSnailBonus.Show();
                // The handler removes itself when it runs, so the popup's event keeps no reference
                // to this controller afterwards.
                popUpWinSnailBonus.onCloseEvent += OnSnailBonusPopupClosed;
            }
            else if(UserGiftModule.GetInstance().storage.NumSnailsToReward() > 0)
            {
                ShowNewFriendsInvitedRewardPopup();
            }
            else
            {
                ShowAskPushRegistrationPopup();
            }
        }

        private void ShowNewFriendsInvitedRewardPopup()
        {
            var userGiftModule = UserGiftModule.GetInstance();
            // The count is read once and reused for the reward, the count text and the
            // description, so all three agree even though storage is cleared at the end.
            var numSnailsToReward = userGiftModule.storage.NumSnailsToReward();

            SnailBonusRewarder.sharedInstance().rewardSnails(numSnailsToReward);
            ApplicationGraph.GetLtvEventSender().SendPopupDisplayEvent(Ltv.PopupPlacementName.giftSnailForFriendsJoiningGame);
            
            NewFriendsConnectedPopup.onPositiveAnswer += OnFriendsConnectionSnailRewardPopupClosed;
            NewFriendsConnectedPopup.gameObject.SetActive(true);

            // Shown as a signed count; for example, 3 becomes "+3".
            NewFriendsConnectedPopup.SetCount(
                "+" + numSnailsToReward.ToString()
            );

            // This must be built before Consume: NewFriendsNames returns the stored list itself,
            // and Consume clears that same list, so reading it afterwards would give no names.
            NewFriendsConnectedPopup.SetDescription(
                GenerateDescriptionTextFromFriendsList(
                    userGiftModule.storage.NewFriendsNames(), 
                    numSnailsToReward
                )
            );

            // Resets names and count and rewrites the file, so the reward is granted once. After
            // this NumSnailsToReward returns 0, and the next Start takes another branch.
            userGiftModule.storage.Consume();
        }

        /// <summary>
        /// Used only after the congratulations popup. Unlike ShowAskPushRegistrationPopup, it skips
        /// CanAskRegistration and leaves the ask counter untouched, recording only the launch
        /// number.
        /// </summary>
        private void ShowAfterCongratulationsAskPushRegistrationPopup()
        {
            if (!EndSdk.ShouldRegisterToNotification())
            {
                return;
            }

            if (AfterCongratulationsAskPushRegistrationPopup != null)
            {
                NotificationRegistrationStorage.SetLastAskRegistrationSessionCount(LaunchPersistence.GetInstance().getNumberOfApplicationLaunch());
                AfterCongratulationsAskPushRegistrationPopup.gameObject.SetActive(true);
                AfterCongratulationsAskPushRegistrationPopup.ShowPopup();
            }
        }

        private void ShowAskPushRegistrationPopup()
        {
            if (!EndSdk.ShouldRegisterToNotification())
            {
                return;
            }
            
            // A second gate kept in NotificationRegistrationStorage. Both gates must pass and the
            // popup field must be set before anything is recorded.
            if (!NotificationRegistrationStorage.CanAskRegistration())
            {
                return;
            }
            
            if (AskPushRegistrationPopup != null)
            {
                // The counter and the launch number change only when the popup really shows; a
                // null popup field leaves storage untouched.
                NotificationRegistrationStorage.IncrementAsking();
                NotificationRegistrationStorage.SetLastAskRegistrationSessionCount(LaunchPersistence.GetInstance().getNumberOfApplicationLaunch());
                AskPushRegistrationPopup.gameObject.SetActive(true);
                AskPushRegistrationPopup.ShowPopup();
            }
        }

        /// <summary>
        /// Builds "&lt;first name&gt; &lt;and-more text&gt; &lt;joined text&gt;". With names [X, Y]
        /// and 3 snails the result is X, then the and_more format filled with 2, then the plural
        /// format filled with 3. With 1 snail the and_more part is dropped and the singular format
        /// is used. The extra count is the snail total minus one, not the number of names, and an
        /// empty name list gives an empty string whatever the count.
        /// </summary>
        private string GenerateDescriptionTextFromFriendsList(System.Collections.Generic.List<string> friendNames, int numSnailsToReward)
        {
            string descriptionText = string.Empty;

            if (friendNames.Count <= 0)
            {
                return descriptionText;
            }

            descriptionText += friendNames[0];

            if (numSnailsToReward > 1)
            {
                descriptionText += " ";
                descriptionText += string.Format(
                    StringExtensions.translate("friendlist_description_and_more"),
                    (numSnailsToReward - 1)
                );
            }
            
            // Separates the name part from the joined-game text, in both the singular and the
            // plural case.
            descriptionText += " ";
            
            if (numSnailsToReward > 1)
            {
                descriptionText += string.Format(
                    StringExtensions.translate("friendlist_description_join_game_plural"),
                    numSnailsToReward
                );
            }
            else
            {
                descriptionText += string.Format(
                    StringExtensions.translate("friendlist_description_join_game_singular"),
                    numSnailsToReward
                );
            }

            return descriptionText;
        }

        private void OnCloseCongratulationsPopup()
        {
            var congratulationCtrl = CongratulationsPopup.GetComponent<CongratulationsPopupHandler>();
            // Unsubscribes first, so a repeated close event cannot mark the flag and open the
            // follow-up prompt a second time.
            congratulationCtrl.OnPopupCloseButtonEvent -= OnCloseCongratulationsPopup;

            // Persists the flag, so the next Start skips the congratulations branch.
            User.UserManager.GetInstance().MarkReadyForAdventureScreenAsSeen();
            congratulationCtrl.Content.SetActive(false);
            
            ShowAfterCongratulationsAskPushRegistrationPopup();
        }

        private void OnSnailBonusPopupClosed()
        {
            SnailBonusCollector.PopUpWinSnailBonus.onCloseEvent -= OnSnailBonusPopupClosed;

            if(UserGiftModule.GetInstance().storage.NumSnailsToReward() > 0)
            {
                ShowNewFriendsInvitedRewardPopup();
            }
            else
            {
                ShowAskPushRegistrationPopup();
            }
        }

        private void OnFriendsConnectionSnailRewardPopupClosed()
        {
            // Pairs with the display event sent in ShowNewFriendsInvitedRewardPopup.
            ApplicationGraph.GetLtvEventSender().SendPopupActionEvent(Ltv.PopupPlacementName.giftSnailForFriendsJoiningGame);
            
            NewFriendsConnectedPopup.onPositiveAnswer -= OnFriendsConnectionSnailRewardPopupClosed;
            // Ends the chain with the regular prompt, which still applies its own gates.
            ShowAskPushRegistrationPopup();
        }
    }
}
