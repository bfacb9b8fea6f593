/// <summary>
/// A yes/no reward popup: PopUpWinSkipLevel's count, answers and delayed interactions, with a
/// description.
/// </summary>
public class PopupGenericReward : PopUpWinSkipLevel
{
	/// <summary>
	/// Seconds during which a popup that delays its interactions ignores clicks.
	/// </summary>
	public const float InteractionEnablingDelay = 1f;

	public TranslatedUIText Description;

	public void SetDescription(string description)
	{
		Description.text = description;
	}
}
