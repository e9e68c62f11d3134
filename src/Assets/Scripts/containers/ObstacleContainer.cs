/*
 * Holds obstacles, enemies and collectables. A pool of pre-made collectables is filled on Start,
 * and the getters take the first pooled match before instantiating a prefab of the requested type.
 * Out-of-screen movables are either recycled 10 units past the anchor (TESTING_MODE) or destroyed.
 * beforeRewind destroys everything left of world x 0, together with the movables stacked on top.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstacleContainer : AbstractContainer {
	
	public Obstacle[] obstaclePrefabs;
	
	[Space]
	// 0-coins; 1-imortality; 2-life; 3-double coins
	public Collectable[] collectablePrefabs;
	
	public List<Movable> movablePool;
	/// <summary>
	/// When TESTING_MODE is on, nothing is destroyed; scrolled-off movables are moved back to the
	/// right.
	/// </summary>
	[Space]
	public bool TESTING_MODE = true;

	public override void ResetContainer() {
		for (int i = 0; i < movables.Count; i++) {
			// Translate uses local space by default, shifting each movable 10 units along its own
			// x.
			movables[i].t.Translate(new Vector3(10,0,0));
		}
	}


	protected override void DoIfOutOfScreen(Movable movable) {
		if (!TESTING_MODE) {
			// coin dont call because we need coins to stick around
			
			if (!(movable is Collectable)) {
				base.DoIfOutOfScreen(movable);
			}
			
			if (movable is Obstacle) {
				Obstacle movObstacle = (Obstacle)movable;
				
				if (movObstacle.attachedMovable != null) {
					// The second argument allows asset destruction.
					DestroyImmediate(movObstacle.gameObject, true);
					movables.Remove(movObstacle);
				}
			}
			
			
			// A destroyed Unity object compares equal to null, so an obstacle already destroyed
			// above is skipped here.
			if (movable != null) {
				DestroyImmediate(movable.gameObject, true);
				movables.Remove(movable);
			}
			
		} else {
			// The movable stays in the list and is placed 10 units beyond the anchor's right edge.
			pushRightAfterLastMovable(movable, 10f);
		}
	}

	protected override void DoRightAfterMove() {
	}
	
	protected override void Start () {
		base.Start();
		alignObstacles();
		InstantiatePowerUpPool();
	}

	public void alignObstacles() {
		// Only refreshes the list; it neither positions anything nor changes the anchor.
		movables = getComponentsInChildren();
	}
	
	public Obstacle getObstacleFromPoolByType(Obstacle.ObstacleType type) {
		for (int i = 0; i < movablePool.Count; i++) {
			// Takes the first pooled match and removes it from the pool; enableColliders also
			// restores an Enemy's mass and animation.
			if (movablePool[i] is Obstacle && ((Obstacle)movablePool[i]).type == type) {
				Obstacle obstacle = movablePool[i] as Obstacle;
				movablePool.Remove(obstacle);
				obstacle.enableColliders();
				return obstacle;
			}
			if (movablePool[i] is Enemy && ((Enemy)movablePool[i]).type == type) {
				Enemy enemy = movablePool[i] as Enemy;
				movablePool.Remove(enemy);
				enemy.enableColliders();
				return enemy;
			}
		}
		// worldPositionStays true keeps the prefab's world pose under this transform.
		return Instantiate(getObstaclePrefabFromType(type), transform, true);
	}

	public Movable getCollectableFromPoolByType(Collectable.CollectableType type) {
		for (int i = 0; i < movablePool.Count; i++) {
			if (movablePool[i] is Collectable && ((Collectable)movablePool[i]).type == type) {
				Collectable collectable = movablePool[i] as Collectable;
				movablePool.Remove(collectable);
				return collectable;
			}
		}
		return Instantiate(getCollectablePrefabFromType(type), transform, true);
	}

	public void InstantiatePowerUpPool() {
		// Fills the pool with 30 coins plus one each of the other three types, 33 in all, each
		// shifted 20 units along x.
		for (int i = 0; i < 30; i++) {
			movablePool.Add(Instantiate(collectablePrefabs[0], transform, true)); //coins
			movablePool[movablePool.Count - 1].t.Translate(new Vector3(20,0,0));
		}

		movablePool.Add(Instantiate(collectablePrefabs[1], transform, true)); // immortal
		movablePool[movablePool.Count - 1].t.Translate(new Vector3(20, 0, 0));
		movablePool.Add(Instantiate(collectablePrefabs[2], transform, true)); // life
		movablePool[movablePool.Count - 1].t.Translate(new Vector3(20, 0, 0));
		movablePool.Add(Instantiate(collectablePrefabs[3], transform, true)); // 2xCoin
		movablePool[movablePool.Count - 1].t.Translate(new Vector3(20, 0, 0));
	}

	public Obstacle getObstaclePrefabFromType(Obstacle.ObstacleType type) {
		List<int> indexes = new List<int>();
		
		for (int i = 0; i < obstaclePrefabs.Length; i++) {
			if (obstaclePrefabs[i].type == type) {
				indexes.Add(i);
			}
		}
		
		if (indexes.Count == 0) {
			Debug.Log("Nenasiel typ:  " + type);
			return null; // not found (should be better options)
		}
		// The integer Random.Range excludes the upper bound, so with 3 matching prefabs, indexes
		// 0..2 are equally likely.
		return obstaclePrefabs[indexes[Random.Range(0, indexes.Count)]];
	}

	public Collectable getCollectablePrefabFromType(Collectable.CollectableType type) {
		// Matches the index order noted above collectablePrefabs; any other type maps to index 3.
		if (type == Collectable.CollectableType.COIN) {
			return collectablePrefabs[0];
		} else if (type == Collectable.CollectableType.IMMORTALITY) {
			return collectablePrefabs[1];
		} else if (type == Collectable.CollectableType.LIFE) {
			return collectablePrefabs[2];
		} else {
			return collectablePrefabs[3];
		}
	}

	public void beforeRewind() {
		for (int i = 0; i < movables.Count; i++) {
			// Before removing an obstacle, also removes its stacked movable from the other
			// container's list and destroys it; i is stepped back because the removal shifts the
			// list.
			if (movables[i] != null && movables[i].t.position.x < 0) {
				Movable movable = movables[i];
				if (movable is Obstacle) {
					if (((Obstacle)movable).attachedMovableContainer != null) {
						((Obstacle)movable).attachedMovableContainer.movables.Remove(((Obstacle)movable).attachedMovable);
					}
					if (((Obstacle)movable).attachedMovable != null) {
						Destroy(((Obstacle)movable).attachedMovable.gameObject);
					}
				} 
				movables.Remove(movable);
				i--;
				Destroy(movable.gameObject);
			}
		}
	}
}
