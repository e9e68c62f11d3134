// The rules, branches and error paths the jobs rest on.
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;
using Type = AchievementsController.AchievementType;

/// <summary>
/// Checks, rule by rule, what the job tests rely on: achievement counting and levels, upgrade and
/// continue prices, score and stamp thresholds, power-up durations, the world generator's tiers,
/// raised ground, holes and obstacle order, corrupt saves and language choice. Each test starts
/// from Game's fresh engine and save folder. Tests either call the game's controllers directly or
/// drive it with commands. Crash, Stamp and NextGround repeat the steps the checks need between
/// them.
/// </summary>
public class RuleTests : Game {
    [Fact]
    public void AchievementsCountOnlyAtTheirLevelPerRunWithinTimeAndUnlockTheNextLevel() {
        StartGame();
        AchievementsController a = AchievementsController.i;
        var list = PlayerController.Data.achievements;
        // At level 0 a TRIP event adds nothing to achievement 3.
        a.processAchievement(1, Type.TRIP);
        Assert.Equal(0, list[3].value);

        a.processAchievement(30, Type.COINS);
        a.processAchievement(60, Type.DISTANCE);
        PlayerController.Data.runID++;
        a.processAchievement(30, Type.COINS);
        a.processAchievement(40, Type.DISTANCE);
        // COINS counts within one run: 30 in the first run and 30 after runID changes leave 30,
        // not 60.
        Assert.Equal(30, list[1].value);
        Assert.False(list[1].achieved);
        // Achievement 0 is reached by the DISTANCE events above.
        Assert.True(list[0].achieved);

        a.processAchievement(20, Type.COINS);
        // 20 more coins in the same run make 50, achieving it. Finishing the level's achievements
        // raises the level to 1, and a CONTINUE then raises it to 2.
        Assert.True(list[1].achieved);
        Assert.Equal(1, PlayerController.Data.achievementsLevel);
        a.processAchievement(1, Type.CONTINUE);
        Assert.Equal(2, PlayerController.Data.achievementsLevel);

        PlayerController.Data.achievementsLevel = 4;
        a.processAchievement(1, Type.TRIP, 11f);
        Assert.False(list[9].achieved);
        // At level 4, a TRIP taking 11 s misses achievement 9 and one taking 10 s gets it.
        // Achievement 3 still shows 0, since TRIP only counts at its own level.
        a.processAchievement(1, Type.TRIP, 10f);
        Assert.True(list[9].achieved);
        Assert.Equal(0, list[3].value);
    }

    [Fact]
    public void LivesUpgradePriceFollowsTheLevelAndARefusalSpendsNothing() {
        Save(d => d.coins = 3600);
        StartGame();
        Do("click Shop");
        Do("wait 1.5");
        Do("click BuyLives");
        // 3600 − 500 = 3100, and the next lives level costs 3000.
        Assert.Contains("livesPriceText: 3000", Screen());
        Assert.Contains("totalCoins: 3100", Screen());
        Do("click BuyLives");
        Assert.Contains("livesPriceText: 5000", Screen());
        Do("click BuyLives");
        Do("wait 1");
        // After 3100 − 3000 = 100, the 5000 level is refused, so coins stay at 100.
        Assert.Contains("totalCoins: 100", Screen());
        // After two purchases the lives bar is two thirds of its full 322.3 width, and the save
        // holds level 3.
        Assert.Equal(322.3f * 2 / 3, Main.shopWorldController.livesBar.sizeDelta.x, 2);
        Assert.Equal(3, Saved().livesUpgradeLevel);
        Assert.Equal(100, Saved().coins);
    }

    /// <summary>
    /// With a single life, an obstacle 3 units ahead of the runner ends it within a second.
    /// </summary>
    void Crash() {
        World.LIVES = 1;
        Place(0, -3);
        Do("wait 1");
    }

