/*
 * Shows the snail-bonus popup in one of three modes and reports how it was closed. SetDisplayMode
 * fills in the title, count and description, and shows the double-reward button only for a single
 * rewarded snail. Hide resets the shared rewarder to single mode, hides the popup and raises
 * onCloseEvent. The double-reward button also switches the rewarder to double mode and raises its
 * own event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Consumables
{
public class PopUpWinSnailBonus : MonoBehaviour
{
    public enum DisplayMode
    {
        DailySnailCollect,
        RewardedSingleSnail,
        RewardedDoubleSnail
    }

    public delegate void OnClose();

    public delegate void DoubleSnailRewardButtonClicked();

    public event OnClose onCloseEvent;

    public event DoubleSnailRewardButtonClicked doubleSnailRewardButtonClickedEvent;

    public TranslatedUIText CountText;
    public TranslatedUIText TitleText;
    public TranslatedUIText DescriptionText;
    public Button DoubleBonusButton;

    public void SetDisplayMode(DisplayMode mode)
    {
        switch (mode)
        {
            case DisplayMode.DailySnailCollect:
                // On the user's birthday, the daily collection shows
                // NumberOfSnailBonusWonOnBirthday (4) instead of 1, formatted into the
                // description. On other days the description stays visible, but its text is not
                // rewritten here.
                if (User.UserManager.GetInstance().IsUserBirthday())
                {
                    TitleText.text = "birthday_title".translate();
                    DescriptionText.text = string.Format("snail_reward_description".translate(), SnailBonusCollector.NumberOfSnailBonusWonOnBirthday);
                    CountText.text = "+" + SnailBonusCollector.NumberOfSnailBonusWonOnBirthday;
                }
                else
                {
                    TitleText.text = "won_1_snail".translate();
                    CountText.text = "+1";
                }

                DescriptionText.gameObject.SetActive(true);
                DoubleBonusButton.gameObject.SetActive(false);
                break;

            // Only this mode offers the button to double the reward.
            case DisplayMode.RewardedSingleSnail:
                TitleText.text = "won_1_snail".translate();
                DescriptionText.gameObject.SetActive(false);
                DoubleBonusButton.gameObject.SetActive(true);
                CountText.text = "+1";
                break;

            case DisplayMode.RewardedDoubleSnail:
                TitleText.text = "won_2_snail".translate();
                DescriptionText.gameObject.SetActive(false);
                DoubleBonusButton.gameObject.SetActive(false);
                CountText.text = "+2";
                break;

            default:
                // Reached only for values outside the three enum members, such as a cast integer.
                throw new ArgumentException("Mode not supported. Found: " + mode);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        SnailBonusRewarder.sharedInstance().setRewardMode(SnailBonusRewardMode.RewardSingle);
        gameObject.SetActive(false);
        if (onCloseEvent != null)
        {
            onCloseEvent();
        }
    }

    public void OnContinueButtonClicked()
    {
        Hide();
    }

    public void OnDoubleBonusVideoRewardButtonClicked()
    {
        // Hide runs first because it sets the reward mode to single, and setting double afterwards
        // keeps double in place. Listeners of onCloseEvent therefore see single mode, while
        // listeners of the double-reward event see double.
        Hide();

        SnailBonusRewarder.sharedInstance().setRewardMode(SnailBonusRewardMode.RewardDouble);
        if (doubleSnailRewardButtonClickedEvent != null)
        {
            doubleSnailRewardButtonClickedEvent();
        }
    }
}
}
