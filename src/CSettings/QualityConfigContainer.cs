/*
 * Settings panel that shows which quality level is active by tinting three images, one per level.
 * It gets the shared selector in Awake and paints once. After every button click it forwards the
 * choice to the selector and repaints from whatever level the selector then reports.
 */
using System;
using CQualityConfig;
using UnityEngine;
using UnityEngine.UI;

namespace CSettings
{
    public class QualityConfigContainer : MonoBehaviour
    {
        public Color SelectedColor;
        public Color UnselectedColor;

        public Image LowConfigImage;
        public Image MidConfigImage;
        public Image HighConfigImage;

        private QualityConfigSelector _qualityConfigSelector;

        private void Awake()
        {
            _qualityConfigSelector = ApplicationGraph.GetQualityConfigSelector();
            SyncWithQualityConfig();
        }

        public void OnLowConfigButtonClicked()
        {
            _qualityConfigSelector.SelectLowConfig();
            // The panel repaints by reading the level back from the selector instead of assuming
            // the click took effect, so the highlight always matches GetCurrentConfig.
            SyncWithQualityConfig();
        }

        public void OnMidConfigButtonClicked()
        {
            _qualityConfigSelector.SelectMidConfig();
            SyncWithQualityConfig();
        }

        public void OnHighConfigButtonClicked()
        {
            _qualityConfigSelector.SelectHighConfig();
            SyncWithQualityConfig();
        }

        private void SyncWithQualityConfig()
        {
            var currentConfig = _qualityConfigSelector.GetCurrentConfig();

            // Exactly one image receives SelectedColor. Any other value, including null, falls to
            // the default branch and throws.
            switch (currentConfig)
            {
                case QualityConfigSelector.LowConfig:
                    LowConfigImage.color = SelectedColor;
                    MidConfigImage.color = UnselectedColor;
                    HighConfigImage.color = UnselectedColor;
                    break;
                case QualityConfigSelector.MidConfig:
                    LowConfigImage.color = UnselectedColor;
                    MidConfigImage.color = SelectedColor;
                    HighConfigImage.color = UnselectedColor;
                    break;
                case QualityConfigSelector.HighConfig:
                    LowConfigImage.color = UnselectedColor;
                    MidConfigImage.color = UnselectedColor;
                    HighConfigImage.color = SelectedColor;
                    break;
                default:
                    throw new ArgumentException("Unsupported quality config. Found: " + currentConfig);
            }
        }
    }
}
