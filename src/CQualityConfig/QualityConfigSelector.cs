/*
 * Picks one of three quality levels by scaling the screen resolution from the size seen at
 * startup, and remembers the choice in a small file. On Awake it records the starting resolution,
 * restores a saved level or falls back to a device-based default, and applies it. The public
 * Select methods then apply and persist a new level. QualityConfigStorage accepts only the three
 * known strings, so a missing or altered file reads back as null.
 */
using System;
using System.IO;
using JetBrains.Annotations;
using UnityEngine;

namespace CQualityConfig
{
    public class QualityConfigSelector : MonoBehaviour
    {
        public const string LowConfig = "low-config";
        public const string MidConfig = "mid-config";
        public const string HighConfig = "high-config";

        /// <summary>
        /// Captured once in Awake before any scaling, so each factor is applied to the startup size
        /// rather than compounding on an already reduced resolution.
        /// </summary>
        private Vector2 _originalResolution;

        private QualityConfigStorage _storage;

        private string _currentConfig;

        private void Awake()
        {
            _storage = new QualityConfigStorage();

            _originalResolution = new Vector2(Screen.width, Screen.height);

            _currentConfig = RestoreLastConfig();
            ApplyConfig(_currentConfig);
        }

        public void SelectLowConfig()
        {
            SelectConfig(LowConfig);
        }

        public void SelectMidConfig()
        {
            SelectConfig(MidConfig);
        }

        public void SelectHighConfig()
        {
            SelectConfig(HighConfig);
        }

        public string GetCurrentConfig()
        {
            return _currentConfig;
        }

        private void SelectConfig(string qualityConfig)
        {
            // Reselecting the current level does nothing, so there is no resolution change and no
            // file write.
            if (qualityConfig.Equals(_currentConfig))
            {
                return;
            }

            // ApplyConfig either returns true or throws, so the saved value changes only after the
            // resolution has been set.
            if (ApplyConfig(qualityConfig))
            {
                _currentConfig = qualityConfig;
                _storage.SaveQualityConfig(_currentConfig);
            }
        }

        private bool ApplyConfig(string config)
        {
            switch (config)
            {
                case LowConfig:
                    // For a 1080x1920 startup size this yields 540x960.
                    ScaleScreenResolution(0.5f);
                    break;
                case MidConfig:
                    ScaleScreenResolution(0.7f);
                    break;
                case HighConfig:
                    ScaleScreenResolution(1f);
                    break;
                default:
                    throw new ArgumentException("Unsupported Config. Found: " + config);
            }

            return true;
        }

        private void ScaleScreenResolution(float resolutionFactor)
        {
            // Casting to int drops fractional pixels, and the current full-screen state is kept.
            Screen.SetResolution(
                (int)(_originalResolution.x * resolutionFactor),
                (int)(_originalResolution.y * resolutionFactor),
                Screen.fullScreen
            );
        }

        private string RestoreLastConfig()
        {
            var storedQualityConfig = _storage.GetQualityConfig();

            // Storage has already rejected unknown contents, so only a valid level string can be
            // returned here.
            if (storedQualityConfig != null)
            {
                return storedQualityConfig;
            }

            if (ApplicationGraph.IsLowEndDevice())
            {
                return LowConfig;
            }

            return MidConfig;
        }
    }

    internal class QualityConfigStorage
    {
        /// <summary>
        /// The file holds only the level string as plain text.
        /// </summary>
        private static readonly string QualityConfigFilePath = Application.persistentDataPath + "/config";

        [CanBeNull]
        internal string GetQualityConfig()
        {
            if (!File.Exists(QualityConfigFilePath))
            {
                return null;
            }

            var storedConfig = File.ReadAllText(QualityConfigFilePath);

            switch (storedConfig)
            {
                case QualityConfigSelector.LowConfig:
                case QualityConfigSelector.MidConfig:
                case QualityConfigSelector.HighConfig:
                    return storedConfig;
                default:
                    return null;
            }
        }

        internal void SaveQualityConfig(string qualitySetting)
        {
            File.WriteAllText(QualityConfigFilePath, qualitySetting);
        }
    }
}
