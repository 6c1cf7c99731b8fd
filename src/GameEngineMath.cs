using UnityEngine;

public class GameEngineMath : MonoBehaviour {
	/// <summary>
	/// Maps linearly, without clamping, so inputs outside the range extrapolate. Example: 5 in
	/// 0..10 to 100..200 gives 150. Equal sourceMin and sourceMax divide by zero.
	/// </summary>
	public static float ScaleValueWithSource(float sourceVal, float sourceMin, float sourceMax, float outputMin, float outputMax) {
		float sourceSpan = sourceMax - sourceMin;
		
		float outputSpan = outputMax - outputMin;
		
		float valueScaled = outputSpan / sourceSpan;
		
		float sourceDistanceFromMin = sourceVal - sourceMin;
		
		// Apply on source.
		return outputMin + valueScaled * sourceDistanceFromMin;
	}
	
	/// <summary>
	/// Same mapping, with the input held inside the source range first. Example: 15 in 0..10 to
	/// 100..200 gives 200. Mathf.Clamp expects sourceMin not to be above sourceMax.
	/// </summary>
	public static float ScaleValueWithSourceClamped(float sourceVal, float sourceMin, float sourceMax, float outputMin, float outputMax) {
		// Clamp Value to Limits.
		sourceVal = Mathf.Clamp(sourceVal, sourceMin, sourceMax);							
		
		float sourceSpan = sourceMax - sourceMin;
		
		float outputSpan = outputMax - outputMin;
		
		float valueScaled = outputSpan / sourceSpan;
		
		float sourceDistanceFromMin = sourceVal - sourceMin;
		
		// Apply on source.
		return outputMin + valueScaled * sourceDistanceFromMin;
	}

	/// <summary>
	/// Note the parameter order: outputMax comes before outputMin. Result runs from outputMax down.
	/// Example: 2 in 0..10 with max 100, min 0 gives 80.
	/// </summary>
	public static float ScaleValueInvertedWithSource(float sourceVal, float sourceMin, float sourceMax, float outputMax, float outputMin) {
		float sourceSpan = sourceMax - sourceMin;
		
		float outputSpan = outputMax - outputMin;
		
		float valueScaled = outputSpan / sourceSpan;
		
		float sourceDistanceFromMin = sourceVal - sourceMin;
		
		// Apply on source.
		return outputMax - valueScaled * sourceDistanceFromMin;
	}
	
	/// <summary>
	/// Inverted mapping with the input clamped. Example: -5 in 0..10 with max 100, min 0 gives 100.
	/// </summary>
	public static float ScaleValueInvertedWithSourceClamped(float sourceVal, float sourceMin, float sourceMax, float outputMax, float outputMin) {
		// Clamp Value to Limits.
		sourceVal = Mathf.Clamp(sourceVal, sourceMin, sourceMax);							
		
		float sourceSpan = sourceMax - sourceMin;
		
		float outputSpan = outputMax - outputMin;
		
		float valueScaled = outputSpan / sourceSpan;
		
		float sourceDistanceFromMin = sourceVal - sourceMin;
		
		// Apply on source.
		return outputMax - valueScaled * sourceDistanceFromMin;
	}
	
			
	public static bool GetRandomBool() {
		// Range(0, 100) with ints excludes 100, so values are 0..99 and the result is true with
		// 50% odds.
		return UnityEngine.Random.Range(0, 100) < 50;
	}

	/// <summary>
	/// chance is a percentage: 0 is never true, and 100 or more is always true.
	/// </summary>
	public static bool GetRandomBool(int chance) {
		return UnityEngine.Random.Range(0, 100) < chance;
	}

	/// <summary>
	/// Arguments are swapped, so the angle is measured from +Y toward +X. Example: (1,0) gives 90,
	/// not 0.
	/// </summary>
	public static float DeprecatedToAngleD(Vector2 v)
	{
		float ang = Mathf.Atan2(v.x, v.y);
		return ang * Mathf.Rad2Deg;
	}
	public static float ToAngleD(Vector2 v)
	{
		// Standard angle from +X, counterclockwise, in the range -180..180. Example: (0,1) gives
		// 90.
		float ang = Mathf.Atan2(v.y, v.x);
		return ang * Mathf.Rad2Deg;
	}

	public static float DeprecatedAngleFromToD(Vector2 from, Vector2 to)
	{
		Vector2 symmetricTo = to-from;

		float ang = Mathf.Atan2(symmetricTo.x, symmetricTo.y);
		return ang * Mathf.Rad2Deg;
	}
	
	public static float AngleFromToD(Vector2 from, Vector2 to)
	{
		Vector2 symmetricTo = to-from;

		float ang = Mathf.Atan2(symmetricTo.y, symmetricTo.x);
		return ang * Mathf.Rad2Deg;
	}
	
