/*
 * Holds the achievement table and the rules that advance it. createAchievementList builds thirty
 * entries, three per level for levels 1 to 10, and a list index serves as the ID the view binds
 * to. Game events call processAchievement with a delta, which updates matching entries of the
 * current achievement level in the saved data and marks those that reach their goal. Once all
 * three at that level are achieved, the level rises. claimAchievement then flags one entry and
 * adds its reward to the coins. The static i is assigned in Awake, so other scripts can reach it
 * only after that.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsController : MonoBehaviour {
    public static AchievementsController i;

    private void Awake() {
        i = this;
    }

    /// <summary>
    /// Serializable so the list can be stored in the player data. Level, reward, goal, type,
    /// singleRun and the time limit are fixed at creation, while claimed, achieved, value and
    /// lastRunID change as progress is made.
    /// </summary>
    [System.Serializable]
    public class Achievement {
        public int level;
        public int reward;
        /// <summary>
        /// A value of -1 means no time limit. Otherwise progress counts only when the timeFromStart
        /// passed to processAchievement is at or below this limit.
        /// </summary>
        public int maxTimeFromStart;
        public int goal;
        public bool singleRun;
        public AchievementType type;
        public bool claimed;
        public bool achieved = false;
        public int value;
        public int lastRunID = 0;
        

        public Achievement(int level, int reward, AchievementType type, int goal, bool singleRun, int timeFromStart = -1) {
            this.level = level;
            this.reward = reward;
            this.maxTimeFromStart = timeFromStart;
            this.goal = goal;
            this.singleRun = singleRun;
            
            this.type = type;
        }
    }

    public enum AchievementType {
        DISTANCE,
        COINS,
        CONTINUE,
        TRIP,
        LIVES,
        KILL,
        UPGRADE_DOUBLE_COINS,
        UPGRADE_IMMORTALITY,
        FALL,
        JUMP,
        LOSE_LIVES,
        USE_BONUS,
        DOUBLE_JUMP,
        SPEND_COINS,
        SLIDE,
        UPGRADE_LIVES,
        RUN_WITHOUT_BONUS,
        UPGRADE_ALL
    }

	

    /// <summary>
    /// Insertion order defines the IDs: entries 3(L-1) to 3L-1 belong to level L, which the view's
    /// layout and colouring depend on. The only timed entry is the level 4 TRIP, which needs one
    /// trip within 10 of the start.
    /// </summary>
    public static List<Achievement> createAchievementList() {
        List<Achievement> achs = new List<Achievement>();

        achs.Add(new Achievement(1, 50, AchievementType.DISTANCE, 100, false));
        achs.Add(new Achievement(1, 50, AchievementType.COINS, 50, true));
        achs.Add(new Achievement(1, 50, AchievementType.CONTINUE, 1, true));

        achs.Add(new Achievement(2, 100, AchievementType.TRIP, 5, false));
        achs.Add(new Achievement(2, 100, AchievementType.LIVES, 3, true));
        achs.Add(new Achievement(2, 100, AchievementType.KILL, 7, true));

        achs.Add(new Achievement(3, 150, AchievementType.UPGRADE_DOUBLE_COINS, 1, false));
        achs.Add(new Achievement(3, 150, AchievementType.UPGRADE_IMMORTALITY, 1, false));
        achs.Add(new Achievement(3, 150, AchievementType.FALL, 2, true));

        achs.Add(new Achievement(4, 200, AchievementType.TRIP, 1, true, 10));
        achs.Add(new Achievement(4, 200, AchievementType.JUMP, 40, false));
        achs.Add(new Achievement(4, 200, AchievementType.KILL, 12, true));

        achs.Add(new Achievement(5, 200, AchievementType.JUMP, 100, false));
        achs.Add(new Achievement(5, 200, AchievementType.COINS, 3500, false));
        achs.Add(new Achievement(5, 200, AchievementType.LOSE_LIVES, 5, true));

        achs.Add(new Achievement(6, 250, AchievementType.COINS, 200, true));
        achs.Add(new Achievement(6, 250, AchievementType.USE_BONUS, 40, false));
        achs.Add(new Achievement(6, 250, AchievementType.DOUBLE_JUMP, 100, false));

        achs.Add(new Achievement(7, 250, AchievementType.SPEND_COINS, 5000, false));
        achs.Add(new Achievement(7, 250, AchievementType.SLIDE, 20, true));
        achs.Add(new Achievement(7, 250, AchievementType.UPGRADE_LIVES, 1, false));

        achs.Add(new Achievement(8, 300, AchievementType.SLIDE, 100, false));
        achs.Add(new Achievement(8, 300, AchievementType.RUN_WITHOUT_BONUS, 1000, true));
        achs.Add(new Achievement(8, 300, AchievementType.CONTINUE, 7, false));

        achs.Add(new Achievement(9, 300, AchievementType.UPGRADE_ALL, 1, false));
        achs.Add(new Achievement(9, 300, AchievementType.DISTANCE, 1000, true));
        achs.Add(new Achievement(9, 300, AchievementType.LIVES, 50, false));

        achs.Add(new Achievement(10, 400, AchievementType.DISTANCE, 2000, false));
        achs.Add(new Achievement(10, 400, AchievementType.JUMP, 200, true));
        achs.Add(new Achievement(10, 400, AchievementType.CONTINUE, 10, false));

        return achs;
    }

    /// <summary>
    /// Each type is processed with the default timeFromStart of -1, which is never above a set
    /// limit, so timed entries are not skipped on this path.
    /// </summary>
    public void processAchievement(int value, params AchievementType[] type) {
        foreach (var t in type) {
            processAchievement(value, t);
        }
    }
    

    public void processAchievement(int value, AchievementType type, float timeFromStart = -1) {
        int count = 0;
        List<Achievement> achievements = PlayerController.PlayerInstance.getAchievements();

        for (int i = 0; i < achievements.Count; i++) {
            Achievement ach = achievements[i];
            if (ach.type == type) {
                // Only achievements of the current level advance, with the exception of
                // UPGRADE_IMMORTALITY, which advances whatever the level.
                if (ach.level == PlayerController.Data.achievementsLevel || type == AchievementType.UPGRADE_IMMORTALITY) {
                    if (!ach.achieved) {
                        // Skips the entry when its limit has passed. For example, the level 4 TRIP
                        // with limit 10 ignores a trip reported at 12.
                        if(ach.maxTimeFromStart != -1 && ach.maxTimeFromStart < timeFromStart)
                            continue;
                        // When a single-run entry sees a new runID, its earlier progress is
                        // dropped, so COINS 50 needs 50 coins within one run; cumulative entries
                        // keep adding across runs.
                        if (ach.lastRunID != PlayerController.Data.runID && ach.singleRun) {
                            ach.value = 0;
                        }
                        ach.value += value;
                        ach.lastRunID = PlayerController.Data.runID;
                        if (ach.value >= ach.goal) {
                            ach.achieved = true;
                        }

                        Debug.Log("Achievement " + type + " New/Delta value: " + value + " state: " + ach.achieved +
                                  " Total value: " + ach.value + " Goal: " + ach.goal);
                    }
                }
            }

            // The count covers every achievement of the current level, not only those of the
            // processed type, so it reflects the level's full state.
            if (ach.achieved && ach.level == PlayerController.Data.achievementsLevel) {
                count++;
            }
        }
        // Three achieved at the current level move the player on, and claiming is not required
        // first. Later calls then process the next level's entries.
        if (count == 3) {
            PlayerController.Data.achievementsLevel++;
            Debug.Log("Next level achievements unlocked. LVL: " + PlayerController.Data.achievementsLevel);
        }
    }

    /// <summary>
    /// Neither achieved nor claimed is checked here. The entry only enables the button when the
    /// achievement is achieved and unclaimed, and it saves after this call.
    /// </summary>
    public void claimAchievement(int achievementID) {
        PlayerController.Data.achievements[achievementID].claimed = true;
        PlayerController.Data.coins += PlayerController.Data.achievements[achievementID].reward;

        Debug.Log("Claiiiiiiiiiiiim: " + achievementID);
    }
}
