/*
 * Handles a start or end platform's visuals and what happens when something enters it. SetLevel
 * records the level index (-1 when the level is null), flags the last world of a universe and
 * shows the level number only for a real level. ResetTrigger shows the off state and
 * OnTriggerEnter the on state. The same Sprite is used in both states; only the tint changes.
 */
using FendaVex;
using UnityEngine;
using UnityEngine.UI;

public class StartEndPointTrigger : MonoBehaviour
{
    public GameObject StartPlatform;
    public MeshRenderer MeshRenderer;
    public Sprite Sprite;

    private int _levelIndex;
    private bool isEndUniverse;

    [HideInInspector]
    public Color offTint, onTint;

    private void OnTriggerEnter(Collider other)
    {
        var startEndPlatformScript = StartPlatform.GetComponent<StartEndPlatformScript>();
        // A real level (index not -1) reports the checkpoint to the game controller. With no
        // level, the end of the universe plays its particle, and any other world end plays the
        // transition sound.
        if (_levelIndex != -1)
        {
            GameController.Instance.OnCheckPointEntered(_levelIndex);
        }
        else if (isEndUniverse)
        {
            startEndPlatformScript.endUniverseParticle.gameObject.SetActive(true);
            startEndPlatformScript.endUniverseParticle.Play(false);
        }
        else
        {
            MusicController.GetInstance().PlayWorldTransitionEffect();
        }

        startEndPlatformScript.CheckpointParticles.Play(false);


        var CheckPointSpriteBoundingBox = startEndPlatformScript.CheckpointSprite.bounds;
        // Sprite bounds on the ground plane as (minX, minZ, maxX, maxZ) for the trail shader.
        var SpriteRectangle = new Vector4(CheckPointSpriteBoundingBox.min.x, CheckPointSpriteBoundingBox.min.z, CheckPointSpriteBoundingBox.max.x, CheckPointSpriteBoundingBox.max.z);

        startEndPlatformScript.CheckpointTrailParticles.GetComponent<ParticleSystemRenderer>().trailMaterial.SetVector("_SpritePosition", SpriteRectangle);

        startEndPlatformScript.CheckpointTrailParticles.Play(false);
        startEndPlatformScript.CheckpointSprite.sprite = Sprite;
        startEndPlatformScript.CheckpointSprite.color = onTint;
        startEndPlatformScript.CheckpointIndexText.color = onTint;
    }

    public void ResetTrigger()
    {
        var startEndPlatformScript = StartPlatform.GetComponent<StartEndPlatformScript>();
        startEndPlatformScript.CheckpointSprite.sprite = Sprite;
        startEndPlatformScript.CheckpointSprite.color = offTint;
        startEndPlatformScript.CheckpointIndexText.color = offTint;
        startEndPlatformScript.CheckpointParticles.Stop(false);
        startEndPlatformScript.CheckpointTrailParticles.Stop(false);
    }

    public void SetLevel(Level level, World world)
    {
        var startEndPlatformScript = StartPlatform.GetComponent<StartEndPlatformScript>();
        startEndPlatformScript.CheckpointParticles.Stop(false);
        startEndPlatformScript.CheckpointTrailParticles.Stop(false);
        // isEndUniverse reads world only when the level is null, so world must be non-null in that
        // case.
        _levelIndex = level != null ? level.Index : -1;
        isEndUniverse = _levelIndex == -1 && world.NextWorld == null;
        startEndPlatformScript.CheckpointParticles.Stop(false);
        startEndPlatformScript.CheckpointTrailParticles.Stop(false);
        if (level != null)
        {
            var levelIndexWithinUniverse = GameModels.GetLevelIndexWithinUniverse(level);
            // The displayed number is the 1-based index within the universe, so 0 shows "1".
            startEndPlatformScript.CheckpointIndexText.text = "" + (levelIndexWithinUniverse + 1);
            startEndPlatformScript.TextContainer.SetActive(true);
        }
        else
        {
            startEndPlatformScript.TextContainer.SetActive(false);
        }

        var endUniverseParticle = StartPlatform.GetComponent<StartEndPlatformScript>();
        // The end-of-universe particle stays hidden until the trigger is entered.
        endUniverseParticle.endUniverseParticle.gameObject.SetActive(false);
    }

    public void SetTintColors(Color OnColor, Color OffColor)
    {
        onTint = OnColor;
        offTint = OffColor;
    }
}
