/*
 * Drives one regular checkpoint's visuals and reports the player passing through it. SetLevel
 * records the level index and writes the checkpoint's 1-based number within the universe.
 * ResetTrigger puts the sprite, tint and particles in the off state, and OnTriggerEnter switches
 * them on, plays the sound and tells the game controller. All visuals go through the
 * CheckpointContainerScript on CheckpointContainer.
 */
using FendaVex;
using UnityEngine;
using UnityEngine.UI;

namespace Checkpoint
{
public class CheckPointTrigger : MonoBehaviour
{
    public GameObject CheckpointContainer;

    public Sprite offSprite, onSprite;

    private int _levelIndexWithinWorld;

    [HideInInspector]
    public Color offTint, onTint;

    private void OnTriggerEnter(Collider other)
    {
        // An index of -1 disables the trigger. Otherwise any collider that enters fires the
        // effects, and nothing here stops a second entry from repeating them.
        if (_levelIndexWithinWorld != -1)
        {
            MusicController.GetInstance().PlayValidationCheckPointEffect();
            GameController.Instance.OnCheckPointEntered(_levelIndexWithinWorld);
            //change of the checkpoint tint, when player has entered this checkpoint
            CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointParticles.Play();

            var bounds = CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointSprite.bounds;
            // Packs the sprite's ground-plane bounds as (minX, minZ, maxX, maxZ) for the trail
            // shader.
            var SpriteRectangle = new Vector4(bounds.min.x, bounds.min.z, bounds.max.x, bounds.max.z);
            CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointTrailParticles.GetComponent<ParticleSystemRenderer>().trailMaterial.SetVector("_SpritePosition", SpriteRectangle);

            CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointTrailParticles.Play();

            CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointSprite.sprite = onSprite;
            CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointSprite.color = onTint;

            CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointIndexText.color = onTint;
        }
    }

    public void ResetTrigger()
    {
        CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointParticles.Stop();
        CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointTrailParticles.Stop();

        CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointSprite.sprite = offSprite;
        CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointSprite.color = offTint;

        CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointIndexText.color = offTint;
    }

    public void SetLevel(Level level)
    {
        // The index within the world is what gets sent to the game controller on entry. The
        // displayed number is the index within the universe plus one, so 4 shows "5".
        _levelIndexWithinWorld = level.Index;
        var levelIndexWithinUniverse = GameModels.GetLevelIndexWithinUniverse(level);
        CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointParticles.Stop();
        CheckpointContainer.GetComponent<CheckpointContainerScript>().CheckpointIndexText.text = "" + (levelIndexWithinUniverse + 1);
    }
}
}
