// Stand-in for PUN's small helpers: PunTeams, SupportLogging, SceneManagerHelper, CellTreeNode, GizmoType, the GameObject.GetActive() extension.
using UnityEngine;
using UnityEngine.SceneManagement;

public class PunTeams : Photon.PunBehaviour
{
	public enum Team : byte { none, red, blue }
}

// PUN logs traffic statistics with it; here it only keeps the flag.
public class SupportLogging : MonoBehaviour
{
	public bool LogTrafficStats;
}

public class SceneManagerHelper
{
	public static string ActiveSceneName => SceneManager.GetActiveScene().name;
}

// A node of PUN's culling cell tree; the game only names the type.
public class CellTreeNode
{
}

public static class GameObjectExtensions
{
	public static bool GetActive(this GameObject target) => target.activeInHierarchy;
}

namespace ExitGames.Client.GUI
{
	public enum GizmoType { WireSphere, Sphere, WireCube, Cube }
}
