/*
 * Shows a frames-per-second figure in a text element, refreshed about every quarter second by a
 * looping coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CUtils
{
    public class FpsCounter : MonoBehaviour
    {
        public Text FpsText;

        private const float Frequency = 0.25f;

        private void Awake()
        {
            Destroy(gameObject);
        }
        
        private void OnEnable()
        {
            StopCoroutine(FpsCoroutine());
            StartCoroutine(FpsCoroutine());
        }

        private IEnumerator FpsCoroutine()
        {
            for (;;)
            {
                // Capture frame-per-second
                int lastFrameCount = Time.frameCount;
                float lastTime = Time.realtimeSinceStartup;
                yield return new WaitForSeconds(Frequency);
                // The elapsed real time is measured rather than assumed, since the wait can run
                // past Frequency.
                float timeSpan = Time.realtimeSinceStartup - lastTime;
                int frameCount = Time.frameCount - lastFrameCount;

                // Display it
                int framePerSec = Mathf.RoundToInt(frameCount/timeSpan);
                FpsText.text = framePerSec + " fps";
            }
        }
    }
}
