/*
 * Runs one in-game dialog panel (pause, continue or result, chosen by type) that slides between
 * hiddenPosition and visiblePosition with DOTween while a dim image fades in and out. ShowDialog
 * fills the texts from the shared game-world state before the slide, and for a result dialog it
 * computes and stores the run score, then starts ResultAnimator once the slide ends.
 * ResultAnimator reveals the score rows one by one, counts the total up frame by frame, and drops
 * the stamp. Update lets a touch or click skip the count, and HideDialog slides the panel out and
 * moves the result rows away again.
 */
using System.Collections;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameDialog : MonoBehaviour {
    /// <summary>
    /// Local positions the panel is tweened to: hiddenPosition when closed, visiblePosition when
    /// open.
    /// </summary>
    public Vector3 hiddenPosition, visiblePosition;
    RectTransform t;
    public ParticleSystem particle;


    [Space(30)]
    public bool dialogVisible = false;
    public enum GameDialogType { PAUSE, RESULT, CONTINUE };
    public GameDialogType type;

    [Space(30), Header("Continue dialog only")]
    public Text continuePrice;
    public Text totalCoins;
    public Text totalCoins2;
    public Text plus;

    [Space(30), Header("Result")]
    public Transform enemiesKilled;
    public Transform distanceRun;
    public Transform goldGained;
    public Transform totalGained;
    public Text enemiesKilledVal;
    public Text distanceRunVal;
    public Text goldGainedVal;
    public Text totalGainedVal;
    public Text stampText;
    public Transform stamp;

    [Space(30)]
    public GameObject noButton;
    public GameObject yesButton;

    [Space(30)]
    public Image dialogDim;

    [Space(30)]
    public ParticleSystem[] fireParticles;


    void Awake() {
        t = gameObject.GetComponent<RectTransform>();
    }


    public void ShowDialog(float showDelay = 0) {
        if (dialogVisible) return;
        dialogVisible = true;
        dialogDim.enabled = true;
        // Fades the dim to an alpha of 100/255 over 0.1 s.
        dialogDim.DOFade(100f / 255f, .1f).OnComplete(()=>{});
        PlayParticles();
        if (type == GameDialogType.CONTINUE) {
            // continueCount must be a valid index into GameConfig.continuePrices; each continue
            // raises it, so the price moves to the next entry.
            continuePrice.text = "" + GameConfig.continuePrices[MainController.i.gameWorldController.continueCount];
            totalCoins.text = "" + PlayerController.Data.coins + " ";
            if (MainController.i.gameWorldController.COINS_COLLECTED > 0) {
                totalCoins2.enabled = true;
                plus.enabled = true;
                totalCoins2.text = "" + MainController.i.gameWorldController.COINS_COLLECTED + " ";
                
            } else {
                plus.enabled = false;
                totalCoins2.enabled = false;
            }

            // The Yes button is offered only when stored coins plus coins from this run cover the
            // price, e.g. price 100, 60 stored and 50 collected gives 110 ≥ 100, so it is shown.
            if (GameConfig.continuePrices[MainController.i.gameWorldController.continueCount] <= (PlayerController.Data.coins + MainController.i.gameWorldController.COINS_COLLECTED)) {
                yesButton.SetActive(true);
            } else yesButton.SetActive(false);
        } else if (type == GameDialogType.RESULT) {
            // Both buttons stay hidden until ResultAnimator finishes the count and re-enables
            // them.
            yesButton.SetActive(false);
            noButton.SetActive(false);
            enemiesKilledVal.text = "" + MainController.i.gameWorldController.ENEMIES_KILLED + " x " + 5;
            distanceRunVal.text = "" + (int)MainController.i.gameWorldController.TOTAL_DISTANCE;
            goldGainedVal.text = "" + MainController.i.gameWorldController.COINS_COLLECTED;
            // RUN_WITHOUT_BONUS is reported alongside DISTANCE only when no bonus was used during
            // the run.
            if(!MainController.i.gameWorldController.usedBonus){
                AchievementsController.i.processAchievement(((int)MainController.i.gameWorldController.TOTAL_DISTANCE), new AchievementsController.AchievementType[]{AchievementsController.AchievementType.DISTANCE,AchievementsController.AchievementType.RUN_WITHOUT_BONUS});
           }else{
                AchievementsController.i.processAchievement(((int)MainController.i.gameWorldController.TOTAL_DISTANCE), new AchievementsController.AchievementType[]{AchievementsController.AchievementType.DISTANCE});
           }

            // Score is kills × 5 plus whole metres plus coins, e.g. 10 kills, 123.7 m and 40 coins
            // give 50 + 123 + 40 = 213. ResultAnimator later counts up to this value.
            MainController.i.gameWorldController.CURRENT_SCORE = (MainController.i.gameWorldController.ENEMIES_KILLED * 5) + (int)MainController.i.gameWorldController.TOTAL_DISTANCE + MainController.i.gameWorldController.COINS_COLLECTED;
            if(PlayerController.Data.maxScore<MainController.i.gameWorldController.CURRENT_SCORE)
                PlayerController.Data.maxScore = MainController.i.gameWorldController.CURRENT_SCORE;

            // The first matching rule picks the stamp, so the distance check comes before the
            // 20-kill check: 25 kills and 350 m gives WHAT_A_THIEF, and 45 kills always gives
            // NO_MERCY.
            if (MainController.i.gameWorldController.ENEMIES_KILLED > 40) {
                stampText.text = LanguageManager.Instance.GetTextValue("NO_MERCY");
            } else if (MainController.i.gameWorldController.TOTAL_DISTANCE > 300) {
                stampText.text = LanguageManager.Instance.GetTextValue("WHAT_A_THIEF");
            } else if (MainController.i.gameWorldController.ENEMIES_KILLED > 20) {
                stampText.text = LanguageManager.Instance.GetTextValue("BRUTAL");
            } else if (MainController.i.gameWorldController.noEnemyHits && MainController.i.gameWorldController.TOTAL_DISTANCE >= 100) {
                stampText.text = LanguageManager.Instance.GetTextValue("UNTOUCHABLE");
            } else if (MainController.i.gameWorldController.TOTAL_DISTANCE >= 100) {
                stampText.text = LanguageManager.Instance.GetTextValue("EPIC");
            } else {
                stampText.text = LanguageManager.Instance.GetTextValue("GOOD");
            }

            // Starts at 0 because ResultAnimator counts the total up from zero.
            totalGainedVal.text = "" + 0;
        }
    
        // showDelay delays only the slide; the dim fade and particles start at once.
        t.DOLocalMove(visiblePosition, .1f)
            .SetDelay(showDelay)
            .OnComplete(()=>{ 
                dialogVisible = true;
                if (type == GameDialogType.RESULT) {
                    SoundManager.i.playResultMusic();
                    StartCoroutine(ResultAnimator());
                }
            });
    }


    public void HideDialog(System.Action onComplete) {
        if (!dialogVisible) return;
        dialogDim.DOFade(0f, .1f).OnComplete(() => {
            dialogDim.enabled = false;
        });
        t.DOLocalMove(hiddenPosition, .1f)
            .OnComplete(()=>{ 
                StopParticles();
                if (type == GameDialogType.RESULT) {
                    // Moves each result row and the stamp 1600 units up and restores scale 1, out
                    // of the positions ResultAnimator tweens them to, so the next result display
                    // slides them in again.
                    enemiesKilled.Translate(new Vector3(0, 1600, 0));
                    enemiesKilled.localScale = new Vector3(1, 1, 1);
                    enemiesKilledVal.transform.Translate(new Vector3(0, 1600, 0));
                    enemiesKilledVal.transform.localScale = new Vector3(1, 1, 1);
                    distanceRun.Translate(new Vector3(0, 1600, 0));
                    distanceRun.localScale = new Vector3(1, 1, 1);
                    distanceRunVal.transform.Translate(new Vector3(0, 1600, 0));
                    distanceRunVal.transform.localScale = new Vector3(1, 1, 1);
                    goldGained.Translate(new Vector3(0, 1600, 0));
                    goldGained.localScale = new Vector3(1, 1, 1);
                    goldGainedVal.transform.Translate(new Vector3(0, 1600, 0));
                    goldGainedVal.transform.localScale = new Vector3(1, 1, 1);
                    stamp.transform.Translate(new Vector3(0, 1600, 0));
                    stamp.transform.localScale = new Vector3(1, 1, 1);
                }
                t.localPosition = hiddenPosition;
                // The callback runs while dialogVisible is still true; the flag is cleared only
                // after it returns.
                if (onComplete != null) onComplete();
                dialogVisible = false;
            });
    }


    /// <summary>
    /// Reveals the four rows with 0.12 s between them, each sliding to a fixed local Y (133, 52,
    /// -32, 0) over 0.15 s, then counts CURRENT_SCORE up and drops the stamp.
    /// </summary>
    IEnumerator ResultAnimator() {
        enemiesKilled.DOLocalMoveY(-400 + 533, .15f);
        enemiesKilled.DOScale(1f, .15f);

        enemiesKilledVal.transform.DOLocalMoveY(-400 + 533, .15f);
        enemiesKilledVal.transform.DOScale(1f, .15f);

        yield return new WaitForSeconds(.6f / 5f);
         
        
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_HIT_123);
        distanceRun.DOLocalMoveY(-400 + 452, .15f);
        distanceRun.DOScale(1f, .15f);
        distanceRunVal.transform.DOLocalMoveY(-400 + 452, .15f);
        distanceRunVal.transform.DOScale(1f, .15f);

        yield return new WaitForSeconds(.6f / 5f);
         
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_HIT_123);

        goldGained.DOLocalMoveY(400 - 432, .15f);
        goldGained.DOScale(1f, .15f);
        goldGainedVal.transform.DOLocalMoveY(400 - 432, .15f);
        goldGainedVal.transform.DOScale(1f, .15f);

        yield return new WaitForSeconds(.6f / 5f);
         
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_HIT_123);
        totalGained.DOLocalMoveY(0, .15f);
        totalGained.DOScale(1f, .15f);
        totalGainedVal.transform.DOLocalMoveY(0, .15f);
        totalGainedVal.transform.DOScale(1f, .15f);

        yield return new WaitForSeconds(.6f / 5f);
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_HIT_4);
         
        

        yield return new WaitForSeconds(0.1f);

        // Aims at about 2.9 s of counting, one step per frame. At 60 FPS that gives 174 steps, so
        // a score of 500 climbs by about 2.87 a frame.
        int maxSteps = (int)(2.9f / Time.deltaTime);
        float scoreDeltaInc = (float)MainController.i.gameWorldController.CURRENT_SCORE / maxSteps;
        float scoreVal = 0;
        // With fewer points than frames, the count goes up by 1 each step for exactly
        // CURRENT_SCORE steps, e.g. score 50 takes 50 frames. A score of 0 skips the loop.
        if (scoreDeltaInc < 1) {
            scoreDeltaInc = 1;
            maxSteps = MainController.i.gameWorldController.CURRENT_SCORE;
        }

        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_COUNT);
        canSkip = true;

        for (int i = 0; i < maxSteps; i++) {
            scoreVal += scoreDeltaInc;
            totalGainedVal.text = "" + (int)scoreVal;
            // Once skip is set, the remaining steps run in the same frame without yielding.
            if (!skip) {
                yield return new WaitForEndOfFrame();
            }
        }
        canSkip = false;
        skip = false;
        SoundManager.i.stopScoreCountSound();
        // The exact score is written after the loop, since the summed float steps truncated to int
        // can end slightly off.
        totalGainedVal.text = "" + MainController.i.gameWorldController.CURRENT_SCORE;

        stamp.DOLocalMoveY(-537f, .2f);
        // Particles, stamp sound and panel shake wait until the stamp has landed, but the buttons
        // below are enabled as soon as the tween starts.
        stamp.DOScale(.5f, .2f).OnComplete(() => {
            particle.Play();
            SoundManager.i.playUISound(SoundManager.UiSound.SCORE_STAMP);
            t.DOShakeAnchorPos(.25f, 25 * 3, 25, 90, false ,true);
        });


        yesButton.SetActive(true);
        noButton.SetActive(true);
    }
    /// <summary>
    /// canSkip is true only while the score count runs, so input outside the count never sets skip;
    /// both flags are reset after the loop.
    /// </summary>
    bool canSkip = false;
    bool skip = false;
    void Update() {
        if (canSkip) {
            if (Input.touchCount > 0 || Input.GetMouseButton(0)) {
                skip = true;
            }
        }
    }

    /// <summary>
    /// The fire particles play for the whole time the dialog is open and stop only when the hide
    /// slide completes.
    /// </summary>
    void PlayParticles() {
        for (int i = 0; i < fireParticles.Length; i++)
            fireParticles[i].Play();
    }
    void StopParticles() {
        for (int i = 0; i < fireParticles.Length; i++)
            fireParticles[i].Stop();
    }
}
