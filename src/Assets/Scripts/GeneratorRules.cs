/*
 * A ScriptableObject asset that holds level-generation tuning: the start speed, the speed change
 * per 100 meters, a distance multiplier, switches for ground and wall holes, and a list of
 * SingleRule entries.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GeneratorRules : ScriptableObject
{
   public float StartSpeed;
   public float SpeedChangeOver100Meters;
   public float distanceMultiplicator;
   public bool groundHoleEnabled;
   public bool wallHoleEnabled;
   [System.Serializable]
   public class SingleRule
   {
      public float startPoint;
      public float boxChance;
      public float minDistBetweenBoxes;
      public float maxDistBetweenBoxes;
      public int maxBoxesInRow;
      public int maxBoxesInColumn;
      public float enemyOnBoxChance;

      public float slideChance;
      public float minDistBetweenSlide;
      public float maxDistBetweenSlide;
      public int maxSlidesInRow;

      public float enemyChance;

      public float raisedGroundChance;
      public float enemyOnRaisedGrondChance;
      public int raisedGroundMinLenght;
      public int raisedGroundMaxLength;

      public float minDistanceBetweenDecors;
      public float maxDistanceBetwwenDecors;

   }


   /// <summary>
   /// Each entry carries its own startPoint; the order and use of the entries are decided by
   /// whatever reads this asset.
   /// </summary>
   public List<SingleRule> ruleSet;

}
