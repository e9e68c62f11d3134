/*
 * Decides what each container receives when a piece scrolls off screen: the container calls
 * notifyGenerator with itself, and the branch for its type either recycles the outOfScreen piece
 * to the far end or instantiates obstacles, coins, power-ups and raised-ground runs. An overload
 * fed the travelled distance raises the difficulty tier and re-arms raised ground. The branches
 * share flags: the obstacle pass may request a ground hole, which the ground pass places before
 * retriggering obstacles. Power-up choice keeps the last roll and position.
 */
using System.Collections.Generic;
using UnityEngine;


public class WorldGenerator : MonoBehaviour
{
    private enum LevelTiers
    {
        TIER_1,
        TIER_2,
        TIER_3,
        TIER_4
    }

    [Space(75)]
    [Header("Per tier configuration")]
    public int[] tierStartDistance = new int[] { 0, 30, 75, 125 };
    public float[] SpeedPerTier = new float[4];
    public Vector2[] ObstacleDistancesPerTier = new Vector2[4];
    public bool generateRaisedGround = true;
    public int minDistanceBetweenRG_M = 50;

    [Space(75)]
    public float minDistanceBetweenPowerUP_M = 25;
    public float lastPowerUpPosition_M = 0;
    /// <summary>
    /// Last roll from getPowerUp, starting at -1; its band (below 30, 30–69, 70 and above) decides
    /// which power-ups may come next.
    /// </summary>
    float lastPowerUp = -1;

    private GameWorldController gameWorldController;

    private LevelTiers levelTier;

    [Space(75)]
    public float positionOfTheLastRG_M;

    public bool generateGroundHole;

    public bool generatePowerUp;

    private float lastBackgroundDistance;
    private bool generateBackgroundWorld;
    private int bgWorldSize;

    /// <summary>
    /// Whether the current wall run holds a variant wall; recomputed on each wall notification.
    /// </summary>
    private bool containsWorld;

    private void Awake()
    {
        if (gameWorldController == null)
        {
            gameWorldController = GetComponent<GameWorldController>();
        }
    }

    /// <summary>
    /// Puts tier and placement flags back to their start values for a new run.
    /// </summary>
    public void resetWorldGenerator()
    {
        levelTier = LevelTiers.TIER_1;
        generateRaisedGround = true;
        generateGroundHole = false;
        positionOfTheLastRG_M = 0;
        lastPowerUpPosition_M = 0;
    }


    public void notifyGenerator(float distanceInMeters)
    {
        // TIER changes for difficulty

        if (tierStartDistance.Length > ((int)levelTier + 1) && distanceInMeters > tierStartDistance[(int)levelTier + 1])
        {
            if (levelTier == LevelTiers.TIER_1)
            {
                levelTier = LevelTiers.TIER_2;
                gameWorldController.increaseSpeed(SpeedPerTier[(int)levelTier], 2);
                Debug.Log("Change level tier to: " + levelTier + " " + distanceInMeters);
            }
            else if (levelTier == LevelTiers.TIER_2)
            {
                levelTier = LevelTiers.TIER_3;
                gameWorldController.increaseSpeed(SpeedPerTier[(int)levelTier], 2);
                Debug.Log("Change level tier to: " + levelTier + " " + distanceInMeters);
            }
            else if (levelTier == LevelTiers.TIER_3)
            {
                levelTier = LevelTiers.TIER_4;
                gameWorldController.increaseSpeed(SpeedPerTier[(int)levelTier], 2);
                Debug.Log("Change level tier to: " + levelTier + " " + distanceInMeters);
            }
        }

        // Re-arms raised ground once the run has gone minDistanceBetweenRG_M past the last
        // recorded raised-ground distance, e.g. 50 m after 100 m, so from just past 150 m on.
        if (positionOfTheLastRG_M + minDistanceBetweenRG_M < distanceInMeters)
        {
            generateRaisedGround = true;
        }
    }

