/*
 * Wires directional UI navigation between the children of a content RectTransform.
 * RebuildNavigation first snapshots the active direct children into focusableNodes, then links
 * each one up, down, left and right to a neighbour's Selectable. It lays them out as a grid when
 * the content has a GameEngineFlowLayoutGroup, or as a vertical list otherwise. Each link is
 * pushed onto every GameEngineFocusable found under the source node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameEngineNavigatableContent : MonoBehaviour {

	/// <summary>
	/// Parent whose direct children become the navigable nodes; a missing reference is only logged
	/// in Awake.
	/// </summary>
	public RectTransform content;

	/// <summary>
	/// Filled by RebuildFocusableNodesList, so all index-based overloads depend on it having run
	/// first.
	/// </summary>
	[HideInInspector]
	public List<Transform> focusableNodes;

	// Various constructors
	public GameEngineNavigatableContent(){ }

	// Various functions

	public virtual void Awake() {
		if (content == null) {
			Debug.LogError("Warning: content of GameEngineNavigatableContent not set");
		}
	}

	/// <summary>
	/// A GameEngineFocusableSelect on the node takes precedence; otherwise the node's own
	/// Selectable is used.
	/// </summary>
	public Selectable GetFocusable(Transform rect) {
		GameEngineFocusableSelect focusableSelect = rect.GetComponent<GameEngineFocusableSelect> ();
		if(focusableSelect) {
			return focusableSelect.GetFocusable(false);
		}
		return rect.GetComponent<Selectable>(); 
	}

	/// <summary>
	/// Out-of-range indices are silently ignored, which lets callers pass i + 1 or i - 1 past
	/// either end.
	/// </summary>
	public virtual void SetNavigationDown(int from, int to) {
		if(from >= 0 && from < focusableNodes.Count && 
			to >= 0 && to < focusableNodes.Count) {
			var fromNode = focusableNodes[from];
			Transform toNode = focusableNodes[to];
			SetNavigationDown(fromNode, GetFocusable(toNode));

		}
	}

	public virtual void SetNavigationDown(int from, Selectable selectable) {
		if(from >= 0 && from < focusableNodes.Count) {
			var fromNode = focusableNodes[from];
			SetNavigationDown(fromNode, selectable);
		}
	}

	/// <summary>
	/// Does nothing unless the transform itself carries a GameEngineFocusable.
	/// </summary>
	public virtual void SetNavigationDown(Transform selectable, int to) {
		var focusable = selectable.GetComponent<GameEngineFocusable> ();
		if(focusable == null) { return; }

		if(to >= 0 && to < focusableNodes.Count)
		{ 
			var toNode = focusableNodes[to];
			SetNavigationDown (focusable.GetComponent<Transform> (), GetFocusable (toNode));
		}
	}

	public virtual void SetNavigationUp(int from, int to) {
		if(from >= 0 && from < focusableNodes.Count && 
			to >= 0 && to < focusableNodes.Count) {
			var fromNode = focusableNodes[from];
			Transform toNode = focusableNodes[to];
			SetNavigationUp(fromNode, GetFocusable(toNode));

		}
	}

	public virtual void SetNavigationUp(int from, Selectable selectable) {
		if(from >= 0 && from < focusableNodes.Count) {
			var fromNode = focusableNodes[from];
			SetNavigationUp(fromNode, selectable);
		}
	}

	public virtual void SetNavigationUp(Selectable selectable, int to) {
		GameEngineFocusable focusable = selectable.GetComponent<GameEngineFocusable>();
		if(focusable == null) { return; }
		
		if(to >= 0 && to < focusableNodes.Count)
		{ 
			var toNode = focusableNodes[to];
			SetNavigationUp (focusable.GetComponent<RectTransform>(), GetFocusable (toNode));
		}
	}

	/// <summary>
	/// GetComponentsInChildren includes the node itself, so the target is applied to every
	/// focusable in its subtree.
	/// </summary>
	public virtual void SetNavigationUp(Transform rect, Selectable next) {
		GameEngineFocusable[] focusables = rect.GetComponentsInChildren<GameEngineFocusable> ();
		foreach (GameEngineFocusable focusable in focusables) {
			focusable.SetNavigationUp (next);
		}
	}
		
	public virtual void SetNavigationDown(Transform rect, Selectable next) {
		GameEngineFocusable[] focusables = rect.GetComponentsInChildren<GameEngineFocusable> ();
		foreach (GameEngineFocusable focusable in focusables) {
			focusable.SetNavigationDown (next);
		}
	}

	public virtual void SetNavigationLeft(Transform rect, Selectable next) {
		GameEngineFocusable[] focusables = rect.GetComponentsInChildren<GameEngineFocusable> ();
		foreach (GameEngineFocusable focusable in focusables) {
			focusable.SetNavigationLeft (next);
		}
	}

	public virtual void SetNavigationRight(Transform rect, Selectable next) {
		GameEngineFocusable[] focusables = rect.GetComponentsInChildren<GameEngineFocusable> ();
		foreach (GameEngineFocusable focusable in focusables) {
			focusable.SetNavigationRight (next);
		}
	}

	/// <summary>
	/// Only children that are active on their own count, so an index refers to a position among
	/// active children, not among all children.
	/// </summary>
	public virtual void RebuildFocusableNodesList() {
		focusableNodes = new List<Transform> ();
		foreach(Transform child in content) {
			if(child.gameObject.activeSelf) {
				focusableNodes.Add(child);
			}
		}
	}

	public virtual void RebuildNavigation() {
		RebuildFocusableNodesList ();
		GameEngineFlowLayoutGroup flowLayoutGroup = content.GetComponent<GameEngineFlowLayoutGroup> ();

		if(flowLayoutGroup != null) {
			int columns = flowLayoutGroup.columnCount;
			// A column count of zero or less leaves all links as they were.
			if(columns <= 0) return;
			for (int i = 0; i < focusableNodes.Count; i++) {
				
				Transform node = focusableNodes [i];
				// Row neighbours are clamped at both ends: with 5 nodes and 3 columns, node 1 goes
				// up to node 0 and node 3 goes down to node 4.
				SetNavigationUp (node.transform, GetFocusable (focusableNodes [Math.Max (0, i - columns)]));
				SetNavigationDown(node.transform, GetFocusable (focusableNodes [Math.Min (focusableNodes.Count - 1, i + columns)]));
				int column = i % columns;
				int nextColumn = (i + 1) % columns;
				int previousColumn = (i - 1) % columns;
				// The next column wraps to 0 at the end of a row, so the last node in a row gets
				// no right link.
				if (nextColumn > column) {
					SetNavigationRight(node.transform, GetFocusable (focusableNodes [Math.Min (focusableNodes.Count - 1, i + 1)]));
				}
				// At a row start the previous column is the row's last column, so no left link is
				// set; for i = 0 the C# remainder is -1, so node 0 links left to itself.
				if (previousColumn < column) {
					SetNavigationLeft (node.transform, GetFocusable (focusableNodes [Math.Max (0, i - 1)]));
				}
			}
		} else {
			// Vertical list: the first node gets no up link and the last gets no down link.
			for (int i = 0; i < focusableNodes.Count; i++) {
				SetNavigationDown (i, i + 1);
				SetNavigationUp (i, i - 1);
			}
		}
	}
}
