/*
 * Shows the player's snail bonus count and sets an animator flag while any bonuses are left. The
 * display refreshes on enable and whenever the rewarder reports a snail reward.
 */
using Consumables;
using UnityEngine;
using UnityEngine.UI;

namespace GameScene
{
    public class StartWithSnailModeButton : MonoBehaviour
    {
        public TranslatedUIText LabelText;
        public Button Button;
        public Animator AvailableSnailBonusAnimator;

        private SnailBonus _snailBonus;
        

        private void OnEnable()
        {
            // Fetched once and cached, so later enables reuse the same consumable.
            if (_snailBonus == null)
            {
                _snailBonus = ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<SnailBonus>();
            }

            SyncButtonWithSnailBonusAmount(_snailBonus.CurrentAmount);
            // Removing before adding keeps a single subscription however often the object is
            // re-enabled. OnDestroy removes it at the end.
            SnailBonusRewarder.sharedInstance().onSnailRewardedEvent -= OnSnailReward;
            SnailBonusRewarder.sharedInstance().onSnailRewardedEvent += OnSnailReward;
        }


        private void OnDestroy()
        {
            SnailBonusRewarder.sharedInstance().onSnailRewardedEvent -= OnSnailReward;
        }

        private void SyncButtonWithSnailBonusAmount(int amount)
        {
            LabelText.text = amount.ToString();

            // Zero or a negative amount turns the animator flag off; 1 or more turns it on.
            bool snailModeAvailable = amount > 0;
            AvailableSnailBonusAnimator.SetBool("wiglle", snailModeAvailable);
        }

        private void OnSnailReward()
        {
            SyncButtonWithSnailBonusAmount(ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<SnailBonus>().CurrentAmount);
        }
    }
}
