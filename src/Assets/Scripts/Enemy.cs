/*
 * Enemy is an Obstacle driven by a Spine skeleton. Awake caches its renderer, rigidbody and
 * skeleton, then picks one of two animation sets by setting a name suffix. All of its Fury and
 * Death animations use that suffix. Its bounds are a box of the renderer's bounds size, centred on
 * the local position. Landing on ground makes the body kinematic. enableColliders restores
 * colliders, mass and the Fury loop, so a pooled enemy can be reused.
 */
using Spine.Unity;
using UnityEngine;
using System.Collections;

public class Enemy : Obstacle {

    /// <summary>
    /// Appended to every animation name; stays empty or becomes "2" in Awake, so one enemy never
    /// mixes skeleton variants.
    /// </summary>
    private string enemySuffix = "";
    
	MeshRenderer meshRenderer;
	
	[Space]
	public SkeletonAnimation skeletonAnimation;
	
	[HideInInspector]
	public Rigidbody2D rigidBody;
	public ParticleSystem bloodParticles;
	
	[Space]
	[Header("Enemy state")]
	public bool isDead;
	
	Coroutine furyCoroutine;
	
	bool landed;
	
	protected override void Awake() {
		base.Awake();
		meshRenderer = GetComponent<MeshRenderer>();
		// Falls back to a component on the same object when nothing was assigned.
		if (rigidBody == null) {
			rigidBody = GetComponent<Rigidbody2D>();
		}
		if (skeletonAnimation == null) {
			skeletonAnimation = GetComponent<SkeletonAnimation>();
		}

		// The integer Random.Range excludes 99, so 0..98 are drawn; 0..49 pick "2", a chance of 50
		// in 99.
		if (Random.Range(0, 99) < 50) {
			enemySuffix = "2";
		}
	}
	
	protected override void Start() {
		base.Start();
		skeletonAnimation.state.SetAnimation(0, "Fury" + enemySuffix, true);
	}
	
	// on container reset
	public override void resetToDefaultState(AbstractContainer container) {}
	
	public override Vector3 getWorldSize() {
		// Without a renderer the bounds become a unit box, ±0.5 around the position.
		if (meshRenderer == null) return Vector3.one;
		return meshRenderer.bounds.size;
	}
	
	public override float getObjectWidth() {
		return getRightBoundPosition() - getLeftBoundPosition();
	}
	
	public override float getRightBoundPosition() {
		// Example: local x 2 and world width 1.5 give a right bound of 2.75, a left bound of 1.25
		// and an object width of 1.5.
		return transform.localPosition.x + getWorldSize().x/2f;
	}
	
	public override float getLeftBoundPosition() {
		return transform.localPosition.x - getWorldSize().x/2f;
	}
	
	public override float getBottomBoundPosition() {
		return transform.localPosition.y - getWorldSize().y/2f;
	}
	
	public override float getTopBoundPosition() {
		return transform.localPosition.y + getWorldSize().y/2f;
	}
	
	public void PlayDeathAnimation() {
		if (furyCoroutine != null) {
			StopCoroutine(furyCoroutine);
		}
		// Pushes the body up and to the right; the Death animation plays once, not looped.
		rigidBody.AddForce(new Vector2(3f,15f));
		skeletonAnimation.state.SetAnimation(0, "Death" + enemySuffix, false);
	}
	
	// Gravitate enemy to the ground and stop its physics after landing
	private void OnCollisionEnter2D(Collision2D collision) {
		// Prefix match, so any tag starting with "Ground" counts.
		if (collision.gameObject.tag.StartsWith("Ground")) {
			if (!landed) {
				landed = true;
				// Runs on the first ground contact only; from then on physics no longer moves the
				// body.
				rigidBody.isKinematic = true;
			}
		}
	}
	
	public override void disableColliders() {
		for (int i = 0; i < colliders.Length; i++) {
			colliders[i].enabled = false;
		}
	}
	/// <summary>
	/// ObstacleContainer calls this when it hands out a pooled enemy, which resets mass to 100 and
	/// restarts the Fury loop.
	/// </summary>
	public override void enableColliders() {
		for (int i = 0; i < colliders.Length; i++) {
			colliders[i].enabled = true;
		}
		rigidBody.mass = 100;
		skeletonAnimation.state.SetAnimation(0, "Fury" + enemySuffix, true);
	}
	
	/// <summary>
	/// Ten cycles of 0.05 s hidden plus 0.05 s shown take one second, and the renderer ends up
	/// visible.
	/// </summary>
	IEnumerator EnemyBlinking() {
		int i = 0;
		while (i < 10) {
			meshRenderer.enabled = false;
			
			yield return new WaitForSeconds(0.05f);
			
			meshRenderer.enabled = true;
			yield return new WaitForSeconds(0.05f);
			i++;
		}
	}

	IEnumerator EnemyAnimations() {
		yield return new WaitForSeconds(1f);
	}

	private void OnDestroy() {
		if (furyCoroutine != null) {
			StopCoroutine(furyCoroutine);
		}
	}
}