    [Fact]
    public void ContinuePriceRisesAndRunCoinsPayFirstUntilTheyDoNotCoverIt() {
        Save(d => d.firstStart = false);
        StartGame();
        StartRun();
        ClearRoad();
        World.reloadCoinsCollected(160);
        Crash();
        Assert.Contains("continuePrice: 50", Screen());
        Do("click Continue");
        // 160 run coins cover the 50 price alone, so the bank's 0 is untouched.
        Assert.Equal(110, World.COINS_COLLECTED);
        Assert.Equal(0, PlayerController.Data.coins);

        Do("wait 4");
        Crash();
        Assert.Contains("continuePrice: 100", Screen());
        Do("click Continue");
        // The second continue costs 100: 110 − 100 = 10.
        Assert.Equal(10, World.COINS_COLLECTED);

        Do("wait 4");
        Crash();
        // The third crash goes straight to the result. The 10 run coins and empty bank do not
        // cover the next price, so no continue dialog opens.
        Assert.Contains("dialog ResultDialog", Screen());
        Assert.DoesNotContain("dialog ContinueDialog", Screen());
    }

    /// <summary>
    /// Sets the three stamp inputs, shows the result dialog and reads its stamp. It then hides the
    /// dialog and waits 0.3 s so the next call finds it closed.
    /// </summary>
    string Stamp(int kills, float meters, bool untouched) {
        World.ENEMIES_KILLED = kills;
        World.TOTAL_DISTANCE = meters;
        World.noEnemyHits = untouched;
        World.resultDialog.ShowDialog();
        string stamp = World.resultDialog.stampText.text;
        World.resultDialog.HideDialog(null);
        Do("wait 0.3");
        return stamp;
    }

    [Fact]
    public void ScoreAddsKillsDistanceAndCoinsAndTheStampFollowsThresholds() {
        Save(d => { d.lang = 0; d.maxScore = 1000; });
        StartGame();
        Do("click Play");
        Do("wait 1.5");
        World.reloadCoinsCollected(7);
        Stamp(3, 50.7f, true);
        // 3 kills · 5 + 50 whole metres + 7 coins = 72. This is below the saved 1000, so maxScore
        // stays.
        Assert.Equal(72, World.CURRENT_SCORE);
        Assert.Equal(1000, PlayerController.Data.maxScore);
        Stamp(200, 50.7f, true);
        // 200 · 5 + 50 + 7 = 1057 beats 1000 and becomes the new maxScore.
        Assert.Equal(1057, PlayerController.Data.maxScore);

        // The pairs sit on each side of a threshold, checked from the highest stamp down. 41
        // kills, 400 m and no hits give "No mercy!". 40 kills at 300.5 m give "What a thief!". 21
        // kills at 300 m give "Brutal!". At 20 kills and 100 m the stamp is "Untouchable!" without
        // hits and "Epic!" with them. 0 kills at 99.9 m give "Good!".
        Assert.Equal("No mercy!", Stamp(41, 400, true));
        Assert.Equal("What a thief!", Stamp(40, 300.5f, false));
        Assert.Equal("Brutal!", Stamp(21, 300, false));
        Assert.Equal("Untouchable!", Stamp(20, 100, true));
        Assert.Equal("Epic!", Stamp(20, 100, false));
        Assert.Equal("Good!", Stamp(0, 99.9f, true));
    }

