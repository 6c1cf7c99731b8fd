/*
 * Models a straight rail segment on the XZ plane, built from its child RailPoint objects, and
 * answers whether a position is near, over, above or level with it. Start takes the first child as
 * the start and the last as the end, picks the dominant axis, and builds two rectangles widened
 * across that axis: a wide near zone and a narrow over zone. Height along the rail is interpolated
 * between the end heights, and NextPosition moves a rider one step along the rail and pins it onto
 * the rail line.
 */
using UnityEngine;

public class RailController : MonoBehaviour
{

    Game game;
    RailPoint[] railPoints;

    public bool horizontal = false;
    public Vector3 start;
    public Vector3 end;
    Rect nearRect;
    Rect overRect;

    void Start()
    {
        game = Global.global.game;
        railPoints = GetComponentsInChildren<RailPoint>();

        //Find start and end
        RailPoint last = null;
        // Only the first and last points are kept, since middle points are overwritten; a single
        // child leaves end unchanged.
        foreach (RailPoint p in railPoints)
        {
            if (last == null)
            {
                start = p.transform.position;
            }
            else
            {
                end = p.transform.position;
            }
            last = p;
        }

        

        //Find orientation
        horizontal = Mathf.Abs(start.z - end.z) < Mathf.Abs(start.x - end.x);

        // Rect y holds world z. For start (0,0,0) and end (10,2,1), the rail is horizontal, the
        // near zone spans z -2 to 3, and the over zone spans z -0.3 to 1.3.
        nearRect.xMin = Mathf.Min(start.x, end.x);
        nearRect.xMax = Mathf.Max(start.x, end.x);
        nearRect.yMin = Mathf.Min(start.z, end.z);
        nearRect.yMax = Mathf.Max(start.z, end.z);

        overRect = nearRect;

        if (horizontal)
        {
            nearRect.yMin -= 2f;
            nearRect.yMax += 2f;

            overRect.yMin -= 0.3f;
            overRect.yMax += 0.3f;
        }
        else
        {
            nearRect.xMin -= 2f;
            nearRect.xMax += 2f;

            overRect.xMin -= 0.3f;
            overRect.xMax += 0.3f;
        }
    }

    public bool isHigherThanRail(Vector3 pos)
    {
        float railHeight = GetRailHeight(pos);

        // A y exactly 0.25 above the rail matches neither this check nor isSameHeightAsRail.
        return pos.y > railHeight + 0.25f && pos.y < railHeight + 1f;
    }

    public bool isSameHeightAsRail(Vector3 pos)
    {
        float railHeight = GetRailHeight(pos);

        return pos.y > railHeight - 0.1f && pos.y < railHeight + 0.25f;
    }

    public float GetRailHeight(Vector3 pos)
    {
        //Find Position
        float ret = Mathf.InverseLerp(horizontal ? start.x : start.z, horizontal ? end.x : end.z, horizontal ? pos.x : pos.z);

        // InverseLerp clamps to 0..1, so points past either end get that end's height. With x from
        // 0 to 10 and y from 0 to 2, pos.x 5 gives 1.
        return Mathf.Lerp(start.y, end.y, ret);
    }

    public bool isNearRail(Vector3 pos, Vector3 velocity)
    {
        if (!nearRect.Contains(new Vector2(pos.x, pos.z)))
        {
            return false;
        }

        Vector3 difference = (start - end).normalized;

        // The velocity must lie within 60 degrees of the rail, in either direction. A zero
        // velocity normalizes to zero and fails here.
        if (Mathf.Abs(Vector3.Dot(difference, velocity.normalized)) < 0.5f)
        {
            return false;
        }

        float heightDifference = Mathf.Abs(start.y - end.y);

        // On rails rising more than 1 unit, an upward-moving rider is not treated as near.
        if (heightDifference > 1f && velocity.y > 0f)
        {
            return false;
        }

        return true;
    }

    public Vector3 NextPosition(Vector3 pos, Vector3 velocity, float railSpeed, bool isOnRail)
    {
        //If its is on Rail then velocity is actully the railVel.
        velocity.Normalize();
        Vector3 builtPos = pos;

        Vector3 newPos = Vector3.zero;

        if (!isOnRail)
        {
            //Find when will hit the rail line (if it will);
            Vector3 incrVel = velocity / 15;
            // Marches up to 60 steps of a fifteenth of the unit direction, so at most four units
            // ahead.
            for (int i = 0; i < 60; i++)
            {
                if (overRect.Contains(new Vector2(pos.x, pos.z)))
                {
                    newPos = pos;
                    break;
                }

                pos += incrVel;
            }
        }
        
        // No hit leaves newPos zero, so the target falls back to one unit along velocity.
        if (newPos == Vector3.zero)
        {
            newPos = builtPos;
            newPos += velocity;
        }

        // Each call moves railSpeed/60 toward the target. A target equal to the start position
        // normalizes to zero, so the rider does not move.
        newPos = builtPos + (newPos - builtPos).normalized * (railSpeed / 60);
        newPos.y = GetRailHeight(newPos);

        if (horizontal)
        {
            // Pins the cross-axis coordinate to the start point so the rider stays on the rail
            // line.
            newPos.z = start.z;
        }
        else
        {
            newPos.x = start.x;
        }

        return newPos;


    }


    public bool isOverRail(Vector3 pos)
    {
        return overRect.Contains(new Vector2(pos.x, pos.z));
    }



    public void OnDrawGizmos()
    {
        // Children are fetched again here because Start does not run in the editor.
        railPoints = GetComponentsInChildren<RailPoint>();

        Gizmos.color = Color.yellow;

        RailPoint last = null;
        foreach (RailPoint p in railPoints)
        {
            Gizmos.color = Color.yellow;

            Gizmos.DrawSphere(p.transform.position, 0.1f);

            if (last != null)
            {
                Gizmos.DrawLine(last.transform.position, p.transform.position);
            }

            last = p;
        }
    }
}
