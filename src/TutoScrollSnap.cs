/*
 * Shows the tutorial pages as still images. Awake removes the three video players and puts a
 * sprite on each page background. Start subscribes to page changes of the horizontal scroll snap,
 * and CloseTuto hides the tutorial.
 */
using CUtils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Video;

public class TutoScrollSnap : MonoBehaviour
{
	public HorizontalScrollSnap MyHorizontalScrollSnap;

	public VideoPlayer FirstVideoPlayer;
	public VideoPlayer SecondVideoPlayer;
	public VideoPlayer ThirdVideoPlayer;
	public Image FirstBackgroundImage;
	public Image SecondBackgroundImage;
	public Image ThirdBackgroundImage;
	public Sprite FirstSprite;
	public Sprite SecondSprite;
	public Sprite ThirdSprite;

	void Awake()
	{
		// Destroy all videos and show the background sprites instead
		Destroy(FirstVideoPlayer.gameObject);
		// Destroy takes effect at the end of the frame, so the players still exist for the rest of
		// this frame.
		Destroy(SecondVideoPlayer.gameObject);
		Destroy(ThirdVideoPlayer.gameObject);


		FirstBackgroundImage.sprite = FirstSprite;
		// An Image's color multiplies its sprite, so white shows the sprite in its own colors.
		FirstBackgroundImage.color = ColorUtils.White;
		SecondBackgroundImage.sprite = SecondSprite;
		SecondBackgroundImage.color = ColorUtils.White;
		ThirdBackgroundImage.sprite = ThirdSprite;
		ThirdBackgroundImage.color = ColorUtils.White;
	}

	void Start()
	{
		MyHorizontalScrollSnap.OnSelectionPageChangedEvent.AddListener(OnPageChanged);
	}

	void OnPageChanged(int pageIndex)
	{
	}

	public void CloseTuto()
	{
		// Only deactivates, so the object and its listener remain for a later activation.
		gameObject.SetActive(false);
	}
}
