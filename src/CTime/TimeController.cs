/*
 * Lazily created singleton holding a factor that scales Unity's frame and fixed-step deltas
 * without touching Time.timeScale. Only code that reads these getters is affected.
 */
using UnityEngine;

namespace CTime
{
    public class TimeController
    {
        private static TimeController _sInstance;

        /// <summary>
        /// Starts at 1, so the returned deltas equal Unity's until SetTimeFactor is called.
        /// </summary>
        private float _timeFactor;

        private TimeController()
        {
            _timeFactor = 1f;
        }

        private static TimeController GetInstance()
        {
            return _sInstance ?? (_sInstance = new TimeController());
        }

        public static void SetTimeFactor(float timeFactor)
        {
            GetInstance().SetTimeFactorInternal(timeFactor);
        }

        public static float GetTimeFactor()
        {
            return GetInstance().GetTimeFactorInternal();
        }

        public static float GetDeltaTime()
        {
            return GetInstance().GetDeltaTimeInternal();
        }

        public static float GetFixedDeltaTime()
        {
            return GetInstance().GetFixedDeltaTimeInternal();
        }

        private void SetTimeFactorInternal(float timeFactor)
        {
            _timeFactor = timeFactor;
        }

        private float GetTimeFactorInternal()
        {
            return _timeFactor;
        }

        private float GetDeltaTimeInternal()
        {
            // With a factor of 0.5 and a 0.02 s frame, callers receive 0.01 s.
            return Time.deltaTime * _timeFactor;
        }

        private float GetFixedDeltaTimeInternal()
        {
            return Time.fixedDeltaTime * _timeFactor;
        }
    }
}
