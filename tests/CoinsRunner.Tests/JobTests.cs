// One short test a job, through the example's scenes as the player drives them.
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives each feature end to end through the game's own scenes, one test per job. Every test
/// starts from Game's fresh engine and temporary data folder. It writes a save first when it needs
/// starting progress, loads the game scene, and sends player commands (click, key, wait, focus). It
/// then checks the screen text, the live objects and the save written back. Tests that need a
/// moving world call StartRun and ClearRoad, so the road near the runner holds only what the test
/// places. Scenery, colliders and walls are built by hand inside Host.Load callbacks with the Part,
/// Art, NewDecor and NewForeground helpers.
/// </summary>
public class JobTests : Game {
    [Fact]
    public void LoadingScreenShowsProgressLoadsTheGameAndEscapeQuits() {
        Scenes.Start();
        // At 0.2 s the loading screen is half done. 0.05 s later the game scene has taken over,
        // with MainController set and a menu showing maxScore 0 from an empty save.
        Host.Run(0.2f);
        Assert.Contains("percentState: 50%", Screen());
        Host.Run(0.05f);
        Assert.NotNull(MainController.i);
        Assert.Contains("maxScore: 0", Screen());

        // A second fresh start, so Escape is pressed while the loading screen is still up; that
        // alone requests quit.
        Host.Reset();
        Scenes.Start();
        Host.Run(0.2f);
        Do("key Escape");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void MenuShowsSavedProgressAndBadgeAndExitDialogSavesAndQuits() {
        Save(d => { d.coins = 120; d.maxScore = 345; d.achievements[0].achieved = true; });
        StartGame();
        Assert.Contains("totalCoins: 120", Screen());
        Assert.Contains("maxScore: 345", Screen());
        // The save marks achievement 0 achieved, so the menu's new-achievement badge is at full
        // scale.
        Assert.Equal(1f, Main.menuWorldController.newAchievementImage.localScale.x);

        Do("key Escape");
        Assert.Contains("dialog ExitDialog", Screen());
        Do("click ExitNo");
        // The dialog takes 0.3 s to close before it leaves the screen text.
        Do("wait 0.3");
        Assert.DoesNotContain("dialog ExitDialog", Screen());

        // The save is deleted before confirming, so the coins checked at the end come from the
        // file the quit writes, not from the one written above.
        File.Delete(SavePath);
        Do("key Escape");
        Do("wait 0.3");
        Do("key Escape");
        // The second Escape, pressed while the reopened dialog is up, confirms the quit.
        Assert.True(Host.QuitRequested);
        Assert.Equal(120, Saved().coins);
    }

    /// <summary>
    /// True only when every pooled effect source and both music sources have mute equal to the
    /// argument, so AllMuted(false) checks that all are unmuted.
    /// </summary>
    static bool AllMuted(bool muted) {
        SoundManager s = SoundManager.i;
        return s.audioSources.TrueForAll(a => a.mute == muted) && s.menuMusicSource.mute == muted && s.gameMusicSource.mute == muted;
    }

    [Fact]
    public void SoundSwitchMutesEverySourceSwapsIconAndIsRestoredAtStart() {
        StartGame();
        Do("click Sounds");
        Assert.True(AllMuted(true));
        // The switch is written to the save at once, not at quit.
        Assert.False(Saved().sounds);

        Restart();
        // After a restart the saved switch is read back, so the sources start muted and the icon
        // shows the off sprite.
        Assert.True(AllMuted(true));
        Assert.Same(Main.menuWorldController.soundsOffSprite, Main.menuWorldController.soundsImage.sprite);
        Do("click Sounds");
        Assert.True(AllMuted(false));
        Assert.Same(Main.menuWorldController.soundsOnSprite, Main.menuWorldController.soundsImage.sprite);
        // Unmuting in the menu also starts the menu music again.
        Assert.True(SoundManager.i.menuMusicSource.isPlaying);
        Assert.True(Saved().sounds);
    }

    [Fact]
    public void InfoScreenShowsCoinsAndBestDistanceAndGoesBackToMenu() {
        Save(d => { d.coins = 120; d.maxScore = 345; });
        StartGame();
        Do("click Info");
        Do("wait 1.5");
        Assert.Contains("totalCoins: 120", Screen());
        Assert.Contains("maxDistance: 345", Screen());
        // The info screen shows the saved maxScore as maxDistance, and the menu's maxScore label
        // is gone while it is up.
        Assert.DoesNotContain("maxScore", Screen());

        Do("click Back");
        Do("wait 1");
        Assert.Contains("maxScore: 345", Screen());
        Assert.DoesNotContain("maxDistance", Screen());
    }

    [Fact]
    public void ShopSellsUpgradesAtLevelPricesRefusesWhenShortAndHidesMaxed() {
        Save(d => { d.coins = 6500; d.doubleCoinsUpgradeLevel = 4; });
        StartGame();
        Do("click Shop");
        Do("wait 1.5");
        // Prices follow the saved levels: immortality and lives at their starting prices, and
        // double coins at level 4 costs 5000.
        Assert.Contains("immortalityPriceText: 1000", Screen());
        Assert.Contains("doubleCoinsPriceText: 5000", Screen());
        Assert.Contains("livesPriceText: 500", Screen());

        // 6500 − 5000 leaves 1500 and raises double coins to level 5, after which its buy button
        // is no longer found.
        Do("click BuyDoubleCoins");
        Assert.Null(Program.FindButton("BuyDoubleCoins", 0));
        // 1500 − 1000 leaves 500, and the next immortality level costs 2000.
        Do("click BuyImmortality");
        Assert.Contains("totalCoins: 500", Screen());
        Assert.Contains("immortalityPriceText: 2000", Screen());

        // 500 does not cover 2000, so the buy is refused. The price text turns to a low-green
        // tint, returns to white within about a second, and the coins stay at 500.
        Do("click BuyImmortality");
        Do("wait 0.1");
        Text price = Main.shopWorldController.immortalityPriceText;
        Assert.True(price.color.g < 0.5f);
        Do("wait 1");
        Assert.Equal(Color.white, price.color);
        Assert.Contains("totalCoins: 500", Screen());

        PlayerController.PlayerData saved = Saved();
        Assert.Equal(500, saved.coins);
        Assert.Equal(1, saved.immortalityUpgradeLevel);
        Assert.Equal(5, saved.doubleCoinsUpgradeLevel);
        // The save written by the purchases also has achievement 7 marked achieved.
        Assert.True(saved.achievements[7].achieved);
    }

    [Fact]
    public void AchievementsListShowsProgressMarksCurrentLevelAndClaimPaysReward() {
        // English texts; level 2; achievements 0 to 3 achieved but only 0 to 2 claimed;
        // achievement 4 with progress 2.
        Save(d => {
            d.lang = 0;
            d.coins = 10;
            d.achievementsLevel = 2;
            for (int i = 0; i < 4; i++) d.achievements[i].achieved = true;
            for (int i = 0; i < 3; i++) d.achievements[i].claimed = true;
            d.achievements[4].value = 2;
        });
        StartGame();
        Do("click Achievements");
        Do("wait 1.5");
        Assert.Contains("achievementText: Run 100 m", Screen());
        Assert.Contains("progress: ✓", Screen());
        // Achieved entries show a check mark, and achievement 4 shows its progress 2 against a
        // goal of 3.
        Assert.Contains("progress: (2/3)", Screen());
        Assert.Contains("reward: 100", Screen());

        AchievementsControllerView view = Main.achievementsControllerView;
        // The reward color of entry 5 stays white while entry 6 gets another color.
        Assert.Equal(Color.white, view.achievementEntryList[5].reward.color);
        Assert.NotEqual(Color.white, view.achievementEntryList[6].reward.color);
        // Row 1 of the scroll content has its fourth child active and row 0 does not; this is the
        // current-level mark the test name speaks of.
        Assert.True(view.achievScrollContent.GetChild(1).GetChild(3).gameObject.activeSelf);
        Assert.False(view.achievScrollContent.GetChild(0).GetChild(3).gameObject.activeSelf);
        // The list starts scrolled to 1 − 461/4149 ≈ 0.8889, compared to 4 decimals.
        Assert.Equal(1f - 461f / 4149f, view.achievScrollRect.verticalNormalizedPosition, 4);

        // The only achieved, unclaimed entry is achievement 3. Claiming it adds its 100 coins (10
        // → 110), and the save records both the claim and the coins at once.
        Do("click Claim");
        Assert.Contains("totalCoins: 110", Screen());
        Assert.True(Saved().achievements[3].claimed);
        Assert.Equal(110, Saved().coins);
    }

    [Fact]
    public void FirstRunShowsInstructionsThenTheWorldScrollsAndSpeedsUp() {
        // The default save is a first start, so Play leads to the in-game instructions and the
        // world does not move until they are clicked.
        StartGame();
        Do("click Play");
        Do("wait 1.5");
        Assert.True(World.ingameInstructions.gameObject.activeSelf);
        Assert.False(GameWorldController.IsWorldMoving());
        Do("click Instructions");
        // Three seconds cover the countdown after the instructions.
        Do("wait 3");
        Assert.True(GameWorldController.IsWorldMoving());

        // The elevator moves with the world. 16 units in 2 s gives speed 8, and the distance
        // counter gains 8 m in the same time, one metre per unit.
        ClearRoad();
        Transform elevator = World.elevatorContainer.movables[0].t;
        float x = elevator.position.x, m = World.TOTAL_DISTANCE;
        Do("wait 2");
        Assert.InRange(x - elevator.position.x, 15.9f, 16.1f);
        Assert.InRange(World.TOTAL_DISTANCE - m, 7.9f, 8.1f);
        Assert.Matches("distanceText: \\d+ m", Screen());
        Do("wait 7");
        // After 7 more seconds the run is past 30 m and the speed has risen above its starting 8.
        Assert.True(World.TOTAL_DISTANCE > 30);
        Assert.True(World.SPEED > 9.9f);
        Assert.Contains(World.wallContainer.movables, w => ((Wall)w).GetState() == WallContainer.WallState.VARIANT);
        // By then at least one wall has switched to its VARIANT state, and snow on the ground has
        // reached x > 5.
        Assert.True(World.snowOnGroundContainer.movables.Max(s => s.t.position.x) > 5);
    }

    [Fact]
    public void RunnerJumpsDoubleJumpsSlidesAndSwingsWithCooldowns() {
        StartGame();
        StartRun();
        ClearRoad();
        Do("key W");
        // The first W sets the upward speed to 8.5.
        Assert.Equal(8.5f, Runner.rigidBody.velocity.y);
        Do("wait 0.1");
        Do("key W");
        // A second W in the air replaces it with 10.5 (the double jump).
        Assert.Equal(10.5f, Runner.rigidBody.velocity.y);
        Do("wait 0.1");
        Do("key W");
        // A third W in the air adds no jump, so gravity has already pulled the speed below 10.
        Assert.True(Runner.rigidBody.velocity.y < 10f);
        Do("wait 2");
        Assert.True(Runner.isOnTheGround);
        // After landing, the runner stands at y ≈ −3.125.
        Assert.Equal(-3.125f, Runner.transform.position.y, 2);

        Do("key S");
        Assert.True(Runner.isSliding);
        // Sliding turns off the first box collider.
        Assert.False(Runner.boxColliders[0].enabled);
        Do("wait 0.3");
        Do("key S");
        // A second S during the slide does not restart it: the slide animation's track time keeps
        // running past 0.3 s.
        Assert.True(Runner.skeletonAnimation.state.GetCurrent(0).TrackTime > 0.3f);
        Do("wait 1");
        Assert.False(Runner.isSliding);
        Assert.True(Runner.boxColliders[0].enabled);

        Do("key K");
        Assert.True(Runner.swordAnimation.gameObject.activeSelf);
        Do("wait 0.1");
        Do("key K");
        // Likewise, a second K within the swing leaves the sword animation running instead of
        // restarting it.
        Assert.True(Runner.swordAnimation.state.GetCurrent(0).TrackTime > 0.1f);
        Do("wait 1.2");
        // 1.3 s after the swing the sword object is hidden again.
        Assert.False(Runner.swordAnimation.gameObject.activeSelf);
    }

    [Fact]
    public void PickupsGiveCoinsDoubleCoinsImmortalityAndALife() {
        StartGame();
        StartRun();
        ClearRoad();
        // Collectable prefab 0 counts as one coin. At −3 it is 3 units ahead of the runner's x of
        // −6, so at speed 8 it arrives after about 0.375 s, inside the 0.6 s wait.
        Drop(0, -3);
        Do("wait 0.6");
        Assert.Equal(1, World.COINS_COLLECTED);
        Assert.Contains("coinsText: 1", Screen());

        Drop(3, -3);
        Do("wait 0.6");
        Assert.True(Runner.isDoubleCoins);
        Drop(0, -3);
        Do("wait 0.6");
        // With double coins on, the next coin counts 2, so 1 + 2 = 3.
        Assert.Equal(3, World.COINS_COLLECTED);

        Drop(1, -3);
        Do("wait 0.6");
        Assert.True(Runner.isImmortal);
        Assert.True(World.immortalityIndicator.enabled);

        World.LIVES = 1;
        Drop(2, -3);
        Do("wait 0.6");
        // A life pickup at 1 life gives 2.
        Assert.Equal(2, World.LIVES);
        Do("wait 4");
        // Four seconds later both double coins and immortality have run out.
        Assert.False(Runner.isDoubleCoins);
        Assert.False(Runner.isImmortal);

        Place(0, -3);
        Do("wait 0.5");
        Drop(1, -3);
        Do("wait 2.5");
        // The obstacle costs one life (2 → 1). The immortality pickup that follows during the
        // hit's protection leaves the runner immortal, with the indicator on, 2.5 s later.
        Assert.Equal(1, World.LIVES);
        Assert.True(Runner.isImmortal);
        Assert.True(World.immortalityIndicator.enabled);
    }

    [Fact]
    public void HitsCostALifeAndProtectTheSwordKillsAndTheLastHitEndsTheRun() {
        StartGame();
        StartRun();
        ClearRoad();
        Place(0, -3);
        bool blinked = false;
        // Counts frames instead of seconds so that a single frame with the mesh hidden, the hit
        // blink, is not missed.
        for (int i = 0; i < 36; i++) {
            Host.RunFrame();
            blinked |= !Runner.meshRenderer.enabled;
        }
        Assert.True(blinked);
        Assert.Equal(1, World.LIVES);
        Assert.True(Runner.isImmortal);
        Place(0, -4);
        // A second obstacle during the protection after a hit costs no life and does not stop the
        // world.
        Do("wait 0.5");
        Assert.Equal(1, World.LIVES);
        Assert.True(GameWorldController.IsWorldMoving());

        Do("wait 2");
        // Obstacle prefab 5 is an enemy. A K swing kills it before contact, counting one kill and
        // costing no life.
        Enemy enemy = (Enemy)Place(5, -2);
        Do("key K");
        Do("wait 0.6");
        Assert.True(enemy.isDead);
        Assert.Equal(1, World.ENEMIES_KILLED);
        Assert.Equal(1, World.LIVES);

        // With one life left, the next hit kills the runner, stops the world and opens the result
        // dialog; no continue is offered here.
        Place(1, -3);
        Do("wait 3");
        Assert.True(Runner.isDead);
        Assert.Equal(0, World.LIVES);
        Assert.False(GameWorldController.IsWorldMoving());
        Assert.Contains("dialog ResultDialog", Screen());
    }

    [Fact]
    public void PauseFreezesTheRunResumeGoesOnAndLosingFocusPauses() {
        StartGame();
        StartRun();
        ClearRoad();
        Do("wait 0.3");
        Do("click Pause");
        Assert.Contains("dialog PauseDialog", Screen());
        // Pausing also stops the 2D physics simulation, so the distance stays exactly the same
        // through a second of waiting.
        Assert.False(Physics2D.autoSimulation);
        float m = World.TOTAL_DISTANCE;
        Do("wait 1");
        Assert.Equal(m, World.TOTAL_DISTANCE);

        Do("click Resume");
        Do("wait 0.3");
        Assert.DoesNotContain("dialog PauseDialog", Screen());
        Assert.True(Physics2D.autoSimulation);
        Assert.True(World.TOTAL_DISTANCE > m);

        // Losing window focus opens the same pause dialog and stops the world.
        Do("focus off");
        Assert.Contains("dialog PauseDialog", Screen());
        Assert.False(GameWorldController.IsWorldMoving());
    }

    [Fact]
    public void ContinuePaysRunCoinsThenBankRewindsAndRevivesWithALife() {
        Save(d => { d.coins = 100; d.firstStart = false; });
        StartGame();
        StartRun();
        ClearRoad();
        World.reloadCoinsCollected(30);
        World.LIVES = 1;
        Place(0, -3);
        Do("wait 1");
        Assert.Contains("dialog ContinueDialog", Screen());
        // 30 run coins and a bank of 100 face a price of 50. The run coins are spent first, 30,
        // and the remaining 20 come from the bank, leaving 0 and 80.
        Assert.Contains("continuePrice: 50", Screen());

        Do("click Continue");
        Assert.Equal(0, World.COINS_COLLECTED);
        Assert.Equal(80, PlayerController.Data.coins);
        Assert.Equal(1, World.LIVES);
        // Continuing moves the runner back left of −13. After 4 s the world runs again with
        // continueCount at 1.
        Assert.True(Runner.transform.position.x < -13);
        Do("wait 4");
        Assert.True(GameWorldController.IsWorldMoving());
        Assert.False(Runner.isDead);
        Assert.Equal(1, World.continueCount);

        // A trip throws the runner forward; it lands and stops behind the dialog.
        World.reloadCoinsCollected(100);
        World.LIVES = 1;
        ClearRoad();
        Place(1, -3);
        Do("wait 3");
        Assert.Contains("dialog ContinueDialog", Screen());
        float x = Runner.transform.position.x;
        Do("wait 2");
        // The runner's x over the next 2 s stays the same when rounded to one decimal.
        Assert.Equal(x, Runner.transform.position.x, 1);
    }

    [Fact]
    public void ResultScoresTheRunKeepsTheBestSkipsOnClickAndBanksTheCoins() {
        // Language 1 gives German texts, hence the stamp "Gut!".
        Save(d => { d.coins = 10; d.maxScore = 5; d.lang = 1; d.firstStart = false; });
        StartGame();
        StartRun();
        ClearRoad();
        World.reloadCoinsCollected(7);
        World.ENEMIES_KILLED = 2;
        World.LIVES = 1;
        Place(0, -3);
        Do("wait 1.2");
        // Score is 5 per kill plus the whole metres run plus the run's coins: 2·5 + distance + 7.
        // That beats the saved 5, so it becomes the new maxScore.
        int score = 2 * 5 + (int)World.TOTAL_DISTANCE + 7;
        Assert.Contains("dialog ResultDialog", Screen());
        Assert.Contains("stampText: Gut!", Screen());
        Assert.Equal(score, PlayerController.Data.maxScore);
        // While the result is still counting, PlayAgain is not offered. One mouse press skips to
        // the final total.
        Assert.Null(Program.FindButton("PlayAgain", 0));
        Host.PressMouse();
        Host.RunFrame();
        Assert.Contains("totalGainedVal: " + score, Screen());

        Do("click PlayAgain");
        Do("wait 3.5");
        ClearRoad();
        Assert.True(GameWorldController.IsWorldMoving());
        Assert.True(World.TOTAL_DISTANCE < 5);
        // The next run starts near 0 m, and the first run's 7 coins were banked: 10 + 7 = 17.
        Assert.Equal(17, Saved().coins);

        World.LIVES = 1;
        Place(0, -3);
        Do("wait 5");
        Do("click ResultMenu");
        Do("wait 2");
        Assert.Contains("totalCoins: 17", Screen());
        // The second run scored less, so maxScore keeps the first run's score.
        Assert.Contains("maxScore: " + score, Screen());

        // After a fall into a hole the next run starts at home on the ground.
        StartRun();
        ClearRoad();
        ((Ground)World.groundContainer.movables.Find(m => m.t.position.x > 0)).setState(GroundContainer.GroundState.DAMAGED, World.groundContainer);
        Do("wait 8");
        Assert.Contains("dialog ResultDialog", Screen());
        Do("click ResultMenu");
        Do("wait 2");
        StartRun();
        ClearRoad();
        Do("wait 2");
        // The new run starts with the runner at (−6, −3), on the ground, and the distance counts
        // up again.
        Assert.Equal(-6, Runner.transform.position.x, 0);
        Assert.Equal(-3, Runner.transform.position.y, 0);
        float distance = World.TOTAL_DISTANCE;
        Do("wait 1");
        Assert.True(World.TOTAL_DISTANCE > distance);
    }

    [Fact]
    public void SavedProgressIsLoadedAtStartAndWrittenBack() {
        Save(d => { d.coins = 42; d.maxScore = 7; d.immortalityUpgradeLevel = 2; d.achievementsLevel = 3; d.achievements[6].value = 1; });
        StartGame();
        Assert.Contains("totalCoins: 42", Screen());
        Assert.Contains("maxScore: 7", Screen());
        PlayerController.PlayerData data = PlayerController.Data;
        Assert.Equal(2, data.immortalityUpgradeLevel);
        Assert.Equal(3, data.achievementsLevel);
        Assert.Equal(1, data.achievements[6].value);
        // The achievement's type is checked alongside the value that was read from the save.
        Assert.Equal(AchievementsController.AchievementType.UPGRADE_DOUBLE_COINS, data.achievements[6].type);

        Restart();
        Assert.Equal(42, PlayerController.Data.coins);
        // The restart writes the loaded progress back, so the file still holds the value 1.
        Assert.Equal(1, Saved().achievements[6].value);
    }

    [Fact]
    public void LanguageComesFromTheSaveAndLocalizedTextsFollowChanges() {
        Save(d => d.lang = 3);
        StartGame();
        // Language 3 from the save gives the French texts.
        Assert.Equal("Bien !", "GOOD".Localize());
        Do("click Achievements");
        Do("wait 1.5");
        Assert.Contains("achievementText: Cours 100 m", Screen());
        PlayerController.PlayerInstance.setLangByID(1);
        // Changing the language re-localizes text that is already on screen, without reopening the
        // list.
        Assert.Contains("achievementText: Laufe 100 m", Screen());
        Assert.Equal("Gut!", "GOOD".Localize());
    }

    /// <summary>
    /// Creates a new object named name under parent, at local x with y and z at 0, and returns the
    /// added component of type T.
    /// </summary>
    static T Part<T>(string name, Transform parent, float x) where T : Component {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, 0, 0);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A sprite of the given width and height 1, placed at local x under parent.
    /// </summary>
    static SpriteRenderer Art(string name, Transform parent, float x, float width) {
        SpriteRenderer art = Part<SpriteRenderer>(name, parent, x);
        art.sprite = new Sprite(name, width, 1);
        return art;
    }

    /// <summary>
    /// Start, random and end sprites sit at local x 0, 1 and 2. The random slot is left without a
    /// sprite, so filling it has to come from the two choices.
    /// </summary>
    static Decor NewDecor(Transform parent, float x) {
        Decor decor = Part<Decor>("Decor", parent, x);
        decor.startSprite = Art("Start", decor.transform, 0, 1);
        decor.endSprite = Art("End", decor.transform, 2, 1);
        decor.randomSprite = Art("Random", decor.transform, 1, 1);
        decor.randomSprite.sprite = null;
        decor.spritesToChooseFrom = new[] { new Sprite("A", 1, 1), new Sprite("B", 1, 1) };
        return decor;
    }

    /// <summary>
    /// Three inactive sprite children under subDecors, so a test can count how many the container
    /// turns on.
    /// </summary>
    static Foreground NewForeground(Transform parent, float x, ForegroundContainer.ForegroundType type) {
        Foreground f = Part<Foreground>("Foreground", parent, x);
        f.type = type;
        f.combinedSize = new Vector3(2, 1, 0);
        f.subDecors = new GameObject("Sub").transform;
        f.subDecors.SetParent(f.transform, false);
        for (int i = 0; i < 3; i++) Part<SpriteRenderer>("SubDecor", f.subDecors, i).gameObject.SetActive(false);
        return f;
    }

    [Fact]
    public void SceneryStrikesLightningDimsShadowsAnimatesAndDropsWhatLeaves() {
        Host.SetScreen(1024, 768);
        StartGame();
        // On a 1024×768 screen the canvas scaler matches width only (0).
        Assert.Equal(0f, Object.FindObjectsOfType<CanvasScaler>()[0].matchWidthOrHeight);
        StartRun();
        ClearRoad();
        Assert.Equal("animation", World.elevatorContainer.movables[0].GetComponent<ElevatorAutoAnim>().s1.state.GetCurrent(0).animation.name);
        SpriteRenderer shadow = Object.FindObjectsOfType<ShadowDimmer>()[0].shadows[0];
        Assert.Equal(0.99f, shadow.color.a, 2);
        Do("key W");
        Do("wait 0.25");
        // A quarter second into a jump the shadow has faded from 0.99 to below 0.84 alpha.
        Assert.True(shadow.color.a < 0.84f);

        LightningEffect lightning = null;
        DecorContainer decors = null;
        ForegroundContainer foregrounds = null;
        List<Foreground> middles = new List<Foreground>();
        while (Time.frameCount % 120 != 0) Host.RunFrame();
        // Builds a lightning effect striking every 0.1–0.2 s, decors at −13 and 5, twenty MIDDLE
        // foregrounds packed 0.01 apart from −12, and one END_RIGHT at −11.
        Host.Load(() => {
            lightning = new GameObject("Lightning").AddComponent<LightningEffect>();
            lightning.timeBetwenStrikes = new Vector2(0.1f, 0.2f);
            lightning.lightnings = new[] { Part<DOTweenAnimation>("Bolt", lightning.transform, 0), Part<DOTweenAnimation>("Bolt", lightning.transform, 1) };
            lightning.lightnings[0].duration = 0.2f;
            lightning.lightnings[1].duration = 0.3f;
            lightning.lightOverlay = Part<DOTweenAnimation>("Overlay", lightning.transform, 2);
            decors = new GameObject("Decors").AddComponent<DecorContainer>();
            NewDecor(decors.transform, -13);
            NewDecor(decors.transform, 5);
            foregrounds = new GameObject("Foregrounds").AddComponent<ForegroundContainer>();
            for (int i = 0; i < 20; i++) middles.Add(NewForeground(foregrounds.transform, -12 + i * 0.01f, ForegroundContainer.ForegroundType.MIDDLE));
            NewForeground(foregrounds.transform, -11, ForegroundContainer.ForegroundType.END_RIGHT);
        });
        Decor kept = (Decor)decors.movables[1];
        Assert.NotNull(kept.randomSprite.sprite);
        // GetComponentsInChildren skips inactive objects here, so the count is the active sub
        // decors. At least one middle shows exactly one, and none shows more.
        Assert.Contains(middles, f => f.subDecors.GetComponentsInChildren<SpriteRenderer>().Length == 1);
        Assert.DoesNotContain(middles, f => f.subDecors.GetComponentsInChildren<SpriteRenderer>().Length > 1);

        lightning.StartEffect();
        Do("wait 1");
        Tween strike = lightning.lightOverlay.tween;
        Assert.NotNull(strike);
        Do("wait 1");
        // Within a second the overlay has started a new tween, which is a new strike.
        Assert.NotSame(strike, lightning.lightOverlay.tween);
        lightning.StopEffect();
        strike = lightning.lightOverlay.tween;
        Do("wait 1");
        // After StopEffect no new strike replaces the overlay's tween.
        Assert.Same(strike, lightning.lightOverlay.tween);

        decors.moveContent(0.1f);
        foregrounds.moveContent(0.1f);
        Do("wait 2");
        // At 0.1 per step, two seconds move the decor from −13 off screen; it is removed from
        // movables and destroyed.
        Assert.Same(kept, Assert.Single(decors.movables));
        Assert.Equal(1, decors.transform.childCount);
        Host.Load(() => decors.addOnPosition(NewDecor(decors.transform, 30), 30));
        // The decor added at 30 is also removed and destroyed by clearInvisible, leaving only the
        // kept one.
        decors.clearInvisible();
        Assert.Same(kept, Assert.Single(decors.movables));
        Assert.Equal(1, decors.transform.childCount);
        // Every foreground has left and been destroyed.
        Assert.Equal(0, foregrounds.transform.childCount);
    }

    public class Heard : MonoBehaviour {
        public List<Collision2D> got = new List<Collision2D>();

        /// <summary>
        /// Records each collision so the test can check which collider and rigidbody were passed
        /// on.
        /// </summary>
        void OnCollisionEnter2D(Collision2D collision) {
            got.Add(collision);
        }
    }

    [Fact]
    public void CollisionsArePassedOnToTheOtherBodyAndToTheRunner() {
        StartGame();
        StartRun();
        ClearRoad();
        Heard heard = null;
        BoxCollider2D falling = null;
        Host.Load(() => {
            // The crate falls from y 52 onto a floor at y 50 that passes its collisions on.
            new GameObject("Floor", typeof(BoxCollider2D), typeof(PassCollisionToRigidBody)).transform.position = new Vector3(0, 50, 0);
            heard = new GameObject("Crate", typeof(Rigidbody2D), typeof(Heard)).GetComponent<Heard>();
            heard.transform.position = new Vector3(0, 52, 0);
            falling = heard.gameObject.AddComponent<BoxCollider2D>();
            GameObject guard = new GameObject("Guard", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(PassCollisionToAnotherRigidbody));
            guard.transform.position = new Vector3(3, -2.6f, 0);
            guard.GetComponent<Rigidbody2D>().isKinematic = true;
            // A kinematic guard at x 3 passes whatever hits it to the runner.
            guard.GetComponent<PassCollisionToAnotherRigidbody>().character = Runner;
        });
        Place(0, 6);
        Do("wait 1");
        // The crate hears a collision that names the crate's own collider and rigidbody.
        Assert.Contains(heard.got, c => c.collider == falling && c.rigidbody == heard.GetComponent<Rigidbody2D>());
        // The obstacle placed at 6 meets the guard at 3, far ahead of the runner. The runner still
        // loses a life and turns immortal.
        Assert.Equal(1, World.LIVES);
        Assert.True(Runner.isImmortal);
    }

    [Fact]
    public void FlipClipPlayableCarriesTheTemplateFlips() {
        SpineSkeletonFlipClip clip = new SpineSkeletonFlipClip();
        clip.template.flipX = true;
        Playable playable = clip.CreatePlayable(new PlayableGraph(), null);
        // The explicit cast turns the Playable back into the typed playable to reach its
        // behaviour.
        SpineSkeletonFlipBehaviour flip = ((ScriptPlayable<SpineSkeletonFlipBehaviour>)playable).GetBehaviour();
        // The behaviour carries flipX from the template and the default false flipY.
        Assert.True(flip.flipX);
        Assert.False(flip.flipY);
    }

    [Fact]
    public void CalculateBoundsCombinesChildSpritesOrTakesTheMesh() {
        Wall wall = null;
        Host.Load(() => {
            wall = Part<Wall>("Wall", null, 10);
            wall.transform.position = new Vector3(10, 2, 0);
            wall.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite("Body", 2, 1);
            Art("Top", wall.transform, 3, 2).transform.localPosition = new Vector3(3, 1, 0);
        });
        // The body sprite spans x −1..1 and y −0.5..0.5. The top sprite at (3, 1) spans x 2..4 and
        // y 0.5..1.5. Together they are 5 wide and 2 high, centred at (1.5, 0.5), giving centre x,
        // centre y, width and height.
        Assert.Equal(new[] { 1.5f, 0.5f, 5f, 2f }, wall.calculateBounds());
        Assert.Equal(new Vector3(5, 2, 0), wall.combinedSize);
        // Bottom and top edges are the wall's y of 2 plus −0.5 and 1.5.
        Assert.Equal(new[] { 1.5f, 3.5f }, new[] { wall.getBottomBoundPosition(), wall.getTopBoundPosition() });

        wall.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(4, 6, 0)) };
        // Once a mesh is present, its bounds (centre 0, size 4×6) are used instead of the sprites.
        Assert.Equal(new[] { 0f, 0f, 4f, 6f }, wall.calculateBounds());
    }
}