    /// <summary>
    /// Reports whether any movable in the given containers has its left or right edge strictly
    /// inside (xStart, xEnd); null entries are skipped.
    /// </summary>
    bool isSomethingInRange(float xStart, float xEnd, AbstractContainer[] containers)
    {
        bool result = false;

        for (int i = 0; i < containers.Length; i++)
        {
            List<Movable> movables = containers[i].movables;

            for (int j = 0; j < movables.Count; j++)
            {
                if (movables[j] != null)
                {
                    if (movables[j].getRightBoundPosition() > xStart && movables[j].getRightBoundPosition() < xEnd ||
                        movables[j].getLeftBoundPosition() > xStart && movables[j].getLeftBoundPosition() < xEnd)
                    {
                        result = true;
                    }
                }
            }
        }

        return result;
    }

    public void notifyGenerator(AbstractContainer container)
    {
        // A recycled variant wall is removed from the list rather than reused, and containsWorld
        // is cleared. Otherwise one variant world is appended if none is present, and the recycled
        // wall moves to the end.
        if (container is WallContainer)
        {
            containsWorld = false;
            foreach (var movable in container.movables)
            {
                if (((Wall)movable).GetState() == WallContainer.WallState.VARIANT)
                {
                    containsWorld = true;
                }
            }
            if (((Wall)container.outOfScreen).GetState() == WallContainer.WallState.VARIANT)
            {
                container.movables.Remove(container.outOfScreen);
                containsWorld = false;
                return;
            }
            if (!containsWorld)
            {
                container.addRightAfterLastMovable(((WallContainer)container).GetRandomVariantWorld());
                containsWorld = true;
            }
            container.pushRightAfterLastMovable(container.outOfScreen);

            return;
        }
        else if (container is GroundContainer)
        {
            // A hole is placed only when one was requested and the slot the recycled tile will
            // take, from the last tile's right edge to one tile width further, has no obstacle or
            // raised-ground edge inside it.
            if (generateGroundHole && !isSomethingInRange(container.getLastMovable().getRightBoundPosition(), container.getLastMovable().getRightBoundPosition() + container.getLastMovable().getWorldSize().x, new AbstractContainer[] { gameWorldController.obstacleContainer, gameWorldController.raisedGroundContainer }))
            {
                ((Ground)container.outOfScreen).setState(GroundContainer.GroundState.DAMAGED, container);

                container.pushRightAfterLastMovable(container.outOfScreen);
                generateGroundHole = false;
                // Placing the hole cleared the request flag, so this call lets the obstacle pass,
                // which returns early while a hole is pending, resume.
                notifyGenerator(gameWorldController.obstacleContainer);
            }
            else
            {
                ((Ground)container.outOfScreen).setState(GroundContainer.GroundState.NORMAL, container);
                container.pushRightAfterLastMovable(container.outOfScreen);
            }
            return;
        }
        else if (container is RaisedGroundContainer)
        {
            RaisedGroundContainer rgc = container as RaisedGroundContainer;

            // With one piece left, an obstacle pass runs and TOTAL_DISTANCE is stored for the
            // minDistanceBetweenRG_M check in notifyGenerator(float).
            if (rgc.getMovablesCount() == 1)
            {

                notifyGenerator(gameWorldController.obstacleContainer);
                positionOfTheLastRG_M = gameWorldController.TOTAL_DISTANCE;
            }
            // A new run is built only when the container reports no raised ground.
            if (rgc.isThereRaisedGround())
            {
                return;
            }
            // Building a new run consumes the request until notifyGenerator(float) re-arms it.
            generateRaisedGround = false;

            float obstacleContainterPosition = 0;
            if (gameWorldController.obstacleContainer.getLastMovable() != null)
            {
                obstacleContainterPosition = gameWorldController.obstacleContainer.getLastMovable().getRightBoundPosition();
            }
            // The run starts 8 world units past the obstacle container's last right edge, or at 8
            // when that container is empty.
            float safeDistanceFromObstacle = 8;
            // Pieces are laid left to right: prefab 2 first, then 6 or 14 copies of prefab 1, then
            // prefab 0.
            rgc.addOnPosition(Instantiate(rgc.raisedGroundPrefabs[2], container.transform), obstacleContainterPosition + safeDistanceFromObstacle);

            int numberOfMiddlePieces = 0;
            if (randomChance(50))
            {
                numberOfMiddlePieces = 6;
            }
            else
            {
                numberOfMiddlePieces = 14;
            }

            for (int i = 0; i < numberOfMiddlePieces; i++)
            {
                rgc.addRightAfterLastMovable(Instantiate(rgc.raisedGroundPrefabs[1], container.transform));
            }
            rgc.addRightAfterLastMovable(Instantiate(rgc.raisedGroundPrefabs[0], container.transform));

            // Spacing between spots on top of the run: (last piece local x − run start + last
            // piece width) divided by a third of the middle-piece count, plus one; six pieces
            // divide by 2.
            float rgDistance = ((rgc.getLastMovable().t.localPosition.x) - (obstacleContainterPosition + safeDistanceFromObstacle) + rgc.getLastMovable().getWorldSize().x) / (numberOfMiddlePieces / 3f) + 1;

            // Six middle pieces give 2 spots; fourteen give 14/3 − 1 ≈ 3.67, so the loop below
            // runs for i = 0..3, four spots, while the power-up index is drawn from 0..2.
            float spotCount = (numberOfMiddlePieces == 6) ? numberOfMiddlePieces / 3f : (numberOfMiddlePieces / 3f - 1);

            int powerUpPosition = -1;

            if (canGetPowerUp(true))
            {
                powerUpPosition = UnityEngine.Random.Range(0, (int)spotCount);
            }

            for (int i = 0; i < spotCount; i++)
            {
                if (i == powerUpPosition)
                {
                    Movable pu = gameWorldController.obstacleContainer.addOnPosition(getPowerUp(container), obstacleContainterPosition + safeDistanceFromObstacle + rgDistance * i, true);
                    pu.t.Translate(new Vector3(pu.getObjectWidth() / 2, 3.8f, 0));
                    Debug.Log("POWERUP NA POSCHODI");
                    continue;
                }

                // 65% of the other spots get a 3 × 2 block of coins, 1.5 units apart, starting 3.6
                // above the spot; the rest get an enemy 5.8 above it.
                if (randomChance(65))
                {
                    for (int k = 0; k <= 1; k++)
                    {
                        for (int j = -1; j <= 1; j++)
                        {
                            Movable coin = gameWorldController.obstacleContainer.addOnPosition(Instantiate(gameWorldController.obstacleContainer.collectablePrefabs[0], gameWorldController.obstacleContainer.transform), obstacleContainterPosition + safeDistanceFromObstacle + rgDistance * i, true);
                            coin.t.Translate(new Vector3(coin.getObjectWidth() / 2 + j * 1.5f, 3.6f + k * 1.5f, 0));
                        }
                    }
                    continue;
                }
                Movable enemy = gameWorldController.obstacleContainer.addOnPosition(Instantiate(gameWorldController.obstacleContainer.getObstaclePrefabFromType(Obstacle.ObstacleType.ENEMY), gameWorldController.obstacleContainer.transform), obstacleContainterPosition + safeDistanceFromObstacle + rgDistance * i, true);
                enemy.t.Translate(new Vector3(enemy.getObjectWidth() / 2, 5.8f, 0));
            }
            return;
        }
        else if (container is SnowOnGroundContainer)
        {
            container.pushRightAfterLastMovable(container.outOfScreen);
        }
        else if (container is ObstacleContainer)
        {
            ObstacleContainer obsc = container as ObstacleContainer;

            // Nothing is added while the recycled piece is a collectable or while a hole is
            // waiting to be placed.
            if (obsc.outOfScreen is Collectable || generateGroundHole)
                return;

            // Generation stops while the last obstacle's right edge is beyond x 53.5.
            if (obsc.getLastMovable().getRightBoundPosition() > 53.5f)
            {
                return;
            }
            Movable lastMovable = obsc.getLastMovable();
            if (lastMovable is Collectable)
            {
                return;
            }
            float distanceToSpawnNextObstacle = 0;
            float distancePastHole = 0;
            bool noJumpOver = false;

            // Half the time, when no raised ground or damaged ground exists, this pass requests a
            // hole instead; the ground branch places it and calls back here.
            if (!gameWorldController.raisedGroundContainer.isThereRaisedGround() && !gameWorldController.groundContainer.isThereDamagedGround() && lastMovable != obsc.outOfScreen && randomChance(50))
            {
                generateGroundHole = true;
                Debug.Log("Sprav dzuru");
                return;
            }

            distanceToSpawnNextObstacle = UnityEngine.Random.Range(ObstacleDistancesPerTier[(int)levelTier].x, ObstacleDistancesPerTier[(int)levelTier].y) + distancePastHole;

            float end = lastMovable.getRightBoundPosition() + distanceToSpawnNextObstacle;

            // A raised-ground edge within 1 unit of the planned spot limits the type to
            // slide-and-jump or enemy.
            if (isSomethingInRange(end - 1f, end + 1f, new AbstractContainer[] { gameWorldController.raisedGroundContainer }))
            {
                noJumpOver = true;
            }

            Obstacle.ObstacleType type;

            if (gameWorldController.groundContainer.isThereDamagedGround())
            {
                Movable dmg = gameWorldController.groundContainer.getDamagedGroundMovable();
                if (dmg.getRightBoundPosition() > end)
                {
                    // If the hole reaches past the planned spot, the obstacle moves past the
                    // hole's far edge by 1.65 hole widths plus 1 unit. For a hole whose right edge
                    // is 4 beyond end and whose width is 2, the gap grows by 4 + 3.3 + 1 = 8.3.
                    distancePastHole += dmg.getRightBoundPosition() - (end) + (dmg.getObjectWidth() * 1.65f + 1f);
                }
            }
            distanceToSpawnNextObstacle += distancePastHole;

            type = getObstacleType(noJumpOver, gameWorldController.raisedGroundContainer.isThereRaisedGround());

            int counter = 0;
            // Up to two re-rolls reduce repeats of the previous obstacle type; lastMovable is not
            // a Collectable here, as checked above.
            while (type == ((Obstacle)lastMovable).type && counter < 2)
            {
                type = getObstacleType(noJumpOver, gameWorldController.raisedGroundContainer.isThereRaisedGround());
                counter++;
            }

            switch (type)
            {
                case Obstacle.ObstacleType.JUMP_OVER_STACKABLE:
                    // Stackable obstacles get an item placed above them: a coin 75% of the time,
                    // else a power-up when allowed, else an enemy.
                    obsc.addAfterLastRelative(Instantiate(obsc.getObstaclePrefabFromType(type), container.transform), distanceToSpawnNextObstacle);

                    if (randomChance(75))
                    {
                        obsc.addAboveLastRelative(Instantiate(obsc.collectablePrefabs[0], container.transform), 0.75f);
                    }
                    else
                    {
                        if (canGetPowerUp())
                        {
                            obsc.addAboveLastRelative(getPowerUp(container), 0.75f);
                        }
                        else
                        {
                            obsc.addAboveLastRelative(Instantiate(obsc.getObstaclePrefabFromType(Obstacle.ObstacleType.ENEMY), container.transform), -0.91f);
                        }
                    }
                    break;
                case Obstacle.ObstacleType.JUMP_OVER_UNSTACKABLE:
                case Obstacle.ObstacleType.SLIDE_UNDER:
                case Obstacle.ObstacleType.SLIDE_AND_JUMP:
                case Obstacle.ObstacleType.ENEMY:
                    {
                        obsc.addAfterLastRelative(Instantiate(obsc.getObstaclePrefabFromType(type), container.transform), distanceToSpawnNextObstacle);
                        break;
                    }
                case Obstacle.ObstacleType.JUMP_OVER_MULTI:
                    {
                        obsc.addAfterLastRelative(Instantiate(obsc.getObstaclePrefabFromType(type), container.transform), distanceToSpawnNextObstacle);

                        if (randomChance(50))
                        {
                            if (canGetPowerUp(false))
                            {
                                obsc.addAboveLastRelative(getPowerUp(container), 1.59f);
                            }
                            else
                            {
                                obsc.addAboveLastRelative(Instantiate(obsc.getObstaclePrefabFromType(Obstacle.ObstacleType.ENEMY), container.transform), 0.2f);
                            }
                        }
                        else
                        {
                            obsc.addAboveLastRelative(Instantiate(obsc.collectablePrefabs[0], container.transform), 1.59f);
                        }
                    }
                    break;
            }

            // Fills the gap between the previous obstacle and the new one, keeping 1.5 coin widths
            // clear at each end. For a 5-unit gap, coinCount is 4 and coinSpacing 1.25, placing
            // coins at end2 − 1.25 down to end2 − 5. A gap below 1.25 gives zero coins, so the
            // loop does not run.
            float end2 = obsc.getLastMovable().getLeftBoundPosition() - obsc.collectablePrefabs[0].getWorldSize().x * 1.5f;
            float distance = end2 - ((lastMovable.getRightBoundPosition() + obsc.collectablePrefabs[0].getWorldSize().x * 1.5f));
            float minCoinSpacing = 1.25f;
            int coinCount = (int)(distance / minCoinSpacing);
            float coinSpacing = distance / coinCount;

            // When a power-up is allowed it takes the gap's midpoint instead of the coin row.
            if (canGetPowerUp(false))
            {
                obsc.addOnPosition(getPowerUp(container), end2 - distance / 2f, true);
            }
            else
            {
                for (int i = 1; i <= coinCount; i++)
                {
                    obsc.addOnPosition(Instantiate(obsc.collectablePrefabs[0], container.transform), end2 - i * coinSpacing, true);
                }
            }

            // Raised ground

            if (levelTier > LevelTiers.TIER_1 && generateRaisedGround)
            {
                notifyGenerator(gameWorldController.raisedGroundContainer);
            }

            return;
        }

    }


