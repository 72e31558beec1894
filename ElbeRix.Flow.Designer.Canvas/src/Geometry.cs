/*
 * Pure 2D helpers on PointF: plain and squared distances, segment intersection, projection onto a
 * line, radian-to-degree conversion, polar offsets and the direction angle between two points.
 * Only Intersects writes a result through a ref parameter.
 */
using System;
using System.Drawing;

namespace ElbeRix.Flow.Designer.Canvas {
  public static class Geometry {
    public static float GetDistance(PointF startPoint, PointF endPoint) {
      return (float)Math.Sqrt((startPoint.X - endPoint.X) * (startPoint.X - endPoint.X) + (startPoint.Y - endPoint.Y) * (startPoint.Y - endPoint.Y));
    }

    /// <summary>
    /// Squared distance without the square root, so (0,0) to (3,4) gives 25 where GetDistance gives
    /// 5.
    /// </summary>
    public static float GetDistance2(PointF startPoint, PointF endPoint) {
      return (startPoint.X - endPoint.X) * (startPoint.X - endPoint.X) + (startPoint.Y - endPoint.Y) * (startPoint.Y - endPoint.Y);
    }

    /// <summary>
    /// Solves for ua along the first segment and ub along the second, and sets intersection only
    /// when it returns true. Example: (0,0)-(2,2) against (0,2)-(2,0) gives denominator -8 and
    /// numeA = numeB = -4, so ua = ub = 0.5 and the point is (1,1).
    /// </summary>
    public static bool Intersects(PointF line1Point1, PointF line1Point2, PointF line2Point1, PointF line2Point2, ref PointF intersection) {
      float denominator, numeA, numeB;
      float ua, ub;

      numeA = (line1Point1.Y - line2Point1.Y) * (line2Point2.X - line2Point1.X) - (line1Point1.X - line2Point1.X) * (line2Point2.Y - line2Point1.Y);
      denominator = (line1Point2.X - line1Point1.X) * (line2Point2.Y - line2Point1.Y) - (line1Point2.Y - line1Point1.Y) * (line2Point2.X - line2Point1.X);

      // Parallel or collinear segments, overlapping ones included, report no intersection.
      if (Math.Abs(denominator - 0f) < 0.0001) {
        return false;
      }

      ua = numeA / denominator;
      numeB = (line1Point2.X - line1Point1.X) * (line1Point1.Y - line2Point1.Y) - (line1Point2.Y - line1Point1.Y) * (line1Point1.X - line2Point1.X);
      ub = numeB / denominator;

      if (ua < 0f || ua > 1f || ub < 0f || ub > 1f) {
        return false;
      }

      intersection.X = line1Point1.X + ua * (line1Point2.X - line1Point1.X);
      intersection.Y = line1Point1.Y + ua * (line1Point2.Y - line1Point1.Y);

      return true;
    }


    /// <summary>
    /// Projects P onto the infinite line through A and B, without clamping to the segment. If A
    /// equals B, d is 0 and both coordinates come out NaN.
    /// </summary>
    public static PointF ClosestPointOnLine(PointF P, PointF A, PointF B) {
      float a = A.X - B.X;
      float b = A.Y - B.Y;
      float c1 = A.Y * B.X - A.X * B.Y;
      float c2 = a * P.X + b * P.Y;
      float d = a * a + b * b;
      float invD = 1f / d;
      return new PointF((c2 * a + c1 * b) * invD, (c2 * b - c1 * a) * invD);
    }

    public static float ConvertRadiansToDegrees(float angleRadians) {
      return angleRadians * 180f / 3.14159265358979323846f;
    }

    public static PointF CreateRelativePoint(PointF startPoint, float distance, float radAngle) {
      return new PointF((float)Math.Cos(radAngle) * distance + startPoint.X, (float)Math.Sin(radAngle) * distance + startPoint.Y);
    }

    /// <summary>
    /// Gives the direction from p1 to p2 in radians within [0, 2π). Components under 0.001 count as
    /// zero, so coincident points give 0. Example: dx = -1, dy = 1 takes the dx &lt; 0 branch, so
    /// Atan(-1) + π = 3π/4.
    /// </summary>
    public static float GetAngle(PointF p1, PointF p2) {
      double dx = p2.X - p1.X;
      double dy = p2.Y - p1.Y;
      double returnValue;
      if (Math.Abs(dx - 0) < 0.001) {
        if (Math.Abs(dy - 0) < 0.001) {
          returnValue = 0;
        }
        else if (dy > 0) {
          returnValue = Math.PI / 2;
        }
        else {
          returnValue = (3 * Math.PI) / 2;
        }
      }
      else if (Math.Abs(dy - 0) < 0.001) {
        returnValue = dx > 0 ? 0 : Math.PI;
      }
      else {
        if (dx < 0) {
          returnValue = Math.Atan(dy / dx) + Math.PI;
        }
        else {
          if (dy < 0) {
            returnValue = Math.Atan(dy / dx) + 2 * Math.PI;
          }
          else {
            returnValue = Math.Atan(dy / dx); // [0, PI/2]
          }
        }
      }
      return (float)returnValue;
    }

  }
}
