/*
 * A stationary, destructible generator that is drawn in the background layer. Player attacks that
 * overlap a tall box centred on its position wear down a hit counter. When the counter reaches
 * zero, the core plays its destroyed animation and sets global flags that start a fade, a quake
 * and the destroyed state. Only a fresh reset restores it.
 */
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;

namespace RobotRiot
{
    public class PowerCore : Creature
    {
        DRRectangle CollisionRect;
        OdinAnimationSet CoreAnimation;
        int Hits;
        bool Destroyed;

        public override bool BackgroundRender()
        {
            return true;
        }
        public PowerCore(SpriteSheet tex, Vector2 position) : base(tex, position, Vector2.Zero, 0)
        {
            // Offsets are relative to Position, giving a 64 by 192 box with X from -32 to 32 and Y
            // from -96 to 96.
            CollisionRect = new DRRectangle(-32, -96, 64, 192);
            Hits = 5;
            CoreAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\PowerGenerator", tex, null, null);
            this.ThemeAtlas = tex;
            base.Alive = true;
            Destroyed = false;
            CoreAnimation.SetAnimation("idle", true);
        }

        public override void Draw(Camera cam)
        {
            if (Alive == false) return;
            CoreAnimation.Animate(cam, Position);
        }

        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            // A destroyed core stops absorbing attacks and returns false, so hits pass through it.
            if (Destroyed == true) return false;
            bool val = Collisions.BoundingBoxCheck(rect
                                                   , new DRRectangle((int)Position.X + CollisionRect.X
                                                                     , (int)Position.Y + CollisionRect.Y
                                                                     , (int)CollisionRect.Width
                                                                     , (int)CollisionRect.Height));
            if (val == true)
            {
                // Damage accumulates, so from 5 hits a dmg of 2 needs three strikes: 3, then 1,
                // then -1 triggers destruction.
                Hits -= dmg;
                if (Hits <= 0)
                {
                    AudioManager.PlayCue("bigexplosion");
                    Destroyed = true;
                    CoreAnimation.SetAnimation("destroyed", true);
                    DataRegistry.PowerCoreDestroyed = true;
                    DataRegistry.AlphaFade = 1f;
                    DataRegistry.QuakeMang.SetQuake(1f);
                }
                else
                {
                    CoreAnimation.SetTakeHit();
                }
            }
            return val;
        }

        /// <summary>
        /// A non-fresh reset leaves a destroyed core destroyed.
        /// </summary>
        public override void Reset(bool fresh)
        {
            if (fresh == true)
            {
                Alive = true;
                Hits = 5;
                CoreAnimation.SetAnimation("idle", true);
                Destroyed = false;
            }
        }

        public override void UpdateCreature(Sprite player)
        {
            if (Alive == false) return;
            CoreAnimation.Update();
        }
    }
}
