/// <summary>
/// Callback type carrying a consumable and its amount before and after a change.
/// </summary>
public delegate void OnConsumableAmountChanged(Consumable consumable, int oldAmount, int newAmount);
