// The ApplicationGraph prefab of the main asset bundle: one child per service, inactive until
// ApplicationGraph.Init activates it, and the prefabs and skins the services hand out.
using System.Linq;
using ApplicationDomain;
using Checkpoint;
using CQualityConfig;
using FendaVex;
using FendaVex.Hoverboard;
using FenroVioAds;
using Gravity;
using InApp;
using Ltv;
using Skins;
using SocialPackage.Stats;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms.GameCenter;

namespace Layouts
{
    /// <summary>
    /// Builds the ApplicationGraph hierarchy in code. Build is the entry point, and every private
    /// helper below is reached from it, directly or through another helper.
    /// </summary>
    public static class ApplicationGraphPrefab
    {
        /// <summary>
        /// The root is created first and has no parent, so every service can be parented to its
        /// transform. A service's extra components go onto that service's own GameObject rather
        /// than onto new children. All services but LocalNotificationManager pass false as
        /// Layout.Add's third argument.
        /// </summary>
        public static GameObject Build()
        {
            var graph = Layout.Add<ApplicationGraph>("ApplicationGraph");
            Transform root = graph.transform;

            graph.EventSystem = Layout.Add<EventSystem>("EventSystem", root, false);
            graph.UserSocialModule = Layout.Add<UserSocialModule>("UserSocialModule", root, false);
            // Both query components share UserSocialModule's GameObject and are stored in its
            // fields right after the module is added.
            graph.UserSocialModule.gameQuery = graph.UserSocialModule.gameObject.AddComponent<GamesQuery>();
            graph.UserSocialModule.titanQuery = graph.UserSocialModule.gameObject.AddComponent<TitanQuery>();
            graph.InAppManager = Layout.Add<InAppManager>("InAppManager", root, false);
            graph.UniverseManager = Layout.Add<UniverseManager>("UniverseManager", root, false);
            // UniverseAllSkinManager sits on UniverseManager's own object. The universe skins it
            // lists are children of UniverseManager's transform, one per id, in the fixed order
            // tutorial, classical music, cosmos, nebulane.
            graph.UniverseManager.UniverseAllSkinManager = graph.UniverseManager.gameObject.AddComponent<UniverseAllSkinManager>();
            graph.UniverseManager.UniverseAllSkinManager.allUniverseSkin = new[]
            {
                UniverseSkin(GameModels.TutorialUniverseId, graph.UniverseManager.transform),
                UniverseSkin(GameModels.ClassicalMusicUniverseId, graph.UniverseManager.transform),
                UniverseSkin(GameModels.CosmosUniverseId, graph.UniverseManager.transform),
                UniverseSkin(GameModels.NebulaneUniverseId, graph.UniverseManager.transform)
            };
            graph.PlatformController = Layout.Add<PlatformController>("PlatformController", root, false);
            // Pool sizes are fixed here in the prefab: 40 for PlatformController, 20 for
            // IndicatorController and 10 for InGameFriendProgressController.
            graph.PlatformController.PoolSize = 40;
            graph.CheckPointController = Layout.Add<CheckPointController>("CheckPointController", root, false);
            graph.IndicatorController = Layout.Add<IndicatorController>("IndicatorController", root, false);
            graph.IndicatorController.PoolSize = 20;
            // IndicatorPrefab hands back the prefab's IndicatorScript component rather than its
            // GameObject. The lit and unlit sprites are looked up by name.
            graph.IndicatorController.IndicatorPrefab = IndicatorPrefab();
            graph.IndicatorController.IndicatorLightSprite = Layout.Sprite("IndicatorLight");
            graph.IndicatorController.IndicatorNoLightSprite = Layout.Sprite("IndicatorNoLight");
            graph.InGameFriendProgressController = Layout.Add<InGameFriendProgressController>("InGameFriendProgressController", root, false);
            graph.InGameFriendProgressController.PoolSize = 10;
            graph.InGameFriendProgressController.ScoreIndicatorPrefab = FriendProgressPrefab();
            graph.InGameOverboardController = Layout.Add<FendaVex.Hoverboard.InGameOverboardController>("InGameOverboardController", root, false);
            // Both indicator prefabs come from the same Collectible builder. The lambdas differ
            // only in the typed field that receives the model: hoverboard here, key on the next
            // line. Both store the idle particles in IdlParticle.
            graph.InGameOverboardController.HoverboardIndicator = Engine.Prefab(() => Collectible<FendaVex.Hoverboard.HoverboardIndicator>("Hoverboard", (c, body, idle) => { c.hoverboard = body; c.IdlParticle = idle; }));
            graph.InGameOverboardController.KeyIndicator = Engine.Prefab(() => Collectible<KeyToSecondUniverseIndicator>("Key", (c, body, idle) => { c.key = body; c.IdlParticle = idle; }));
            graph.SkinSelector = Layout.Add<SkinSelector>("SkinSelector", root, false);
            // Skins fills the selector with its skins and overboard before the selector is given
            // UniverseManager, which was built earlier in this method.
            Skins(graph.SkinSelector);
            graph.SkinSelector.UniverseManager = graph.UniverseManager;
            graph.AllWorldSkinManager = Layout.Add<AllWorldSkinManager>("AllWorldSkinManager", root, false);
            // One WorldSkinManager per entry of GameModels.AllWorlds, in that order, each a child
            // of AllWorldSkinManager named by the world's Id. ToArray runs the Select immediately,
            // so the children exist when Build returns.
            graph.AllWorldSkinManager.allWorldSkin = GameModels.AllWorlds.Select(w => WorldSkin(w.Id, graph.AllWorldSkinManager.transform)).ToArray();
            graph.GravityController = Layout.Add<GravityController>("GravityController", root, false);
            graph.ConsumablesManager = Layout.Add<ConsumablesManager>("ConsumablesManager", root, false);
            graph.MusicPlayer = Layout.Add<MusicPlayer>("MusicPlayer", root, false);
            graph.StatsManager = Layout.Add<StatsManager>("StatsManager", root, false);
            graph.GameCenterManager = Layout.Add<GameCenterManager>("GameCenterManager", root, false);
            graph.LtvEventSender = Layout.Add<LtvEventSender>("LtvEventSender", root, false);
            graph.AdManager = Layout.Add<AdManager>("AdManager", root, false);
            // The four ad managers are added to AdManager's own GameObject and stored in its
            // fields, not built as separate children.
            graph.AdManager.MoPubAdsManager = graph.AdManager.gameObject.AddComponent<MoPubAdsManager>();
            graph.AdManager.AppLovinAdManager = graph.AdManager.gameObject.AddComponent<AppLovinAdManager>();
            graph.AdManager.UnityAdsManager = graph.AdManager.gameObject.AddComponent<UnityAdsManager>();
            graph.AdManager.VungleAdsManager = graph.AdManager.gameObject.AddComponent<VungleAdsManager>();
            graph.GlobalInputController = Layout.Add<GlobalInputController>("GlobalInputController", root, false);
            // The MediationManager field holds an ObdeRexManager, whose child object is named
            // MediationManager.
            graph.MediationManager = Layout.Add<ObdeRexManager>("MediationManager", root, false);
            graph.GameSceneBundle = Layout.Add<GameSceneBundle>("GameSceneBundle", root, false);
            // This is the one service added without the false argument, so it takes whatever
            // Layout.Add does by default.
            graph.LocalNotificationManager = Layout.Add<LocalNotificationManager>("LocalNotificationManager", root);
            graph.QualityConfigSelector = Layout.Add<QualityConfigSelector>("QualityConfigSelector", root, false);
            return graph.gameObject;
        }

