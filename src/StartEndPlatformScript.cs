using UnityEngine;

/// <summary>
/// References to a start/end platform's parts, which StartEndPointTrigger and CheckPointController
/// use to drive its visuals and particles.
/// </summary>
public class StartEndPlatformScript : MonoBehaviour
{
    public GameObject Platform;
    public ParticleSystem CheckpointParticles;
    public ParticleSystem CheckpointTrailParticles;
    public SpriteRenderer CheckpointSprite;
    public TranslatedUIText CheckpointIndexText;
    public GameObject TextContainer;
    public ParticleSystem endUniverseParticle;
}
