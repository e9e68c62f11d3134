/*
 * Runs the endless-run world: while the static MOVE_WORLD flag is set, each frame moves six
 * content containers by a speed-based amount, adds to the run distance, refreshes the distance
 * text and tells the world generator how far the run has gone. Around that it handles the run's
 * lifecycle: a start countdown that also unloads unused assets, a full reset that rebuilds the
 * scene from DefaultScene, a timed rewind after a paid continue, lives, coins and speed ramps.
 * Start wires every container's off-screen event to the generator and clears firstRun, so only
 * later re-enables reset the world. Dialogs and other scripts reach shared run state such as
 * COINS_COLLECTED, TOTAL_DISTANCE and continueCount through public fields.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;


public class GameWorldController : MonoBehaviour {

    [Space(30)]
    public float SPEED = 2;
    public bool noEnemyHits = true;
    [Space(30)]
    public GroundContainer groundContainer;
    public WallContainer wallContainer;
    public ObstacleContainer obstacleContainer;
    public RaisedGroundContainer raisedGroundContainer;
    public SnowOnGroundContainer snowOnGroundContainer;
    public ElevatorContainer elevatorContainer;
    [Space(30)]
    public WorldGenerator worldGenerator;
    public Transform ingameInstructions;

    [Space(30)]
    public float distanceMultiplicator = 0.5f;
    /// <summary>
    /// Frame intervals: the distance text is rewritten every 5th frame and the generator is
    /// notified every 10th, not every frame.
    /// </summary>
    public int uiDistanceUpdateFrame = 5;
    public int notifyUpdateFrame = 10;

    void OnEnable() {
        gameCanvasItems.SetActive(true);
        // OnEnable runs before Start, so on the first enable firstRun is still true and no reset
        // happens; every later enable starts a fresh run.
        if (!firstRun) {
            Debug.Log("GWC-not first run");
            // Zeroed first so the coin transfer inside resetGameWorld does not add again the coins
            // OnDisable already moved to the player.
            COINS_COLLECTED = 0;
            resetGameWorld();
            SoundManager.i.playGameMusic();
        }
    }
    void OnDisable() {
        if (pauseDialog.dialogVisible) pauseDialog.HideDialog(()=>{});
        if (continueDialog.dialogVisible) continueDialog.HideDialog(() => { });
        if (resultDialog.dialogVisible) resultDialog.HideDialog(() => { });

        // Moves the run's coins into the saved player data whenever the game world is switched
        // off.
        transferCoinsToPlayer();
        gameCanvasItems?.SetActive(false);
    }
    void OnApplicationFocus(bool focus) {
        // Losing focus or the app being paused opens the pause flow only while the world is
        // actually moving.
        if (!focus) {
            if (MOVE_WORLD)
                MainController.i.OnPauseClicked();
        }
    }
    void OnApplicationPause() {
        if (MOVE_WORLD) {
            MainController.i.OnPauseClicked();
        }
    }
    [Space(30)]
    public float FPS;
    public Text fpsText;

    void Start() {
        // Every container reports content leaving the screen to the generator, which uses this to
        // place new pieces.
        groundContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        wallContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        obstacleContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        raisedGroundContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        snowOnGroundContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        elevatorContainer.outOfScreenEvent += worldGenerator.notifyGenerator;


        
        firstRun = false;
        addLife(true);



        immortalityIndicator.enabled = false;
        doubleCoinsIndicator.enabled = false;

        pauseBtn.DOScale(0, .15f);

        SoundManager.i.playGameMusic();
        // On the very first start the instructions are shown instead, and the countdown waits for
        // OnIngameInstructionHide, which starts it with the shorter wait.
        if (PlayerController.Data.firstStart) {
            ingameInstructions.gameObject.SetActive(true);
            PlayerController.Data.firstStart = false;
        } else {
            StartCoroutine(startGameCountDown(false, false));
        }
    }
    /// <summary>
    /// Forces a garbage collection and waits frame by frame for unused assets to unload before
    /// placing all three dialogs at their hidden positions. A fresh start fades the dim over 2 s,
    /// starts the game from the fade's callback and turns 2D physics back on after 2.3 s. A
    /// continue starts at once.
    /// </summary>
    IEnumerator startGameCountDown(bool fromContinue = false, bool shortWait = false) {

        System.GC.Collect();

        AsyncOperation unloader = Resources.UnloadUnusedAssets();
        while(!unloader.isDone) {
            Debug.Log("Unloading Resources");
            yield return new WaitForEndOfFrame();
        }

        if(!shortWait)
            yield return new WaitForSeconds(1);
        pauseDialog.transform.localPosition = pauseDialog.hiddenPosition;
        continueDialog.transform.localPosition = continueDialog.hiddenPosition;
        resultDialog.transform.localPosition = resultDialog.hiddenPosition;

        if (!fromContinue) {
            MainController.i.HideDimm(2f, () => { MainController.i.StartGame(fromContinue); });
            yield return new WaitForSeconds(0.3f);
            yield return new WaitForSeconds(2f);
            Physics2D.autoSimulation = true;
        } else {
            MainController.i.PreStartGame();
            MainController.i.StartGame(fromContinue);
        }


        pauseBtn.DOScale(1, .25f);
    }

    public void OnIngameInstructionHide() {
        ingameInstructions.DOScale(0, 0.25f).SetEase(Ease.OutBounce).OnComplete(() => {
            ingameInstructions.gameObject.SetActive(false);

            StartCoroutine(startGameCountDown(false, true));
        });
    }

    void Update() {
        FPS = 1 / Time.deltaTime;

        if (MOVE_WORLD) {
            mistWindZone.windMain = SPEED *0.7f;
            // SPEED times the average of this and the previous frame time, which smooths frame
            // spikes. For example, SPEED 8 with 0.016 s and 0.018 s gives 8 × 0.017 = 0.136 units,
            // adding 0.068 m to the distance at multiplier 0.5.
            float delta = SPEED / (1/((Time.deltaTime + lastTimeDelta)/2));

            groundContainer.moveContent(delta);
            wallContainer.moveContent(delta * wallSpeedCoef);
            obstacleContainer.moveContent(delta);
            raisedGroundContainer.moveContent(delta);
            snowOnGroundContainer.moveContent(delta);
            elevatorContainer.moveContent(delta);

            TOTAL_DISTANCE += delta * distanceMultiplicator;

            if (Time.frameCount % uiDistanceUpdateFrame == 0)
            {
                distanceText.text = "" + ((int)TOTAL_DISTANCE) + " m";
            }
            
            if (Time.frameCount % notifyUpdateFrame == 0)
            {
                worldGenerator.notifyGenerator(TOTAL_DISTANCE);
            }
        }
        
        lastTimeDelta = Time.deltaTime;
    }
    /// <summary>
    /// 0 before the first frame, so the first frame's move uses only half of that frame's time.
    /// </summary>
    float lastTimeDelta = 0;

    public void rewind(float time) {
        // Raising continueCount makes the next continue dialog show the next, usually higher,
        // price.
        continueCount++;
        MainController.i.ShowDimm(0, () => { });


        StartCoroutine(rewindCoroutine(time));
        AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.CONTINUE);
    }
    /// <summary>
    /// Restores one life (capped as in addLife), revives the character and re-adds the last
    /// segments at the start of the track. Then for `time` seconds it moves the character and all
    /// containers backward by -8.5 / time / FPS per frame. At 60 FPS that totals about 8.5 units,
    /// whatever the duration. Afterwards it starts the countdown in continue mode.
    /// </summary>
    IEnumerator rewindCoroutine(float time) {
        PlayerController.Save();
        MainController.i.gameWorldController.addLife(false);
        MainController.i.HideDimm(2.5f, () => { });
        continueDialog.HideDialog(() => { });
        float startTime = Time.time;
        MainController.i.characterController.reviveCharacter();
        coinsText.text = "" + COINS_COLLECTED;
        obstacleContainer.beforeRewind();
        groundContainer.pushLastAtTheBeginning();
        wallContainer.pushLastAtTheBeginning();
        snowOnGroundContainer.pushLastAtTheBeginning();
        while (startTime + time > Time.time) {
            float delta = (-8.5f/time/FPS);
            MainController.i.characterController.moveCharacterTransform(delta);
            groundContainer.rewindMoveContent(delta);
            wallContainer.rewindMoveContent(delta);
            obstacleContainer.rewindMoveContent(delta);
            raisedGroundContainer.rewindMoveContent(delta);
            snowOnGroundContainer.rewindMoveContent(delta);
            elevatorContainer.rewindMoveContent(delta);
            yield return new WaitForEndOfFrame();
        }
        worldGenerator.notifyGenerator(obstacleContainer);
        yield return new WaitForEndOfFrame();
        StartCoroutine(startGameCountDown(true));
    }

    /// <summary>
    /// Static, so every instance and IsWorldMoving share one flag.
    /// </summary>
    private static bool MOVE_WORLD;
    public void StartMoving() {
        MOVE_WORLD = true;
    }
    public void PauseMoving() {
        MOVE_WORLD = false;
        mistWindZone.windMain = 0;
    }
    public void StopMoving() {
        MOVE_WORLD = false;
        mistWindZone.windMain = 0;
    }
    [Space(30)]
    bool firstRun = true;

    [Space(30), Header("Relative to world speed")]
    public float foregroundSpeedCoef = 1;
    public float wallSpeedCoef = 1;

    [Header("Characer Related")]
    public int COINS_COLLECTED = 0;
    public float TOTAL_DISTANCE = 0;
    public int LIVES = 3;
    public int ENEMIES_KILLED = 0;
    public int CURRENT_SCORE = 0;
    public bool usedBonus = false;

    public int continueCount = 0;

    public void transferCoinsToPlayer() {
        PlayerController.Data.coins += COINS_COLLECTED;
        PlayerController.Save();
    }
    [Space(30)]
    public DefaultScene defaultScene;
    public GameObject gameCanvasItems;

    [Space(30), Header("Gameplay UI references")]
    public Text countDownText;
    public Text distanceText;
    public Text coinsText;
    public GameDialog pauseDialog;
    public GameDialog continueDialog;
    public GameDialog resultDialog;
    public RectTransform pauseBtn;

    public void resetGameWorld(System.Action onComplete=null) {
        // All the reset work runs inside the dim callback, so it happens only once the screen is
        // covered.
        MainController.i.ShowDimm(.1f, () => {

        pauseBtn.DOScale(0, .15f);

        transferCoinsToPlayer();
        TOTAL_DISTANCE = 0;
        COINS_COLLECTED = 0;
        ENEMIES_KILLED = 0;
        CURRENT_SCORE = 0;
        continueCount = 0;
        noEnemyHits = true;
        usedBonus = false;
        addLife(true);
        immortalityIndicator.enabled = false;
        doubleCoinsIndicator.enabled = false;
        // A new run always restarts at speed 8, whatever the inspector default.
        SPEED = 8;


        distanceText.text = "" + ((int)TOTAL_DISTANCE) + " M";
        coinsText.text = "" + 0;

        groundContainer.destroyAllChildObjects();
        wallContainer.destroyAllChildObjects();
        obstacleContainer.destroyAllChildObjects();
        raisedGroundContainer.destroyAllChildObjects();
        snowOnGroundContainer.destroyAllChildObjects();
        elevatorContainer.destroyAllChildObjects();
        GameObject tmpParent = null;
        bool isWall = false;
        wallContainer.worldPool.Clear();
        for (int i = 0; i < defaultScene.defaultList.Count; i++) {
            isWall = false;
            DefaultScene.DefaultEntry d = defaultScene.defaultList[i];

            // A prefab name starting with "." opens a new "WorldPool" object under the previous
            // entry's parent, so it can't be the first entry. Following entries with no parent are
            // placed in that pool and registered with the wall container. An entry of exactly "."
            // only opens the pool and instantiates nothing.
            if (d.prefab.StartsWith(".")) {
                tmpParent = new GameObject("WorldPool");
                tmpParent.transform.parent = defaultScene.defaultList[i - 1].parent;
                tmpParent.transform.localPosition = Vector3.zero;
            }
            if (d.parent == null && tmpParent != null) {
                d.parent = tmpParent.transform;
                isWall = true;
            }
            if (!d.prefab.Equals(".")) {
                    GameObject obj = Instantiate(Resources.Load(d.prefab), d.parent) as GameObject;
                if (isWall) {
                    wallContainer.worldPool.Add(obj.GetComponent<Movable>());
                }
                obj.transform.localPosition = new Vector3(d.localPosition.x, d.localPosition.y, d.localPosition.z);
            }
        }
        worldGenerator.resetWorldGenerator();

        groundContainer.reloadComponents();
        wallContainer.reloadComponents();
        obstacleContainer.reloadComponents();
        raisedGroundContainer.reloadComponents();
        snowOnGroundContainer.reloadComponents();
        elevatorContainer.reloadComponents();

        StartCoroutine(startGameCountDown(false));
        // Invoked right after the countdown coroutine starts, not when it finishes.
        onComplete?.Invoke();
        });
    }
    public void increaseSpeed(float newSpeed, float timeToIncrease = 2) {
        StartCoroutine(speedIncreaseCoroutine(newSpeed, timeToIncrease));
    }
    /// <summary>
    /// Raises SPEED in equal steps so it reaches newSpeed in about timeToIncrease seconds at the
    /// current FPS, e.g. 8 to 10 over 2 s at 60 FPS adds about 0.0167 per frame. The last step can
    /// overshoot slightly. If newSpeed is not above SPEED, nothing changes.
    /// </summary>
    IEnumerator speedIncreaseCoroutine(float newSpeed, float timeToIncrease) {
        float oldSpeed = SPEED;
        float speedDiff = newSpeed - oldSpeed;
        float deltaInc = speedDiff / (FPS * timeToIncrease);
        while (SPEED < oldSpeed + speedDiff) {
            
            SPEED += deltaInc;
           
            yield return new WaitForEndOfFrame();
        }
    }

    [Space(30), Header("PowerUP indicators")]
    public Image[] livesIndicators;
    public Image immortalityIndicator;
    public Image doubleCoinsIndicator;
    public GameObject imortalityBarHolder, doubleCoinsBarHolder;
    public RectTransform imortalityBar, doubleCoinsBar;

    /// <summary>
    /// The cap is 1 + livesUpgradeLevel, e.g. level 2 allows 3 lives. A reset fills to the cap;
    /// otherwise one life is added only below it.
    /// </summary>
    public void addLife(bool reset = false) {
        if (reset)
            LIVES = 1 + PlayerController.Data.livesUpgradeLevel;
        else
        if (LIVES < 1 + PlayerController.Data.livesUpgradeLevel) {
            LIVES++;
        }
        Debug.Log("New lives: " + LIVES);
        reloadLivesIndicators();
    }

    public void reloadCoinsCollected(int coinsDelta) {
        COINS_COLLECTED += coinsDelta;
        Debug.Log("Reload coins collected: "+COINS_COLLECTED + " " + coinsDelta);
        coinsText.text = "" + COINS_COLLECTED;
    }
    public Sprite fullLifeSprite;
    public Sprite emptyLifeSprite;
    /// <summary>
    /// Indicators below LIVES show full, those from LIVES up to the cap show empty, and the rest
    /// are hidden. For example, LIVES 1 at level 2 with five images gives full, empty, empty,
    /// hidden, hidden.
    /// </summary>
    private void reloadLivesIndicators() {
        Debug.Log("LIVES: "+ LIVES + "Lvl:  ("+PlayerController.Data.livesUpgradeLevel+")");
        for (int i = 0; i < livesIndicators.Length; i++) {
            if (i < LIVES) {
                livesIndicators[i].sprite = fullLifeSprite;
                livesIndicators[i].enabled = true;
            } else if(i >= LIVES && i < 1 +PlayerController.Data.livesUpgradeLevel) {
                livesIndicators[i].sprite = emptyLifeSprite;
                livesIndicators[i].enabled = true;
            } else {
                if(livesIndicators[i].enabled) {
                    livesIndicators[i].sprite = fullLifeSprite;
                    livesIndicators[i].enabled = false;
                }
                
            }
        }
    }

    public void removeAllLives() {
        LIVES = 0;
        MainController.i.mainCam.DOShakePosition(.15f, 3f, 10, 90, true);
        reloadLivesIndicators();
    }
    /// <summary>
    /// Returns true once no lives remain, so the caller can end the run; the camera shakes and the
    /// LOSE_LIVES achievement is reported on every hit.
    /// </summary>
    public bool removeLife() {
        LIVES--;
        MainController.i.mainCam.DOShakePosition(.15f, 3f, 10, 90, true);
        AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.LOSE_LIVES);
        reloadLivesIndicators();
        if (LIVES <= 0) {
            return true;
        } else return false;
    }

    [Space(30)]
    public WindZone mistWindZone;
    public static bool IsWorldMoving() {
        return MOVE_WORLD;
    }
}