	public static float DeprecatedAngle(Vector2 from, Vector2 to)
	{
		// Turns the +Y-based angle into 180 minus that angle. Example: a direction of (0,1) gives
		// 180.
		return (DeprecatedAngleFromToD(from, to) - 180) * -1.0f;
	}
	
	/// <summary>
	/// Expects angles in -180..180. With opposite signs the smaller of the direct and wrapped
	/// distances is returned. Example: -170 and 170 give 20.
	/// </summary>
	public static float GetAngleDifferenceBetweenDAngles(float angleA, float angleB)
	{
		if(angleA < 0 && angleB >= 0)
		{	// angleB is right of angleA
			float distanceAngle = (Mathf.Abs(angleA - angleB));
			float distanceAngleWrapped = (Mathf.Abs(360 - angleB + angleA));
			
			return (Mathf.Min(distanceAngle, distanceAngleWrapped));			
		}
		else if(angleB < 0 && angleA >= 0)
		{	// angleB is left of angleA
			float distanceAngle = (Mathf.Abs(angleB - angleA));
			float distanceAngleWrapped = (Mathf.Abs(360 - angleA + angleB));
			
			return (Mathf.Min(distanceAngle, distanceAngleWrapped));			
		}
		else if(angleA > 0 && angleB > 0)
		{	// angleB is left of angleA
			// With equal signs no wrap is needed, so the plain difference is already the shortest.
			return (Mathf.Abs(angleA - angleB));			
		}
		
		// angleB is left of angleA
		return (Mathf.Abs(angleA - angleB));			
	}	
	
	public static float VectorToAngle(Vector2 v, bool radians)
	{
		float ang = Mathf.Atan2(v.y, v.x);
		if (!radians)
			ang *= Mathf.Rad2Deg; //convert to degrees
		return ang;
	}
	
	public static Vector2 AngleDToVector(float angle)
	{
		angle *= Mathf.Deg2Rad; //we need Radians for Sin and Cos
		return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
	}
	
	// TOP-LEFT
	public static bool DoesLeftTopRectContainPoint(Rect rc, Vector2 pt) // inclusive <= &&; inclusive >=
	{
		return 	(pt.y <= rc.y) &&
				(pt.x >= rc.x) &&
				(pt.x <= rc.x + rc.width) &&
				(pt.y >= rc.y - rc.height);
	}


	/// <summary>
	/// tolerance grows the rectangle on every side; a negative value shrinks it.
	/// </summary>
	public static bool DoesLeftTopRectContainPoint(Rect rc, Vector2 pt, float tolerance) // inclusive <= &&; inclusive >=
	{
		return 	(pt.y <= rc.y + tolerance) &&
				(pt.x >= rc.x - tolerance) &&
				(pt.x <= rc.x + rc.width + tolerance) &&
				(pt.y >= rc.y - rc.height - tolerance);
	}
	
	// BOTTOM-LEFT
	public static bool DoesLeftBottomRectContainPoint(Rect rc, Vector2 pt) // inclusive <= &&; inclusive >=
	{
		return 	(pt.y >= rc.y) &&
				(pt.x >= rc.x) &&
				(pt.x <= rc.x + rc.width) &&
				(pt.y <= rc.y + rc.height);
	}
	
	
	// Takes the rectangle and a point as arguments and returns the shortest distance. 
	public static float DistancePointToRectangle (Vector2 point, Rect rect)
	{
		if (point.x < rect.xMin)//if the point's X coordinate outside and to the left of the rectangle
		{
			if (point.y < rect.yMin)//and if the point is above the rect
			{//measure the distance from the point to the top left corner
				return (point - new Vector2(rect.xMin, rect.yMin)).magnitude;
			}
			if (point.y > rect.yMax)//if the point is below the rect
			{//measure the distance from the point to the bottom left corner
				return (point - new Vector2(rect.xMin, rect.yMax)).magnitude;
			}
			return rect.xMin - point.x;
		}
		
		if (point.x > rect.xMax)//if the point's x coordinate is to the right of the rectangle
		{
			if (point.y < rect.yMin)//if the point is above the rect
			{//measure the distance from the point to the top right corner
				return (point - new Vector2(rect.xMax, rect.yMin)).magnitude;
			}
			if (point.y > rect.yMax)//if the point is below the rect
			{//measure the distance from the point to the bottom right corner
				return (point - new Vector2(rect.xMax, rect.yMax)).magnitude;
			}
			return point.x - rect.xMax;
		}
		
		if (point.y < rect.yMin)//if the point is above the rect
		{//measure the distance between the B point's y coordinate and the top of the rect
			return rect.yMin - point.y;
		}
		if (point.y > rect.yMax)//if the point is below the rect
		{//measure the distance between the B point's y coordinate and the bottom of the rect
			return point.y - rect.yMax;
		}
		
		//if the point is inside the rectangle the distance equals 0
		return 0;
	}
}
