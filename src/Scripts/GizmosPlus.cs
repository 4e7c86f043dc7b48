/*
 * Gizmo helpers that draw circles and rectangles from line segments.
 */
using UnityEngine;

public static class GizmosPlus
{
	public static void drawCircle(Vector3 centre, Vector3 normal, float radius, int segments)
	{
		// The circle lies in the plane facing normal; segments lines join points around it, the
		// last landing back on the first, so 4 segments draw a square.
		Quaternion rotation = Quaternion.LookRotation(normal);
		Vector3 previous = centre + rotation * new Vector3(radius, 0f, 0f);
		for (int i = 1; i <= segments; i++)
		{
			float angle = Mathf.PI * 2f * i / segments;
			Vector3 point = centre + rotation * new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
			Gizmos.DrawLine(previous, point);
			previous = point;
		}
	}

	public static void drawRect(Vector3 offset, Rect rect)
	{
		// Rect corners lie on the X–Y plane, shifted by offset.
		Vector3 a = offset + new Vector3(rect.xMin, rect.yMin), b = offset + new Vector3(rect.xMax, rect.yMin);
		Vector3 c = offset + new Vector3(rect.xMax, rect.yMax), d = offset + new Vector3(rect.xMin, rect.yMax);
		Gizmos.DrawLine(a, b);
		Gizmos.DrawLine(b, c);
		Gizmos.DrawLine(c, d);
		Gizmos.DrawLine(d, a);
	}
}
