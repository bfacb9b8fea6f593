/*
 * Shows a tinted indicator sprite and runs its animator only while the watched renderer is visible
 * to a camera.
 */
using UnityEngine;

public class IndicatorScript : MonoBehaviour {

	public SpriteRenderer IndicatorSprite;
	public SpriteRenderer[] sprites; 
	public Animator animator;
	public SpriteRenderer spriteRenderer;

	// Update is called once per frame
	void Update () {
		// Changes the animator only when visibility changes, so it is not set again every frame.
		bool isVisible = spriteRenderer.isVisible;
		if (isVisible && !animator.enabled)
		{
			animator.enabled =  true;
		}
		else if (!isVisible && animator.enabled)
		{
			animator.enabled =  false;
		}
	}

	public void SetSpriteAndColor(Sprite sprite, Color tintColor){
		IndicatorSprite.sprite = sprite;
		IndicatorSprite.color = tintColor;
	}

	public void SetSubSpritesColor(Color tintColor){
		foreach(SpriteRenderer childSprite in sprites){
			childSprite.color = tintColor;
		}
	}
}
