/*
 * Scrolling container that only uses the base placement and movement behaviour.
 */
using UnityEngine;

public class ElevatorContainer : AbstractContainer {
	
	protected override void Start () {
		base.Start();
	}

	private void alignGround(bool resetState = false) {

	}

	public override void ResetContainer() {
	}
	
}
