// The host's part that Unity's scene files would play: builds scene 0 (loading screen) and scene 1 (the game)
// in code, wires every field as the scripts read it, and registers the prefabs for Resources.Load.
// Art and sound are blank placeholders: sprites with a size, silent clips with a length.
using System.Collections.Generic;
using DG.Tweening;
using SmartLocalization.Editor;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes {
    /// <summary>
    /// Width in world units of one ground piece. The ground prefab, its sprite, its full collider
    /// and the spacing of the first world all use it. The damaged layout's hard-coded boxes (1.2 +
    /// 2.4 + 1.2) add up to 4.8 only for the present value.
    /// </summary>
    public const float GroundWidth = 4.8f;
    /// <summary>
    /// Count of ground pieces laid end to end in the first world. Starting at x = -9.6 and stepping
    /// 4.8, the last centre lands at -9.6 + 13 * 4.8 = 52.8.
    /// </summary>
    public const int GroundPieces = 14;

    /// <summary>
    /// Canvas of scene 1, set by BuildGame before any screen builder runs. MenuScreen, BuildMenu
    /// and BuildGameWorld hang their UI under it, so running them earlier would parent to whatever
    /// canvas was last assigned, or to none.
    /// </summary>
    static Transform canvas;

    // Builds scene 0 and registers scene 1, as the player's first start does.
    public static void Start() {
        // Scene 1's builder is handed to the host under index 1 rather than run here; only the
        // intro is built at start.
        Host.RegisterScene(1, BuildGame);
        Host.Load(BuildIntro);
    }

    /// <summary>
    /// Scene 0 holds a canvas with a percent label and a loading-bar rect, wired into the intro
    /// script's two fields.
    /// </summary>
    public static void BuildIntro() {
        Transform ui = Ui("Canvas", null).transform;
        IntroScript intro = new GameObject("Intro").AddComponent<IntroScript>();
        intro.percentState = Label("percentState", ui);
        intro.loadingImageState = Ui("LoadingBar", ui).GetComponent<RectTransform>();
    }

    public static void BuildGame() {
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        Camera camera = cameraObject.AddComponent<Camera>();
        // Half the view width is orthographicSize * aspect = 5.4 * 16 / 9 = 9.6. A camera at the
        // origin therefore sees x from -9.6 to 9.6, the range Program.WorldText lists, and the
        // first ground piece is centred on that left edge.
        camera.orthographicSize = 5.4f;
        camera.aspect = 16f / 9f;

        GameObject canvasObject = Ui("Canvas", null);
        canvasObject.AddComponent<CanvasScaler>();
        canvasObject.AddComponent<CanvasScalerSwitcher>();
        // Set before the builders below, which all parent their canvas items to it.
        canvas = canvasObject.transform;

        // MainController and the player, achievement and sound managers share one object.
        GameObject managers = new GameObject("MainController");
        MainController main = managers.AddComponent<MainController>();
        managers.AddComponent<PlayerController>();
        managers.AddComponent<AchievementsController>();
        BuildSound(managers.AddComponent<SoundManager>());

        Sprite full = new Sprite("LifeFull", 1, 1);
        Sprite empty = new Sprite("LifeEmpty", 1, 1);
        // Must run before BuildGameWorld, whose WirePrefabs and PlaceDefaultScene look prefabs up
        // by name and would throw KeyNotFoundException for any name not yet registered.
        BuildPrefabs();

        // Each screen builder gets main so that its buttons can bind main's handlers.
        main.menuWorldController = BuildMenu(main);
        main.shopWorldController = BuildShop(main);
        main.achievementsControllerView = BuildAchievements(main);
        main.infoController = BuildInfo(main);
        main.gameWorldController = BuildGameWorld(main, full, empty);
        // Built after the game world because the runner and its shadow are parented under the game
        // world's transform.
        main.characterController = BuildRunner(main.gameWorldController);

        // Added last under the canvas, so it is the last sibling. Fully transparent and not a
        // raycast target, it blocks no pointer input. With no sprite, Program never lists it as an
        // image.
        main.dimmReference = Img("Dimm", canvas);
        main.dimmReference.color = new Color(0, 0, 0, 0);
        main.dimmReference.raycastTarget = false;
    }

    static void BuildSound(SoundManager sound) {
        // Six pooled effect sources plus two music sources, all on the SoundManager's object. Each
        // music source gets its clip assigned straight away.
        for (int i = 0; i < 6; i++) sound.audioSources.Add(sound.gameObject.AddComponent<AudioSource>());
        sound.menuMusicSource = sound.gameObject.AddComponent<AudioSource>();
        sound.gameMusicSource = sound.gameObject.AddComponent<AudioSource>();
        sound.menuMusic = Clip("MenuMusic", 120);
        sound.gameMusic = Clip("GameMusic", 120);
        sound.menuMusicSource.clip = sound.menuMusic;
        sound.gameMusicSource.clip = sound.gameMusic;
        sound.resultJingle = Clip("ResultJingle", 2);
        sound.coinSound0 = Clip("Coin0", 0.2f);
        sound.coinSound1 = Clip("Coin1", 0.2f);
        sound.coinSound2 = Clip("Coin2", 0.2f);
        sound.coinSound3 = Clip("Coin3", 0.2f);
        sound.powerUpSound = Clip("PowerUp", 0.5f);
        sound.powerUpOffSound = Clip("PowerUpOff", 0.5f);
        sound.attackSound0 = Clip("Attack0", 0.3f);
        sound.attackSound1 = Clip("Attack1", 0.3f);
        sound.attackSound2 = Clip("Attack2", 0.3f);
        sound.attackSound3 = Clip("Attack3", 0.3f);
        sound.jumpSound0 = Clip("Jump0", 0.3f);
        sound.jumpSound1 = Clip("Jump1", 0.3f);
        sound.jumpSound2 = Clip("Jump2", 0.3f);
        sound.jumpSound3 = Clip("Jump3", 0.3f);
        sound.jumpSound4 = Clip("Jump4", 0.3f);
        sound.slideSound0 = Clip("Slide0", 0.3f);
        sound.slideSound1 = Clip("Slide1", 0.3f);
        sound.slideSound2 = Clip("Slide2", 0.3f);
        sound.fallSound0 = Clip("Fall0", 0.5f);
        sound.fallSound1 = Clip("Fall1", 0.5f);
        sound.enemyHitSound0 = Clip("EnemyHit0", 0.3f);
        sound.enemyHitSound1 = Clip("EnemyHit1", 0.3f);
        sound.defeatSound = Clip("Defeat", 1);
        sound.playerTakeDamage0 = Clip("TakeDamage0", 0.3f);
        sound.playerTakeDamage1 = Clip("TakeDamage1", 0.3f);
        sound.playerTakeDamage2 = Clip("TakeDamage2", 0.3f);
        sound.playerTakeDamage3 = Clip("TakeDamage3", 0.3f);
        sound.wallHit0 = Clip("WallHit0", 0.3f);
        sound.wallHit1 = Clip("WallHit1", 0.3f);
        sound.wallHit2 = Clip("WallHit2", 0.3f);
        sound.scoreHit123 = Clip("ScoreHit123", 0.3f);
        sound.scoreHit4 = Clip("ScoreHit4", 0.3f);
        sound.scoreStamp = Clip("ScoreStamp", 0.5f);
        sound.scoreCount = Clip("ScoreCount", 3);
        sound.upgrade = Clip("Upgrade", 0.5f);
    }

    /// <summary>
    /// Builds the menu's world objects (three tweened menu items, a moving and scaling background,
    /// an enemy pre-cache holder) and its canvas of buttons, labels and the exit dialog.
    /// </summary>
    static MenuWorldController BuildMenu(MainController main) {
        GameObject world = new GameObject("Menu");
        MenuWorldController menu = world.AddComponent<MenuWorldController>();
        menu.menuItemPaths = new DOTweenPath[3];
        for (int i = 0; i < 3; i++) {
            menu.menuItemPaths[i] = Child("MenuItem" + i, world.transform).AddComponent<DOTweenPath>();
            // Each menu item gets a path with a single waypoint at y = -6, played over 0.5
            // seconds.
            menu.menuItemPaths[i].wayPoints = new Vector3[] { new Vector3(0, -6, 0) };
            menu.menuItemPaths[i].duration = 0.5f;
        }
        GameObject background = Child("Background", world.transform);
        // The background sits at z = 2.5. Its path waypoint and scale target keep that z, so
        // neither tween moves it in depth.
        background.transform.localPosition = new Vector3(0, 0, 2.5f);
        menu.moveBackgroundPath = background.AddComponent<DOTweenPath>();
        menu.moveBackgroundPath.wayPoints = new Vector3[] { new Vector3(0, 2, 2.5f) };
        menu.moveBackgroundPath.duration = 0.5f;
        menu.scaleBackground = background.AddComponent<DOTweenAnimation>();
        menu.scaleBackground.endValueV3 = new Vector3(0, 4, 2.5f);
        menu.scaleBackground.duration = 0.5f;
        menu.enemyPreCache = Child("EnemyPreCache", world.transform);

        GameObject items = Ui("MenuCanvas", canvas);
        menu.menuCanvasItems = items;
        Btn("Play", items.transform, main.OnPlayClicked);
        Btn("Shop", items.transform, main.OnShopClicked);
        Btn("Achievements", items.transform, main.OnAchievementsClicked);
        Btn("Info", items.transform, main.OnInfoClicked);
        // The Sounds button's own image is the one whose sprite toggles. It starts on SoundsOn, so
        // Program lists "image Sounds SoundsOn".
        menu.soundsImage = Btn("Sounds", items.transform, main.OnSoundsClicked).image;
        menu.soundsOnSprite = new Sprite("SoundsOn", 1, 1);
        menu.soundsOffSprite = new Sprite("SoundsOff", 1, 1);
        menu.soundsImage.sprite = menu.soundsOnSprite;
        menu.totalCoins = Label("totalCoins", items.transform);
        menu.maxScore = Label("maxScore", items.transform);
        menu.newAchievementImage = Img("NewAchievement", items.transform, new Sprite("NewAchievement", 1, 1)).GetComponent<RectTransform>();
        // At scale zero, Program's Shown counts this image as unseen, so it stays out of the
        // screen listing until something scales it up.
        menu.newAchievementImage.localScale = Vector3.zero;
        // The dialog starts hidden, so Program will not click ExitYes or ExitNo until the dialog's
        // dialogVisible turns true.
        menu.exitDialog = Dialog("ExitDialog", items.transform, GameDialog.GameDialogType.PAUSE);
        Btn("ExitYes", menu.exitDialog.transform, main.OnExitConfirmClicked);
        Btn("ExitNo", menu.exitDialog.transform, main.OnExitCancelClicked);
        return menu;
    }

    /// <summary>
    /// The shop screen: three buy buttons, each holding its price label as a child, plus one bar
    /// per item and the coin and distance labels.
    /// </summary>
    static ShopController BuildShop(MainController main) {
        GameObject items;
        ShopController shop = MenuScreen<ShopController>("Shop", main, out items);
        shop.shopCanvasItems = items;
        shop.totalCoins = Label("totalCoins", items.transform);
        shop.maxDistance = Label("maxDistance", items.transform);
        // The listener is bound to this shop instance, which lives on an inactive object made by
        // MenuScreen.
        shop.immortalityBtn = Btn("BuyImmortality", items.transform, shop.OnImmortalityClicked).gameObject;
        shop.doubleCoinsBtn = Btn("BuyDoubleCoins", items.transform, shop.OnDoubleCoinsClicked).gameObject;
        shop.livesBtn = Btn("BuyLives", items.transform, shop.OnLivesClicked).gameObject;
        shop.immortalityPriceText = Label("immortalityPriceText", shop.immortalityBtn.transform);
        shop.doubleCoinsPriceText = Label("doubleCoinsPriceText", shop.doubleCoinsBtn.transform);
        shop.livesPriceText = Label("livesPriceText", shop.livesBtn.transform);
        shop.immortalityBar = Bar("immortalityBar", items.transform);
        shop.doubleCoinsBar = Bar("doubleCoinsBar", items.transform);
        shop.livesBar = Bar("livesBar", items.transform);
        return shop;
    }

    static AchievementsControllerView BuildAchievements(MainController main) {
        GameObject items;
        AchievementsControllerView view = MenuScreen<AchievementsControllerView>("Achievements", main, out items);
        // Keys run ACHIEVEMENT_1 to ACHIEVEMENT_30, since i = 0 gives ACHIEVEMENT_1. The loop
        // below builds only three entry rows.
        view.achievementTextKeys = new string[30];
        for (int i = 0; i < 30; i++) view.achievementTextKeys[i] = "ACHIEVEMENT_" + (i + 1);
        view.achievCanvasItems = items;
        view.totalCoins = Label("totalCoins", items.transform);
        view.maxDistance = Label("maxDistance", items.transform);
        // Scroll, Content and Group are nested in that order; the entries and the level marker go
        // under Group.
        view.achievScrollRect = Ui("Scroll", items.transform).AddComponent<ScrollRect>();
        view.achievScrollContent = Ui("Content", view.achievScrollRect.transform).GetComponent<RectTransform>();
        GameObject group = Ui("Group", view.achievScrollContent);
        view.achievementGroup = group;
        Sprite disabled = new Sprite("ClaimDisabled", 1, 1);
        Sprite enabled = new Sprite("ClaimEnabled", 1, 1);
        for (int i = 0; i < 3; i++) {
            GameObject entryObject = Ui("Entry" + i, group.transform);
            AchievementEntry entry = entryObject.AddComponent<AchievementEntry>();
            // No listener is bound here, since Btn skips AddListener for a null action.
            entry.claimBtn = Btn("Claim", entryObject.transform, null);
            entry.disabledBtnImage = disabled;
            entry.enabledBtnImage = enabled;
            Text text = Label("achievementText", entryObject.transform);
            // The LocalizedText sits on the label's own object and points back at that label.
            entry.localizedText = text.gameObject.AddComponent<LocalizedText>();
            entry.localizedText.textObject = text;
            entry.reward = Label("reward", entryObject.transform);
            entry.progress = Label("progress", entryObject.transform);
            view.achievementEntryList.Add(entry);
        }
        // The level marker exists but starts inactive.
        Img("LevelMarker", group.transform).gameObject.SetActive(false);
        return view;
    }

    static InfoController BuildInfo(MainController main) {
        GameObject items;
        InfoController info = MenuScreen<InfoController>("Info", main, out items);
        info.infoCanvasItems = items;
        info.totalCoins = Label("totalCoins", items.transform);
        info.maxDistance = Label("maxDistance", items.transform);
        return info;
    }

    /// <summary>
    /// Builds the game world (generator, containers, prefab wiring, first layout) and the in-game
    /// canvas with its HUD, instructions and pause, continue and result dialogs.
    /// </summary>
    static GameWorldController BuildGameWorld(MainController main, Sprite full, Sprite empty) {
        GameObject world = new GameObject("GameWorld");
        // Inactive from the start, so Program.WorldText prints nothing until something activates
        // it. The components added below sit on an inactive object until then.
        world.SetActive(false);
        GameWorldController gwc = world.AddComponent<GameWorldController>();
        WorldGenerator generator = world.AddComponent<WorldGenerator>();
        gwc.worldGenerator = generator;
        // The start speed of 8 equals the first of the four per-tier speeds. Both tier arrays hold
        // four entries, and in each distance pair x is below y.
        gwc.SPEED = 8;
        generator.SpeedPerTier = new float[] { 8, 10, 12, 14 };
        generator.ObstacleDistancesPerTier = new Vector2[] { new Vector2(12, 18), new Vector2(10, 16), new Vector2(9, 14), new Vector2(8, 12) };
        gwc.mistWindZone = Child("Mist", world.transform).AddComponent<WindZone>();

        // Each container is a child of the world at local origin, so a piece's local position
        // under a container is also its position relative to the world.
        gwc.groundContainer = Child("Ground", world.transform).AddComponent<GroundContainer>();
        gwc.groundContainer.normalGround = new Sprite("GroundNormal", GroundWidth, 1);
        gwc.groundContainer.damagedGround = new Sprite("GroundDamaged", GroundWidth, 1);
        gwc.wallContainer = Child("Walls", world.transform).AddComponent<WallContainer>();
        gwc.obstacleContainer = Child("Obstacles", world.transform).AddComponent<ObstacleContainer>();
        gwc.obstacleContainer.TESTING_MODE = false;
        gwc.raisedGroundContainer = Child("RaisedGround", world.transform).AddComponent<RaisedGroundContainer>();
        gwc.snowOnGroundContainer = Child("Snow", world.transform).AddComponent<SnowOnGroundContainer>();
        gwc.elevatorContainer = Child("Elevators", world.transform).AddComponent<ElevatorContainer>();
        // Needs the obstacle and raised-ground containers created just above, because it writes
        // their prefab arrays.
        WirePrefabs(gwc);

        gwc.defaultScene = world.AddComponent<DefaultScene>();
        // Fill, then place: PlaceDefaultScene walks the list that FillDefaultScene builds.
        FillDefaultScene(gwc);
        PlaceDefaultScene(gwc);

        GameObject items = Ui("GameCanvas", canvas);
        gwc.gameCanvasItems = items;
        // The in-game canvas starts inactive, as do the menu screens' canvases.
        items.SetActive(false);
        gwc.pauseBtn = Btn("Pause", items.transform, main.OnPauseClicked).GetComponent<RectTransform>();
        gwc.countDownText = Label("countDownText", items.transform);
        gwc.distanceText = Label("distanceText", items.transform);
        gwc.coinsText = Label("coinsText", items.transform);
        gwc.fpsText = Label("fpsText", items.transform);
        gwc.fpsText.gameObject.SetActive(false);
        gwc.livesIndicators = new Image[5];
        // The five life images start without a sprite, so Program does not list them until a full
        // or empty sprite is assigned.
        for (int i = 0; i < 5; i++) gwc.livesIndicators[i] = Img("Life" + i, items.transform);
        gwc.fullLifeSprite = full;
        gwc.emptyLifeSprite = empty;
        gwc.immortalityIndicator = Img("ImmortalityIndicator", items.transform, new Sprite("ImmortalityIndicator", 1, 1));
        gwc.doubleCoinsIndicator = Img("DoubleCoinsIndicator", items.transform, new Sprite("DoubleCoinsIndicator", 1, 1));
        gwc.imortalityBarHolder = Ui("ImmortalityBarHolder", items.transform);
        // Each bar is a child of its holder, so hiding a holder hides its bar too.
        gwc.imortalityBar = Bar("imortalityBar", gwc.imortalityBarHolder.transform);
        gwc.doubleCoinsBarHolder = Ui("DoubleCoinsBarHolder", items.transform);
        gwc.doubleCoinsBar = Bar("doubleCoinsBar", gwc.doubleCoinsBarHolder.transform);

        GameObject instructions = Ui("Instructions", items.transform);
        // The instructions start inactive. Their one button, named like the panel, calls
        // OnIngameInstructionHide.
        instructions.SetActive(false);
        gwc.ingameInstructions = instructions.transform;
        Btn("Instructions", instructions.transform, gwc.OnIngameInstructionHide);

        gwc.pauseDialog = Dialog("PauseDialog", items.transform, GameDialog.GameDialogType.PAUSE);
        Btn("Resume", gwc.pauseDialog.transform, main.ResumeInGame);
        Btn("PauseMenu", gwc.pauseDialog.transform, main.OnBackToMenuClicked);

        GameDialog cont = Dialog("ContinueDialog", items.transform, GameDialog.GameDialogType.CONTINUE);
        gwc.continueDialog = cont;
        cont.continuePrice = Label("continuePrice", cont.transform);
        cont.totalCoins = Label("totalCoins", cont.transform);
        // The only label given starting text; the rest start empty and show as "NAME: " in
        // Program's output.
        cont.plus = Label("plus", cont.transform, "+");
        cont.totalCoins2 = Label("totalCoins2", cont.transform);
        cont.yesButton = Btn("Continue", cont.transform, main.OnContinueClicked).gameObject;
        cont.noButton = Btn("Refuse", cont.transform, main.OnContinueRefuseClicked).gameObject;

        GameDialog result = Dialog("ResultDialog", items.transform, GameDialog.GameDialogType.RESULT);
        gwc.resultDialog = result;
        // Each result row is a plain rect plus a value label. The label is a sibling of the rect,
        // not its child.
        result.enemiesKilled = Ui("EnemiesKilled", result.transform).transform;
        result.enemiesKilledVal = Label("enemiesKilledVal", result.transform);
        result.distanceRun = Ui("DistanceRun", result.transform).transform;
        result.distanceRunVal = Label("distanceRunVal", result.transform);
        result.goldGained = Ui("GoldGained", result.transform).transform;
        result.goldGainedVal = Label("goldGainedVal", result.transform);
        result.totalGained = Ui("TotalGained", result.transform).transform;
        result.totalGainedVal = Label("totalGainedVal", result.transform);
        result.stamp = Ui("Stamp", result.transform).transform;
        result.stampText = Label("stampText", result.stamp);
        result.yesButton = Btn("PlayAgain", result.transform, main.OnResetClicked).gameObject;
        result.noButton = Btn("ResultMenu", result.transform, main.OnBackToMenuClicked).gameObject;
        return gwc;
    }

    static CharacterController BuildRunner(GameWorldController gwc) {
        GameObject runner = Child("Runner", gwc.transform);
        // The runner stands at y = -2.95 relative to the game world. The ground top is at -3.85 +
        // 0.5 = -3.35, so the runner's origin is 0.4 above it.
        runner.transform.localPosition = new Vector3(-5.97f, -2.95f, 0);
        runner.tag = "Player";
        CharacterController character = runner.AddComponent<CharacterController>();
        Rigidbody2D body = runner.AddComponent<Rigidbody2D>();
        // A gravity scale of 3 and a mass of 2 set how the runner's body falls and pushes.
        body.gravityScale = 3;
        body.mass = 2;
        runner.AddComponent<SkeletonAnimation>();
        character.meshRenderer = runner.AddComponent<MeshRenderer>();
        // Same 0.8 by 1.2 bounds as the enemy prefab's renderer.
        character.meshRenderer.bounds = new Bounds(Vector3.zero, new Vector3(0.8f, 1.2f, 0));
        // The order is fixed: 0 torso, 1 dead torso, 2 right foot, 3 left foot. Any code indexing
        // boxColliders depends on it, including the next line.
        character.boxColliders = new BoxCollider2D[] {
            Box("TorsoCollider", runner.transform, new Vector3(0, 0.35f), new Vector2(0.5f, 1f), "Player"),
            Box("TorsoColliderDead", runner.transform, new Vector3(0, -0.15f), new Vector2(1.2f, 0.4f), "Player"),
            Box("FootRCollider", runner.transform, new Vector3(0.12f, 0.025f), new Vector2(0.2f, 17f), "Player"),
            Box("FootLCollider", runner.transform, new Vector3(-0.12f, 0.025f), new Vector2(0.2f, 0.5f), "Player")
        };
        character.boxColliders[2].transform.localScale = new Vector3(1, 0.05f, 1);

        // The sword is a child of the runner, offset 0.7 ahead and 0.4 up. Program prints "sword"
        // while this object is activeSelf.
        GameObject sword = Child("Sword", runner.transform);
        sword.tag = "Sword";
        sword.transform.localPosition = new Vector3(0.7f, 0.4f, 0);
        character.swordAnimation = sword.AddComponent<SkeletonAnimation>();
        sword.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.2f);
        // A kinematic body lets the sword's collider report contacts without being pushed.
        // PassCollisionToAnotherRigidbody gets the character as its target.
        sword.AddComponent<Rigidbody2D>().isKinematic = true;
        sword.AddComponent<PassCollisionToAnotherRigidbody>().character = character;
        character.stepParticlesLeftFoot = Child("StepParticles", runner.transform).AddComponent<ParticleSystem>();

        GameObject shadow = Child("Shadow", gwc.transform);
        // The shadow is a sibling of the runner, 0.4 below it at -3.35, which is the ground top.
        // It does not inherit the runner's moves; the dimmer is given the runner's transform to
        // track.
        shadow.transform.localPosition = new Vector3(-5.97f, -3.35f, 0);
        ShadowDimmer dimmer = shadow.AddComponent<ShadowDimmer>();
        dimmer.shadowTracker = runner.transform;
        dimmer.shadows = new SpriteRenderer[] { shadow.AddComponent<SpriteRenderer>() };
        return character;
    }

    // ---- the world: prefabs and the first world that a reset rebuilds ----

    static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Builds every prefab from scratch and registers each one under the name that WirePrefabs and
    /// FillDefaultScene look up.
    /// </summary>
    static void BuildPrefabs() {
        // The table is static and survives rebuilds of scene 1, so each build starts it empty.
        prefabs.Clear();
        GameObject ground = Piece<Ground>("Ground", new Vector3(0, -3.85f), new Vector2(GroundWidth, 1));
        Ground g = ground.GetComponent<Ground>();
        g.normalGroundColliders = Child("NormalColliders", ground.transform);
        Box("Ground", g.normalGroundColliders.transform, Vector3.zero, new Vector2(GroundWidth, 1), "Ground");
        g.damagedGroundColliders = Child("DamagedColliders", ground.transform);
        // Damaged layout across 4.8 units: left ground spans -2.4 to -1.2, right ground spans 1.2
        // to 2.4, and the hole box fills -1.2 to 1.2 just below them, tagged Crash_Hole.
        Box("GroundLeft", g.damagedGroundColliders.transform, new Vector3(-1.8f, 0), new Vector2(1.2f, 1), "Ground");
        Box("GroundRight", g.damagedGroundColliders.transform, new Vector3(1.8f, 0), new Vector2(1.2f, 1), "Ground");
        Box("Hole", g.damagedGroundColliders.transform, new Vector3(0, -0.4f), new Vector2(2.4f, 1), "Crash_Hole");
        // Inactive by default. Program lists a ground piece, as "Hole", only while this group is
        // active.
        g.damagedGroundColliders.SetActive(false);
        Register(ground, "Ground");

        Register(Piece<Wall>("Wall", new Vector3(0, 1.18f), new Vector2(6, 4)), "Wall");
        for (int i = 0; i < 6; i++) {
            // The six variants share the plain wall's geometry and differ only in being marked
            // VARIANT.
            GameObject variant = Piece<Wall>("WallWorld" + i, new Vector3(0, 1.18f), new Vector2(6, 4));
            variant.GetComponent<Wall>().wallState = WallContainer.WallState.VARIANT;
            Register(variant, "WallWorld" + i);
        }
        Register(Piece<SnowOnGround>("Snow", new Vector3(0, -2.54f), new Vector2(GroundWidth, 0.3f)), "Snow");
        GameObject elevator = Piece<Elevator>("Elevator", new Vector3(0, 0.5f), new Vector2(2, 3));
        ElevatorAutoAnim anim = elevator.AddComponent<ElevatorAutoAnim>();
        anim.s1 = Child("Cabin1", elevator.transform).AddComponent<SkeletonAnimation>();
        anim.s2 = Child("Cabin2", elevator.transform).AddComponent<SkeletonAnimation>();
        Register(elevator, "Elevator");

        string[] raised = { "RaisedGroundEndRight", "RaisedGroundMiddle", "RaisedGroundEndLeft" };
        // Parallel to the names above: the same index pairs a prefab name with its raised-ground
        // type.
        RaisedGroundContainer.RaisedGroundType[] raisedTypes = { RaisedGroundContainer.RaisedGroundType.END_RIGHT, RaisedGroundContainer.RaisedGroundType.MIDDLE, RaisedGroundContainer.RaisedGroundType.END_LEFT };
        for (int i = 0; i < 3; i++) {
            GameObject piece = Piece<RaisedGround>(raised[i], new Vector3(0, -0.6f), new Vector2(2, 0.5f));
            piece.GetComponent<RaisedGround>().type = raisedTypes[i];
            Box("Top", piece.transform, Vector3.zero, new Vector2(2, 0.5f), "Ground");
            Register(piece, raised[i]);
        }

        // global:: is needed because the static methods Obstacle and Collectable of Scenes hide
        // the types of those names here. Heights rest on the ground top at -3.35: the box at -2.85
        // with height 1 and the log at -3.1 with height 0.5 both have their bottom at -3.35.
        Obstacle("BoxStackable", global::Obstacle.ObstacleType.JUMP_OVER_STACKABLE, new Vector3(0, -2.85f), new Vector2(1, 1), "Crash_Bump");
        Obstacle("Log", global::Obstacle.ObstacleType.JUMP_OVER_UNSTACKABLE, new Vector3(0, -3.1f), new Vector2(1.2f, 0.5f), "Crash_Trip");
        Obstacle("BoxMulti", global::Obstacle.ObstacleType.JUMP_OVER_MULTI, new Vector3(0, -2.85f), new Vector2(2, 1), "Crash_Bump");
        Obstacle("Barrier", global::Obstacle.ObstacleType.SLIDE_UNDER, new Vector3(0, -1.9f), new Vector2(1, 1), "Crash_Bump");
        Obstacle("SlideJump", global::Obstacle.ObstacleType.SLIDE_AND_JUMP, new Vector3(0, -1.9f), new Vector2(1, 1), "Crash_Bump");

        // The enemy is built without Piece, so it has no sprite renderer. At y = -2.75 with height
        // 1.2, its bottom is at -3.35, on the ground top.
        GameObject enemy = new GameObject("Enemy");
        enemy.tag = "Enemy";
        enemy.transform.localPosition = new Vector3(0, -2.75f);
        Enemy e = enemy.AddComponent<Enemy>();
        e.type = global::Obstacle.ObstacleType.ENEMY;
        e.combinedSize = new Vector3(0.8f, 1.2f);
        enemy.AddComponent<MeshRenderer>().bounds = new Bounds(Vector3.zero, new Vector3(0.8f, 1.2f, 0));
        enemy.AddComponent<SkeletonAnimation>();
        enemy.AddComponent<Rigidbody2D>();
        BoxCollider2D solid = enemy.AddComponent<BoxCollider2D>();
        solid.size = new Vector2(0.8f, 1.2f);
        BoxCollider2D hurt = enemy.AddComponent<BoxCollider2D>();
        hurt.size = new Vector2(0.4f, 1.2f);
        hurt.isTrigger = true;
        // Order is solid then hurt: the 0.8-wide blocking box, then the 0.4-wide trigger.
        e.colliders = new BoxCollider2D[] { solid, hurt };
        e.bloodParticles = Child("Blood", enemy.transform).AddComponent<ParticleSystem>();
        Register(enemy, "Enemy");

        // Each collectable is tagged with its own name.
        Collectable("Coin", global::Collectable.CollectableType.COIN, "Coin");
        Collectable("Immortality", global::Collectable.CollectableType.IMMORTALITY, "Immortality");
        Collectable("Life", global::Collectable.CollectableType.LIFE, "Life");
        Collectable("DoubleCoin", global::Collectable.CollectableType.COINS_2X, "DoubleCoin");
    }

    /// <summary>
    /// Array order is fixed. Obstacles are the five built ones with Enemy last; collectables are
    /// Coin, Immortality, Life, DoubleCoin; raised ground is end right, middle, end left. Code
    /// indexing these arrays depends on that order. A name missing from the table throws
    /// KeyNotFoundException.
    /// </summary>
    static void WirePrefabs(GameWorldController gwc) {
        ObstacleContainer obstacles = gwc.obstacleContainer;
        string[] obstacleNames = { "BoxStackable", "Log", "BoxMulti", "Barrier", "SlideJump", "Enemy" };
        obstacles.obstaclePrefabs = new Obstacle[obstacleNames.Length];
        for (int i = 0; i < obstacleNames.Length; i++) obstacles.obstaclePrefabs[i] = prefabs[obstacleNames[i]].GetComponent<Obstacle>();
        string[] collectableNames = { "Coin", "Immortality", "Life", "DoubleCoin" };
        obstacles.collectablePrefabs = new Collectable[4];
        for (int i = 0; i < 4; i++) obstacles.collectablePrefabs[i] = prefabs[collectableNames[i]].GetComponent<Collectable>();
        gwc.raisedGroundContainer.raisedGroundPrefabs = new RaisedGround[] {
            prefabs["RaisedGroundEndRight"].GetComponent<RaisedGround>(),
            prefabs["RaisedGroundMiddle"].GetComponent<RaisedGround>(),
            prefabs["RaisedGroundEndLeft"].GetComponent<RaisedGround>()
        };
    }

    /// <summary>
    /// Each entry is a parent, a prefab name and a local position. Ground runs from -9.6 to 52.8 in
    /// steps of 4.8, snow from 0 to 24, and walls from -9.6 to 14.4 in steps of 6. Obstacles stand
    /// at 24, 38 and 52, beyond the first view's right edge at 9.6.
    /// </summary>
    static void FillDefaultScene(GameWorldController gwc) {
        List<DefaultScene.DefaultEntry> list = gwc.defaultScene.defaultList;
        for (int i = 0; i < GroundPieces; i++) list.Add(new DefaultScene.DefaultEntry(gwc.groundContainer.transform, "Ground", new Vector3(-9.6f + i * GroundWidth, -3.85f)));
        for (int i = 0; i < 6; i++) list.Add(new DefaultScene.DefaultEntry(gwc.snowOnGroundContainer.transform, "Snow", new Vector3(i * GroundWidth, -2.54f)));
        list.Add(new DefaultScene.DefaultEntry(gwc.elevatorContainer.transform, "Elevator", new Vector3(6, 0.5f)));
        list.Add(new DefaultScene.DefaultEntry(gwc.obstacleContainer.transform, "BoxStackable", new Vector3(24, -2.85f)));
        list.Add(new DefaultScene.DefaultEntry(gwc.obstacleContainer.transform, "Log", new Vector3(38, -3.1f)));
        list.Add(new DefaultScene.DefaultEntry(gwc.obstacleContainer.transform, "BoxMulti", new Vector3(52, -2.85f)));
        for (int i = 0; i < 5; i++) list.Add(new DefaultScene.DefaultEntry(gwc.wallContainer.transform, "Wall", new Vector3(-9.6f + i * 6, 1.18f)));
        // A marker entry naming no prefab. PlaceDefaultScene creates WorldPool when it reaches
        // this entry, so it must come before the entries without a parent.
        list.Add(new DefaultScene.DefaultEntry(gwc.wallContainer.transform, ".", Vector3.zero));
        // Entries without a parent go into the pool, out of view at y = -20.
        for (int i = 0; i < 6; i++) list.Add(new DefaultScene.DefaultEntry(null, "WallWorld" + i, new Vector3(0, -20, 0)));
    }

    // The first world stands in the scene as a reset would rebuild it, the wall world variants under "WorldPool".
    static void PlaceDefaultScene(GameWorldController gwc) {
        // Stays null until the marker entry is reached.
        Transform pool = null;
        foreach (DefaultScene.DefaultEntry d in gwc.defaultScene.defaultList) {
            // The marker is not a registered name, so without this skip the lookup below would
            // throw.
            if (d.prefab == ".") {
                pool = Child("WorldPool", gwc.wallContainer.transform).transform;
                continue;
            }
            GameObject obj = Object.Instantiate(prefabs[d.prefab], d.parent != null ? d.parent : pool);
            obj.transform.localPosition = d.localPosition;
            // Only pooled entries join worldPool. Every prefab used here is built by Piece, so a
            // Movable is present.
            if (d.parent == null) gwc.wallContainer.worldPool.Add(obj.GetComponent<Movable>());
        }
    }

    /// <summary>
    /// Makes a piece carrying component T with prefabPath set to its registration name, a size
    /// taken from the given width and height with z = 0, and a placeholder sprite of the same size.
    /// </summary>
    static GameObject Piece<T>(string name, Vector3 position, Vector2 size) where T : Movable {
        GameObject go = new GameObject(name);
        go.transform.localPosition = position;
        T movable = go.AddComponent<T>();
        movable.prefabPath = name;
        movable.combinedSize = new Vector3(size.x, size.y, 0);
        go.AddComponent<SpriteRenderer>().sprite = new Sprite(name, size.x, size.y);
        return go;
    }

    static void Obstacle(string name, Obstacle.ObstacleType type, Vector3 position, Vector2 size, string tag) {
        GameObject go = Piece<Obstacle>(name, position, size);
        Obstacle obstacle = go.GetComponent<Obstacle>();
        obstacle.type = type;
        // The single blocking collider carries the crash tag passed in, for example Crash_Trip on
        // the log.
        obstacle.colliders = new BoxCollider2D[] { Box("Collider", go.transform, Vector3.zero, size, tag) };
        if (type == global::Obstacle.ObstacleType.SLIDE_UNDER || type == global::Obstacle.ObstacleType.SLIDE_AND_JUMP) {
            // Trigger boxes sit 0.8 to either side. For an obstacle placed at the prefab's y of
            // -1.9, their centres are at -2.95, the runner's starting height, and they span -3.3
            // to -2.6.
            Box("SlideEnter", go.transform, new Vector3(-0.8f, -1.05f), new Vector2(0.2f, 0.7f), "Untagged").isTrigger = true;
            Box("SlideExit", go.transform, new Vector3(0.8f, -1.05f), new Vector2(0.2f, 0.7f), "Untagged").isTrigger = true;
        }
        Register(go, name);
    }

    static void Collectable(string name, Collectable.CollectableType type, string tag) {
        GameObject go = Piece<Collectable>(name, new Vector3(0, -2.6f), new Vector2(0.5f, 0.5f));
        go.tag = tag;
        go.GetComponent<Collectable>().type = type;
        // A 0.5 trigger, the same size as the piece, so contact is reported without blocking.
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.5f, 0.5f);
        box.isTrigger = true;
        // The tween target is one unit up.
        go.AddComponent<DOTweenAnimation>().endValueV3 = new Vector3(0, 1, 0);
        Register(go, name);
    }

    static void Register(GameObject go, string name) {
        // Stores what Host.Prefab returns, not go itself. Registering the same name again replaces
        // the earlier entry.
        prefabs[name] = Host.Prefab(go, name);
    }

    // ---- small builders ----

    // A screen of the menu: its controller on an inactive object, its canvas items (inactive) with a Back button.
    static T MenuScreen<T>(string name, MainController main, out GameObject items) where T : Component {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T controller = go.AddComponent<T>();
        // Items are named after the screen plus "Canvas", for example "ShopCanvas". Their Back
        // button always calls main.OnBackToMenuClicked.
        items = Ui(name + "Canvas", canvas);
        items.SetActive(false);
        Btn("Back", items.transform, main.OnBackToMenuClicked);
        return controller;
    }

    static GameObject Child(string name, Transform parent) {
        GameObject go = new GameObject(name);
        // Passing false keeps the local values, so a localPosition set afterwards is relative to
        // the parent.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Ui(string name, Transform parent) {
        // Created with a RectTransform so that UI components and sizeDelta apply.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "") {
        Text label = Ui(name, parent).AddComponent<Text>();
        // The default empty text prints as "NAME: " in Program's screen listing.
        label.text = text;
        return label;
    }

    static Image Img(string name, Transform parent, Sprite sprite = null) {
        Image image = Ui(name, parent).AddComponent<Image>();
        // With a null sprite, Program's ScreenText leaves the image out.
        image.sprite = sprite;
        return image;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick) {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        // A null action leaves the button without listeners; clicking it still invokes onClick but
        // runs nothing.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static RectTransform Bar(string name, Transform parent) {
        RectTransform bar = Ui(name, parent).GetComponent<RectTransform>();
        // Width starts at 0 and height at 53.
        bar.sizeDelta = new Vector2(0, 53);
        return bar;
    }

    static BoxCollider2D Box(string name, Transform parent, Vector3 position, Vector2 size, string tag) {
        GameObject go = Child(name, parent);
        // The tag goes on the collider's own child object, not on the parent piece.
        go.tag = tag;
        go.transform.localPosition = position;
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        return box;
    }

    static GameDialog Dialog(string name, Transform parent, GameDialog.GameDialogType type) {
        GameObject go = Ui(name, parent);
        GameDialog dialog = go.AddComponent<GameDialog>();
        dialog.type = type;
        dialog.hiddenPosition = new Vector3(0, 1600, 0);
        dialog.visiblePosition = Vector3.zero;
        // Dialogs start at the hidden offset of 1600 up. Program, however, judges visibility by
        // dialogVisible, not by position.
        go.transform.localPosition = dialog.hiddenPosition;
        dialog.particle = Child("Particle", go.transform).AddComponent<ParticleSystem>();
        dialog.dialogDim = Img("DialogDim", go.transform);
        // The dim image starts disabled and has no sprite, so Program never lists it.
        dialog.dialogDim.enabled = false;
        return dialog;
    }

    static AudioClip Clip(string name, float length) {
        // A placeholder clip with a name and a length.
        return new AudioClip(name, length);
    }
}