    [Fact]
    public void LivesStopAtTheUpgradeMaximumAndPowerUpsLastByUpgradeLevel() {
        Save(d => { d.livesUpgradeLevel = 3; d.immortalityUpgradeLevel = 2; d.doubleCoinsUpgradeLevel = 1; });
        StartGame();
        Do("click Play");
        Do("wait 1.5");
        // Lives level 3 starts the run with 4 lives, and the fifth indicator stays off.
        Assert.Equal(4, World.LIVES);
        Assert.False(World.livesIndicators[4].enabled);
        World.LIVES = 3;
        // −5.97 is practically the runner's own x, so the pickup is taken within 0.1 s.
        Drop(2, -5.97f);
        Do("wait 0.1");
        Assert.Equal(4, World.LIVES);
        Drop(2, -5.97f);
        Do("wait 0.1");
        // A life pickup at 4 lives adds nothing, since 4 is the maximum at this level.
        Assert.Equal(4, World.LIVES);
        Assert.Same(World.fullLifeSprite, World.livesIndicators[3].sprite);

        Drop(1, -5.97f);
        Drop(3, -5.97f);
        Do("wait 5.8");
        Assert.True(Runner.isDoubleCoins);
        Do("wait 0.4");
        // Double coins at level 1 is still on after 5.8 s and off by 6.2 s.
        Assert.False(Runner.isDoubleCoins);
        Assert.True(World.immortalityIndicator.enabled);
        Do("wait 1.6");
        Assert.True(World.immortalityIndicator.enabled);
        Do("wait 0.4");
        // Immortality at level 2 is still on at 7.8 s and off by 8.2 s.
        Assert.False(World.immortalityIndicator.enabled);
    }

    /// <summary>
    /// Runs up to 120 frames until the ground container has a new last piece, then returns it.
    /// After 120 frames it returns whatever piece is last, possibly the same one.
    /// </summary>
    Movable NextGround(Movable last) {
        for (int i = 0; i < 120 && World.groundContainer.getLastMovable() == last; i++) Host.RunFrame();
        return World.groundContainer.getLastMovable();
    }

    [Fact]
    public void GeneratorRaisesTiersBuildsRaisedGroundOnceAndDigsOneDeadlyHole() {
        StartGame();
        StartRun();
        ClearRoad();
        WorldGenerator g = World.worldGenerator;
        g.notifyGenerator(29f);
        Do("wait 1.2");
        // 29 m is not enough to leave the starting speed of 8.
        Assert.Equal(8f, World.SPEED);
        float[] speeds = { 10, 12, 14, 14 };
        foreach (float speed in speeds) {
            g.notifyGenerator(500f);
            Do("wait 2.2");
            // Each notice of 500 m raises the speed by one tier: 10, 12, 14. A fourth notice stays
            // at 14.
            Assert.Equal(speed, World.SPEED, 1);
        }

        g.positionOfTheLastRG_M = 100;
        g.generateRaisedGround = false;
        g.notifyGenerator(149f);
        // The last raised ground was at 100. 149 m, 49 past it, leaves the flag off; 151 m turns
        // it on.
        Assert.False(g.generateRaisedGround);
        g.notifyGenerator(151f);
        Assert.True(g.generateRaisedGround);

        RaisedGroundContainer raised = World.raisedGroundContainer;
        int things = World.obstacleContainer.movables.Count;
        g.notifyGenerator(raised);
        int pieces = raised.movables.Count;
        // One raised stretch has 8 or 16 pieces, from END_LEFT to END_RIGHT. It also adds
        // obstacles and clears the flag, so the next notice builds nothing.
        Assert.Contains(pieces, new[] { 8, 16 });
        Assert.Equal(RaisedGroundContainer.RaisedGroundType.END_LEFT, ((RaisedGround)raised.movables[0]).type);
        Assert.Equal(RaisedGroundContainer.RaisedGroundType.END_RIGHT, ((RaisedGround)raised.movables[pieces - 1]).type);
        Assert.True(World.obstacleContainer.movables.Count > things);
        Assert.False(g.generateRaisedGround);
        g.notifyGenerator(raised);
        Assert.Equal(pieces, raised.movables.Count);

        g.generateGroundHole = true;
        Movable last = World.groundContainer.getLastMovable();
        // A coin 2.4 beyond the last ground piece lets the generator extend the ground as the
        // world moves.
        Drop(0, last.getRightBoundPosition() + 2.4f);
        Movable next = NextGround(last);
        Assert.Equal(GroundContainer.GroundState.NORMAL, ((Ground)next).groundState);
        Assert.True(g.generateGroundHole);
        // The first new piece stays whole with the hole still pending. The one after is damaged
        // and the flag clears, leaving exactly one damaged piece.
        Assert.Equal(GroundContainer.GroundState.DAMAGED, ((Ground)NextGround(next)).groundState);
        Assert.False(g.generateGroundHole);
        Assert.Single(World.groundContainer.movables, m => ((Ground)m).groundState == GroundContainer.GroundState.DAMAGED);
        Do("wait 5");
        Assert.True(Runner.isDead);
        Assert.Equal(0, World.LIVES);
    }

