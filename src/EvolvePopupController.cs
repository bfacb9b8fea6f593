/*
 * Drives a popup that shows one skin evolving into another. SetDatas stores both skins and
 * rebuilds the preview objects inside two containers, while DisplayEvolve and HideEvolve switch
 * the canvas, raycaster, object and particles together. A watched reward video leads to
 * LaunchAnimation, which plays the evolution animation, unlocks the end skin and forces it as the
 * selected skin. Skip and collect clicks are only forwarded to subscribers through the two events.
 * SetDatas must run before LaunchAnimation, which reads the stored end skin.
 */
using UnityEngine;
using UnityEngine.UI;
using Skins;

public delegate void OnSkipClicked();
public delegate void OnCollectClicked();

public class EvolvePopupController : MonoBehaviour
{
    public GameObject StartSkinContainer;
    public GameObject EndSkinContainer;
    public GameObject LoadingScreen;
    public ParticleSystem starsParticles;
    public ParticleSystem HaloParticles;

    private Skin StartSkin;
    private Skin EndSkin;

    public event OnSkipClicked onSkipClicked;
    public event OnCollectClicked onCollectClicked;

    public Canvas InternalCanvas;
    public GraphicRaycaster InternalGraphicRaycaster;

    public Animator EvolveAnimator;
    public AnimationClip EndTutoAnimationClip;

    public void SetDatas(Skin startSkin, Skin endSkin)
    {
        this.StartSkin = startSkin;
        this.EndSkin = endSkin;

        // Destroy is deferred to the end of the frame, so childCount does not shrink during the
        // loop and each child is visited.
        for (int i = 0; i < StartSkinContainer.transform.childCount; ++i)
        {
            Destroy(StartSkinContainer.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < EndSkinContainer.transform.childCount; ++i)
        {
            Destroy(EndSkinContainer.transform.GetChild(i).gameObject);
        }
        // Detaching empties the containers right away, since the destroyed children would
        // otherwise stay parented until the frame ends.
        StartSkinContainer.transform.DetachChildren();
        EndSkinContainer.transform.DetachChildren();

        GameObject startSkinObj = GameObject.Instantiate(startSkin.SkinnedPlayerPrefab, StartSkinContainer.transform);
        GameObject endSkinObj = GameObject.Instantiate(endSkin.SkinnedPlayerPrefab, EndSkinContainer.transform);
        ApplicationGraph.GetStatsManager().LogDisplayUpgradeUnicorn();
    }


    public void OnSkipClicked()
    {
        if (onSkipClicked != null)
        {
            onSkipClicked();
        }
    }


    public void OnCollectClicked()
    {
        if (onCollectClicked != null)
        {
            onCollectClicked();
        }
    }

    public void DisplayEvolve()
    {
        InternalCanvas.enabled = true;
        InternalGraphicRaycaster.enabled = true;
        this.gameObject.SetActive(true);
        starsParticles.Play();
        HaloParticles.Play();
    }

    public void HideEvolve()
    {
        InternalCanvas.enabled = false;
        InternalGraphicRaycaster.enabled = false;
        this.gameObject.SetActive(false);
        starsParticles.Stop();
        HaloParticles.Stop();
    }

    public void OnWatchVideoButtonClicked()
    {
        LoadingScreen.SetActive(true);

        // Each of the three callbacks hides the loading screen; only the first launches the
        // evolution, and the second shows an error popup saying the video was skipped.
        ApplicationGraph.GetMediationManager().displayRewardVideoAd(FenroVioAds.AdsConstant.endTutoRewardVideoPlacement,
            delegate (string placementId) {
                LoadingScreen.SetActive(false);
                ApplicationGraph.GetMusicPlayer().resetAudio();
                LaunchAnimation();
            },
            delegate (string placementId) {
                LoadingScreen.SetActive(false);
                MNPopup popup = new MNPopup("Error", "Video was skipped before the end, reward not awarded.");
                popup.AddAction("OK", null);
                popup.Show();
                ApplicationGraph.GetMusicPlayer().resetAudio();
            },
            delegate (string placementId) {
                LoadingScreen.SetActive(false); 
            });
    }

    public void LaunchAnimation()
    {
        MusicController.GetInstance().PlayUnicornEvolutionEffect();
        EvolveAnimator.Play(EndTutoAnimationClip.name);
        // The unlock and selection happen as the animation starts, not when it finishes.
        User.UserManager.GetInstance().UnlockSkin(EndSkin.Id);
        ApplicationGraph.GetSkinSelector().ForceSelectedSkin(EndSkin.Id);
        ApplicationGraph.GetStatsManager().LogUpgradeUnicornFromPopup();
    }
}
