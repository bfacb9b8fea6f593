/*
 * Shows the remaining skip-level count and hides the badge when none are left. The count stays
 * current through the consumable's AmountChangedEvent.
 */
using Consumables;
using UnityEngine;

public class SkipLevelButton : MonoBehaviour
{
    public GameObject NumberSkipIndicator;
    public TranslatedUIText NumberSkipLabelText;

    private void OnEnable()
    {
        var consumable = ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<SkipLevel>();
        // Remove-then-add keeps one handler across repeated enables; OnDestroy removes it.
        consumable.AmountChangedEvent -= OnAmountOfSkipLevelChanged;
        consumable.AmountChangedEvent += OnAmountOfSkipLevelChanged;
        
        UpdateNumberSkipIndicator(ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<SkipLevel>().CurrentAmount);
    }

    private void OnDestroy()
    {
        var consumable= ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<SkipLevel>();
        consumable.AmountChangedEvent -= OnAmountOfSkipLevelChanged;
    }

    private void UpdateNumberSkipIndicator(int amount)
    {
        // Zero or negative counts hide the badge. Its text keeps the old number until a positive
        // count arrives.
        if (amount <= 0)
        {
            NumberSkipIndicator.SetActive(false);
        }
        else
        {
            NumberSkipIndicator.SetActive(true);
            NumberSkipLabelText.text = amount.ToString();
        }
    }

    private void OnAmountOfSkipLevelChanged(Consumable consumable, int oldValue, int newValue)
    {
        UpdateNumberSkipIndicator(newValue);
    }
}
