/*
 * Subclasses GameEngineMenuOfferPopup and only forwards the opened event to it.
 */
using UnityEngine;

public class MenuOfferPopup : GameEngineMenuOfferPopup
{
	public override void OnMenuOpened ()
	{
		base.OnMenuOpened ();
	}
}
