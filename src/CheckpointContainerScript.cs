/*
 * Holds scene references for a checkpoint's visuals and, on wake, deactivates the trail particle
 * object whenever the application graph asks for particle optimization.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckpointContainerScript : MonoBehaviour
{
    public GameObject CheckpointPlain;
    public ParticleSystem CheckpointParticles;
    public ParticleSystem CheckpointTrailParticles;
    public GameObject CheckpointPlatform;
    public SpriteRenderer CheckpointSprite;
    public Text CheckpointIndexText;

    private void Awake()
    {
        if (ApplicationGraph.Get().OptimizeParticles())
        {
            CheckpointTrailParticles.gameObject.SetActive(false);
        }
    }
}
