/*
 * Works like the foreground container. RaisedGround pieces are flagged until an END_RIGHT piece
 * leaves; then a coroutine destroys the flagged pieces, waiting to end of frame after each, and
 * empties the list. Other movables are destroyed as soon as they leave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class RaisedGroundContainer : AbstractContainer {
	public RaisedGround[] raisedGroundPrefabs;
	
	public enum RaisedGroundType {
		END_LEFT,
		END_RIGHT,
		MIDDLE
	}

	public override void ResetContainer() {
		
	}
	
	protected override void DoIfOutOfScreen(Movable movable) {
		base.DoIfOutOfScreen(movable);
		
		if (movable is RaisedGround) {
			RaisedGround raisedGround = (RaisedGround)movable;
			if (raisedGround.type == RaisedGroundType.END_RIGHT) {
				Destroy(movable.gameObject);
				movables.Remove(movable);
				StartCoroutine(bulkDestroyer());
			} else {
				raisedGround.markedToDestroy = true;
			}
		} else {
			Destroy(movable.gameObject);
			movables.Remove(movable);
		}
	}

	protected override void DoRightAfterMove() {
		base.DoRightAfterMove();
	}
	
	
	public bool isThereRaisedGround() {
		return movables.Count > 0;
	}
	
	public Vector2 getStartAndEndPos() {
		// x is the first entry's left bound and y the last entry's left bound; the list must not
		// be empty, which isThereRaisedGround checks.
		return new Vector2(movables[0].getLeftBoundPosition(),movables[movables.Count - 1].getLeftBoundPosition());
	}
	
	IEnumerator bulkDestroyer() {
		for (int i = 0; i < movables.Count; i++) {
			
			if (movables[i] is RaisedGround) {
				if (((RaisedGround)movables[i]).markedToDestroy) {
					DestroyImmediate(movables[i].gameObject);
					yield return new WaitForEndOfFrame();
				}
				
			}
			// Yields one frame per entry, so the pass takes at least as many frames as there are
			// entries.
			yield return null;
		}
		movables.Clear();
	}
}
