/*
 * Runs the achievements screen. Start copies the achievement group nine times below the first,
 * binds each entry to an ID and text key by list position, and draws them. Because Start runs
 * once, later OnEnable calls do the redraw instead. The screen also shows total coins and best
 * distance, switches on a marker in the current level's group, and scrolls either to the first
 * group with an unclaimed reward or to the current level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsControllerView : MonoBehaviour {
	public Text totalCoins;
	public Text maxDistance;
	public string[] achievementTextKeys;
	public List<AchievementEntry> achievementEntryList;

	[Space] public GameObject achievementGroup;
	public int groupHeight = 461;
	[Space] public GameObject achievCanvasItems;
	
	public ScrollRect achievScrollRect;
	public RectTransform achievScrollContent;
	
	bool firstRun = true;
	int firstUnclaimedLevel = -1;

	void OnEnable() {
		achievCanvasItems.SetActive(true);
		StartCoroutine(ShowAchievementsCoroutine());
		if (!firstRun) {
			reloadAllAchievementEntries();
		}

		MainController.i.HideDimm(1.5f, () => { });
		
	}

	private void OnDisable() {
		achievCanvasItems.SetActive(false);
	}

	void Start () {
        // Copy i is shifted down by i group heights. With the default 461, the ninth copy sits
        // 4149 below the first.
        achievScrollContent.sizeDelta = new Vector2(achievScrollContent.sizeDelta.x, 10 * groupHeight);
        for(int i=1;i< 10; i++) { //создать копии группы элементов и добавить в список
            RectTransform newGroupObj = Instantiate(achievementGroup, achievScrollContent, false).GetComponent<RectTransform>();
            newGroupObj.localPosition -= new Vector3(0,i* groupHeight, 0);

            // Children are taken in order 0, 1, 2, so list index, and therefore ID, follows the
            // group order.
            achievementEntryList.Add(newGroupObj.GetChild(0).GetComponent<AchievementEntry>());
            achievementEntryList.Add(newGroupObj.GetChild(1).GetComponent<AchievementEntry>());
            achievementEntryList.Add(newGroupObj.GetChild(2).GetComponent<AchievementEntry>());
        }
        reloadAllAchievementEntries();
        firstRun = false;
    }

	void reloadAllAchievementEntries() {
		firstUnclaimedLevel = -1;
		for (int i = 0; i < achievementEntryList.Count; i++) {
			// Keys and IDs come from list position, so achievementTextKeys needs one key per
			// entry, in the same order as the achievement table.
			achievementEntryList[i].localizedText.localizedKey = achievementTextKeys[i];
			achievementEntryList[i].ID = i;
			
			// This gives a zero-based group index. For example, ID 7 with a pending reward gives 7
			// / 3 = 2, which is the third group.
			if (achievementEntryList[i].reloadAchievementEntry() && firstUnclaimedLevel == -1) {
				firstUnclaimedLevel = i / 3;
			}
		}

		for (int i = 1; i < 11; i++) {
			if (PlayerController.Data.achievementsLevel == i) {
				if (firstUnclaimedLevel == -1) {
					// For example, at level 3 with nothing pending, the position is 1 - 2 * 461 /
					// 4149, about 0.78.
					achievScrollRect.verticalNormalizedPosition = 1f - (i - 1f) * groupHeight / 4149f;
				}
				else {
					achievScrollRect.verticalNormalizedPosition = 1f - firstUnclaimedLevel * groupHeight / 4149f;
				}
				Debug.Log("Scroll pos: " + achievScrollRect.verticalNormalizedPosition);

				// Child 3 of a group is shown only for the current level and hidden in every other
				// group.
				achievScrollContent.GetChild(i-1).GetChild(3).gameObject.SetActive(true);
			}
			else {
				achievScrollContent.GetChild(i-1).GetChild(3).gameObject.SetActive(false);
			}
		}
	}
	private IEnumerator ShowAchievementsCoroutine() {
		refreshCoinsInAchievements();
		maxDistance.text = "" + PlayerController.Data.maxScore;

		yield return new WaitForSeconds(.5f);
	}

	public void refreshCoinsInAchievements() {
		totalCoins.text = "" + PlayerController.Data.coins;
	}
}
