/*
 * Returns this object's Selectable. The method is virtual, and this version ignores ifActiveOnly.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class GameEngineFocusableSelect : MonoBehaviour
{
	public virtual Selectable GetFocusable(bool ifActiveOnly = false)
	{
		return this.GetComponent<Selectable>();
	}
}
