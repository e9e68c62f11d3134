/*
 * Plays random lightning strikes once StartEffect runs its endless coroutine. Before each strike
 * it waits until no lightning tween is playing, then waits a random time. It then picks one
 * lightning, copies that lightning's duration and ease curve onto the overlay tween, and plays
 * both tweens together. StopEffect stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class LightningEffect : MonoBehaviour {

    public Vector2 timeBetwenStrikes;
    [Space]
    public DOTweenAnimation[] lightnings;
    [Space]
    public DOTweenAnimation lightOverlay;

    Coroutine myCoroutine;

    IEnumerator LigtningEffectCoroutine()
    {
        yield return new WaitForSeconds( 0.5f );

        while( true ) {

            // Each loop first waits until every assigned lightning tween has finished, so strikes
            // never overlap.
            for( int i=0; i<lightnings.Length; i++ ) {
                if( lightnings[i] != null && lightnings[i].tween != null ) {
                    while( lightnings[i].tween.IsPlaying() ) {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }

            // The pause is a random value between x and y; for example, (2, 5) waits between 2 and
            // 5 seconds.
            yield return new WaitForSeconds( Random.Range( timeBetwenStrikes.x, timeBetwenStrikes.y ) );

            int lightningID = Random.Range( 0, lightnings.Length );
            // The overlay copies the chosen strike's timing so that the flash fades in step with
            // it.
            lightOverlay.duration = lightnings[ lightningID ].duration;
            lightOverlay.easeCurve = lightnings[ lightningID ].easeCurve;

            lightnings[ lightningID ].DOPlay();
            lightOverlay.DOPlay();

            yield return new WaitForEndOfFrame();
        }
    }

    public void StartEffect()
    {
        myCoroutine = StartCoroutine( LigtningEffectCoroutine() );
    }

    public void StopEffect()
    {
        StopCoroutine( myCoroutine );
    }
}
