/*
 * Pins the geometry helpers of Collisions against hand-picked 10x10 rectangles. The cases sit on
 * and just past edges, so a change to any strict or inclusive comparison fails here.
 */
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;
using Xunit;

namespace RobotRiot.Tests
{
    public class CollisionsTests
    {
        [Fact]
        public void IntersectionDepthPushesOutOnTheSideOfTheOverlap()
        {
            // At X 0 and 8 the boxes overlap by 10 - 8 = 2, so the first box is pushed left by 2.
            // Equal vertical spans give the full height as a negative Y depth.
            Assert.Equal(new Vector2(-2, -10), Collisions.GetIntersectionDepth(new DRRectangle(0, 0, 10, 10), new DRRectangle(8, 0, 10, 10)));
            Assert.Equal(new Vector2(2, -10), Collisions.GetIntersectionDepth(new DRRectangle(8, 0, 10, 10), new DRRectangle(0, 0, 10, 10)));
            // Touching edges are no overlap.
            Assert.Equal(Vector2.Zero, Collisions.GetIntersectionDepth(new DRRectangle(0, 0, 10, 10), new DRRectangle(10, 0, 10, 10)));
        }

        [Fact]
        public void LineRectangleIntersectFindsTheFirstEdgeCrossed()
        {
            // The point is seeded with One, not Zero, so the hit case proves the method wrote the
            // point.
            Vector2 point = Vector2.One;
            Assert.True(Collisions.LineRectangleIntersect(new Vector2(5, -10), new Vector2(5, 30), new DRRectangle(0, 0, 10, 10), ref point));
            Assert.Equal(new Vector2(5, 0), point);
            Assert.False(Collisions.LineRectangleIntersect(new Vector2(20, -10), new Vector2(20, 30), new DRRectangle(0, 0, 10, 10), ref point));
            Assert.Equal(Vector2.Zero, point);
        }

        [Fact]
        public void ACircleCollidesWithARectangleItsCentreLiesInOrNear()
        {
            Assert.True(Collisions.CircleRectangleCollide(new Point(5, 5), 3, new DRRectangle(0, 0, 10, 10)));
            Assert.True(Collisions.CircleRectangleCollide(new Point(10, 5), 3, new DRRectangle(0, 0, 10, 10)));
            Assert.True(Collisions.CircleRectangleCollide(new Point(12, 5), 3, new DRRectangle(0, 0, 10, 10)));
            // A centre 2 px right of the box is within radius 3. At 13 the gap equals the radius,
            // and that does not count as a collision.
            Assert.False(Collisions.CircleRectangleCollide(new Point(13, 5), 3, new DRRectangle(0, 0, 10, 10)));
        }
    }
}
