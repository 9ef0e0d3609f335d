/*
 * Base for list entries. UpdateData stores the row index and then calls Init, which sets
 * Initialized on its first call and returns early after that. Refresh, CheckNew and Update are
 * empty hooks.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class UIListItem : MonoBehaviour {

	public int Index { get; private set; }
	public bool Initialized { get; private set; }

	public virtual void Init () {
		if (Initialized)
			return;
		Initialized = true;
	}
	public virtual void UpdateData (int index) {
		Index = index;
		Init ();
	}

	// show
	public virtual void Refresh() { }
	public virtual bool CheckNew() { return false; }

	protected virtual void Update() { }
}