        /// <summary>
        /// The skin is named by the id and built under parent, which is UniverseManager's
        /// transform. For an id U, the sky material is looked up as "USky" and the particles object
        /// is named "UParticles". The platform sprites are looked up by the same names for every
        /// universe.
        /// </summary>
        private static UniverseSkinManager UniverseSkin(string universeId, Transform parent)
        {
            var skin = Layout.Add<UniverseSkinManager>(universeId, parent);
            skin.universeID = universeId;
            // Every universe passes the same three builders, so its platform, checkpoint and end
            // prefabs are built alike. Only the sky material and the particles depend on the id.
            skin.platformPrefab = Engine.Prefab(() => Platform("Platform"));
            skin.checkpointPrefab = Engine.Prefab(CheckpointPrefab);
            skin.endPrefab = Engine.Prefab(StartEndPrefab);
            skin.skyboxMaterial = Layout.Material(universeId + "Sky");
            skin.ParticlesPrefab = Engine.Prefab(() => Layout.Add<ParticleSystem>(universeId + "Particles").gameObject);
            skin.StartPlatformSprite = Layout.Sprite("StartPlatform");
            skin.EndPlatformSprite = Layout.Sprite("EndPlatform");
            // Each universe gets two new 4×4 textures rather than ones looked up by name.
            skin.StartPlatformTexture = new Texture2D(4, 4);
            skin.EndPlatformTexture = new Texture2D(4, 4);
            return skin;
        }

