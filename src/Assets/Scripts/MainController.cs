/*
 * Coordinates the screens and game flow through a single instance reachable via the static i. Menu
 * buttons hide the menu, wait 0.6 s, fade a full-screen dim image to black, and swap the active
 * section GameObject in the fade's callback; the dim is then faded back out (InfoController does
 * this in its OnEnable). In-game buttons pause, resume, continue or reset a run by toggling 2D
 * physics and driving the game world and character controllers, with dialog-hide callbacks
 * ordering the steps. Sound and exit choices are saved through PlayerController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MainController : MonoBehaviour {
    /// <summary>
    /// This is set by the first instance to run Awake. Other classes, such as InfoController, reach
    /// the dim helpers through it.
    /// </summary>
    public static MainController i;

	public Vector2 referenceResolution = new Vector2( 1920, 1080 );

    [Space]
    [Header( "Game references" )]
    public MenuWorldController menuWorldController;
    public ShopController shopWorldController;
    public AchievementsControllerView achievementsControllerView;
    public GameWorldController gameWorldController;
    public CharacterController characterController;
    public InfoController infoController;

    /// <summary>
    /// These are filled once in Awake from the main camera. CAMERA_H is the orthographic size (half
    /// the view height in world units) and CAMERA_W is that times the aspect, so size 5 at 16:9
    /// gives a half-width of about 8.89.
    /// </summary>
    public static float CAMERA_W;
    public static float CAMERA_H;
    public static float CAMERA_ASPECT;


    [Space]
    public Image dimmReference;

    public Camera mainCam;
                
    /// <summary>
    /// These are the fade targets for dimmReference: fully transparent and opaque black.
    /// </summary>
    Color invisible = new Color( 0,0,0,0 );
    Color visible = new Color( 0,0,0,1 );

    

    /* cache for animations */
    static Hashtable _skeletonDataCacheStringKey = null;
    static Hashtable _skeletonDataCacheByteKey = null;
    /// <summary>
    /// The table is created on first read and, being static, is shared by every caller; nothing
    /// here clears it.
    /// </summary>
    public static Hashtable skeletonDataCacheStringKey
    {
        get {
            if( _skeletonDataCacheStringKey == null ) {
                _skeletonDataCacheStringKey = new Hashtable();
            }
            return _skeletonDataCacheStringKey;
        }
    }

    public static Hashtable skeletonDataCacheByteKey
    {
        get {
            if( _skeletonDataCacheByteKey == null ) {
                _skeletonDataCacheByteKey = new Hashtable();
            }
            return _skeletonDataCacheByteKey;
        }
    }
    /* cache for animations */

    void Awake()
    {
        // A later copy destroys its own GameObject, and i keeps pointing at the first instance.
        if( i == null ) {
            i = this;
        } else {
            DestroyImmediate( this.gameObject );
        }

        // The camera values are read only here, so later changes to the camera's size or aspect
        // are not reflected.
        CAMERA_H = Camera.main.orthographicSize;
        CAMERA_ASPECT = Camera.main.aspect;
        CAMERA_W = CAMERA_ASPECT * CAMERA_H;

        Application.targetFrameRate = 60;

        mainCam = Camera.main;
        
        Debug.Log( "CAMERA DATA. W: " + CAMERA_W + " H: " + CAMERA_H + " A: " + CAMERA_ASPECT );
    }


    void Start()
    {
        // Only a stored sounds-off setting is applied at startup: the icon is swapped and
        // everything is muted.
        if( PlayerController.Data.sounds == false ) {
            menuWorldController.soundsImage.sprite = menuWorldController.soundsOffSprite;

            SoundManager.i.MuteAllSounds();
            PlayerController.Data.sounds = false;
        }
    }

    public void OnPlayClicked()
    {
        StartCoroutine( HideMenuShowGameCoroutine() );
    }

    public void OnInfoClicked()
    {
        StartCoroutine( HideMenuShowInfoCoroutine() );
    }

    public void OnShopClicked()
    {
        StartCoroutine( HideMenuShowShopCoroutine() );
    }

    public void OnAchievementsClicked()
    {
        StartCoroutine( HideMenuShowAchievementsCoroutine() );
    }

    /// <summary>
    /// Toggles sound. Turning it off swaps the icon, mutes everything and clears the flag. Turning
    /// it on also restarts the menu music. Either way the new setting is written to disk at once.
    /// </summary>
    public void OnSoundsClicked()
    {
        if( PlayerController.Data.sounds == true ) {
            menuWorldController.soundsImage.sprite = menuWorldController.soundsOffSprite;

            SoundManager.i.MuteAllSounds();
            PlayerController.Data.sounds = false;
        } else {
            menuWorldController.soundsImage.sprite = menuWorldController.soundsOnSprite;

            PlayerController.Data.sounds = true;
            SoundManager.i.UnMuteAllSounds();
            SoundManager.i.playMenuMusic();
        }

        PlayerController.Save();
    }

    public void OnPauseClicked()
    {
        // The request is ignored while the character reports that it can't pause.
        if( characterController.CanPause ) {
            PauseInGame();
        }
    }

    public void OnContinueClicked()
    {
        // Pays the price for the current continueCount tier, which must be a valid index into
        // GameConfig.continuePrices. Coins from this run are spent first, and any shortfall comes
        // from the saved total. For example, a price of 100 with 40 collected and 200 saved leaves
        // 0 collected and 160 saved. Paying from the saved total alone is checked last.
        if( gameWorldController.COINS_COLLECTED >= GameConfig.continuePrices[gameWorldController.continueCount] ) {
            gameWorldController.reloadCoinsCollected( -GameConfig.continuePrices[gameWorldController.continueCount] );
        } else if( (PlayerController.Data.coins + gameWorldController.COINS_COLLECTED) >= GameConfig.continuePrices[gameWorldController.continueCount] ) {
            int leftToSpend = GameConfig.continuePrices[gameWorldController.continueCount] - gameWorldController.COINS_COLLECTED;

            gameWorldController.reloadCoinsCollected( -gameWorldController.COINS_COLLECTED );
            PlayerController.Data.coins -= leftToSpend;
        } else if( PlayerController.Data.coins >= GameConfig.continuePrices[gameWorldController.continueCount] ) {
            PlayerController.Data.coins -= GameConfig.continuePrices[gameWorldController.continueCount];
        } else {
            Debug.Log( "Tu by som nemal nikdy prist" ); // this should never happend
        }

        Debug.Log( "Continue game" );
        gameWorldController.rewind( 2.0f );
    }

    public void OnBackToMenuClicked()
    {
        // The world and character stop before the fade starts, so the run is frozen while the
        // screen goes black; menu music starts at once.
        if( gameWorldController.gameObject.activeInHierarchy == true ) {
            gameWorldController.StopMoving();
            characterController.StopMoving( true );

            SoundManager.i.playMenuMusic();
        }

        // Once the screen is fully black, any active section is deactivated and the menu is
        // re-enabled, which replays its intro through its OnEnable. The dim then fades out over
        // 1.5 s.
        ShowDimm( 0.5f, () => {
            if( gameWorldController.gameObject.activeInHierarchy == true ) {
                gameWorldController.gameObject.SetActive( false );
            }

            if( shopWorldController.gameObject.activeInHierarchy == true ) {
                shopWorldController.gameObject.SetActive( false );
            }

            if( achievementsControllerView.gameObject.activeInHierarchy == true ) {
                achievementsControllerView.gameObject.SetActive( false );
            }

            if( infoController.gameObject.activeInHierarchy == true ) {
                infoController.gameObject.SetActive( false );
            }

            menuWorldController.gameObject.SetActive( true );

            HideDimm( 1.5f, () => { });
        } );
    }

    public void OnContinueRefuseClicked()
    {
        // The result dialog appears only after the continue dialog has finished hiding.
        gameWorldController.continueDialog.HideDialog( () => {
            gameWorldController.resultDialog.ShowDialog();
        } );
    }

    public void PauseInGame()
    {
        // Stops 2D physics stepping so bodies freeze in place during the pause; ResumeInGame
        // switches it back on.
        Physics2D.autoSimulation = false;

        gameWorldController.pauseDialog.ShowDialog();

        gameWorldController.PauseMoving();
        characterController.pauseCharacter();
    }

    public void ResumeInGame()
    {
        // Does nothing unless the pause dialog is visible. Physics and movement restart only once
        // its hide animation completes, so nothing moves under a closing dialog.
        if( gameWorldController.pauseDialog.dialogVisible == true ) {
            gameWorldController.pauseDialog.HideDialog( () => {

                Physics2D.autoSimulation = true;

                gameWorldController.StartMoving();
                characterController.resumeCharacter();
            } );
        }
    }

    public void OnResetClicked()
    {
        // Physics is halted immediately, even if the result dialog isn't visible. The world reset
        // must finish before the character is reset, which is why the callbacks are nested.
        Physics2D.autoSimulation = false;

        if( gameWorldController.resultDialog.dialogVisible == true ) {
            gameWorldController.resultDialog.HideDialog( () => {
                gameWorldController.resetGameWorld( () => {
                    characterController.resetCharacter();
                } );
            } );
        }
    }

    public void PreStartGame()
    {   
        // Clears animation tracks 0–2 with zero mix time and then loops "Standing" on track 0, so
        // no earlier animation blends into the idle pose.
        characterController.skeletonAnimation.state.SetEmptyAnimation( 0, 0f);
        characterController.skeletonAnimation.state.SetEmptyAnimation( 1, 0f);
        characterController.skeletonAnimation.state.SetEmptyAnimation( 2, 0f);

        characterController.skeletonAnimation.state.SetAnimation( 0, "Standing", true );
    }

    public void StartGame( bool fromContinue = false )
    {        
        // runID counts runs: a fresh start increments it, while a continue keeps the current ID.
        if( fromContinue == false ) {
            PlayerController.Data.runID++;
        }

        gameWorldController.StartMoving();
        characterController.StartMoving();
    }

    public void stopGameWorld()
    {
        gameWorldController.StopMoving();
    }

    /// <summary>
    /// This records when Escape last opened the exit dialog and is used to debounce repeated
    /// presses.
    /// </summary>
    float lastExitDialogTime = 0f;
    void Update()
    {
        // Escape acts only while the menu is active, and not within 0.2 s of opening the dialog. A
        // later press while the dialog is visible confirms the exit. For example, with the dialog
        // opened at 10.0 s, a press at 10.1 s is ignored and one at 10.3 s quits.
        if( Input.GetKeyDown( KeyCode.Escape ) == true && menuWorldController.isActiveAndEnabled == true && Time.time >= (lastExitDialogTime + 0.20f) ) {

            if( menuWorldController.exitDialog.dialogVisible == true ) {
                OnExitConfirmClicked();
            } else {
                lastExitDialogTime = Time.time;
                menuWorldController.exitDialog.ShowDialog();
            }
        }
    }

    public void OnExitConfirmClicked()
    {
        Debug.Log( "Should Exit" );
        // Saves first so that pending changes to PlayerController.Data reach disk before the app
        // closes.
        PlayerController.Save();
        Application.Quit();
    }

    public void OnExitCancelClicked()
    {
        menuWorldController.exitDialog.HideDialog(() => { });
    }



    /// <summary>
    /// The four HideMenuShow coroutines share one sequence: play the menu's exit animation, wait
    /// 0.6 s for it, fade to black over 0.3 s, then swap the active section inside the fade
    /// callback so that the swap is never seen.
    /// </summary>
    IEnumerator HideMenuShowShopCoroutine()
    {
        menuWorldController.HideMainMenu();

        yield return new WaitForSeconds( 0.6f );

        ShowDimm( 0.3f, () => {
            menuWorldController.gameObject.SetActive( false );
            shopWorldController.gameObject.SetActive( true );
        } );
    }

    IEnumerator HideMenuShowAchievementsCoroutine()
    {
        menuWorldController.HideMainMenu();

        yield return new WaitForSeconds( 0.6f );

        ShowDimm( 0.3f, () => {
            menuWorldController.gameObject.SetActive( false );
            achievementsControllerView.gameObject.SetActive( true );
        } );
    }

    IEnumerator HideMenuShowGameCoroutine()
    {
        // Only the game path stops the menu music as the menu hides.
        menuWorldController.HideMainMenu( true );

        yield return new WaitForSeconds( 0.6f );

        ShowDimm( 0.3f, () => {
            menuWorldController.gameObject.SetActive( false );
            gameWorldController.gameObject.SetActive( true );
        } );
    }

    IEnumerator HideMenuShowInfoCoroutine()
    {
        menuWorldController.HideMainMenu();

        yield return new WaitForSeconds( 0.6f );

        ShowDimm( 0.3f, () => {
            menuWorldController.gameObject.SetActive( false );
            infoController.gameObject.SetActive( true );
        } );
    }

    public void ShowDimm( float transitionTime, Action onComplete )
    {
        // Blocks clicks through to the UI while fading to black. onComplete is always invoked, so
        // callers pass an empty lambda when they need no callback.
        dimmReference.raycastTarget = true;

        dimmReference.DOColor( visible, transitionTime ).OnComplete( ()=> {
            onComplete();    
        } );
    }

    public void HideDimm( float transitionTime, Action onComplete )
    {
        // Input is released when the fade-out starts, not when it ends.
        dimmReference.raycastTarget = false;

        dimmReference.DOColor( invisible, transitionTime ).OnComplete( ()=> {
            onComplete();    
        } );
    }
}
