/*
 * Defines a pickup in four versions: shield, weapon, recoil and beam cannon. When the player
 * overlaps its 16-pixel box, it grants its effect through DataRegistry flags and counters and
 * shows floating text 16 px above it. Versions 0 to 2 drift upward and, after 200 updates, fade
 * until they vanish. The beam cannon neither moves nor fades.
 */
using System;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    public class PowerUp : Creature
    {
        DRRectangle CollisionRect;
        OdinAnimationSet PowerUpAnimation;
        int Version;
        int DCount;
        float Alpha;
        Vector2 SpawnPosition;

        public PowerUp(SpriteSheet tex, Vector2 position, int version) : base(tex, position, Vector2.Zero, 0)
        {
            DCount = 0;
            Alpha = 1.0f;
            // The stored spawn point is 6 px above the given position. It is this raised point
            // that Reset restores.
            Position.Y -= 6.0f;
            SpawnPosition = Position;

            // The box runs 8 px each side of Position and is rebuilt in world space at each check,
            // so it follows the drift.
            CollisionRect = new DRRectangle(-8, -8, 16, 16);
            PowerUpAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Powerups", tex, null, null);

            Alive = true;
            Version = version;
            if (version == 0)
            {
                PowerUpAnimation.SetAnimation("green", true);
            }
            else if (version == 1)
            {
                PowerUpAnimation.SetAnimation("red", true);
            }
            else if (version == 2)
            {
                PowerUpAnimation.SetAnimation("purple", true);
            }
            else if (version == 3)
            {
                PowerUpAnimation.SetAnimation("beamcannon", true);
            }
        }

        public override void Draw(Camera cam)
        {
            if (Alive == false)
            {
                return;
            }
            PowerUpAnimation.Animate(cam, Position);
        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (Alive == false)
            {
                return false;
            }

            bool Col = Collisions.BoundingBoxCheck(rect, new DRRectangle(((int)Position.X + CollisionRect.X),
                ((int)Position.Y + CollisionRect.Y), CollisionRect.Width, CollisionRect.Height));

            if (Col)
            {
                AudioManager.PlayCue("hit1");
                Vector2 Textboost = Vector2.Zero;
                Textboost.X = Position.X;
                Textboost.Y = Position.Y - 16;
                if (Version == 0)
                {
                    DataRegistry.HasShieldUp = true;
                    DataRegistry.ScoreDisplayEngine.AddFloatingText("Shield", Textboost);
                }
                else if (Version == 1)
                {
                    DataRegistry.WeaponUpgraded = true;
                    // Each upgrade sets a flag and a fixed count: 30 weapon shots, 20 recoil uses
                    // or 5 beam shots. Collecting the same kind again sets the count back to that
                    // value rather than adding to it.
                    DataRegistry.WeaponUpgradeShots = 30;
                    DataRegistry.ScoreDisplayEngine.AddFloatingText("Weapon", Textboost);
                }
                else if (Version == 2)
                {
                    DataRegistry.ScoreDisplayEngine.AddFloatingText("Recoil", Textboost);
                    DataRegistry.RecoilUpgrade = true;
                    DataRegistry.RecoilUses = 20;
                }
                else if (Version == 3) //BeamWeapon
                {
                    DataRegistry.ScoreDisplayEngine.AddFloatingText("Beam", Textboost);
                    DataRegistry.HasBeamCannon = true;
                    DataRegistry.BeamCannonShots = 5;
                }
                Alive = false;
            }
            // Returns false even when collected.
            return false;
        }

        public override void Reset(bool fresh)
        {
            // A non-fresh reset keeps a collected or faded pickup gone, and keeps its drifted
            // position; a fresh one puts it back, visible, where it spawned.
            if (fresh)
            {
                Alive = true;
                Alpha = 1.0f;
                PowerUpAnimation.SetAlpha(Alpha);
                Position = SpawnPosition;
                DCount = 0;
            }
        }

        public override void UpdateCreature(Sprite player)
        {
            if (Alive == false)
            {
                return;
            }

            if (Version != 3)
            {
                // DCount starts at 0, so the pickup rises on updates 0, 2, 4 and so on. That is
                // 101 px by DCount 200, and it keeps rising while it fades.
                if (DCount % 2 == 0)
                {
                    Position.Y -= 1.0f;
                }

                if (DCount > 200)
                {
                    // The fade starts at DCount 201. Alpha drops 0.05 per update from 1.0, so the
                    // pickup is removed after roughly 20 updates, once float rounding takes Alpha
                    // below zero.
                    Alpha -= 0.05f;
                    PowerUpAnimation.SetAlpha(Alpha);
                    if (Alpha < 0.0f)
                    {
                        Alive = false;
                        Alpha = 0.0f;
                    }
                }
            }
            

            PowerUpAnimation.Update();
            DCount++;
        }
    }
}
