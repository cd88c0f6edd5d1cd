/*
 * Heals the player when they touch it while below maximum health, then disappears. While alive it
 * plays its idle animation and checks the player's rectangle against a small box around Position.
 * On pickup it plays a sound, adds health and sets Alive to false. Only a fresh Reset brings it
 * back.
 */
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    /// <summary>
    /// Health pickup that restores 3 health.
    /// </summary>
    public class Wrench : Creature
    {
        DRRectangle CollisionRect;
        OdinAnimationSet WrenchAnimation;

        public Wrench(SpriteSheet tex, Vector2 position) : base(tex, position, Vector2.Zero, 0)
        {
            WrenchAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Wrench", tex, null, null);
            Alive = true;
            WrenchAnimation.SetAnimation("Idle", true);

            // The box is 18 by 8 and centred on Position, since the offsets are half the size, so
            // it spans -9 to +9 across and -4 to +4 down.
            CollisionRect = new DRRectangle(-9, -4, 18, 8);
        }

        public override void Draw(Camera cam)
        {
            if (Alive == false)
            {
                return;
            }
            WrenchAnimation.Animate(cam, Position);
        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (Alive == false)
            {
                return false;
            }

            // The local box is moved by the integer part of Position before the test.
            bool Col = Collisions.BoundingBoxCheck(rect, new DRRectangle(((int)Position.X + CollisionRect.X),
                ((int)Position.Y + CollisionRect.Y), CollisionRect.Width, CollisionRect.Height));

            // Cannot be collected at full health, so it stays in the level for later.
            if (Col && DataRegistry.PlayerHealth < DataRegistry.MaxPlayerHealth)
            {
                AudioManager.PlayCue("hit1");
                DataRegistry.PlayerHealth += 3;
                // Health is capped at the maximum. At 9 out of 10 the pickup gives back just 1
                // point.
                if (DataRegistry.PlayerHealth > DataRegistry.MaxPlayerHealth)
                {
                    DataRegistry.PlayerHealth = DataRegistry.MaxPlayerHealth;
                }
                Alive = false;
            }
            // Returns false even on pickup, so touching the wrench never counts as damage.
            return false;
        }

        public override void Reset(bool fresh)
        {
            // A non-fresh reset keeps a collected wrench gone.
            if (fresh)
            {
                Alive = true;
            }
        }

        public override void UpdateCreature(Sprite player)
        {
            // The animation advances only while the wrench is alive.
            if (Alive == false)
            {
                return;
            }

            WrenchAnimation.Update();
        }
    }
}
