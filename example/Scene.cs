/*
 * Builds the whole game hierarchy in code for the host. Load clears the host and hands Build to
 * Host.LoadScene. Build creates inactive roots, adds the behaviours, fills their fields and
 * registers named UI animation events, and only then activates the roots, so every reference is
 * set before any behaviour wakes. The builders share state and must run in the order Build and
 * BuildUI call them, because later ones read what earlier ones stored: the Screens table, the
 * panel dead zones, the spawn zone's first-ball transforms and the star counter button. The public
 * fields let Player and Program reach the live behaviours afterwards.
 */
using System.Collections.Generic;
using System.Reflection;
using DorreMex.Framework.Audio;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.Localization;
using DorreMex.Framework.NativeTools;
using DorreMex.Framework.NativeTools.Ads;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.Rendering;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace DorreMex.DontLetItFall.Example
{
    /// <summary>
    /// The game's scene, built in code as the Unity editor would have saved it: every object,
    /// prefab, skin list, material, canvas, button and UI event the behaviours reference, with
    /// blank placeholder art. Objects start inactive and wake in the scene's order: the camera,
    /// then "Game", then the rest.
    /// </summary>
    public class Scene
    {
        #region Attributes

        /// <summary>The screens the back stack moves between, by name.</summary>
        public readonly Dictionary<string, GameObject> Screens = new Dictionary<string, GameObject>();

        /// <summary>
        /// Filled by Build and kept afterwards. Player reads Panels and Screens, and the builders
        /// read Game, SpawnZone, NativeHelper, Animations, Panels and Custo from one another.
        /// </summary>
        public GameController Game;
        public SpawnZone SpawnZone;
        public AdManager AdManager;
        public GameIAPManager IAPManager;
        public NativeHelper NativeHelper;
        public UIAnimationController Animations;
        public PanelCanvasBehaviour Panels;
        public CustoCanvasBehaviour Custo;
        public WheelCanvasBehaviour Wheel;

        /// <summary>
        /// Parent of every template: ball, particles, tiles, panels and environments. Its root is
        /// created inactive and Build never activates it, so the templates never wake; pools and
        /// lists hold them only as references.
        /// </summary>
        private Transform m_Prefabs;
        /// <summary>
        /// Set by BuildCusto and read by BuildEvents for the Custo transitions, so it is null until
        /// BuildCusto has run.
        /// </summary>
        private TabWidget m_Tabs;
        /// <summary>
        /// One blank sprite shared by every zone.
        /// </summary>
        private Sprite m_Sprite;

        #endregion

        #region Loading

        /// <summary>
        /// Unloads whatever was there and loads a fresh scene, as a launch of the app does.
        /// </summary>
        public static Scene Load()
        {
            // Clearing first means a second Load starts from an empty host instead of adding a
            // second copy of every object.
            Host.Unload();
            Scene scene = new Scene();
            // Build is passed as a callback rather than called here; the returned Scene's fields
            // are set by that callback.
            Host.LoadScene(scene.Build, typeof(GameController).Assembly);
            return scene;
        }

        private void Build()
        {
            m_Prefabs = Root("Prefabs").transform;
            // A 100×100 texture at 100 pixels per unit with a centred pivot gives a sprite one
            // world unit square.
            m_Sprite = Sprite.Create(new Texture2D(100, 100) { name = "Blank" }, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100);

            // Camera
            GameObject cameraObject = Root("Main Camera");
            cameraObject.tag = "MainCamera";
            // An orthographic size of 8 is half the view height, so 16 units are visible
            // vertically.
            cameraObject.transform.position = new Vector3(0, 0, -10);
            cameraObject.AddComponent<Camera>().orthographicSize = 8;
            MainCamera mainCamera = cameraObject.AddComponent<MainCamera>();

            // Game and its managers
            GameObject gameObject = Root("Game");
            // All managers share the Game object, so they wake together when it is activated
            // second.
            Game = gameObject.AddComponent<GameController>();
            NativeHelper = gameObject.AddComponent<NativeHelper>();
            gameObject.AddComponent<SoundManager>();
            gameObject.AddComponent<AudioSource>();
            AdManager = gameObject.AddComponent<AdManager>();
            IAPManager = gameObject.AddComponent<GameIAPManager>();
            Animations = gameObject.AddComponent<UIAnimationController>();
            gameObject.AddComponent<LocalizationManager>();

            AdManager.m_PublisherID = "publisher";
            AdManager.m_EnableBanners = true;
            AdManager.m_EnableVideoInterstitials = true;
            AdManager.m_EnableRewardedAds = true;
            AdManager.m_FirstFullScreenRegardlessOfTime = true;
            AdManager.m_TimeBetweenFullScreenAds = 60;
            // These lists start empty but must exist, because BuildLobby adds the no-ads button to
            // m_NoAdsElements.
            AdManager.m_TestDevices = new List<string>();
            AdManager.m_NoAdsElements = new List<GameObject>();
            IAPManager.m_RestorePurchasesButtons = new List<GameObject>();

            Game.m_Camera = mainCamera;
            Game.m_GameOverDelay = 1f;
            Game.m_StarBurstSound = new AudioClip("StarBurst");
            Game.m_ObjectLeftMaterial = new Material("ObjectLeft");
            Game.m_ObjectRightMaterial = new Material("ObjectRight");
            Game.m_ObjectLeftMaterialUI = new Material("ObjectLeftUI");
            Game.m_ObjectRightMaterialUI = new Material("ObjectRightUI");
            Game.m_ButtonOutlineMaterial = new Material("ButtonOutline");
            Game.m_ButtonContentMaterial = new Material("ButtonContent");
            Game.m_TextMaterial = new Material("Text");
            Game.m_TextMeshProMaterial = new Material("TextMeshPro");
            Game.m_TextMeshProRestorePurchaseMaterial = new Material("TextMeshProRestorePurchase");
            Game.m_ShopHeaderTextMaterial = new Material("ShopHeaderText");
            Game.m_ShopHeaderBGMaterial = new Material("ShopHeaderBG");
            Game.m_SpikesMaterial = new Material("Spikes");
            // Runs after Game exists because it writes the skin lists onto it.
            BuildSkins();

            GameObject primitiveNative = Root("PrimitiveNative");
            primitiveNative.AddComponent<PrimitiveNative>();

            GameObject world = Root("World");
            BuildWorld(world.transform);

            GameObject ui = Root("UI");
            BuildUI(ui.transform);
            BuildEvents();

            // Activation comes last, after every field and event is set. The Prefabs root is not
            // in this list and stays inactive.
            cameraObject.SetActive(true);
            gameObject.SetActive(true);
            primitiveNative.SetActive(true);
            world.SetActive(true);
            ui.SetActive(true);
            // Runs after activation. The tile grids are built empty, so any tiles to rename are
            // children added once the UI is active.
            NameShopTiles();
        }

        #endregion

        #region Skins

        private void BuildSkins()
        {
            // Seven object skins in this order. The first four unlock with stars, Like uses its
            // own method, and Gift and Diamond unlock through the wheel.
            ObjectSkinList objects = ScriptableObject.CreateInstance<ObjectSkinList>();
            objects.SkinList = new List<ObjectSkin>
            {
                ObjectSkin("Ball", UnlockType.Stars),
                ObjectSkin("Square", UnlockType.Stars),
                ObjectSkin("Triangle", UnlockType.Stars),
                ObjectSkin("Heart", UnlockType.Stars),
                ObjectSkin("Like", UnlockType.Facebook),
                ObjectSkin("Gift", UnlockType.Wheel),
                ObjectSkin("Diamond", UnlockType.Wheel)
            };
            Game.m_ObjectSkinList = objects;

            EnvironmentSkinList environments = ScriptableObject.CreateInstance<EnvironmentSkinList>();
            // Three environments whose UnlockLevel rises 0, 10, 25 in list order. Each pair of
            // colours becomes the left and right object colours, and the left one also colours the
            // shop header.
            environments.SkinList = new List<EnvironmentSkin>
            {
                EnvironmentSkin("Stripes", 0, new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.5f, 0.9f)),
                EnvironmentSkin("Dots", 10, new Color(1f, 0.8f, 0.2f), new Color(0.4f, 0.8f, 0.4f)),
                EnvironmentSkin("Waves", 25, new Color(0.7f, 0.3f, 0.8f), new Color(0.2f, 0.8f, 0.8f))
            };
            Game.m_EnvironmentSkinList = environments;
        }

        private ObjectSkin ObjectSkin(string name, UnlockType unlock)
        {
            // Every asset is named after the skin: "Ball" gets graphic "BallGraphic" and clips
            // "BallOK" and "BallNOK".
            ObjectSkin skin = Asset<ObjectSkin>(name);
            skin.VectorGraphics = Asset<SVGAsset>(name + "Graphic");
            skin.SoundOK = new AudioClip(name + "OK");
            skin.SoundNOK = new AudioClip(name + "NOK");
            skin.UnlockMethod = unlock;
            return skin;
        }

        private EnvironmentSkin EnvironmentSkin(string name, int unlockLevel, Color left, Color right)
        {
            // Assets here are also named after the skin; "Dots" gets the icon "DotsIcon".
            EnvironmentSkin skin = Asset<EnvironmentSkin>(name);
            skin.UnlockLevel = unlockLevel;
            skin.ObjectColors = new List<Color> { left, right };
            skin.ButtonOutlineColor = Color.black;
            skin.ButtonContentColor = Color.white;
            skin.TextColor = Color.black;
            skin.ShopHeaderTextColor = Color.white;
            skin.ShopHeaderBGColor = left;
            skin.CameraBackColor = new Color(0.95f, 0.95f, 0.95f);
            skin.SpikesColor = Color.black;
            skin.StoreIcon = Asset<SVGAsset>(name + "Icon");

            // The environment prefab is loaded on demand from its Resources path.
            string path = "Environments/" + name;
            // The path field is non-public, so reflection writes it. If the field is renamed,
            // GetField returns null and this line throws. For "Dots" the path is
            // "Environments/Dots".
            typeof(EnvironmentSkin).GetField("m_EnvironmentPrefabPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(skin, path);
            GameObject environment = Node(name + "Environment", m_Prefabs);
            environment.AddComponent<Canvas>();
            // Registering the same path lets a load of "Environments/Dots" return the
            // DotsEnvironment node under Prefabs.
            Host.RegisterResource(path, environment);

            // Each environment also brings a panel template with a pictogram, kept under the
            // inactive Prefabs root.
            GameObject panel = Node(name + "Panel", m_Prefabs);
            panel.AddComponent<ObjectPanel>().m_Pictogram = Graphic<SVGImage>("Pictogram", panel.transform);
            skin.PanelPrefab = panel;
            return skin;
        }

        #endregion

        #region World

        private void BuildWorld(Transform world)
        {
            Game.m_EnvironmentSkinTransform = Node("Environment", world).transform;

            // The ball, its pool and the spawn zone at the top
            GameObject ball = Node("Ball", m_Prefabs);
            ball.AddComponent<Rigidbody2D>();
            // A radius of 0.5 makes the ball one world unit across, the same size as the blank
            // zone sprite.
            ball.AddComponent<CircleCollider2D>().radius = 0.5f;
            ball.AddComponent<SVGRenderer>();
            ball.AddComponent<DedicatedSoundEntity>();
            ball.AddComponent<FallingObject>().m_SwipeSound = new AudioClip("Swipe");

            // The spawn zone keeps the default tag and gets no trigger collider, unlike the three
            // sorting zones.
            GameObject spawn = Zone("SpawnZone", world, "Untagged", false);
            SpawnZone = spawn.AddComponent<SpawnZone>();
            SpawnZone.m_Positionning = GameplayZone.OutOfScreenPositionning.Top;
            // Ten balls are pooled at the start.
            SpawnZone.m_FallingObjectsPool = Pool("BallPool", world, ball, 10);
            // Both first-ball places lie on the centre line, 2 and 5 units below the origin.
            SpawnZone.m_FirstBallLobbyTransform = (RectTransform)Node("FirstBallHome", world, 0, -2).transform;
            SpawnZone.m_FirstBallGameOverTransform = (RectTransform)Node("FirstBallGameOver", world, 0, -5).transform;
            Game.m_SpawnZone = SpawnZone;

            // The side and bottom zones
            GameObject okParticle = Node("OKParticle", m_Prefabs);
            okParticle.AddComponent<ParticleSystem>();
            okParticle.AddComponent<PooledParticle>();
            // Each sorting zone is tagged with its own name: "LeftZone", "RightZone" or
            // "DeathZone".
            Sorting("LeftZone", world, GameplayZone.OutOfScreenPositionning.Left, okParticle);
            Sorting("RightZone", world, GameplayZone.OutOfScreenPositionning.Right, okParticle);
            Sorting("DeathZone", world, GameplayZone.OutOfScreenPositionning.Bottom, okParticle);

            // Tutorial: the ball stops in the trigger zone; the helper zone lies below it
            Game.m_TutorialTriggerZone = Trigger("TutorialZone", world, 0);
            Game.m_TutorialHelperZone = Trigger("HelperZone", world, -3);
            GameObject arrows = Node("HelperArrows", world);
            Node("Left", arrows.transform, -3, 0);
            Node("Right", arrows.transform, 3, 0);
            // The arrows sit 3 units either side of centre and start hidden.
            arrows.SetActive(false);
            Game.m_HelperArrowsTransform = arrows.transform;
        }

        private GameObject Zone(string name, Transform parent, string tag, bool collider)
        {
            GameObject zone = Node(name, parent);
            zone.tag = tag;
            // Every zone draws the shared blank sprite. Only zones asked for a collider get a
            // trigger box.
            zone.AddComponent<SpriteRenderer>().sprite = m_Sprite;
            if (collider)
            {
                zone.AddComponent<BoxCollider2D>().isTrigger = true;
            }
            return zone;
        }

        private void Sorting(string name, Transform parent, GameplayZone.OutOfScreenPositionning position, GameObject okParticle)
        {
            // Passing the name as the tag keeps each sorting zone's tag equal to its name.
            GameObject zone = Zone(name, parent, name, true);
            zone.AddComponent<DedicatedSoundEntity>();
            GameplayZone behaviour = zone.AddComponent<GameplayZone>();
            behaviour.m_Positionning = position;
            behaviour.m_NOKSound = new AudioClip("NOK");
            // Four OK particles are pooled per zone and parented to it. The NOK effect is a single
            // particle system rather than a pool.
            behaviour.m_OKParticlePool = Pool(name + "OKParticles", zone.transform, okParticle, 4);
            behaviour.m_NOKParticleSystem = Node(name + "NOKParticles", zone.transform).AddComponent<ParticleSystem>();
        }

        private GameObject Trigger(string tag, Transform parent, float y)
        {
            // The name and the tag are the same string.
            GameObject zone = Node(tag, parent, 0, y);
            zone.tag = tag;
            BoxCollider2D box = zone.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(9, 0.5f);
            // The zone starts inactive, so its 9×0.5 trigger does nothing until something
            // activates it.
            zone.SetActive(false);
            return zone;
        }

        #endregion

        #region UI

        private void BuildUI(Transform ui)
        {
            // The UIManager sits on the UI root, so it wakes when that root is activated last.
            UIManager manager = ui.gameObject.AddComponent<UIManager>();
            Game.m_UIBehaviour = manager;

            // Score during play
            GameObject gameCanvas = Node("GameCanvas", ui);
            GameCanvasBehaviour gameBehaviour = gameCanvas.AddComponent<GameCanvasBehaviour>();
            gameBehaviour.m_Score = Label("Score", gameCanvas.transform, "0", 0, 6);
            // The score stays hidden until the StartGame or StartFirstGame event shows it.
            gameBehaviour.m_Score.gameObject.SetActive(false);
            manager.m_GameCanvasBehaviour = gameBehaviour;

            // Order matters here. Stars must exist before Custo looks up "StarCounter" by name,
            // Panels must exist before Custo copies its dead zones, and every Screen call must
            // fill Screens before BuildEvents reads it.
            manager.m_StarsBehaviour = BuildStars(ui);
            manager.m_PanelBehaviour = Panels = BuildPanels(ui);
            manager.m_LobbyCanvasBehaviour = BuildLobby(ui);
            manager.m_CustoCanvasBehaviour = Custo = BuildCusto(ui);
            BuildStore(ui);
            Wheel = BuildWheel(ui);
            manager.m_SaveMeCanvasBehaviour = BuildSaveMe(ui);

            GameObject pause = Screen("Pause", ui);
            // Pause is a Screen, so it starts hidden and takes part in the back-stack transitions.
            Button("ResumeButton", pause.transform, Game.Unpause);
            manager.m_PauseCanvas = pause;

            GameObject tutorial = Screen("Tutorial", ui);
            manager.m_TutorialCanvas = tutorial;
            manager.m_CircleMask = (RectTransform)Node("CircleMask", tutorial.transform).transform;
            // The three hints start hidden. BuildEvents finds them by these names under Tutorial,
            // so the names must stay as they are.
            Label("SwipeLeftHint", tutorial.transform, "Swipe left!", 0, 2).gameObject.SetActive(false);
            Label("SwipeRightHint", tutorial.transform, "Swipe right!", 0, 2).gameObject.SetActive(false);
            Label("ReadyGo", tutorial.transform, "Ready? Go!", 0, 2).gameObject.SetActive(false);
        }

        private StarCanvasBehaviour BuildStars(Transform ui)
        {
            GameObject canvas = Node("Stars", ui);
            StarCanvasBehaviour stars = canvas.AddComponent<StarCanvasBehaviour>();
            Button counter = Button("StarCounter", canvas.transform, null);
            counter.transform.localPosition = new Vector3(3.5f, 7.5f, 0);
            counter.gameObject.AddComponent<UIPositionStorer>();
            // Clicking the counter peeks and then pushes the Store back screen, the same pair of
            // listeners BackStackButton wires.
            counter.onClick.AddPersistentListener<string>(Animations.PeekBackEvent, "Store");
            counter.onClick.AddPersistentListener<string>(Animations.PushBackScreen, "Store");
            stars.m_StoreAccess = counter;
            stars.m_WidgetTransform = (RectTransform)counter.transform;
            stars.m_StarTransform = (RectTransform)Node("StarIcon", counter.transform).transform;
            stars.m_StarText = Label("StarCount", counter.transform, "x0", 0, 0);
            // Twenty rewarded stars are pooled from a fresh template. BuildWheel makes its own
            // template and pool.
            stars.m_RewardedStarPool = Pool("RewardedStars", canvas.transform, RewardedStar(), 20);
            stars.m_BurstSound = new AudioClip("Burst");
            return stars;
        }

        private GameObject RewardedStar()
        {
            GameObject star = Node("RewardedStar", m_Prefabs);
            RewardedStarBehaviour behaviour = star.AddComponent<RewardedStarBehaviour>();
            // The curves are linear: trail speed goes from 0 to 1 and scale from 1 down to 0.5,
            // with no sideways or vertical displacement.
            behaviour.m_TrailSpeedCurve = AnimationCurve.Linear(0, 0, 1, 1);
            behaviour.m_TrailScaleCurve = AnimationCurve.Linear(0, 1, 1, 0.5f);
            behaviour.m_TrailDisplacementXCurve = AnimationCurve.Linear(0, 0, 1, 0);
            behaviour.m_TrailDisplacementYCurve = AnimationCurve.Linear(0, 0, 1, 0);
            behaviour.m_Duration = 0.6f;
            behaviour.m_MaxConeAngle = 60;
            behaviour.m_Velocity = 2;
            behaviour.m_MaxScaleNoise = 0.2f;
            behaviour.m_MaxDurationNoise = 0.2f;
            return star;
        }

        private PanelCanvasBehaviour BuildPanels(Transform ui)
        {
            GameObject canvas = Node("Panels", ui);
            PanelCanvasBehaviour panels = canvas.AddComponent<PanelCanvasBehaviour>();
            GameObject zone = Node("PanelZone", canvas.transform);
            panels.m_PanelZone = (RectTransform)zone.transform;
            // The slots sit 4 units left and right of centre. Each slot's ObjectPanel goes through
            // the out argument straight into the behaviour's field.
            panels.m_LeftPanelTransform = PanelSlot("LeftPanelSlot", zone.transform, -4, out panels.m_LeftPanel);
            panels.m_RightPanelTransform = PanelSlot("RightPanelSlot", zone.transform, 4, out panels.m_RightPanel);
            // The spikes sit 7.5 units below the panel zone.
            panels.m_SpikesTransform = Node("Spikes", zone.transform, 0, -7.5f).transform;
            panels.m_SpikesTransform.gameObject.AddComponent<UIPositionStorer>();
            // Two dead zones of equal width, with heights 1.5 and 2. BuildCusto hands these same
            // two objects to the shop.
            panels.m_niP10_AdDeadZone = DeadZone("AdDeadZone", canvas.transform, 1.5f);
            panels.m_iP10_AdDeadZone = DeadZone("AdDeadZoneTall", canvas.transform, 2f);
            panels.m_iP10GreyBG = Node("TallScreenBackground", canvas.transform);
            // Starts hidden.
            panels.m_iP10GreyBG.SetActive(false);
            return panels;
        }

        private Transform PanelSlot(string name, Transform parent, float x, out ObjectPanel panel)
        {
            GameObject slot = Node(name, parent, x, 0);
            slot.AddComponent<UIPositionStorer>();
            GameObject panelObject = Node("Panel", slot.transform);
            panel = panelObject.AddComponent<ObjectPanel>();
            panel.m_Pictogram = Graphic<SVGImage>("Pictogram", panelObject.transform);
            return slot.transform;
        }

        private RectTransform DeadZone(string name, Transform parent, float height)
        {
            RectTransform zone = (RectTransform)Node(name, parent).transform;
            // Every dead zone is 10 units wide.
            zone.sizeDelta = new Vector2(10, height);
            return zone;
        }

        private LobbyCanvasBehaviour BuildLobby(Transform ui)
        {
            GameObject canvas = Node("Lobby", ui);
            LobbyCanvasBehaviour lobby = canvas.AddComponent<LobbyCanvasBehaviour>();

            // Home is added to Screens directly rather than through Screen, so it is the only
            // screen that starts shown.
            GameObject home = Node("Home", canvas.transform);
            lobby.m_HomeCanvas = home.AddComponent<Canvas>();
            Label("Title", home.transform, "SORT THE BALLS", 0, 5);
            Screens["Home"] = home;

            // GameOver starts hidden; the GameOver animation events show it.
            GameObject gameOver = Screen("GameOver", canvas.transform);
            lobby.m_GameOverCanvas = gameOver.AddComponent<Canvas>();
            lobby.m_BestOnlyObject = Node("BestOnly", gameOver.transform);
            Label("NewBest", lobby.m_BestOnlyObject.transform, "NEW BEST!", 0, 5);
            lobby.m_BestAndLastObject = Node("BestAndLast", gameOver.transform);
            lobby.m_GameOverScore = Label("LastScore", lobby.m_BestAndLastObject.transform, "0", 0, 5);
            // Both best-score labels are listed, one for each layout: BestOnly and BestAndLast.
            lobby.m_BestScore = new List<Text>
            {
                Label("BestOnlyScore", lobby.m_BestOnlyObject.transform, "0", 0, 4),
                Label("BestScore", lobby.m_BestAndLastObject.transform, "0", 0, 4)
            };
            lobby.m_NewEnvironmentUnlocked = Label("NewEnvironmentUnlocked", gameOver.transform, "New environment unlocked!", 0, 3).gameObject;
            lobby.m_NewEnvironmentUnlocked.SetActive(false);

            GameObject watchOrNoAds = Node("WatchOrNoAds", gameOver.transform, 0, 1);
            WatchOrNoAdsButton swap = watchOrNoAds.AddComponent<WatchOrNoAdsButton>();
            Button watch = Button("WatchVideoButton", watchOrNoAds.transform, null);
            // The watch button passes its own transform to ShowCurrencyVideo.
            watch.onClick.AddPersistentListener<Transform>(NativeHelper.ShowCurrencyVideo, watch.transform);
            swap.m_WatchAdButton = watch.gameObject;
            swap.m_NoAdsButton = Button("NoAdsButton", watchOrNoAds.transform, NativeHelper.BuyNoAdsLobby).gameObject;
            lobby.m_WatchOrNoAdsButton = swap;
            NativeHelper.m_WatchOrNoAdsBehaviour = swap;
            NativeHelper.m_NoAdsLobbyButtonTransform = swap.m_NoAdsButton.transform;
            // Relies on the list created in Build.
            AdManager.m_NoAdsElements.Add(swap.m_NoAdsButton);

            Button share = Button("ShareButton", gameOver.transform, NativeHelper.Share);
            share.transform.localPosition = new Vector3(3, -1, 0);
            lobby.m_ShareButtonAnimator = share.gameObject.AddComponent<Animator>();
            // The polaroid's destination is the share button, and the lobby and NativeHelper share
            // the one instance.
            lobby.m_Polaroid = NativeHelper.m_Polaroid = Polaroid(gameOver.transform, share.transform);
            NativeHelper.m_DefaultSharePicture = new Texture2D(64, 64) { name = "DefaultShare" };
            NativeHelper.m_SmallIconNotification = new Texture2D(16, 16) { name = "notification_icon" };

            // The buttons along the bottom
            GameObject bottom = Node("BottomButtons", canvas.transform, 0, -7);
            lobby.m_BottomButtonPanel = bottom.transform;
            // Shop and Gift go through the back stack to the Custo and Wheel screens, whose names
            // must match keys in Screens.
            Button shop = BackStackButton("ShopButton", bottom.transform, "Custo");
            lobby.m_CustoButtonAnimator = shop.gameObject.AddComponent<Animator>();
            lobby.m_CustoButtonImages = new List<SVGImage> { Graphic<SVGImage>("Left", shop.transform), Graphic<SVGImage>("Right", shop.transform) };
            lobby.m_NewEnvironmentUnlocked_LockIcon = Node("NewEnvironmentLock", shop.transform);
            lobby.m_GiftButtonAnimator = BackStackButton("GiftButton", bottom.transform, "Wheel").gameObject.AddComponent<Animator>();
            Button("LeaderboardButton", bottom.transform, NativeHelper.ShowLeaderboards);
            Button("RateButton", bottom.transform, NativeHelper.Rate);
            Button sound = Button("SoundButton", bottom.transform, null);
            // Clicks go to the multi-state button. Each of its two states, SoundOn and SoundOff,
            // calls ToggleSound when entered.
            MultiStateButton states = sound.gameObject.AddComponent<MultiStateButton>();
            sound.onClick.AddPersistentListener(states.Click);
            foreach (string state in new[] { "SoundOn", "SoundOff" })
            {
                MultiStateButton.ButtonState buttonState = new MultiStateButton.ButtonState { m_Graphic = Label(state, sound.transform, state == "SoundOn" ? "Sound on" : "Sound off", 0, 0).gameObject };
                buttonState.m_Graphic.AddComponent<UISingleAnimationComponent>();
                buttonState.m_OnEnter.AddPersistentListener(Game.GetComponent<SoundManager>().ToggleSound);
                states.m_States.Add(buttonState);
            }
            lobby.m_SoundButton = states;

            // The first ball's places and the swipe hint
            lobby.m_FirstBallHomeTransform = SpawnZone.m_FirstBallLobbyTransform;
            lobby.m_FirstBallGameOverTransform = SpawnZone.m_FirstBallGameOverTransform;
            lobby.m_SwipeTutoText = Label("SwipeText", canvas.transform, "Swipe to sort the ball", 0, 0).transform;
            lobby.m_SwipeLeftTutoArrow = Node("SwipeLeftArrow", canvas.transform, -2, 0).transform;
            lobby.m_SwipeRightTutoArrow = Node("SwipeRightArrow", canvas.transform, 2, 0).transform;
            // The swipe hint text and arrows start hidden; the TutorialSwipe..._NoPanel events
            // show and hide them.
            lobby.m_SwipeTutoText.gameObject.SetActive(false);
            lobby.m_SwipeLeftTutoArrow.gameObject.SetActive(false);
            lobby.m_SwipeRightTutoArrow.gameObject.SetActive(false);
            return lobby;
        }

        private Polaroid Polaroid(Transform gameOver, Transform destination)
        {
            // The screenshot region is 540×960, a 9:16 shape, and starts hidden like the polaroid
            // itself.
            GameObject region = Node("ScreenshotRegion", gameOver);
            ((RectTransform)region.transform).sizeDelta = new Vector2(540, 960);
            region.AddComponent<Image>();
            ScreenshotRegion screenshotRegion = region.AddComponent<ScreenshotRegion>();
            region.SetActive(false);

            GameObject polaroidObject = Node("Polaroid", gameOver);
            Polaroid polaroid = polaroidObject.AddComponent<Polaroid>();
            polaroid.m_Duration = 1f;
            polaroid.m_Delay = 0.5f;
            polaroid.m_FlashSpeed = 2f;
            polaroid.m_MovementCurve = AnimationCurve.Linear(0, 0, 1, 1);
            polaroid.m_DisplacementCurve = AnimationCurve.Linear(0, 0, 1, 0);
            // Over its duration of 1, scale shrinks from 1 to 0.2 and rotation grows to 0.05,
            // while displacement stays at 0.
            polaroid.m_ScaleCurve = AnimationCurve.Linear(0, 1, 1, 0.2f);
            polaroid.m_RotationCurve = AnimationCurve.Linear(0, 0, 1, 0.05f);
            polaroid.m_DestinationTransform = destination;
            polaroid.m_ScreenshotRegion = screenshotRegion;
            polaroid.m_FlashEffect = Flash("PolaroidFlash", gameOver);
            polaroid.m_Sound = new AudioClip("Camera");
            polaroidObject.SetActive(false);
            return polaroid;
        }

        private CustoCanvasBehaviour BuildCusto(Transform ui)
        {
            GameObject canvas = Screen("Custo", ui);
            canvas.AddComponent<DedicatedSoundEntity>();
            CustoCanvasBehaviour custo = canvas.AddComponent<CustoCanvasBehaviour>();
            custo.m_HeaderCountText = Label("ShopCount", canvas.transform, string.Empty, 0, 7);
            // Found by name among all objects, so BuildStars must already have run; otherwise this
            // is null.
            custo.m_StarWidgetButton = GameObjectFind<Button>("StarCounter");

            GameObject scroll = Node("ScrollZone", canvas.transform);
            custo.m_ScrollZone = (RectTransform)scroll.transform;
            // The scroll zone is 10 by 12 units.
            custo.m_ScrollZone.sizeDelta = new Vector2(10, 12);
            custo.m_ScrollRect = scroll.AddComponent<ScrollRect>();
            custo.m_ScrollToBottomAnimation = AnimationCurve.Linear(0, 1, 1, 0);
            custo.m_niP10_AdDeadZone = Panels.m_niP10_AdDeadZone;
            custo.m_iP10_AdDeadZone = Panels.m_iP10_AdDeadZone;

            GameObject content = Node("ShopContent", scroll.transform);
            custo.m_ShopContentTransform = content.transform;
            BaseCustomLayoutHelper layout = content.AddComponent<BaseCustomLayoutHelper>();
            layout.m_Columns = 1;
            // Both grids start with a disabled Canvas, so Player sees none of their buttons until
            // that canvas is enabled.
            custo.m_ObjectTilesTransform = TilesGrid("ObjectTiles", content.transform);
            custo.m_EnvironmentTilesTransform = TilesGrid("EnvironmentTiles", content.transform);
            // The tile templates live under the inactive Prefabs root.
            custo.m_ObjectButtonTile = ObjectTile();
            custo.m_EnvironmentButtonTile = EnvironmentTile();

            Button doubleStars = Button("ShopDoubleStarsButton", content.transform, null);
            CustoDoubleStarsButton doubleStarsBehaviour = doubleStars.gameObject.AddComponent<CustoDoubleStarsButton>();
            doubleStarsBehaviour.m_PriceText = Label("Price", doubleStars.transform, string.Empty, 0, 0);
            doubleStars.onClick.AddPersistentListener(doubleStarsBehaviour.BuyProduct);
            custo.m_DoubleStarsButton = doubleStars.gameObject;
            UISingleAnimationComponent doubleStarsAnimation = doubleStars.gameObject.AddComponent<UISingleAnimationComponent>();

            GameObject tabs = Node("Tabs", canvas.transform, 0, 6);
            TabWidget tabWidget = m_Tabs = tabs.AddComponent<TabWidget>();
            tabWidget.m_Layout = layout;
            // The tab widget, the double-stars animation and the shop canvas are linked here, and
            // m_Tabs keeps the widget for BuildEvents.
            tabWidget.m_DoubleStarsButtonAnimation = doubleStarsAnimation;
            tabWidget.m_CustoCanvas = custo;
            Tab("ObjectsTab", tabs.transform, custo.m_ObjectTilesTransform);
            GameObject environmentsTab = Tab("EnvironmentsTab", tabs.transform, custo.m_EnvironmentTilesTransform);
            custo.m_NewEnvironmentNotification = Node("NewEnvironmentNotification", environmentsTab.transform);
            custo.m_NewEnvironmentScaleLoop = custo.m_NewEnvironmentNotification.AddComponent<UILoopAnimation>();

            custo.m_PopSound = new AudioClip("Pop");
            custo.m_SelectSound = new AudioClip("Select");
            custo.m_UnlockSound = new AudioClip("Unlock");
            custo.m_Flash = Flash("ShopFlash", canvas.transform);
            custo.m_StarParticles = Node("UnlockParticles", canvas.transform).AddComponent<ParticleSystem>();
            // Closing the shop calls Animations.Back, as the store and wheel close buttons do.
            Button("ShopCloseButton", canvas.transform, Animations.Back);
            IAPManager.m_CustoCanvas = custo;
            return custo;
        }

        private Transform TilesGrid(string name, Transform parent)
        {
            GameObject grid = Node(name, parent);
            // The disabled Canvas hides the grid and every tile in it from Player's visibility
            // check.
            grid.AddComponent<Canvas>().enabled = false;
            return grid.transform;
        }

        private GameObject Tab(string name, Transform parent, Transform tiles)
        {
            Button tab = Button(name, parent, null);
            tab.gameObject.AddComponent<SVGImage>();
            TabButtonWidget widget = tab.gameObject.AddComponent<TabButtonWidget>();
            widget.m_TilesTransform = tiles;
            tab.onClick.AddPersistentListener(widget.ButtonAction);
            return tab.gameObject;
        }

        private GameObject ObjectTile()
        {
            GameObject tile = Node("ObjectTile", m_Prefabs);
            tile.AddComponent<UISingleAnimationComponent>();
            ObjectShopTile behaviour = tile.AddComponent<ObjectShopTile>();
            // Once NameShopTiles renames a tile after its skin, this button's path ends
            // "Square/Unlock" for the Square skin, which is the form Player.Tap matches.
            Button unlock = Button("Unlock", tile.transform, behaviour.TryUnlock);
            behaviour.m_LockedObject = unlock.gameObject;
            // Three lock badges sit under the Unlock button.
            behaviour.m_StarLockObject = Node("StarLock", unlock.transform);
            behaviour.m_StarText = Graphic<TMP_Text>("Price", behaviour.m_StarLockObject.transform);
            behaviour.m_FacebookLockObject = Node("FacebookLock", unlock.transform);
            behaviour.m_GiftLockObject = Node("GiftLock", unlock.transform);
            Button select = Button("Select", tile.transform, behaviour.Select);
            behaviour.m_UnlockedObject = select.gameObject;
            behaviour.m_LeftImageObject = Graphic<SVGImage>("Left", select.transform);
            behaviour.m_RightImageObject = Graphic<SVGImage>("Right", select.transform);
            behaviour.m_SelectedOutline = Label("Selected", select.transform, "selected", 0, 0).gameObject;
            behaviour.m_InactiveOutline = Node("Outline", select.transform);
            return tile;
        }

        private GameObject EnvironmentTile()
        {
            GameObject tile = Node("EnvironmentTile", m_Prefabs);
            tile.AddComponent<UISingleAnimationComponent>();
            EnvironmentShopTile behaviour = tile.AddComponent<EnvironmentShopTile>();
            GameObject locked = Node("Locked", tile.transform);
            behaviour.m_LockedObject = locked;
            // The Reveal button calls RemoveLock, and ScoreLock shows a text looked up by its
            // localization key.
            behaviour.m_ClickLockObject = Button("Reveal", locked.transform, behaviour.RemoveLock).gameObject;
            Text score = Label("ScoreLock", locked.transform, string.Empty, 0, 0);
            score.gameObject.AddComponent<LocalizedText>().m_Key = "text_Environment_Score";
            behaviour.m_ScoreLockObject = score.gameObject;
            behaviour.m_ScoreText = score.GetComponent<LocalizedText>();
            Button select = Button("Select", tile.transform, behaviour.Select);
            behaviour.m_UnlockedObject = select.gameObject;
            behaviour.m_EnvironmentImageObject = Graphic<SVGImage>("Icon", select.transform);
            behaviour.m_SelectedOutline = Label("Selected", select.transform, "selected", 0, 0).gameObject;
            behaviour.m_InactiveOutline = Node("Outline", select.transform);
            return tile;
        }

        /// <summary>
        /// Each shop tile is named after its skin, so the player can tell them apart.
        /// </summary>
        private void NameShopTiles()
        {
            // Every direct child of each grid must carry its tile behaviour with a linked skin. A
            // child without one makes GetComponent return null, and the line throws.
            foreach (Transform tile in Custo.m_ObjectTilesTransform)
            {
                tile.name = tile.GetComponent<ObjectShopTile>().m_LinkedSkin.Name;
            }
            foreach (Transform tile in Custo.m_EnvironmentTilesTransform)
            {
                tile.name = tile.GetComponent<EnvironmentShopTile>().m_LinkedSkin.Name;
            }
        }

        private void BuildStore(Transform ui)
        {
            GameObject canvas = Screen("Store", ui);
            StoreCanvasBehaviour store = canvas.AddComponent<StoreCanvasBehaviour>();
            // Four store buttons. DoubleStars carries a star value of 0, and the three packs take
            // their values from GameIAPManager constants.
            store.m_StarsDoubledButton = StoreButton("DoubleStars", canvas.transform, "doublestars", 0).gameObject;
            FlashEffect flash = Flash("DoubleStarsFlash", canvas.transform);
            DoubleStarsFlash doubleStarsFlash = store.m_StarsDoubledButton.AddComponent<DoubleStarsFlash>();
            doubleStarsFlash.m_FlashEffect = flash;
            doubleStarsFlash.m_ParticleSystem = Node("DoubleStarsParticles", canvas.transform).AddComponent<ParticleSystem>();
            store.m_NoAdsButton = StoreButton("NoAdsPack", canvas.transform, "noads_starpack", GameIAPManager.c_IAP_NoAdsPackValue).gameObject;
            StoreButton("StarsPack1", canvas.transform, "stars_pack1", GameIAPManager.c_IAP_SmallStarPackValue);
            StoreButton("StarsPack2", canvas.transform, "stars_pack2", GameIAPManager.c_IAP_BigStarPackValue);
            Button("RestoreButton", canvas.transform, IAPManager.RestorePurchases);
            Button("StoreCloseButton", canvas.transform, Animations.Back);
            IAPManager.m_StoreCanvas = store;
        }

        private StoreButton StoreButton(string name, Transform parent, string productID, int starValue)
        {
            Button button = Button(name, parent, null);
            button.gameObject.AddComponent<CanvasGroup>();
            StoreButton storeButton = button.gameObject.AddComponent<StoreButton>();
            storeButton.m_ProductID = productID;
            storeButton.m_StarValue = starValue;
            // Every store button is marked as an in-app purchase, gets an empty price label and a
            // hidden check mark, and calls PurchaseProduct on click.
            storeButton.m_IsIAP = true;
            storeButton.m_PriceText = Label("Price", button.transform, string.Empty, 0, 0);
            storeButton.m_CheckImage = Node("Check", button.transform);
            storeButton.m_CheckImage.SetActive(false);
            button.onClick.AddPersistentListener(storeButton.PurchaseProduct);
            return storeButton;
        }

        private WheelCanvasBehaviour BuildWheel(Transform ui)
        {
            GameObject canvas = Screen("Wheel", ui);
            WheelCanvasBehaviour wheel = canvas.AddComponent<WheelCanvasBehaviour>();
            wheel.m_NativeHelper = NativeHelper;
            wheel.m_CursorSound = new AudioClip("Cursor");

            // The first wheel sits 2 units above centre and the second 2 below. Each wheel's
            // button goes straight into the canvas behaviour's field.
            FirstWheelBehaviour first = WheelObject<FirstWheelBehaviour>("FirstWheel", canvas.transform, 2, out wheel.m_FirstWheelButton);
            first.m_SpecialSegment = Node("SpecialSegment", first.transform);
            first.m_ReplacementSegment = Node("ReplacementSegment", first.transform);
            wheel.m_FirstWheel = first;
            wheel.m_SecondWheel = WheelObject<SecondWheelBehaviour>("SecondWheel", canvas.transform, -2, out wheel.m_SecondWheelButton);

            Button collect = Button("CollectButton", canvas.transform, null);
            // The collect button sits 5 units below centre, under both wheels.
            collect.transform.localPosition = new Vector3(0, -5, 0);
            CollectButtonBehaviour collectBehaviour = collect.gameObject.AddComponent<CollectButtonBehaviour>();
            collect.onClick.AddPersistentListener(collectBehaviour.Collect);
            Text count = Label("CollectCount", collect.transform, string.Empty, 0, 0);
            collectBehaviour.m_StarText = count.gameObject.AddComponent<LocalizedText>();
            collectBehaviour.m_StarText.m_Key = "text_Collect_Stars";
            // A second rewarded-star pool with its own template, separate from the one built in
            // BuildStars.
            collectBehaviour.m_RewardedStarPool = Pool("WheelStars", canvas.transform, RewardedStar(), 20);
            collectBehaviour.m_WheelCenter = first.transform;
            collectBehaviour.m_NativeHelper = NativeHelper;
            wheel.m_CollectButton = collectBehaviour;

            // One button is shared by the wheel canvas and the collect behaviour, and its click
            // calls BonusSpin.
            wheel.m_BonusSpinButton = collectBehaviour.m_BonusSpinButton = Button("BonusSpinButton", canvas.transform, wheel.BonusSpin);
            Button("WheelCloseButton", canvas.transform, Animations.Back);
            return wheel;
        }

        private T WheelObject<T>(string name, Transform parent, float y, out Button button) where T : BaseWheelBehaviour
        {
            GameObject wheelObject = Node(name, parent, 0, y);
            wheelObject.AddComponent<CanvasGroup>();
            // Both the loop animation and the wheel behaviour start disabled.
            wheelObject.AddComponent<UILoopAnimation>().enabled = false;
            T wheel = wheelObject.AddComponent<T>();
            wheel.enabled = false;
            // The cursor and its rest position are siblings of the wheel, 1.5 units above it, not
            // children of it.
            wheel.m_Cursor = Node(name + "Cursor", parent, 0, y + 1.5f);
            wheel.m_CursorWantedTransform = Node(name + "CursorRest", parent, 0, y + 1.5f).transform;
            // The Button sits on the wheel object itself, so clicking the wheel calls its Click.
            button = wheelObject.AddComponent<Button>();
            button.onClick.AddPersistentListener(wheel.Click);
            return wheel;
        }

        private SaveMeCanvasBehaviour BuildSaveMe(Transform ui)
        {
            GameObject canvas = Screen("SaveMe", ui);
            SaveMeCanvasBehaviour saveMe = canvas.AddComponent<SaveMeCanvasBehaviour>();
            saveMe.m_TimerImage = Graphic<Image>("Timer", canvas.transform);
            saveMe.m_TimerText = Label("TimerText", canvas.transform, string.Empty, 0, 0);
            saveMe.m_NativeHelper = NativeHelper;
            Button("SaveMeButton", canvas.transform, saveMe.TrySaveMe);
            Button noThanks = Button("NoThanksButton", canvas.transform, null);
            // Declining passes false to DecideSaveMe.
            noThanks.onClick.AddPersistentListener<bool>(Game.DecideSaveMe, false);
            return saveMe;
        }

        #endregion

        #region Events

        /// <summary>
        /// The UI events the game fires: screens shown and hidden, play started and resumed.
        /// </summary>
        private void BuildEvents()
        {
            // Reads back what BuildUI stored, so this must run after BuildUI.
            LobbyCanvasBehaviour lobby = Game.m_UIBehaviour.m_LobbyCanvasBehaviour;
            GameObject tutorial = Game.m_UIBehaviour.m_TutorialCanvas;
            GameObject score = Game.m_UIBehaviour.m_GameCanvasBehaviour.m_Score.gameObject;
            GameObject gameOver = Screens["GameOver"];

            // Rounds
            foreach (string start in new[] { "StartGame", "StartFirstGame" })
            {
                // The two start events get the same four listeners in the same order.
                UnityEvent e = Event(start, 0);
                e.AddPersistentListener(lobby.FireHideArrowEvent);
                e.AddPersistentListener<bool>(gameOver.SetActive, false);
                e.AddPersistentListener(lobby.StartGame);
                e.AddPersistentListener<bool>(score.SetActive, true);
            }
            UnityEvent over = Event("GameOver", 0);
            over.AddPersistentListener<bool>(score.SetActive, false);
            over.AddPersistentListener<bool>(Screens["Home"].SetActive, false);
            over.AddPersistentListener<bool>(gameOver.SetActive, true);
            // One name can hold several entries. GameOver gets three, with delays 0, 0.1 and 0.5,
            // and controls are unpaused only in the last one.
            UnityEvent shown = Event("GameOver", 0.1f);
            shown.AddPersistentListener<bool>(lobby.gameObject.SetActive, true);
            shown.AddPersistentListener(lobby.InitializeNewEnvironmentLock);
            UnityEvent ready = Event("GameOver", 0.5f);
            ready.AddPersistentListener(lobby.ShowNewEnvironmentUnlocked);
            ready.AddPersistentListener(lobby.PreparePolaroid);
            ready.AddPersistentListener(SpawnZone.ShowBalls);
            ready.AddPersistentListener(lobby.FireShowArrowEvent);
            ready.AddPersistentListener(Game.UnpauseControls);

            // Swipe hint by the first ball
            foreach (string side in new[] { "Left", "Right" })
            {
                GameObject arrow = side == "Left" ? lobby.m_SwipeLeftTutoArrow.gameObject : lobby.m_SwipeRightTutoArrow.gameObject;
                UnityEvent show = Event("TutorialSwipe" + side + "_NoPanel", 0);
                show.AddPersistentListener<bool>(arrow.SetActive, true);
                show.AddPersistentListener<bool>(lobby.m_SwipeTutoText.gameObject.SetActive, true);
                UnityEvent hide = Event("TutorialSwipe" + side + "Done_NoPanel", 0);
                hide.AddPersistentListener<bool>(arrow.SetActive, false);
                hide.AddPersistentListener<bool>(lobby.m_SwipeTutoText.gameObject.SetActive, false);
            }

            // Save me
            Event("ShowSaveMe", 0).AddPersistentListener<bool>(Screens["SaveMe"].SetActive, true);
            Event("HideSaveMe", 0).AddPersistentListener<bool>(Screens["SaveMe"].SetActive, false);
            // SaveMe is shown and hidden only by its own events and is left out of the back-stack
            // transitions below.
            Event("SaveMeValidated", 0.5f).AddPersistentListener(Game.UnpauseRules);

            // Tutorial: the round starts, each hint unlocks the swipe, each swipe resumes play
            Event("StartTutorial", 0.5f).AddPersistentListener(Game.StartGame);
            Event("TutorialMaskLeft", 0).AddPersistentListener<bool>(tutorial.SetActive, true);
            foreach (string side in new[] { "Left", "Right" })
            {
                // Finds the hint labels by the names BuildUI gave them. If a label is renamed,
                // Find returns null and reading gameObject throws.
                GameObject hint = tutorial.transform.Find("Swipe" + side + "Hint").gameObject;
                Event("TutorialSwipe" + side, 0).AddPersistentListener<bool>(hint.SetActive, true);
                Event("TutorialSwipe" + side, 0.5f).AddPersistentListener(Game.TutorialNextStep);
                UnityEvent done = Event("TutorialSwipe" + side + "Done", 0);
                done.AddPersistentListener<bool>(hint.SetActive, false);
                done.AddPersistentListener(Game.UnpauseRules);
            }
            GameObject readyGo = tutorial.transform.Find("ReadyGo").gameObject;
            Event("TutorialReadyGo", 0).AddPersistentListener<bool>(readyGo.SetActive, true);
            // "Ready? Go!" shows at delay 0, and the whole tutorial hides at delay 1.
            Event("TutorialReadyGo", 1f).AddPersistentListener<bool>(tutorial.SetActive, false);

            // Wheel
            Event("Wheel_CollectFirst", 0.5f).AddPersistentListener(Animations.Back);
            Event("Wheel_CollectSecond", 0.5f).AddPersistentListener(Animations.Back);

            // Back stack: each screen to each other, and the quit popup from the lobby
            foreach (KeyValuePair<string, GameObject> from in Screens)
            {
                foreach (KeyValuePair<string, GameObject> to in Screens)
                {
                    // SaveMe is excluded in both directions. Of the eight screens BuildUI
                    // registers, seven take part, giving 7 × 6 = 42 events such as "HomeToCusto"
                    // and "PauseToHome".
                    if (from.Key != to.Key && from.Key != "SaveMe" && to.Key != "SaveMe")
                    {
                        UnityEvent e = Event(from.Key + "To" + to.Key, 0);
                        e.AddPersistentListener<bool>(from.Value.SetActive, false);
                        e.AddPersistentListener<bool>(to.Value.SetActive, true);
                        // Controls unpause when the target is Home or GameOver and pause for every
                        // other target. The UnityAction cast gives the conditional expression a
                        // type, since two method groups have none.
                        e.AddPersistentListener(to.Key == "Home" || to.Key == "GameOver" ? (UnityAction)Game.UnpauseControls : Game.PauseControls);
                        if (to.Key == "Home" || to.Key == "GameOver")
                        {
                            e.AddPersistentListener(lobby.InitializeNewEnvironmentLock);
                        }
                        if (to.Key == "Custo")
                        {
                            e.AddPersistentListener(Custo.RefreshDoubleStars);
                            e.AddPersistentListener(m_Tabs.ShowCurrentTab);
                        }
                    }
                }
            }
            // Back on the Home or GameOver screen opens the native quit popup.
            Event("HomeBack", 0).AddPersistentListener(NativeHelper.DisplayQuitPopup);
            Event("GameOverBack", 0).AddPersistentListener(NativeHelper.DisplayQuitPopup);
        }

        private UnityEvent Event(string name, float delay)
        {
            // Each call adds a new entry, even for a repeated name. The returned UnityEvent is the
            // one inside that entry, so listeners added to it belong to that name and delay only.
            UIAnimationController.AnimationEvent e = new UIAnimationController.AnimationEvent { m_Name = name, m_Delay = delay };
            Animations.m_Events.Add(e);
            return e.m_Event;
        }

        #endregion

        #region Helpers

        private static GameObject Root(string name)
        {
            GameObject root = new GameObject(name);
            // Roots start inactive so nothing under them wakes before Build activates them.
            root.SetActive(false);
            return root;
        }

        private static GameObject Node(string name, Transform parent, float x = 0, float y = 0)
        {
            GameObject node = new GameObject(name);
            // Passing false keeps the local values, and the position is then set relative to the
            // parent. New nodes are active themselves but stay inactive in the hierarchy under an
            // inactive root.
            node.transform.SetParent(parent, false);
            node.transform.localPosition = new Vector3(x, y, 0);
            return node;
        }

        private GameObject Screen(string name, Transform parent)
        {
            GameObject screen = Node(name, parent);
            screen.SetActive(false);
            // Registers the screen by name; a second screen with the same name replaces the first
            // entry.
            Screens[name] = screen;
            return screen;
        }

        private static T Graphic<T>(string name, Transform parent) where T : Graphic
        {
            return Node(name, parent).AddComponent<T>();
        }

        private static Text Label(string name, Transform parent, string text, float x, float y)
        {
            Text label = Node(name, parent, x, y).AddComponent<Text>();
            label.text = text;
            return label;
        }

        private static Button Button(string name, Transform parent, UnityAction click)
        {
            Button button = Node(name, parent).AddComponent<Button>();
            // Each button gets an Image. A null click leaves onClick empty for the caller to wire.
            button.gameObject.AddComponent<Image>();
            if (click != null)
            {
                button.onClick.AddPersistentListener(click);
            }
            return button;
        }

        private Button BackStackButton(string name, Transform parent, string screen)
        {
            Button button = Button(name, parent, null);
            // Peek is added before push, the same order as the star counter's listeners.
            button.onClick.AddPersistentListener<string>(Animations.PeekBackEvent, screen);
            button.onClick.AddPersistentListener<string>(Animations.PushBackScreen, screen);
            return button;
        }

        private static FlashEffect Flash(string name, Transform parent)
        {
            GameObject flash = Node(name, parent);
            flash.AddComponent<Image>();
            FlashEffect effect = flash.AddComponent<FlashEffect>();
            // Flashes start hidden.
            flash.SetActive(false);
            return effect;
        }

        private static ObjectPool Pool(string name, Transform parent, GameObject prefab, int count)
        {
            ObjectPool pool = Node(name, parent).AddComponent<ObjectPool>();
            pool.m_PooledObject = prefab;
            pool.m_InitialCount = count;
            pool.m_ExtensionMethod = ObjectPool.ExtensionMethod.Double;
            return pool;
        }

        private static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        private static T GameObjectFind<T>(string name)
        {
            // A linear scan in Host.AllObjects order that returns for the first name match. It
            // gives default(T) when nothing has that name, and GetComponent's result, possibly
            // null, when the object lacks T.
            foreach (GameObject g in Host.AllObjects)
            {
                if (g.name == name)
                {
                    return g.GetComponent<T>();
                }
            }
            return default(T);
        }

        #endregion
    }
}
