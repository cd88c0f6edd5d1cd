/*
 * Acts as a one-shot trigger. The first time the player's rectangle overlaps its 50-by-300 zone,
 * it stores a camera lock position in DataRegistry and raises one of two lock flags, chosen by
 * version. Version 0 sets CameraLock and CameraLockPoint and also moves the main camera's X at
 * once. Any other version sets only CameraLock1 and CameraLockPoint1. Reset clears the matching
 * flag and rearms the trigger.
 */
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    public class CameraLocker : Creature
    {
        DRRectangle CollisionRect;
        bool HasLocked;
        int CamLockPosition;
        int type;

        /// <summary>
        /// distance is the camera X to lock at, not a length. The zone's top-left corner is the
        /// spawn position.
        /// </summary>
        public CameraLocker(SpriteSheet tex, Vector2 position, int distance, int version) : base(tex, position, Vector2.Zero, 0)
        {
            ThemeAtlas = tex;
            CollisionRect.X = (int)position.X;
            CollisionRect.Y = (int)position.Y;
            CollisionRect.Width = 50;
            CollisionRect.Height = 300;
            CamLockPosition = distance;
            type = version;
        }

        public override void Update()
        {
            
        }

        public override void UpdateCreature(Sprite player)
        {
            
        }

        public override void Reset(bool fresh)
        {
            HasLocked = false;
            if (type == 0)
            {
                DataRegistry.CameraLock = false;
            }
            else
            {
                DataRegistry.CameraLock1 = false;
            }
            // Only CameraLockPoint.X is zeroed, whichever version this is, so CameraLockPoint1
            // keeps its value.
            DataRegistry.CameraLockPoint.X = 0;
        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            // HasLocked makes the trigger fire once per reset. The method returns false on every
            // path.
            if (HasLocked)
            {
                return false;
            }

            bool Col = Collisions.BoundingBoxCheck(rect, CollisionRect);

            if (Col)
            {
                HasLocked = true;
                if (type == 0)
                {
                    DataRegistry.CameraLockPoint.X = CamLockPosition;
                    DataRegistry.CameraLock = true;
                    DataRegistry.MainCamera.position.X = CamLockPosition;
                }
                else
                {
                    DataRegistry.CameraLockPoint1.X = CamLockPosition;
                    DataRegistry.CameraLock1 = true;
                }
            }

            return false;
        }
    }
}
