/*
 * Switches a UI Image between a highlighted and an unhighlighted sprite, each with its own color.
 */
using CUtils;
using UnityEngine;
using UnityEngine.UI;

public class StarImage : MonoBehaviour
{
	public Sprite highlightedSprite;
	public Color highlightedSpriteColor = ColorUtils.White;
	public Sprite unhighlightedSprite;
	public Color unhighlightedSpriteColor = ColorUtils.White;
	public Image image;

	public void setHighlighted(bool newValue)
	{
		// Color and sprite both follow the flag; the white defaults leave the sprite untinted.
		image.color = newValue ? highlightedSpriteColor : unhighlightedSpriteColor;
		image.sprite = newValue ? highlightedSprite : unhighlightedSprite;
	}
}
