using NorriNex;

using Microsoft.Xna.Framework;


namespace RobotRiot
{
    /// <summary>
    /// Base for in-world objects. Every hook does nothing or returns a neutral value, so subclasses
    /// override only what they need.
    /// </summary>
    public class Creature : NorriNex.Sprite
    {
        public NorriNex.SpriteSheet ThemeAtlas;

        /// <summary>
        /// Only Catches projectiles if needed.
        /// </summary>
        public virtual bool HandlePlayerCollision(DRRectangle rect)
        {
            return false;
        }

        /// <summary>
        /// Handles Bullet collsisions
        /// 0= Hit no Kill
        /// 1= Hit Kill
        /// 2= No Hit
        /// </summary>
        public virtual int HandleBulletPlayerCollision(DRRectangle rect)
        {
            return 0;
        }

        public virtual bool HandlePlayerAttackCollision(DRRectangle rect,bool fresh,float velocity,int dmg)
        {
            return false;
        }
        
        public virtual void Draw(Camera cam)
        {

        }

        /// <summary>
        /// Returns true if not off screen, for events which involve screen transistions in motion
        /// </summary>
        public virtual bool UpdateDuringEventScroll()
        {
            return false;
        }

        /// <summary>
        /// Only Applies to Boss and Travel Event
        /// </summary>
        public virtual bool BlocksPlayerMovement()
        {
            return false;
        }

        /// <summary>
        /// Only Applies to Boss and Travel Event
        /// </summary>
        public virtual void DrawForeGround(Camera cam)
        {
            
        }

        /// <summary>
        /// Empty by default, so a creature only hurts the player on contact if it supplies a
        /// rectangle.
        /// </summary>
        public virtual DRRectangle GetEnemyCollisionRect()
        {
            return DRRectangle.Empty;
        }

        public virtual int GetPlayerHitOffsetX(bool leftside)
        {
            return 0;
        }

        public virtual int GetPlayerHitOffsetY(bool leftside)
        {
            return 0;
        }
        /// <summary>
        /// Reset Creature When screen insta Transitions
        /// </summary>
        public virtual void Reset(bool fresh)
        {
            
        }
        /// <summary>
        /// Only Applies to Boss and Travel Event
        /// </summary>
        public virtual bool IgnoreInvunerability()
        {
            return false;
        }

        public virtual float GetBounceX()
        {
            // Bounce is measured from the creature's own X unless a subclass moves that point.
            return this.Position.X;
        }

        public virtual bool BackgroundRender()
        {
            return false;
        }

        public virtual int GetCollisionDamage()
        {
            // Contact damage is 1 unless overridden.
            return 1;
        }


        public virtual void UpdateCreature(NorriNex.Sprite player)
        {
            // Runs only the base Sprite update; subclasses that override this must call it
            // themselves if they still want it.
            base.Update();
        }

        /// <summary>
        /// type is accepted but not passed on; the base always gets 0.
        /// </summary>
        public Creature(NorriNex.SpriteSheet tex, Vector2 position, Vector2 offset, int type)
            : base(tex,position,offset,0)
        {
            ThemeAtlas = tex;
        }
    }
}
