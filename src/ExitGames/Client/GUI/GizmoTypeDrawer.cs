using UnityEngine;


// Class as adapter to convert the GizmoType selection in the inspector into an actual method call
// ReSharper disable once CheckNamespace
namespace ExitGames.Client.GUI
{
    public class GizmoTypeDrawer
    {
        /// <summary>
        /// Size is the cube's edge and the sphere's diameter, so size 2 gives a 2-unit cube or a
        /// radius-1 sphere. A type not listed draws nothing but still sets the color.
        /// </summary>
        public static void Draw(Vector3 center, GizmoType type, Color color, float size)
        {
            Gizmos.color = color;
            switch (type)
            {
                case GizmoType.Cube:
                    Gizmos.DrawCube(center, Vector3.one * size);
                    break;
                case GizmoType.Sphere:
                    Gizmos.DrawSphere(center, size * 0.5f);
                    break;
                case GizmoType.WireCube:
                    Gizmos.DrawWireCube(center, Vector3.one * size);
                    break;
                case GizmoType.WireSphere:
                    Gizmos.DrawWireSphere(center, size * 0.5f);
                    break;
            }
        }
    }
}
