/*
 * Base for horizontally scrolling containers of Movable children. Awake collects the direct
 * children into movables and picks lastMovable, the anchor for "after last" placement. The
 * placement methods position movables relative to that anchor or just past the right screen edge
 * at CAMERA_W. moveContent hands each movable whose right bound is at or left of -CAMERA_W to
 * DoIfOutOfScreen, shifts all movables left and then calls DoRightAfterMove. Subclasses override
 * those two hooks to destroy, recycle or flag movables.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public abstract class AbstractContainer : MonoBehaviour {

	/// <summary>
	/// Ordered by child index and then by insertion, not by x position.
	/// </summary>
	public List<Movable> movables;
	
	[System.NonSerialized]
	[System.Obsolete]
	protected int pointerToLast;
	
	/// <summary>
	/// Usually the most recently placed movable. addOnPosition only replaces it with one further
	/// right, and addAboveLastRelative leaves it unchanged.
	/// </summary>
	private Movable lastMovable;
	
	// Movable which is going to be destroyed because of out of screen
	[HideInInspector]
	public Movable outOfScreen;
	
	/// <summary>
	/// Handlers get the container. For outOfScreenEvent they read outOfScreen, which is set only
	/// while the event runs.
	/// </summary>
	public delegate void NotifyGeneratorDelegate(AbstractContainer container);
	public event NotifyGeneratorDelegate outOfScreenEvent;
	public event NotifyGeneratorDelegate afterMoveEvent;
	
	/// <summary>
	/// Frame interval for afterMoveEvent; it must not be zero, because it is used as a modulo
	/// divisor.
	/// </summary>
	[HideInInspector]
	public int afterMoveEventRate = 50;
	
	protected void Awake() {
		reloadComponents(); // these list of movables - re-fetch all children
	}
	
	public abstract void ResetContainer();
	
	protected virtual void Start () {}
	
	/// <summary>
	/// Looks only at direct children, unlike Unity's recursive GetComponentsInChildren.
	/// </summary>
	protected List<Movable> getComponentsInChildren() {
		List<Movable> movables = new List<Movable>();
		for (int i = 0; i < transform.childCount; i++) {
			if (transform.GetChild(i).GetComponent<Movable>() != null) {
				movables.Add(transform.GetChild(i).GetComponent<Movable>());
			}
		}
		return movables;
	}
	
	// move movable right after last movable
	public Movable pushRightAfterLastMovable(Movable movable, float deltaX  = 0) {
		// Repositions without adding to the list; needs lastMovable set. Example: last right bound
		// 5, width 2 and deltaX 10 give x = 16, so the left edge sits 10 past the last one.
		movable.transform.localPosition = new Vector3(lastMovable.getRightBoundPosition() + movable.getObjectWidth()/2 + deltaX, movable.prefabPosition.y, movable.prefabPosition.z); // x compensation
		lastMovable = movable;
		
		return movable;
	}
	
	// add to container and move it after last movable
	public Movable addRightAfterLastMovable(Movable movable, float deltaX  = 0) {
		// Like pushRightAfterLastMovable but also adds to the list, and subtracts centerXOffset so
		// the visual centre lands in place.
		movable.transform.localPosition = new Vector3(lastMovable.getRightBoundPosition() + movable.getObjectWidth()/2 + deltaX - movable.centerXOffset, movable.prefabPosition.y, movable.prefabPosition.z); // x compensation
		movables.Add(movable);
		lastMovable = movable;
		
		return movable;
	}
	
	// push object after out of screen movable
	public void pushLastAtTheBeginning() {
		// find leftmost movable
		Movable lastMovable = getLastMovable();
		// The local lastMovable shadows the field and ends up as the leftmost movable by world x;
		// every Ground is reset to NORMAL along the way.
		for (int i = 0; i < movables.Count; i++) {
			if (movables[i] is Ground) {
				((Ground) movables[i]).setState(GroundContainer.GroundState.NORMAL, this);
			}
			if(lastMovable.t.position.x > movables[i].t.position.x)
			{
				lastMovable = movables[i];
			}
		}
		
		// Moves the anchor (the field) so its right edge meets the leftmost movable's left edge,
		// taking that movable's y.
		this.lastMovable.transform.position = new Vector3(lastMovable.getLeftBoundPosition() - this.lastMovable.getObjectWidth() / 2, 
			lastMovable.t.localPosition.y, getLastMovable().t.position.z); // x changed properly


		// find last for this container
		for (int i = 0; i < movables.Count; i++) {
			// Rescans so the field becomes the movable with the greatest world x.
			if (this.lastMovable.t.position.x < movables[i].t.position.x)
			{
				this.lastMovable = movables[i];
			}
		}
			
	}
	
	/// <summary>
	/// If the candidate x would leave the left edge before CAMERA_W, the movable would still be on
	/// screen, so it goes to the screen edge instead and deltaX is dropped.
	/// </summary>
	public Movable addAfterLastRelative(Movable movable, float deltaX) {
		// if no last or last not on screen, add right next to the screen edge
		if (lastMovable == null || lastMovable.getRightBoundPosition() <= -MainController.CAMERA_W) {
			addAfterRightScreenEdge(movable, deltaX);
		} else {
			float xMovablePosition = lastMovable.getRightBoundPosition() + movable.getObjectWidth()/2 + deltaX; // x compensation
			if (xMovablePosition < MainController.CAMERA_W + movable.getObjectWidth()/2) {
				addAfterRightScreenEdge(movable); // add to screen edge
			} else {
				movables.Add(movable);
				// y keeps the movable's current local y, not prefabPosition, and z is copied from
				// the anchor.
				movable.transform.localPosition = new Vector3(xMovablePosition, movable.t.localPosition.y, lastMovable.t.localPosition.z);
			}
		}

		lastMovable = movable;
		
		return movable;
	}
	
	/// <summary>
	/// With doNotAssignLastMovable true, the anchor is never touched, even when it is null.
	/// </summary>
	public Movable addOnPosition(Movable movable, float xPosition, bool doNotAssignLastMovable = false) {
		movables.Add(movable);
		movable.transform.localPosition = new Vector3(xPosition, movable.prefabPosition.y, movable.prefabPosition.z);
		
		// assign last Movable
		if (!doNotAssignLastMovable) {
			if (lastMovable == null || xPosition > lastMovable.t.localPosition.x) {
				lastMovable = movable;
			}
		}
		return movable;
	}
	
	/// <summary>
	/// Stacks the movable above the anchor at z -4 and links it to an Obstacle anchor, so
	/// ObstacleContainer can later destroy both. On fallback deltaY is not used.
	/// </summary>
	public Movable addAboveLastRelative(Movable movable, float deltaY) {
		// if no last or last not on screen, add right next to the screen edge
		if (lastMovable == null || lastMovable.getRightBoundPosition() <= -MainController.CAMERA_W) {
			addAfterRightScreenEdge(movable);
		} else {
			if (lastMovable is Obstacle) {
				((Obstacle)lastMovable).attachedMovable = movable;
				((Obstacle)lastMovable).attachedMovableContainer = this;
			}
			movables.Add(movable);
			movable.transform.localPosition = new Vector3(lastMovable.t.localPosition.x + lastMovable.centerXOffset, lastMovable.getTopBoundPosition() + movable.getObjectHeight()/2 + deltaY, -4);
		}
		return movable;
	}
	
	public Movable addAfterRightScreenEdge(Movable movable, float deltaX  = 0) {
		movables.Add(movable);
		// Puts the left edge deltaX past CAMERA_W.
		movable.transform.localPosition = new Vector3(MainController.CAMERA_W + movable.getObjectWidth()/2 + deltaX, movable.prefabPosition.y, movable.prefabPosition.z);
		this.lastMovable = movable;
		
		return movable;
	}
	
	[System.Obsolete]
	public int getNextPointer(int currentPointerToLast) {
		if (currentPointerToLast + 1 < movables.Count)	return currentPointerToLast + 1;
		else return 0;
	}
	
	public void moveContent(float delta) {
		// find suitable value for moving containter
		for (int i = 0; i < movables.Count; i++) {
			// The left cutoff is a right bound at or below -CAMERA_W.
			if (movables[i] != null && movables[i].getRightBoundPosition() <= -MainController.CAMERA_W) {
				Movable movable = movables[i];
				DoIfOutOfScreen(movable);
				// Subclass hooks may remove the movable, which shifts the next one into index i,
				// so i is stepped back to check it. If the movable is recycled in place instead,
				// there is no step back.
				if (i < movables.Count && movables[i] != movable) i--;
			}
			// An emptied container skips the shift and the after-move hook.
			if (movables.Count == 0) return;
		}
		// move container
		for (int i = 0; i < movables.Count; i++) {
			if (movables[i] != null) {
				movables[i].t.localPosition -= new Vector3(delta, 0, 0);
			} 
		}
		
		DoRightAfterMove();
	}
	
	/// <summary>
	/// Shifts only: no out-of-screen checks and no after-move hook.
	/// </summary>
	public void rewindMoveContent(float delta) {
		for (int i = 0; i < movables.Count; i++) {
			if (movables[i] != null) {
				movables[i].t.localPosition -= new Vector3(delta, 0, 0);
			} 
		}
	}
	
	public Movable getLastMovable() {
		if (lastMovable == null)  {
			if (movables.Count == 0) return null;
			// Falls back to the list's final entry, which is not necessarily the rightmost;
			// returns null if the list is empty.
			return movables[movables.Count - 1]; // real last movable
		} 
		return lastMovable;
	}
	
	public Movable getFirstMovable() {
		if (movables.Count == 0) {
			Debug.Log("WARNING: No movables in list! Class" + GetType().Name);
			return null;
		}
		Debug.Log("Return first in list" + GetType().Name);
		return movables[0];
	}
	
	public int getMovablesCount() {
		if (movables == null) return 0;
		return movables.Count;
	}
	
	protected virtual void DoRightAfterMove() {
		// do this every few moves 
		if (Time.frameCount % afterMoveEventRate == 0) { // every afterMoveEventRate frames / object moves
			if (afterMoveEvent != null) {
				afterMoveEvent(this);
			}
		}
	}
	
	protected virtual void DoIfOutOfScreen(Movable movable) {
		outOfScreen = movable;
		if (outOfScreenEvent != null) {
			outOfScreenEvent(this);
		}
		outOfScreen = null;
	}
	
	public void destroyAllChildObjects() {
		// DestroyImmediate lowers childCount at once; a deferred Destroy would keep this loop
		// spinning.
		while (transform.childCount > 0) {
			DestroyImmediate(transform.GetChild(0).gameObject);
		}
		movables.Clear();
	}
	
	public void reloadComponents() {
		movables = getComponentsInChildren();
		// getLastMovable keeps any anchor still set; in Awake the field is null, so the last child
		// becomes the anchor.
		lastMovable = getLastMovable();
	}
}
