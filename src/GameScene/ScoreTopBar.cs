/*
 * Displays the current and record scores and fills three star images from a 0–100 point scale, one
 * third per star. SetPointsEarned keeps the previous value so that it plays each star's
 * FilledTrigger animation only when that star becomes full. On a big jump it plays several at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameScene
{
    public class ScoreTopBar : MonoBehaviour
    {
        public TranslatedUIText TextCurrentPointsEarned;
        public TranslatedUIText TextRecordPointsEarned;
        public TranslatedUIText TextLevelProgressText;

        public Image ImageStar1, ImageStar2, ImageStar3;

        /// <summary>
        /// Alpha given to stars that are not yet full; full stars use 1.
        /// </summary>
        private const float UnfilledAlpha = 0.5f;

        /// <summary>
        /// Points from the previous SetPointsEarned call, starting at 0. Compared against the
        /// thresholds to detect newly filled stars.
        /// </summary>
        private float _lastPointsEarned;
        private static readonly int AnimationHashFilledTrigger = Animator.StringToHash("FilledTrigger");

        public void SetCurrentLevel(int indexOfCurrentLevelWithinUniverse)
        {
            var levelNumber = indexOfCurrentLevelWithinUniverse + 1;
            // Pads to two digits: index 4 gives level 5 and shows "05", while index 9 shows "10".
            TextLevelProgressText.text = levelNumber >= 10 ? levelNumber.ToString() : "0" + levelNumber;
        }

        public void SetPointsEarned(float pointsEarned)
        {
            // The cast truncates toward zero, so 66.9 shows as "66".
            TextCurrentPointsEarned.text = ((int)pointsEarned).ToString();

            // Thresholds sit at 100/3 ≈ 33.33 and 200/3 ≈ 66.67. For example, 20 points fills star
            // 1 to 20 / 33.33 = 0.6 and leaves all three stars at half alpha. A drop in points
            // lowers the fills without any animation.
            if (pointsEarned < 100.0f / 3.0f)
            {
                float starFill = pointsEarned / (100.0f / 3.0f);
                ImageStar1.fillAmount = starFill;
                ImageStar2.fillAmount = 0.0f;
                ImageStar3.fillAmount = 0.0f;

                SetColorUnfilled(ImageStar1);
                SetColorUnfilled(ImageStar2);
                SetColorUnfilled(ImageStar3);
            }
            else if (pointsEarned < 200.0f / 3.0f)
            {
                // Example: 50 points gives (50 − 33.33) / 33.33 = 0.5 on star 2.
                float starFill = (pointsEarned - (100.0f / 3.0f)) / (100.0f / 3.0f);
                ImageStar1.fillAmount = 1;
                ImageStar2.fillAmount = starFill;
                ImageStar3.fillAmount = 0.0f;

                SetColorFilled(ImageStar1);
                SetColorUnfilled(ImageStar2);
                SetColorUnfilled(ImageStar3);

                // Animates star 1 only on the call where it first becomes full, not on every later
                // update in this range.
                if (_lastPointsEarned < 100.0f / 3.0f)
                {
                    PlayFilledAnimation(ImageStar1.gameObject);
                }
            }
            else if (pointsEarned < 100.0f)
            {
                float starFill = (pointsEarned - (200.0f / 3.0f)) / (100.0f / 3.0f);

                ImageStar1.fillAmount = 1;
                ImageStar2.fillAmount = 1;
                ImageStar3.fillAmount = starFill;

                SetColorFilled(ImageStar1);
                SetColorFilled(ImageStar2);
                SetColorUnfilled(ImageStar3);

                // A jump from below 33.33 straight into this range fills two stars in one call, so
                // both animations play.
                if (_lastPointsEarned < 200.0f / 3.0f)
                {
                    if (_lastPointsEarned < 100.0f / 3.0f)
                    {
                        PlayFilledAnimation(ImageStar1.gameObject);
                    }
                    PlayFilledAnimation(ImageStar2.gameObject);
                }
            }
            else
            {
                // 100 points or more, for example 120, fills all three stars; fill is not scaled
                // past 1.
                ImageStar1.fillAmount = 1;
                ImageStar2.fillAmount = 1;
                ImageStar3.fillAmount = 1;

                SetColorFilled(ImageStar1);
                SetColorFilled(ImageStar2);
                SetColorFilled(ImageStar3);

                // Example: going from 10 to 120 points in one call plays all three animations,
                // while going from 80 to 120 plays only star 3's.
                if (_lastPointsEarned < 100)
                {
                    if (_lastPointsEarned < 100.0f / 3.0f)
                    {
                        PlayFilledAnimation(ImageStar1.gameObject);
                    }
                    if (_lastPointsEarned < 200.0f / 3.0f)
                    {
                        PlayFilledAnimation(ImageStar2.gameObject);
                    }
                    PlayFilledAnimation(ImageStar3.gameObject);
                }
            }

            // Stored only after the comparisons above, which need the previous value.
            _lastPointsEarned = pointsEarned;
        }

        public void SetRecordPointsEarned(float recordPointsEarned)
        {
            TextRecordPointsEarned.text = ((int)recordPointsEarned).ToString();
        }


        /// <summary>
        /// Keeps the image's RGB and changes only alpha, so the tint set in the editor survives.
        /// </summary>
        private static void SetColorUnfilled(Graphic image)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, UnfilledAlpha);
        }

        private static void SetColorFilled(Graphic image)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, 1.0f);
        }

        private static void PlayFilledAnimation(GameObject gameObject)
        {
            // Animator gets disabled if the object is inactive in hierarchy, which
            // would cause a warning when animating while being disabled
            if (gameObject.activeInHierarchy)
            {
                gameObject.GetComponent<Animator>().SetTrigger(AnimationHashFilledTrigger);
            }
        }
    }
}
