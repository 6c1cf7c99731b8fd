using UnityEngine;

/// <summary>
/// The shop's category overview: its ShopCategoryNode children.
/// </summary>
public class ShopCategoryOverview : MonoBehaviour
{
	public ShopCategoryNode[] shopCategoryNodes
	{
		get { return GetComponentsInChildren<ShopCategoryNode>(true); }
	}
}
