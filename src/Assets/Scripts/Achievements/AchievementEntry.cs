/*
 * Drives one row of the achievements screen. It reads the saved achievement at index ID, shows its
 * reward and progress, and makes the claim button usable only while the achievement is achieved
 * but unclaimed. A click credits the reward through the controller, redraws the row, refreshes the
 * coin total and saves.
 */
using DG.Tweening;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;

public class AchievementEntry : MonoBehaviour {
    public int ID;
    public Button claimBtn;
    public Sprite disabledBtnImage;
    public Sprite enabledBtnImage;
    public LocalizedText localizedText;
    public Text reward;
    public Text progress;

    private void Awake() {
        // The claim is recorded before the redraw so the row switches to its claimed look at once,
        // and saving comes last so both the claimed flag and the added coins are written.
        claimBtn.onClick.AddListener(() => {
            AchievementsController.i.claimAchievement(ID);
            reloadAchievementEntry();
            MainController.i.achievementsControllerView.refreshCoinsInAchievements();
            PlayerController.Save();
        });
    }

    public bool reloadAchievementEntry() {
        AchievementsController.Achievement achievementData = PlayerController.Data.achievements[ID];
        if (achievementData.claimed) {
            claimBtn.interactable = false;
            // The button is made non-interactable first so it can't be clicked again while it
            // shrinks over 0.1 s before being hidden.
            claimBtn.transform.DOScale(0, 0.1f).OnComplete(() => { claimBtn.gameObject.SetActive(false);});
            reward.text = "";
            progress.text = "✓";

        }
        else {
            if (achievementData.achieved) {
                claimBtn.image.sprite = enabledBtnImage;
                claimBtn.interactable = true;
            }
            else {
                claimBtn.image.sprite = disabledBtnImage;
                claimBtn.interactable = false;
            }
            reward.text = "" + achievementData.reward;
            progress.text = "(" + achievementData.value + "/" + achievementData.goal + ")";
        }

        // Each level owns three consecutive IDs, so level L unlocks IDs below 3L. For example, at
        // level 2, IDs 0 to 5 are drawn white and ID 6 onward grey.
        if (PlayerController.Data.achievementsLevel * 3 > ID) {
            reward.color = Color.white;
            progress.color = Color.white;
            localizedText.textObject.color = Color.white;
        }
        else {
            reward.color = new Color(75 / 255f, 75 / 255f, 75 / 255f);
            progress.color = new Color(75 / 255f, 75 / 255f, 75 / 255f);
            localizedText.textObject.color = new Color(75 / 255f, 75 / 255f, 75 / 255f);
        }

        // True means a reward is waiting to be claimed; the view uses this to pick which level to
        // scroll to.
        if (achievementData.achieved && !achievementData.claimed) {
            return true;
        }
        return false;
    }
}
