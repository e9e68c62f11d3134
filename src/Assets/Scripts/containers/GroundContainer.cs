/*
 * Lays ground tiles side by side from -CAMERA_W at a fixed height on Start and on reset, resetting
 * each tile's state. It also reports and remembers damaged tiles.
 */
using UnityEngine;

// Container is ground

public class GroundContainer : AbstractContainer {

	public Sprite normalGround;
	public Sprite damagedGround;

	private Movable lastFoundDamagedGround;

	public enum GroundState {
		NORMAL,
		DAMAGED
	}

	protected override void Start () {
		base.Start();
		alignGround(false);
	}

	private void alignGround(bool resetState = false) {
		for (int i = 0; i < movables.Count; i++) {
			// Uses each tile's own width times its index; with width 4, tile 2 sits at -CAMERA_W +
			// 8. The cast requires every movable to be a Ground.
			movables[i].transform.localPosition = new Vector3(-MainController.CAMERA_W + i * movables[i].GetComponent<Movable>().getWorldSize().x, -3.85f);
			((Ground) movables[i]).resetToDefaultState(this);
		}
	}

	public override void ResetContainer() {
		alignGround(true);
	}

	protected override void DoRightAfterMove() {
	
	}
	
	
	/// <summary>
	/// Caches the first damaged tile found; getDamagedGroundMovable returns that cached tile until
	/// this is called again.
	/// </summary>
	public bool isThereDamagedGround() {
		for (int i = 0; i < movables.Count; i++) {
			if (((Ground) movables[i]).groundState == GroundState.DAMAGED) {
				lastFoundDamagedGround = movables[i];
				return true;
			}
		}
		return false;
	}
	
	public Movable getDamagedGroundMovable() {
		return lastFoundDamagedGround;
	}
	
}
