/*
 * Inspector-editable list of entries, each pairing a parent transform, a prefab name string and a
 * local position; this class only stores them.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefaultScene : MonoBehaviour {
	
	public List<DefaultEntry> defaultList = new List<DefaultEntry>();
	
	[System.Serializable]
	public class DefaultEntry {
		public Transform parent;
		public string prefab;
		public Vector3 localPosition;
		
		public DefaultEntry(Transform parent, string prefab, Vector3 localPosition) {
			this.parent = parent;
			this.prefab = prefab;
			this.localPosition = localPosition;
		}
	}
	
}
