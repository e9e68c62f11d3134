/*
 * Removes scrolled-off foreground pieces in batches. Pieces other than END_RIGHT are only flagged.
 * When an END_RIGHT piece leaves, it is destroyed and a coroutine destroys the flagged pieces, one
 * every 0.05 s, then empties the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForegroundContainer : AbstractContainer {
	
	public Foreground[] foregroundPrefabs;

	public enum ForegroundType {
		END_LEFT,
		END_RIGHT,
		MIDDLE,
		PILLAR
	}

	protected override void DoIfOutOfScreen(Movable movable) {
		base.DoIfOutOfScreen(movable);
		
		// The cast assumes every movable here is a Foreground.
		Foreground foreground = (Foreground) movable;
		if (foreground.type == ForegroundType.END_RIGHT) {
			Destroy(movable.gameObject);
			movables.Remove(movable);
			StartCoroutine(bulkDestroyer());
		} else {
			foreground.markedToDestroy = true;
		}
	}

	public override void ResetContainer() {
		
	}

	protected override void DoRightAfterMove() {
		base.DoRightAfterMove();
	}
	
	public bool isThereForeground() {
		return movables.Count != 0;
	}

	IEnumerator bulkDestroyer() {
		for (int i = 0; i < movables.Count; i++) {
			if (((Foreground)movables[i]).markedToDestroy) {
				DestroyImmediate(movables[i].gameObject);
			}
			yield return new WaitForSeconds(0.05f);
		}
		// Empties the whole list, flagged or not, after the pass.
		movables.Clear();
	}
}
