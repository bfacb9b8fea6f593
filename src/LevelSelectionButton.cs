/*
 * Drives one level button: locked or available look from the world skin, star highlights, the
 * current-level indicator, and forwarding clicks with the world id and level index to
 * ButtonController.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionButton : MonoBehaviour
{
	[Header("UI")]
	public Image backgroundImage;
	public TranslatedUIText availableIndex;
	public Image padlockImage;
	public TranslatedUIText lockIndex;
	public Button button;
	public Image scoreMaxBorderImage;
	public CurrentLevelIndicator currentLevelIndicator;
	public Image completedImage;

	[Header("Stars"), Space(10)]
	public StarImage firstStarImage;
	public StarImage secStarImage;
	public StarImage thirdStarImage;

	[Header("Completed"), Space(10)]
	public Sprite UncompletedCrown;
	public Sprite CompletedCrown;

	[Header("Click"), Space(10)]
	public ButtonController buttonController;
	public string worldId;
	public int levelIndex;
	/// <summary>
	/// Checked both when the listener is added in Start and on each click, so clearing it after
	/// Start still stops navigation.
	/// </summary>
	public bool shouldHandleClick = true;

	void Start()
	{
		if (shouldHandleClick)
		{
			button.onClick.AddListener(onClick);
		}
	}

	void onClick()
	{
		if (shouldHandleClick)
		{
			buttonController.GoToLevelButton(worldId, levelIndex);
		}
	}

	public void updateEnableWithSkin(bool enabled, float levelScore, CurrentLevelIndicator.DisplayMode displayMode, WorldSkinManager skinManager, string friendId = null)

	{
		this.button.enabled = enabled;
		
		
		// Sprite and tint come from the skin's available or locked variant; both index colours are
		// always set and only their visibility switches below.
		this.backgroundImage.sprite = enabled ? skinManager.availableBackgroundSprite : skinManager.lockedBackgroundSprite; 
		this.backgroundImage.color = enabled ? skinManager.availableBackgroundTintColor : skinManager.lockedBackgroundTintColor;

		this.availableIndex.color = skinManager.availableIndexColor;

		this.padlockImage.sprite = skinManager.padlockSprite;

		this.lockIndex.color = skinManager.lockedIndexColor;

		this.availableIndex.gameObject.SetActive(enabled);
		this.lockIndex.gameObject.SetActive(!enabled);
		this.padlockImage.gameObject.SetActive(!enabled);
		// The max-score border shows only for enabled levels whose score equals exactly 100.
		this.scoreMaxBorderImage.gameObject.SetActive(enabled ? levelScore.Equals(100.0f) : false);
		
		currentLevelIndicator.SetDisplayMode(displayMode, friendId);

		// Locked levels hide all stars; enabled levels leave the stars' active state unchanged, so
		// HideStars or earlier calls still apply.
		if (!enabled)
		{
			firstStarImage.gameObject.SetActive(false);
			secStarImage.gameObject.SetActive(false);
			thirdStarImage.gameObject.SetActive(false);
		}
	}

	public void updateWithNbStars(int nbStars)
	{
		// Highlights stars as a count: 2 lights the first and second, 0 or less lights none, 3 or
		// more lights all three.
		firstStarImage.setHighlighted(nbStars > 0);
		secStarImage.setHighlighted(nbStars > 1);
		thirdStarImage.setHighlighted(nbStars > 2);
	}

	public void HideStars()
	{
		firstStarImage.gameObject.SetActive(false);
		secStarImage.gameObject.SetActive(false);
		thirdStarImage.gameObject.SetActive(false);
	}
}
