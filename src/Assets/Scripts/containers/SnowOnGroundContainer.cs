/*
 * Lays snow tiles side by side from local x 0 at a fixed height, on Start and again on each reset.
 */
using UnityEngine;

public class SnowOnGroundContainer : AbstractContainer {

	protected override void Start () {
		base.Start();
		alignGround(false);
	}
	
	private void alignGround(bool resetState = false) {
		for (int i = 0; i < movables.Count; i++) {
			movables[i].transform.localPosition = new Vector3(i * movables[i].GetComponent<Movable>().getWorldSize().x, -2.54f);
		}
	}

	public override void ResetContainer() {
		alignGround(true);
	}

}
