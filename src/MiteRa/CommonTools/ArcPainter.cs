/*
 * Draws circle arcs as gizmo lines, one segment per whole degree, from a lazily built table of 360
 * unit-circle points that vertex reads after wrapping the angle.
 */
using UnityEngine;

namespace MiteRa.CommonTools {
    public class ArcPainter
    {
        static Vector2[] circleVertices = null;

        public static Vector2 vertex(int angle)
        {
            BuildVertices();
            // C# remainder keeps the sign, so -30 % 360 is -30; adding 360 turns it into 330.
            angle %= 360;
            if (angle < 0) angle += 360;
            return circleVertices[angle];
        }

        static void BuildVertices()
        {
            if (circleVertices == null)
            {
                circleVertices = new Vector2[360];
                for (int i = 0; i < 360; i++)
                {
                    float angle = Mathf.Deg2Rad * i;
                    circleVertices[i] = new Vector2(Mathf.Cos( angle ), Mathf.Sin( angle ));
                }
            }
        }

    	public static void DrawGizmosArc(Vector3 center, float radius, int startAngle = 0, int endAngle = 360) {
    	    if (startAngle == endAngle || Mathf.Approximately(0, radius)) return;

    		Matrix4x4 old = Gizmos.matrix;
    		Gizmos.matrix *= Matrix4x4.TRS(center, Quaternion.identity, Vector3.one);
    		
            // The default full range skips the remainder, because 360 % 360 would make both ends 0
            // and the loop would draw nothing.
            if (startAngle != 0 || endAngle != 360)
            {
                startAngle %= 360;
                endAngle %= 360;
            }

            // A wrapped range such as 300 to 30 becomes 300 to 390, which draws 90 segments.
            if (startAngle > endAngle) endAngle += 360;

            for (int i = startAngle; i < endAngle; i++)
            {
                var vi = vertex(i);
                var vi1 = vertex(i + 1);

                Gizmos.DrawLine(vi * radius, vi1 * radius);
            }
            Gizmos.matrix = old;
        }
    }
}
