/*
 * Shows a round picture of the main user or a friend on a level button, with one background/mask
 * image pair for each display mode and the picture fed into a per-instance copy of a circle-mask
 * material. SetDisplayMode hides every image and drops pending picture subscriptions, stores the
 * mode and friend id, then shows the cached picture or the placeholder. If no picture is cached
 * yet, it subscribes to the user or friend picture event. The handlers check the stored mode, and
 * for friends the id, before swapping in the loaded picture and unsubscribing. OnDestroy
 * unsubscribes so the managers stop calling back into a destroyed component.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;

public class CurrentLevelIndicator : MonoBehaviour
{
	public enum DisplayMode
	{
		Disabled,
		MainUserOnly,
		MainUserPlusFriend,
		SingleFriend,
		MultipleFriend
	};

	public Image UserImage;
	public Image SingleFriendBackgroundImage;
	public Image SingleFriendMaskImage;
	public Image MainUserBackgroundImage;
	public Image MainUserMaskImage;
	public Image MultipleFriendsBackgroundImage;
	public Image MultipleFriendsMaskImage;

	public Image MainUserAndFriendBackgroundImage;
	public Image MainUserAndFriendMaskImage;

	public Material MaskCircleMaterialPrefab;

	private Material _material;
	public Sprite PlaceholderUserSprite;

    /// <summary>
    /// Looked up once for the type so each SetTexture call passes an integer ID instead of a
    /// property name.
    /// </summary>
    static readonly int MaterialTexture = Shader.PropertyToID("_Texture");

    void OnDestroy()
	{
		StopObserving();
    }

	public void SetDisplayMode(DisplayMode displayMode,  string friendId = null)
	{
		// Resetting first means only the pair enabled by the chosen case is visible, and a
		// subscription left by an earlier mode cannot later overwrite the new picture.
		Disable();
		StopObserving();

		this.displayMode = displayMode;
		this.friendId = friendId;

		switch (displayMode)
		{
			// Returning here skips the final lines, so the component and UserImage stay off as
			// Disable left them.
			case DisplayMode.Disabled: return;

			case DisplayMode.MainUserOnly:
			{
				Sprite userSprite = User.UserManager.GetInstance().SocialModule.userSprite;

				if (userSprite == null)
				{
					// Subscribes only when no picture exists yet; SetSprite(null) below shows the
					// placeholder until OnUserSpriteRetrieved replaces it.
					User.UserManager.GetInstance().SocialModule.facebookDidRetrieveUserPictureDelegate += OnUserSpriteRetrieved;
				}

				SetSprite(userSprite);

				MainUserBackgroundImage.enabled = true;
				MainUserMaskImage.enabled = true;
				
				break;
			}
			case DisplayMode.MainUserPlusFriend:
			{
				Sprite userSprite = User.UserManager.GetInstance().SocialModule.userSprite;

				if (userSprite == null)
				{
					User.UserManager.GetInstance().SocialModule.facebookDidRetrieveUserPictureDelegate += OnUserSpriteRetrieved;
				}

				SetSprite(userSprite);

				MainUserAndFriendBackgroundImage.enabled = true;
				MainUserAndFriendMaskImage.enabled = true;
				
				break;
			}
			case DisplayMode.SingleFriend:
			{
				Sprite sprite = Facebook.FacebookManager.sharedInstance().cachedFriendPictureWithId(friendId);

				if (sprite == null)
				{
					Facebook.FacebookManager.sharedInstance().onFacebookFriendPictureLoadedEvent += OnFriendSpriteRetrieved;
				}

				SetSprite(sprite);

				SingleFriendBackgroundImage.enabled = true;
				SingleFriendMaskImage.enabled = true;

				break;
			}
			case DisplayMode.MultipleFriend:
			{
				Sprite sprite = Facebook.FacebookManager.sharedInstance().cachedFriendPictureWithId(friendId);

				if (sprite == null)
				{
					Facebook.FacebookManager.sharedInstance().onFacebookFriendPictureLoadedEvent += OnFriendSpriteRetrieved;
				}

				SetSprite(sprite);

				MultipleFriendsBackgroundImage.enabled = true;
				MultipleFriendsMaskImage.enabled = true;

				break;
			}
		}

		enabled = true;
		UserImage.enabled = true;
	}

	private void SetSprite(Sprite sprite)
	{
        // A new material instance per call keeps each indicator's texture separate; the shared
        // prefab is never modified. The previous instance is destroyed.
        Destroy(_material);
        Material material = Instantiate(MaskCircleMaterialPrefab);

		if (sprite == null)
		{
			// A null sprite, from a missing user picture or an uncached friend, falls back to the
			// placeholder texture.
			material.SetTexture(MaterialTexture, PlaceholderUserSprite.texture);
		}
		else
		{
			material.SetTexture(MaterialTexture, sprite.texture);
		}

		UserImage.material = _material = material;
	}

	private void Disable()
	{
		// Turning the component and every image off gives SetDisplayMode a blank state to enable
		// from.
		enabled = false;
		UserImage.enabled = false;
		SingleFriendBackgroundImage.enabled = false;
		SingleFriendMaskImage.enabled = false;
		MainUserBackgroundImage.enabled = false;
		MainUserMaskImage.enabled = false;
		MultipleFriendsBackgroundImage.enabled = false;
		MultipleFriendsMaskImage.enabled = false;
		MainUserAndFriendBackgroundImage.enabled = false;
		MainUserAndFriendMaskImage.enabled = false;
	}

	private void StopObserving()
	{
		User.UserManager.GetInstance().SocialModule.facebookDidRetrieveUserPictureDelegate -= OnUserSpriteRetrieved;
		Facebook.FacebookManager.sharedInstance().onFacebookFriendPictureLoadedEvent -= OnFriendSpriteRetrieved;
	}

	//--------------------
	// PRIVATE
	//--------------------

	private DisplayMode displayMode;
    private string friendId;

    private void OnUserSpriteRetrieved(Sprite sprite)
	{
		switch (displayMode)
		{
			case DisplayMode.MainUserOnly:
			case DisplayMode.MainUserPlusFriend:
			{
				SetSprite(sprite);
				StopObserving();
				
				break;
			}
			default: break;
		}
	}

	private void OnFriendSpriteRetrieved(Facebook.FacebookFriend friend)
	{
		switch (displayMode)
		{
			case DisplayMode.SingleFriend:
			case DisplayMode.MultipleFriend:
			{
				// The event fires for any friend's picture; only the one matching the stored id is
				// applied, and others leave the subscription in place for the right one.
				if (friend.id == friendId)
				{
					SetSprite(friend.pictureSprite);
					StopObserving();
				}
				break;
			}
			default: break;
		}
	}
}