        /// <summary>
        /// Only worldId differs between worlds. Every sprite and the platform material are looked
        /// up by the same names, and the index color is white when available and grey when locked.
        /// </summary>
        private static WorldSkinManager WorldSkin(string worldId, Transform parent)
        {
            var skin = Layout.Add<WorldSkinManager>(worldId, parent);
            skin.worldId = worldId;
            skin.availableBackgroundSprite = Layout.Sprite("AvailableBackground");
            skin.lockedBackgroundSprite = Layout.Sprite("LockedBackground");
            skin.padlockSprite = Layout.Sprite("Padlock");
            skin.availableIndexColor = Color.white;
            skin.lockedIndexColor = Color.grey;
            skin.platformMaterial = Layout.Material("Platform");
            return skin;
        }

        /// <summary>A platform's mesh and box at scale one: one unit high, five wide and five long.</summary>
        private static readonly Vector3 PlatformSize = new Vector3(5, 1, 5);

        /// <summary>
        /// A platform the player runs on, scaled along the track: PlatformController lengthens it by
        /// its mesh's length, so it reaches 2.5 past each corner and is 5 wide, and a turn taken a
        /// perfect tap early or late still lands on it.
        /// </summary>
        private static GameObject Platform(string name, Transform parent = null)
        {
            // parent defaults to null, so the universe's platform prefab is built at the root. The
            // checkpoint passes its container instead.
            var platform = Layout.Add<PlatformScript>(name, parent);
            platform.MeshRenderer = platform.gameObject.AddComponent<MeshRenderer>();
            // The mesh has no vertices; only its bounds are set. They are centred on the origin,
            // spanning -2.5..2.5 in x and z and -0.5..0.5 in y. The collider takes the same
            // PlatformSize, so the mesh's length and the solid box always agree.
            platform.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, PlatformSize) };
            platform.gameObject.AddComponent<BoxCollider>().size = PlatformSize;
            return platform.gameObject;
        }

        /// <summary>
        /// A checkpoint, turned along the track: its floor (22 long, as GameSegment's checkpoints)
        /// and the trigger the player runs through, from where the player enters it to just past
        /// its middle, where a restart puts the player: no fixed step at the fastest level's speed
        /// (62 a second, 1.24 a step) passes it.
        /// </summary>
        private static GameObject CheckpointPrefab()
        {
            // The container sits at the root, and its floor, trigger, particles, sprite and index
            // text are all children of it.
            var container = Layout.Add<CheckpointContainerScript>("Checkpoint");
            // Through Floor, the platform's box spans y -1..0 and z -11..11 in the container: 5 ×
            // 4.4 = 22 long, centred.
            container.CheckpointPlatform = Floor(Platform("CheckpointPlatform", container.transform));
            var trigger = Layout.Add<CheckPointTrigger>("CheckpointPlain", container.transform);
            trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            // A BoxCollider added to an object without a mesh has size 1, so the object's scale
            // sets the box. Centre (0, 2.5, -5) with scale (4, 5, 12) spans x -2..2, y 0..5 and z
            // -11..1. Its bottom rests on the floor's top, it starts at the floor's end at z =
            // -11, and it stops 1 past the middle.
            trigger.transform.localPosition = new Vector3(0, 2.5f, -5);
            trigger.transform.localScale = new Vector3(4, 5, 12);
            // The trigger keeps a reference back to its container.
            trigger.CheckpointContainer = container.gameObject;
            trigger.offSprite = Layout.Sprite("CheckpointOff");
            trigger.onSprite = Layout.Sprite("CheckpointOn");
            container.CheckpointPlain = trigger.gameObject;
            container.CheckpointParticles = Layout.Add<ParticleSystem>("CheckpointParticles", container.transform);
            container.CheckpointTrailParticles = Layout.Add<ParticleSystem>("CheckpointTrailParticles", container.transform);
            container.CheckpointTrailParticles.gameObject.AddComponent<ParticleSystemRenderer>();
            container.CheckpointSprite = Layout.Add<SpriteRenderer>("CheckpointSprite", container.transform);
            // This index text is a plain UI Text; the start/end prefab uses TranslatedUIText under
            // its own TextContainer.
            container.CheckpointIndexText = Layout.Text<UnityEngine.UI.Text>("CheckpointIndexText", container.transform, "");
            return container.gameObject;
        }

        /// <summary>
        /// The first and last checkpoint of a world: its floor carries the trigger, placed as a
        /// checkpoint's (in the floor's scale).
        /// </summary>
        private static GameObject StartEndPrefab()
        {
            // Unlike CheckpointPrefab, the floor object is the trigger itself, so the solid box
            // and the trigger box share one scaled object.
            var container = Layout.Add<StartEndPlatformScript>("StartEndPlatform");
            var trigger = Layout.Add<StartEndPointTrigger>("Platform", container.transform);
            // The solid box takes PlatformSize in the floor's local space, which becomes 5 × 1 ×
            // 22 once Floor's 4.4 z scale applies. The scale is read only after Floor has set it.
            Floor(trigger.gameObject).AddComponent<BoxCollider>().size = PlatformSize;
            float length = trigger.transform.localScale.z;
            var middle = trigger.gameObject.AddComponent<BoxCollider>();
            middle.isTrigger = true;
            // Dividing by length (4.4) undoes the floor's z scale. -5 / 4.4 ≈ -1.136 and 12 / 4.4
            // ≈ 2.727 come back to -5 and 12 in the container, matching the checkpoint's trigger.
            // The y centre of 3 on a floor at y -0.5 gives 2.5, and x is unscaled, so 4 stays 4.
            middle.center = new Vector3(0, 3, -5 / length);
            middle.size = new Vector3(4, 5, 12 / length);
            trigger.StartPlatform = container.gameObject;
            trigger.MeshRenderer = trigger.gameObject.AddComponent<MeshRenderer>();
            // The container's Platform is the same object that carries the trigger and the
            // MeshRenderer.
            container.Platform = trigger.gameObject;
            container.CheckpointParticles = Layout.Add<ParticleSystem>("CheckpointParticles", container.transform);
            container.CheckpointTrailParticles = Layout.Add<ParticleSystem>("CheckpointTrailParticles", container.transform);
            container.CheckpointTrailParticles.gameObject.AddComponent<ParticleSystemRenderer>();
            container.CheckpointSprite = Layout.Add<SpriteRenderer>("CheckpointSprite", container.transform);
            container.TextContainer = Layout.Object("TextContainer", container.transform);
            container.CheckpointIndexText = Layout.Text<TranslatedUIText>("CheckpointIndexText", container.TextContainer.transform, "");
            // The end-universe particle exists only on this prefab, not on ordinary checkpoints.
            container.endUniverseParticle = Layout.Add<ParticleSystem>("EndUniverseParticle", container.transform);
            return container.gameObject;
        }

        /// <summary>A checkpoint's floor: one unit high with its top at the checkpoint's height, 22 long.</summary>
        private static GameObject Floor(GameObject floor)
        {
            // 22 / PlatformSize.z is float division: 22 / 5 = 4.4, which stretches the 5-long box
            // to 22. The same object is returned so calls can be chained.
            floor.transform.localPosition = new Vector3(0, -0.5f, 0);
            floor.transform.localScale = new Vector3(1, 1, 22 / PlatformSize.z);
            return floor;
        }

        private static IndicatorScript IndicatorPrefab()
        {
            // The lambda is the builder handed to Engine.Prefab. It returns the IndicatorScript
            // component, matching the field it fills.
            return Engine.Prefab(() =>
            {
                var indicator = Layout.Add<IndicatorScript>("Indicator");
                indicator.animator = indicator.gameObject.AddComponent<Animator>();
                indicator.spriteRenderer = indicator.gameObject.AddComponent<SpriteRenderer>();
                indicator.IndicatorSprite = Layout.Add<SpriteRenderer>("IndicatorSprite", indicator.transform);
                // sprites holds the root's renderer first, then the child IndicatorSprite's
                // renderer.
                indicator.sprites = new[] { indicator.spriteRenderer, indicator.IndicatorSprite };
                return indicator;
            });
        }

        private static GameObject FriendProgressPrefab()
        {
            return Engine.Prefab(() =>
            {
                // The mesh renderer sits on the ImageQuad child, not on the root. MaskCircle is
                // stored as a material for MaskCircleMaterialPrefab.
                var indicator = Layout.Add<InGameFriendProgressIndicator>("FriendProgress");
                indicator.ImageQuad = Layout.Object("ImageQuad", indicator.transform);
                indicator.ImageMeshRenderer = indicator.ImageQuad.AddComponent<MeshRenderer>();
                indicator.MaskCircleMaterialPrefab = Layout.Material("MaskCircle");
                return indicator.gameObject;
            });
        }

        /// <summary>
        /// T is constrained only to Component, so the caller's delegate decides which typed fields
        /// receive the model and the idle particles.
        /// </summary>
        private delegate void CollectibleParts<T>(T collectible, GameObject body, ParticleSystem idle);

        /// <summary>A pickup: a trigger box with its animator, the model and its idle particles.</summary>
        private static T Collectible<T>(string name, CollectibleParts<T> wire) where T : Component
        {
            // The root carries the animator and a trigger box of default size 1. The uniform scale
            // of 2 makes that box 2 × 2 × 2 and also scales both children.
            var collectible = Layout.Add<T>(name);
            collectible.gameObject.AddComponent<Animator>();
            collectible.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            collectible.transform.localScale = new Vector3(2, 2, 2);
            var body = Layout.Object(name + "Model", collectible.transform);
            body.AddComponent<MeshRenderer>();
            body.AddComponent<ParticleSystem>();
            // The idle particles child is created as the argument, after the model. wire is called
            // exactly once per collectible.
            wire(collectible, body, Layout.Add<ParticleSystem>("IdlParticle", collectible.transform));
            return collectible;
        }

        /// <summary>
        /// The base skins, each with its evolution where the game has one: skin_1 is the default and
        /// evolves to skin_1_evol, skin_9 is the Facebook reward, those with a product can be bought.
        /// </summary>
        private static void Skins(SkinSelector selector)
        {
            // Indexed by skin number, so index 0 is never read: Range below starts at 1. Entries
            // 1, 9 and 12 are null, which Skin stores as an empty product id.
            string[] products = { null, null, InAppManager.Skin2ProductId, InAppManager.Skin3ProductId, InAppManager.Skin4ProductId, InAppManager.Skin5ProductId,
                InAppManager.Skin6ProductId, InAppManager.Skin7ProductId, InAppManager.Skin8ProductId, null, InAppManager.Skin10ProductId, InAppManager.Skin11ProductId, null };
            // The evolved skin is created first, so it is the selector's first child even though
            // it comes last in AllSkins.
            Skin evolved = Skin("skin_1_evol", "skin_1_evol_name", null, selector.transform);
            // Range(1, 12) yields 1 through 12. BaseSkins[i - 1] is therefore "skin_" + i, with
            // products[i]; for example, BaseSkins[2] is skin_3 with Skin3ProductId.
            selector.BaseSkins = Enumerable.Range(1, 12).Select(i => Skin("skin_" + i, "skin_" + i + "_name", products[i], selector.transform)).ToArray();
            // Index 0 is skin_1.
            selector.BaseSkins[0].DefaultSkin = true;
            selector.BaseSkins[0].Evolution = evolved;
            // AllSkins has 13 entries: the 12 base skins in order, then the evolved skin.
            selector.AllSkins = selector.BaseSkins.Concat(new[] { evolved }).ToArray();
            selector.OverboardSkin = Layout.Add<OverboardSkin>("OverboardSkin", selector.transform);
            selector.OverboardSkin.Animator = selector.OverboardSkin.gameObject.AddComponent<Animator>();
            // The overboard prefab's root carries the mesh renderer and a TrailRenderer, kept as
            // trail.
            selector.OverboardSkin.SkinnedOverbordPrefab = Engine.Prefab(() =>
            {
                var board = Layout.Add<OverboardHandler>("Overboard");
                board.gameObject.AddComponent<MeshRenderer>();
                board.trail = board.gameObject.AddComponent<TrailRenderer>();
                return board.gameObject;
            });
        }

        /// <summary>
        /// For id skin_3: the preview sprite is "skin_3Preview", the sky is "skin_3Sky", and the
        /// two player prefabs are named "skin_3" and "skin_3InGame".
        /// </summary>
        private static Skin Skin(string id, string name, string productId, Transform parent)
        {
            var skin = Layout.Add<Skin>(id, parent);
            skin.Id = id;
            skin.Name = name;
            // A null product id becomes "", so InAppProductId is never null for these skins.
            skin.InAppProductId = productId ?? "";
            skin.Preview = Layout.Sprite(id + "Preview");
            skin.PreviewSkyboxMaterial = Layout.Material(id + "Sky");
            skin.SkinnedPlayerPrefab = Engine.Prefab(() => SkinnedPlayer(id));
            skin.InGameSkinnedPlayerPrefab = Engine.Prefab(() => SkinnedPlayer(id + "InGame"));
            return skin;
        }

        private static GameObject SkinnedPlayer(string name)
        {
            // The Animator sits on the player root, and the trail is its own child named Trail.
            var player = Layout.Add<SkinnedPlayer>(name);
            player.Animator = player.gameObject.AddComponent<Animator>();
            player.Trail = Layout.Add<TrailRenderer>("Trail", player.transform);
            return player.gameObject;
        }
    }
}