    /// <summary>
    /// A power-up is considered once minDistanceBetweenPowerUP_M has passed since the last one, on
    /// a raised-ground request, or on a 1% roll. It is then allowed if lives are below the upgrade
    /// cap, if the last roll was 30 or more and the character is not immortal, or if double coins
    /// is off and the last roll was below 30 or at least 70.
    /// </summary>
    bool canGetPowerUp(bool raisedGround = false)
    {
        bool chance = raisedGround || randomChance(1);

        if (gameWorldController.TOTAL_DISTANCE > minDistanceBetweenPowerUP_M + lastPowerUpPosition_M | chance)
        {
            bool canGet = false;
            if ((PlayerController.Data.livesUpgradeLevel + 1) > MainController.i.gameWorldController.LIVES)
            {
                canGet = true;
            }

            if (lastPowerUp >= 30 && !MainController.i.characterController.isImmortal)
            {
                canGet = true;
            }

            if (!MainController.i.characterController.isDoubleCoins)
            {
                if (lastPowerUp < 30 || lastPowerUp >= 70)
                    canGet = true;
            }

            return canGet;
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// Rolls 0–99 and picks among collectable prefabs 1, 3 and 2 by band and by the last roll,
    /// rolling again when the pick would repeat an active effect or add a life at the cap. Each
    /// pick stores the roll and the current distance for canGetPowerUp.
    /// </summary>
    Movable getPowerUp(AbstractContainer container)
    {
        int value = UnityEngine.Random.Range(0, 100);
        // Prefab 1 needs a roll below 30, no active immortality and a last roll of 30 or more.
        if (value < 30 && !MainController.i.characterController.isImmortal && lastPowerUp >= 30)
        {
            if (MainController.i.characterController.isImmortal)
                return getPowerUp(container);

            lastPowerUp = value;
            lastPowerUpPosition_M = MainController.i.gameWorldController.TOTAL_DISTANCE;

            return Instantiate(gameWorldController.obstacleContainer.collectablePrefabs[1], container.transform);
        }
        else if (value < 70)
        {
            // Prefab 3 needs a last roll below 30 or from 70 on; a roll below 30 that failed the
            // branch above can land here too.
            if (lastPowerUp < 30 || lastPowerUp >= 70)
            {
                if (MainController.i.characterController.isDoubleCoins)
                    return getPowerUp(container);
                lastPowerUp = value;
                lastPowerUpPosition_M = MainController.i.gameWorldController.TOTAL_DISTANCE;

                return Instantiate(gameWorldController.obstacleContainer.collectablePrefabs[3], container.transform);
            }
        }
        // Lives already at livesUpgradeLevel + 1 force a new roll instead of prefab 2.
        if ((PlayerController.Data.livesUpgradeLevel + 1) == MainController.i.gameWorldController.LIVES)
        {
            return getPowerUp(container);
        }
        lastPowerUp = value;
        lastPowerUpPosition_M = MainController.i.gameWorldController.TOTAL_DISTANCE;

        return Instantiate(gameWorldController.obstacleContainer.collectablePrefabs[2], container.transform);
    }

    /// <summary>
    /// Without noJumpOver: 25% ENEMY outright, otherwise one of six cases, with ENEMY also as case
    /// 3; SLIDE_UNDER is re-rolled in TIER_1 and when noSlideUnder is set. With noJumpOver: 60%
    /// SLIDE_AND_JUMP, 40% ENEMY.
    /// </summary>
    Obstacle.ObstacleType getObstacleType(bool noJumpOver = false, bool noSlideUnder = false)
    {

        if (!noJumpOver)
        {
            if (randomChance(25))
            {
                return Obstacle.ObstacleType.ENEMY;
            }
            switch (UnityEngine.Random.Range(0, 6))
            {
                case 0:
                    return Obstacle.ObstacleType.JUMP_OVER_STACKABLE;
                case 1:
                    return Obstacle.ObstacleType.JUMP_OVER_UNSTACKABLE;
                case 2:
                    if (levelTier == LevelTiers.TIER_1)
                        return getObstacleType(noJumpOver, false);

                    if (noSlideUnder)
                        return getObstacleType(noJumpOver, true);

                    return Obstacle.ObstacleType.SLIDE_UNDER;
                case 3:
                    return Obstacle.ObstacleType.ENEMY;
                case 4:
                    return Obstacle.ObstacleType.SLIDE_AND_JUMP;
                case 5:
                    return Obstacle.ObstacleType.JUMP_OVER_MULTI;
            }
        }
        else
        {
            if (!randomChance(40))
            {
                return Obstacle.ObstacleType.SLIDE_AND_JUMP;
            }
            else
            {
                return Obstacle.ObstacleType.ENEMY;
            }
        }
        // Fallback after the switch; Range(0, 6) yields 0–5, each handled above.
        return Obstacle.ObstacleType.JUMP_OVER_STACKABLE;
    }

    /// <summary>
    /// False when either container is empty; otherwise compares the right edges of their last
    /// movables.
    /// </summary>
    bool isAfurtherThanB(AbstractContainer a, AbstractContainer b)
    {
        if (a.getLastMovable() == null || b.getLastMovable() == null)
        {
            return false;
        }
        return a.getLastMovable().getRightBoundPosition() > b.getLastMovable().getRightBoundPosition();
    }

    /// <summary>
    /// Positive when a's last movable ends further right; 0 when either container is empty.
    /// </summary>
    float getDistanceBetweenAandB(AbstractContainer a, AbstractContainer b)
    {
        if (a.getLastMovable() == null || b.getLastMovable() == null)
        {
            return 0;
        }
        return a.getLastMovable().getRightBoundPosition() - b.getLastMovable().getRightBoundPosition();
    }


    /// <summary>
    /// distanceMultiplicator converts world units to meters; these two methods apply it in each
    /// direction.
    /// </summary>
    float metersToWorld(float meters)
    {
        return (meters / gameWorldController.distanceMultiplicator);
    }
    float worldToMeters(float world)
    {
        return (world * gameWorldController.distanceMultiplicator);
    }

    /// <summary>
    /// Percent chance: Range(0, 100) gives 0–99, so 0 never passes and 100 always does.
    /// </summary>
    bool randomChance(int chance)
    {
        return UnityEngine.Random.Range(0, 100) < chance;
    }
}
