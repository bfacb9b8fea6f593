/*
 * Rebuilds the in-game player model whenever the selected skin changes. The base listener calls
 * OnSelectedSkinChanged once at Start and again on each selection event. Each change first
 * destroys the old player and overboard instances. It then instantiates the new skin either under
 * SkinContainer or, when an overboard skin is given, as a child of a new overboard instance.
 * Finally it hands the new animator and objects to PlayerAnimationController and PlayerBehaviour.
 */
using Skins;
using UnityEngine;
using Player;
using FendaVex;

[RequireComponent(typeof(GameController))]
public class PlayerSkinAdapter : OnSkinSelectedChangeListener
{
    public GameObject SkinContainer;
    public PlayerAnimationController PlayerAnimationController;
    public PlayerBehaviour PlayerBehaviour;
    public GameController GameController;

    private GameObject _skinnedPlayer;
    private GameObject _skinnedOverboard;

    protected void Start()
    {
        // Unity calls this Start rather than the hidden base one, so this call is what applies the
        // current skin and subscribes to selection changes.
        base.Start();
    }

    protected override void OnSelectedSkinChanged(Skin newSkin, OverboardSkin overboard)
    {
        // Removal comes first so that only one player model exists after a change.
        RemoveCurrentSkinnedPlayer();
        AddNewSkinnedPlayer(newSkin, overboard);
    }

    private void AddNewSkinnedPlayer(Skin newSkin, OverboardSkin overboard)
    {
        if (overboard != null)
        {
            SetupPlayerWithOverboard(newSkin, overboard);
        }
        else
        {
            SetupPlayerOnly(newSkin);
        }
    }

    private void SetupPlayerOnly(Skin newSkin)
    {
        _skinnedPlayer = Instantiate(newSkin.InGameSkinnedPlayerPrefab, SkinContainer.transform);
        SkinnedPlayer behaviour = _skinnedPlayer.GetComponent<SkinnedPlayer>();
        PlayerAnimationController.SetAnimator(behaviour.GetAnimator(), false);
        PlayerBehaviour.SetSkinnedPlayer(behaviour, false);
        // Clears any overboard left from the previous skin, so ClearTrail skips it.
        PlayerBehaviour.SetOverBoard(null);
    }

    private void SetupPlayerWithOverboard(Skin newSkin, OverboardSkin overboard)
    {
        //Initialize overboard
        _skinnedOverboard = Instantiate(overboard.SkinnedOverbordPrefab, SkinContainer.transform);
        //Initialize skin
        _skinnedPlayer = Instantiate(newSkin.InGameSkinnedPlayerPrefab, _skinnedOverboard.transform);
        //Calculate offset
        float overboardHeight = _skinnedOverboard.GetComponent<MeshRenderer>().bounds.size.y;
        float overboardNewY = -2.5f + overboardHeight * 0.5f + 1f;
        //Apply offset
        Vector3 overboardNewPosition = new Vector3(_skinnedOverboard.transform.localPosition.x,  - 1.1f, _skinnedOverboard.transform.localPosition.z);
        Vector3 playerNewPosition = new Vector3(_skinnedPlayer.transform.localPosition.x, 2.2f, _skinnedPlayer.transform.localPosition.z);
        _skinnedOverboard.transform.localPosition = overboardNewPosition;
        _skinnedPlayer.transform.localPosition = playerNewPosition;
        //Configure animator
        SkinnedPlayer behaviour = _skinnedPlayer.GetComponent<SkinnedPlayer>();
        // true tells the animation controller that the player rides an overboard.
        PlayerAnimationController.SetAnimator(behaviour.GetAnimator(), true);
        //Configure player behaviour
        PlayerBehaviour.SetSkinnedPlayer(behaviour, true);
        PlayerBehaviour.SetOverBoard(_skinnedOverboard);
    }

    private void RemoveCurrentSkinnedPlayer()
    {
        if (_skinnedPlayer != null)
        {
            // DestroyImmediate removes the old objects within this call, before the new ones are
            // instantiated. A deferred Destroy would leave them until the end of the frame. In
            // overboard mode the player is a child of the overboard and is removed first.
            DestroyImmediate(_skinnedPlayer);
        }

        if (_skinnedOverboard != null)
        {
            DestroyImmediate(_skinnedOverboard);
        }
    }
}
