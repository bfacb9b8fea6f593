/*
 * Shows a fading preview image when a skin is unlocked, when a skin becomes available to evolve,
 * or when a collectible is caught. Start subscribes to the user manager's and the collectible
 * controller's events, and OnDestroy removes the same handlers. Each handler sets the sprite on
 * SkinPreview and then fires the animator's FadeTrigger.
 */
using FendaVex.Hoverboard;
using Skins;
using UnityEngine;
using UnityEngine.UI;
using User;

namespace GameScene
{
    [RequireComponent(typeof(Animator))]
    public class NewSkinUnlockedPreview : MonoBehaviour
    {
        public Image SkinPreview;
        private Animator _animator;
        public Sprite OverboardPreview;
        public Sprite PlatformUniverse2Preview;

        private void Start()
        {
            // Cached before subscribing below, so no handler can reach a null _animator.
            _animator = GetComponent<Animator>();
            UserManager.GetInstance().SkinUnlockedEvent += OnSkinUnlockedEvent;
            ApplicationGraph.GetInGameCollectibleController().HasCatchedCollectible += HasCatchedCollectible;
        }

        private void OnSkinUnlockedEvent(string skinUnlockedId)
        {
            Skin skin = ApplicationGraph.GetSkinSelector().GetSkinById(skinUnlockedId);
            SkinPreview.sprite = skin.Preview;
            _animator.SetTrigger("FadeTrigger");
        }

        public void OnSkinAvailableToEvolve(string skinAvailableToEvolveId)
        {
            // Evolvable skins reuse the unlocked display: the same sprite lookup and the same
            // FadeTrigger.
            OnSkinUnlockedEvent(skinAvailableToEvolveId);
        }

        /**
         * Hide the preview the fastest we can
         */
        public void HidePreview()
        {
            // Rebind returns the animator to its default state and drops any fade that is running.
            _animator.Rebind();
        }

        private void HasCatchedCollectible(string id)
        {
            // id must not be null. Any id other than the hoverboard collectible shows the
            // universe-2 platform preview.
            if (id.Equals(FendaVex.Hoverboard.InGameOverboardController.Hoverboard_collectible_id))
            {
                SkinPreview.sprite = OverboardPreview;
            }
            else
            {
                SkinPreview.sprite = PlatformUniverse2Preview;
            }

            _animator.SetTrigger("FadeTrigger");
        }

        private void OnDestroy()
        {
            UserManager.GetInstance().SkinUnlockedEvent -= OnSkinUnlockedEvent;
            ApplicationGraph.GetInGameCollectibleController().HasCatchedCollectible -= HasCatchedCollectible;
        }
    }
}
