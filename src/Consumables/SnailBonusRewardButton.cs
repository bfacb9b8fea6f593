/*
 * Holds the button's translated multiplier text; its Awake and OnDestroy hooks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Consumables
{
public class SnailBonusRewardButton : MonoBehaviour
{
    public TranslatedUIText buttonBonusMultiplicatorText;

    private void Awake()
    {
    }

    private void OnDestroy()
    {
    }
}
}
