using UnityEngine;

public class DecorContainer : AbstractContainer  {
	
	public Decor[] decorPrefabs;
	
	public override void ResetContainer() {
		
	}
	
	/// <summary>
	/// Off-screen decor is removed, so moveContent steps back its index.
	/// </summary>
	protected override void DoIfOutOfScreen(Movable movable) {
		base.DoIfOutOfScreen(movable);
		Destroy(movable.gameObject);
		movables.Remove(movable);
	}
	
	protected override void DoRightAfterMove() {
		base.DoRightAfterMove();
	}
	
	// clear only those which are off the screen right (will enter the screen in the future)
	public void clearInvisible() {
		for (int i = 0; i < movables.Count; i++) {
			// Only items entirely past the right edge.
			if (movables[i].getLeftBoundPosition() > MainController.CAMERA_W) {
				// Destroyed entries compare equal to null and are dropped afterwards, so indices
				// don't shift during the loop.
				DestroyImmediate(movables[i].gameObject);
			}
		}
		movables.RemoveAll(item => item == null);
	}
}
