/*
 * Runs the main menu screen. Each time its GameObject is enabled, it shows the menu canvas, fills
 * the coin and best-score labels from PlayerController.Data, and rewinds the menu tweens and
 * background to their start state. It then re-checks the upgrade achievements and shows or hides
 * the new-achievement badge. HideMainMenu plays the exit tweens, and MainController waits 0.6 s
 * for them before fading to another section.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MenuWorldController : MonoBehaviour {

    public DOTweenPath[]        menuItemPaths;
    [Space]
    public DOTweenPath          moveBackgroundPath;
    public DOTweenAnimation     scaleBackground;
    [Space]
    public GameObject           menuCanvasItems;

    public Text                 totalCoins;
    public Text                 maxScore;


    [Space]
    public Image                soundsImage;
    public Sprite               soundsOnSprite;
    public Sprite               soundsOffSprite;

    [Space]
    public RectTransform        newAchievementImage;
    public GameDialog           exitDialog;
    public GameObject           enemyPreCache;

    void OnEnable()
    {
        menuCanvasItems.SetActive( true );

        StartCoroutine( ShowMainMenuCoroutine() );
    }

    void OnDisable()
    {
        // Skips the call when the canvas reference is missing or already destroyed.
        if( menuCanvasItems == null ) {
            return;
        }

        menuCanvasItems.SetActive( false );
    }

    void Start()
    {
        SoundManager.i.playMenuMusic();

        // Removes the enemyPreCache object when the menu first starts, if one is assigned.
        if( enemyPreCache != null ) {
            DestroyImmediate( enemyPreCache );
        }
    }


    IEnumerator ShowMainMenuCoroutine()
    {
        Debug.Log("ShowMainMenuCoroutine");
        // Waits a frame and then polls until PlayerController.Data exists, since this can run
        // before PlayerController has loaded or created it.
        yield return new WaitForEndOfFrame(); // wait until first instanced all things :) 

        while( PlayerController.Data == null ) {
            yield return new WaitForEndOfFrame();
        }

        /* settings game labels */
        totalCoins.text = PlayerController.Data.coins + "";
        maxScore.text = PlayerController.Data.maxScore + "";
        

        /* settings game labels */
        
        for( int i=0; i<menuItemPaths.Length; i++  ) {
            // Rewinding puts the item paths and background back at their start, so the hide
            // animation from the last exit can play again.
            menuItemPaths[i].DORewind();
        }

        moveBackgroundPath.DORewind();
        scaleBackground.DORewind();
        // The background transform is also reset explicitly, to scale 1 at local z 2.5.
        moveBackgroundPath.gameObject.transform.localScale = new Vector3( 1f, 1f, 1f );
        moveBackgroundPath.gameObject.transform.localPosition = new Vector3( 0f, 0f, 2.5f );

        /* will check ACHIEVEMENTS */
        if(PlayerController.Data.livesUpgradeLevel-1 >= ShopController.livesSteps ){
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_LIVES, -1);
        }
        if(PlayerController.Data.immortalityUpgradeLevel >= ShopController.immortalitySteps ){
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_IMMORTALITY, -1);
        }
        if(PlayerController.Data.doubleCoinsUpgradeLevel >= ShopController.doubleCoinsSteps ){
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_DOUBLE_COINS, -1);
        }
        if(PlayerController.Data.doubleCoinsUpgradeLevel >= ShopController.doubleCoinsSteps && PlayerController.Data.immortalityUpgradeLevel >= ShopController.immortalitySteps && PlayerController.Data.livesUpgradeLevel-1 >= ShopController.livesSteps ){
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_ALL, -1);
            AchievementsController.i.processAchievement(5000, AchievementsController.AchievementType.SPEND_COINS, -1);
        }
        /* will check ACHIEVEMENTS */

        checkNewAchievement();
    }



    public void HideMainMenu( bool stopMenuMusic = false )
    {
        if( stopMenuMusic == true ) {
            SoundManager.i.stopMenuMusic();
        }

        StartCoroutine( HideMainMenuCoroutine() );
    }

    /// <summary>
    /// Menu items start moving first, and the background follows 0.15 s later.
    /// </summary>
    IEnumerator HideMainMenuCoroutine()
    {
        for( int i=0; i<menuItemPaths.Length; i++  ) {
            menuItemPaths[i].DOPlay();
        }

        yield return new WaitForSeconds( 0.15f );

        moveBackgroundPath.DOPlay();
        scaleBackground.DOPlay();
    }



    void checkNewAchievement()
    {
        
       // The badge scales to 1 as soon as one achieved but unclaimed achievement is found;
       // otherwise, including when the list is empty, it shrinks to 0.
       for(int i = 0; i < PlayerController.Data.achievements.Count; i++)
           {
           if (PlayerController.Data.achievements[i].achieved && !PlayerController.Data.achievements[i].claimed) {

            newAchievementImage.DOScale(1,0.15f);  
            return; 
               
           }
          }
          
        newAchievementImage.DOScale(0,0.15f); 

    }

}
