/*
 * Static overlap tests between circles, axis-aligned DRRectangles and line segments, each computed
 * from X, Y, Width and Height, with the right and bottom edges counted as part of the rectangle.
 * LineRectangleIntersect builds on LineLineIntersect by testing the segment against the four
 * rectangle edges.
 */
using System;
using Microsoft.Xna.Framework;

using NorriNex;

namespace RobotRiot.Misc
{
    public static class Collisions
    {
        /// <summary>
        /// Clamps the centre onto the rectangle to get its nearest point, then compares squared
        /// distances so no square root is needed. Touching at exactly the radius does not count:
        /// centre (0, 0) with radius 5 against a rectangle at (3, 4) gives 25, which is not less
        /// than 25, so the result is false.
        /// </summary>
        public static bool CircleRectangleCollide(Point center, int radius, DRRectangle rect)
        {
            //find closest point
            int px = center.X;
            if (px < (int)rect.X)
                px = (int)rect.X;
            if (px > rect.X + rect.Width)
                px = (int)(rect.X + rect.Width);

            int py = center.Y;
            if (py < rect.Y)
                py = (int)rect.Y;
            if (py > rect.Y + rect.Height)
                py = (int)(rect.Y + rect.Height);

            //work out the distance

            Point pDist;
            pDist.X = center.X - px;
            pDist.Y = center.Y - py;

            int distSquared = (pDist.X * pDist.X) + (pDist.Y * pDist.Y);
            // A centre lying inside or on the rectangle has a distance of zero and collides.
            if (distSquared < (radius * radius))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false only when one box lies wholly beyond an edge of the other; shared edges
        /// count as overlap, so a box at X 0 with width 10 and a box at X 10 collide.
        /// </summary>
        public static bool BoundingBoxCheck(DRRectangle box1, DRRectangle box2)
        {
            if (box1.X > box2.X + box2.Width) return false;

            if (box1.X + box1.Width < box2.X) return false;

            if (box1.Y > box2.Y + box2.Height) return false;

            if (box1.Y + box1.Height < box2.Y) return false;

            return true;
        }

        /// <summary>
        /// Returns how far A must move on each axis to leave B, signed away from B's centre, or
        /// zero when they do not overlap. A at (0, 0) and B at (5, 0), both 10 by 10, give an X
        /// depth of -10 + 5 = -5; with equal centres on Y, the Y depth is -10.
        /// </summary>
        public static Vector2 GetIntersectionDepth(DRRectangle rectA, DRRectangle rectB)
        {
            // Calculate half sizes.
            float halfWidthA = rectA.Width / 2.0f;
            float halfHeightA = rectA.Height / 2.0f;
            float halfWidthB = rectB.Width / 2.0f;
            float halfHeightB = rectB.Height / 2.0f;

            // Calculate centers.
            Vector2 centerA = new Vector2(rectA.X + halfWidthA, rectA.Y + halfHeightA);
            Vector2 centerB = new Vector2(rectB.X + halfWidthB, rectB.Y + halfHeightB);

            // Calculate current and minimum-non-intersecting distances between centers.
            float distanceX = centerA.X - centerB.X;
            float distanceY = centerA.Y - centerB.Y;
            float minDistanceX = halfWidthA + halfWidthB;
            float minDistanceY = halfHeightA + halfHeightB;

            // If we are not intersecting at all, return (0, 0).
            if (Math.Abs(distanceX) >= minDistanceX || Math.Abs(distanceY) >= minDistanceY)
                return Vector2.Zero;

            // Calculate and return intersection depths.
            float depthX = distanceX > 0 ? minDistanceX - distanceX : -minDistanceX - distanceX;
            float depthY = distanceY > 0 ? minDistanceY - distanceY : -minDistanceY - distanceY;
            return new Vector2(depthX, depthY);
        }
        /// <summary>
        /// Treats both lines as segments, using the parametric fractions uA along p1-p2 and uB
        /// along p3-p4. point is zeroed first, so it stays zero whenever false is returned,
        /// including for parallel or collinear segments where the denominator is zero.
        /// </summary>
        public static bool LineLineIntersect(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, ref Vector2 point)
        {
            point = Vector2.Zero;
            // parallel lines never intersect
            double denom = (p4.Y - p3.Y) * (p2.X - p1.X) - (p4.X - p3.X) * (p2.Y - p1.Y);
            if (denom == 0)
            {
                return false;
            }
            // calculate the distance to intersection point
            double uA = ((p4.X - p3.X) * (p1.Y - p3.Y) - (p4.Y - p3.Y) * (p1.X - p3.X)) / denom;
            double uB = ((p2.X - p1.X) * (p1.Y - p3.Y) - (p2.Y - p1.Y) * (p1.X - p3.X)) / denom;
            // if uA and uB are between 0 - 1, lines are colliding
            if ((uA >= 0) && (uA <= 1) && (uB >= 0) && (uB <= 1))
            {
                // calc the point
                point.X = (float)(p1.X + uA*(p2.X - p1.X));
                point.Y = (float)(p1.Y + uA*(p2.Y - p1.Y));

                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests the top, bottom, left and right edges in that order and reports the first crossing
        /// found, which need not be the one nearest p1. A segment lying wholly inside the rectangle
        /// crosses no edge and returns false.
        /// </summary>
        public static bool LineRectangleIntersect(Vector2 p1, Vector2 p2, DRRectangle rec, ref Vector2 point)
        {
            Vector2 p3;
            Vector2 p4;

            p3 = new Vector2(rec.X, rec.Y);
            p4 = new Vector2(rec.X + rec.Width, rec.Y);

            if (Collisions.LineLineIntersect(p1, p2, p3, p4, ref point) == true)
            {
                return true;
            }

            p3 = new Vector2(rec.X, rec.Y + rec.Height);
            p4 = new Vector2(rec.X + rec.Width, rec.Y + rec.Height);

            if (Collisions.LineLineIntersect(p1, p2, p3, p4, ref point) == true)
            {
                return true;
            }

            p3 = new Vector2(rec.X, rec.Y);
            p4 = new Vector2(rec.X, rec.Y + rec.Height);

            if (Collisions.LineLineIntersect(p1, p2, p3, p4, ref point) == true)
            {
                return true;
            }

            p3 = new Vector2(rec.X + rec.Width, rec.Y);
            p4 = new Vector2(rec.X + rec.Width, rec.Y + rec.Height);

            if (Collisions.LineLineIntersect(p1, p2, p3, p4, ref point) == true)
            {
                return true;
            }
            return false;
        }
    }
}
