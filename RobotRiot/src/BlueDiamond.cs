/*
 * A collectible diamond that plays its looping Idle animation until the player's box overlaps a
 * fixed 32-by-32 box around its spawn point. Pickup plays a sound, adds 150 points with a floating
 * score and hides the diamond. It also counts toward the level's diamond tally, unless the diamond
 * was dropped by a defeated creature. While not alive it neither draws, animates nor collides.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;
namespace RobotRiot
{
    public class BlueDiamond : Creature
    {

        /// <summary>
        /// Set once from the spawn position and does not follow Position; for example, spawn (100,
        /// 200) gives a box from (84, 184) to (116, 216).
        /// </summary>
        private DRRectangle CollisionRect;
        private bool IsCritterDropped;
        private OdinAnimationSet DiamondAnimation;
        public BlueDiamond(SpriteSheet tex, Vector2 position, bool critterdropped) :
            base(tex, position, Vector2.Zero, 0)
        {
            DiamondAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\BlueDiamond",
            tex, null, null);
            Alive = true;
            DiamondAnimation.SetAnimation("Idle", true);
            IsCritterDropped = critterdropped;
            CollisionRect.X = (int)(position.X - 16);
            CollisionRect.Y = (int)(position.Y - 16);
            CollisionRect.Width = 32;
            CollisionRect.Height = 32;
        }



        public override void Draw(Camera cam)
        {
            if (Alive == false)
            {
                return;
            }

            DiamondAnimation.Animate(cam, Position);
            
            
        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (Alive == false)
            {
                return false;
            }
            
            bool retval = Collisions.BoundingBoxCheck(rect, CollisionRect);
            if (retval)
            {
                AudioManager.PlayCue("hit1");
                if (!IsCritterDropped)
                {
                    DataRegistry.LevelDiamondsCollected++;
                }
                
                DataRegistry.Score.AddScore(150);
                DataRegistry.ScoreDisplayEngine.AddFloatingScore(150, new Vector2(Position.X, Position.Y - 16));
                Alive = false;
            }

            // Returns false even on pickup; every effect of the pickup happens inside this method.
            return false;

        }

        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                // A fresh reset restores a collected diamond; a non-fresh reset leaves it gone.
                Alive = true;
                
            }

        }
        public override void UpdateCreature(Sprite player)
        {
            if (Alive == false)
            {
                return;
            }
            DiamondAnimation.Update();
            

        }

    }

}
