/*
 * Implements an extra-life pickup. While alive it animates and draws at its position, and touching
 * its 18 x 8 box adds one to DataRegistry.Lifes and makes it dead. A dead pickup skips drawing,
 * updating and collision until a fresh Reset brings it back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    public class OneUp : Creature
    {
        private DRRectangle CollisionRect;

        private OdinAnimationSet OneUpAnimation;


        public override bool BackgroundRender()
        {
            
            return true;
        }

        public OneUp(SpriteSheet tex, Vector2 position): base(tex, position, Vector2.Zero, 0)
        {

            this.OneUpAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\OneUp", tex, null, null);
            this.Alive = true;
            this.OneUpAnimation.SetAnimation("Idle", true);

            // The offsets are relative to Position, so the box spans from 9 px left to 9 px right
            // and from 4 px above to 4 px below it.
            this.CollisionRect = new DRRectangle(-9, -4, 18, 8);
        }

        public override void Draw(Camera cam)
        {
            if (!this.Alive) return;
            
            this.OneUpAnimation.Animate(cam, this.Position);
            
        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (!this.Alive) return false;

            bool val = Collisions.BoundingBoxCheck(rect, new DRRectangle((int)this.Position.X + this.CollisionRect.X, (int)this.Position.Y + CollisionRect.Y, this.CollisionRect.Width, this.CollisionRect.Height));

            if (val == true)
            {
                DataRegistry.Lifes++;
                this.Alive = false;
            }

            // Returns false whether or not the pickup was collected.
            return false;
        }

        /// <summary>
        /// Only a fresh reset revives a collected pickup.
        /// </summary>
        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                this.Alive = true;
            }
        }

        //THis looks after the animaiton of the prize
        public override void UpdateCreature(Sprite player)
        {
            if (!this.Alive) return;

            this.OneUpAnimation.Update();
        }
    }
}
