/*
 * Runs the upgrade shop. Each of the three upgrade buttons compares the coin balance with a
 * GameConfig price indexed by the saved upgrade level. A purchase deducts the coins, raises the
 * level, redraws every bar and price, plays the upgrade sound, reports achievements and saves the
 * player data; a purchase that fails shakes the price label and flashes it red. Lives levels start
 * at 1, so their prices and bars use the level minus 1, and reloadAllBars hides a button once its
 * upgrade reaches its cap.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopController : MonoBehaviour
{
    public Text totalCoins;
    public Text maxDistance;
    /// <summary>
    /// Width of a full bar; each level adds maxBarWidth divided by that upgrade's step count.
    /// </summary>
    public float maxBarWidth = 322.3f;
    
    [Space]
    public static int immortalitySteps = 5;
    public static int doubleCoinsSteps = 5;
    public static int livesSteps = 3; //min 1

    [Space]
    public Text immortalityPriceText;
    public Text doubleCoinsPriceText;
    public Text livesPriceText;

    [Space]
    public RectTransform immortalityBar;
    public RectTransform doubleCoinsBar;
    public RectTransform livesBar;

    [Space]
    public GameObject immortalityBtn;
    public GameObject doubleCoinsBtn;
    public GameObject livesBtn;

    [Space]
    public GameObject shopCanvasItems;

    private void OnEnable()
    {
        shopCanvasItems.SetActive(true); //in case of second enabling
        StartCoroutine(ShowShopCoroutine());

        // Starts hiding the dimming overlay over 1.5 s; the completion callback does nothing.
        MainController.i.HideDimm(1.5f, () =>
        {
        });
    }

    void Start()
    {
        reloadAllBars();
    }

    private void OnDisable()
    {
        shopCanvasItems.SetActive(false); // for clicking later
    }

    IEnumerator ShowShopCoroutine()
    {
        // The labels are refreshed on every enable, so coins earned since the last visit show up.
        totalCoins.text = "" + PlayerController.Data.coins;
        maxDistance.text = "" + PlayerController.Data.maxScore;
        yield return new WaitForSeconds(0.5f);
    }

    public void OnImmortalityClicked()
    {
        // The price index is the current level; the button is hidden at the cap, so this runs only
        // for levels below immortalitySteps.
        if (GameConfig.immortalityUpgradePrices[PlayerController.Data.immortalityUpgradeLevel] <= PlayerController.Data.coins)
        {
            substractAndReloadPrice(GameConfig.immortalityUpgradePrices[PlayerController.Data.immortalityUpgradeLevel]);
            PlayerController.Data.immortalityUpgradeLevel++;
            reloadAllBars();
            SoundManager.i.playUISound(SoundManager.UiSound.UPGRADE);

            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_IMMORTALITY);

            // Saves after both the level and the coin change, so the two persist together.
            PlayerController.Save();
        }
        else
        {
            // Too few coins: the label shakes for 0.15 s and flashes red four times, then the
            // text's tweens are rewound to restore its color.
            immortalityPriceText.GetComponent<RectTransform>().DOShakePosition(0.15f, 2);
            immortalityPriceText.DOColor(Color.red, 0.15f).SetLoops(4).OnComplete(() =>
            {
                immortalityPriceText.DORewind();
            });
        }
    }

    public void OnLivesClicked() {
        // The lives level starts at 1, so level 1 uses price index 0, and level 2 buys with
        // livesUpgradePrices[1].
        if (GameConfig.livesUpgradePrices[PlayerController.Data.livesUpgradeLevel - 1] <= PlayerController.Data.coins)
        {
            Debug.Log("A: " + (PlayerController.Data.livesUpgradeLevel - 1));
            substractAndReloadPrice(GameConfig.livesUpgradePrices[PlayerController.Data.livesUpgradeLevel - 1]);
            PlayerController.Data.livesUpgradeLevel++;
            reloadAllBars();
            SoundManager.i.playUISound(SoundManager.UiSound.UPGRADE);

            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_LIVES);

            PlayerController.Save();
        }
        else
        {
            livesPriceText.GetComponent<RectTransform>().DOShakePosition(0.15f, 2);
            livesPriceText.DOColor(Color.red, 0.15f).SetLoops(4).OnComplete(() =>
            {
                livesPriceText.DORewind();
            });
        }
    }

    /// <summary>
    /// Same flow as the immortality purchase, keyed on the double-coins level and price array.
    /// </summary>
    public void OnDoubleCoinsClicked()
    {
        if (GameConfig.doubleCoinsUpgradePrices[PlayerController.Data.doubleCoinsUpgradeLevel] <= PlayerController.Data.coins)
        {
            substractAndReloadPrice(GameConfig.doubleCoinsUpgradePrices[PlayerController.Data.doubleCoinsUpgradeLevel]);
            PlayerController.Data.doubleCoinsUpgradeLevel++;
            reloadAllBars();
            SoundManager.i.playUISound(SoundManager.UiSound.UPGRADE);

            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_DOUBLE_COINS);

            PlayerController.Save();
        }
        else
        {
            doubleCoinsPriceText.GetComponent<RectTransform>().DOShakePosition(0.15f, 2);
            doubleCoinsPriceText.DOColor(Color.red, 0.15f).SetLoops(4).OnComplete(() =>
            {
                doubleCoinsPriceText.DORewind();
            });
        }
    }

    /// <summary>
    /// Animates the width to currentLevel steps over 0.12 s and keeps the height; e.g. level 2 of 5
    /// gives 322.3 / 5 * 2 = 128.92.
    /// </summary>
    public void setBar(RectTransform bar, int currentLevel, int maxLevel) {
        Debug.Log("Current: " + currentLevel + " " + maxLevel);
        float singleStep = maxBarWidth / maxLevel;
        bar.DOSizeDelta(new Vector2(currentLevel * singleStep, bar.sizeDelta.y), 0.12f).SetEase(Ease.InOutBounce);
    }

    public void reloadAllBars()
    {
        setBar(immortalityBar, PlayerController.Data.immortalityUpgradeLevel, immortalitySteps);
        setBar(doubleCoinsBar, PlayerController.Data.doubleCoinsUpgradeLevel, doubleCoinsSteps);
        // The lives bar shows purchases made, which is one less than the level; level 2 fills one
        // of three steps.
        setBar(livesBar, PlayerController.Data.livesUpgradeLevel - 1, livesSteps);

        // At the cap the button is hidden and the price array is not read, so no index past the
        // last level is used.
        if (PlayerController.Data.doubleCoinsUpgradeLevel >= doubleCoinsSteps)
        {
            doubleCoinsBtn.SetActive(false);
        }
        else
        {
            doubleCoinsPriceText.text = "" + GameConfig.doubleCoinsUpgradePrices[PlayerController.Data.doubleCoinsUpgradeLevel];
        }

        if (PlayerController.Data.immortalityUpgradeLevel >= immortalitySteps)
        {
            immortalityBtn.SetActive(false);
        }
        else
        {
            immortalityPriceText.text = "" + GameConfig.immortalityUpgradePrices[PlayerController.Data.immortalityUpgradeLevel];
        }
        
        if (PlayerController.Data.livesUpgradeLevel - 1 >= livesSteps)
        {
            livesBtn.SetActive(false);
        }
        else
        {
            livesPriceText.text = "" + GameConfig.livesUpgradePrices[PlayerController.Data.livesUpgradeLevel - 1];
        }

        // activeInHierarchy is also false when a parent is inactive. These reports repeat on every
        // reload while a button stays hidden, including the reload from Start.
        if (!livesBtn.activeInHierarchy)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_LIVES);
        }

        if (!immortalityBtn.activeInHierarchy)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_IMMORTALITY);
        }

        if (!doubleCoinsBtn.activeInHierarchy)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_DOUBLE_COINS);
        }

        // When all three upgrades are at their caps, this also counts toward the all-upgrades
        // achievement.
        if ((!livesBtn.activeInHierarchy) && (!immortalityBtn.activeInHierarchy) && (!doubleCoinsBtn.activeInHierarchy))
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_ALL);
        }
    }

    /// <summary>
    /// Does not check the balance, because callers compare the price with the coins first. The
    /// spend is reported before the balance drops.
    /// </summary>
    void substractAndReloadPrice(int price) {
        AchievementsController.i.processAchievement(price, AchievementsController.AchievementType.SPEND_COINS);

        PlayerController.Data.coins -= price;
        totalCoins.text = "" + PlayerController.Data.coins;
    }
}