    [Fact]
    public void GeneratorKeepsTheNewObstacleLastWhenAPowerUpGoesBeforeIt() {
        StartGame();
        StartRun();
        ObstacleContainer obstacles = World.obstacleContainer;
        for (int i = 0; i < 8; i++) {
            Movable leaving = obstacles.getLastMovable();
            // Leaves only the last obstacle, moves it off screen to x −30 and reports it as
            // leaving. The generator must then add a new last obstacle each time, and never
            // request a hole.
            obstacles.movables.RemoveAll(m => m != leaving);
            leaving.t.localPosition = new Vector3(-30, leaving.t.localPosition.y, 0);
            obstacles.outOfScreen = leaving;
            World.worldGenerator.notifyGenerator(obstacles);
            Assert.False(World.worldGenerator.generateGroundHole);
            Assert.NotSame(leaving, obstacles.getLastMovable());
        }
        World.TOTAL_DISTANCE = 30;
        ((Ground)World.groundContainer.movables[0]).setState(GroundContainer.GroundState.DAMAGED, World.groundContainer);
        Movable before = obstacles.getLastMovable();
        World.worldGenerator.notifyGenerator(obstacles);
        Assert.Contains(obstacles.movables, m => m is Collectable && m.tag != "Coin" && m.getLeftBoundPosition() > before.getRightBoundPosition());
        Assert.IsAssignableFrom<Obstacle>(obstacles.getLastMovable());
        Assert.NotSame(before, obstacles.getLastMovable());
        Movable further = obstacles.addOnPosition(Object.Instantiate(obstacles.obstaclePrefabs[0], obstacles.transform), obstacles.getLastMovable().t.localPosition.x + 5);
        // An obstacle added 5 units beyond the last one becomes the last.
        Assert.Same(further, obstacles.getLastMovable());
    }

    [Fact]
    public void ACorruptSaveStartsFreshAndIsWrittenAnew() {
        // A cut-off save cannot be parsed. The game starts with defaults (0 coins, first start, 30
        // achievements) and writes a full save over it.
        File.WriteAllText(SavePath, "{\"coins\": 5,");
        StartGame();
        Assert.Equal(0, PlayerController.Data.coins);
        Assert.True(PlayerController.Data.firstStart);
        Assert.Equal(30, PlayerController.Data.achievements.Count);
        Assert.Contains("totalCoins: 0", Screen());
        Assert.Equal(30, Saved().achievements.Count);
    }

    [Fact]
    public void ASavedLanguageWinsOverTheSystemLanguage() {
        CultureInfo system = CultureInfo.CurrentCulture;
        // CurrentCulture is changed for the test, and finally puts the starting culture back for
        // the tests that follow.
        try {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Save(d => d.lang = 5);
            StartGame();
            // A saved language 5 wins over the German system culture.
            Assert.Equal("Bene!", "GOOD".Localize());
            Save(d => d.lang = -1);
            Restart();
            // With language −1, the language follows the system culture: German gives "Gut!",
            // Brazilian Portuguese "Boa!", and Dutch the English "Good!".
            Assert.Equal("Gut!", "GOOD".Localize());
            CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
            Restart();
            Assert.Equal("Boa!", "GOOD".Localize());
            CultureInfo.CurrentCulture = new CultureInfo("nl-NL");
            Restart();
            Assert.Equal("Good!", "GOOD".Localize());
        } finally {
            CultureInfo.CurrentCulture = system;
        }
    }
}
