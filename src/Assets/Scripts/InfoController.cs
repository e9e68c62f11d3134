/*
 * Each time it is enabled, this shows the info canvas, writes the saved coin total and best
 * distance into the labels, and fades MainController's dim overlay out over 1.5 s. Disabling it
 * hides the canvas items again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfoController : MonoBehaviour
{
   public Text totalCoins;
   public Text maxDistance;
   [Space]
   public GameObject infoCanvasItems;

   void OnEnable()
   {
      infoCanvasItems.SetActive( true );

      StartCoroutine( ShowShopCoroutine() );

      MainController.i.HideDimm( 1.5f, () => { });
   }

   void OnDisable()
   {
      infoCanvasItems.SetActive( false );
   }

   IEnumerator ShowShopCoroutine()
   {
      totalCoins.text = PlayerController.Data.coins + "";
      maxDistance.text = PlayerController.Data.maxScore + "";

      yield return new WaitForSeconds( 0.5f );
   }
}
