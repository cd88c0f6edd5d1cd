/*
 * Holds the state of one reusable projectile: pixel location, per-frame velocity, hit box,
 * distance travelled and a live flag. The constructor starts it dead at the origin.
 */
using Microsoft.Xna.Framework;
using NorriNex;

namespace RobotRiot
{
    public class GenericBullet
    {
        public Point Location;
        public Vector2 Velocity;
        public DRRectangle CollisionRect;
        public bool Alive;
        public OdinAnimationSet ShotAnimation;
        /// <summary>
        /// Signed running sum of X steps, so a shot in either direction can be expired by
        /// magnitude.
        /// </summary>
        public int Traveled;
        public bool Special;
        public int CollisionRadius;

        public GenericBullet()
        {
            Special = false;
            CollisionRadius = 0;
            Alive = false;
            Traveled = 0;
            CollisionRadius = 0;
            Location = Point.Zero;
            Velocity = Vector2.Zero;
            CollisionRect = DRRectangle.Empty;
        }
    }
}
