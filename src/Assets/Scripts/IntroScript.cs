/*
 * A loading screen. After a 0.15 s delay it starts loading build scene 1 asynchronously. Each
 * frame it then shows the load progress as a percentage and as the width of a bar up to 720 units.
 * Pressing Escape during loading quits the app.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IntroScript : MonoBehaviour {
    
    AsyncOperation loadingOperation;
    Vector2 size = new Vector2( 0, 20.2f );
    public Text percentState;
    public RectTransform loadingImageState;

    void Start()
    {
        loadingImageState.sizeDelta = size;

        StartCoroutine( DelayCoroutine() );
    }

    IEnumerator DelayCoroutine()
    {
        yield return new WaitForSeconds( 0.15f ); // delay

        LoadGameScene();
    }


    void Update() {
       // Nothing is shown until the delay coroutine has started the load.
       if( loadingOperation == null ) {
          return;
       }

       percentState.text = (loadingOperation.progress * 100f) + "%";
       
       // The width is progress × 720 plus the frame time, clamped to 0–720, so progress 0.5 gives
       // a width of about 360.
       size.x = Mathf.Clamp( loadingOperation.progress * 720 + Time.deltaTime, 0, 720 );
       loadingImageState.sizeDelta = size;

       if( Input.GetKey( KeyCode.Escape ) ) {
          Application.Quit();
       }
    }

    void LoadGameScene()
    {
       loadingOperation = SceneManager.LoadSceneAsync( 1, LoadSceneMode.Single );
    }
}
