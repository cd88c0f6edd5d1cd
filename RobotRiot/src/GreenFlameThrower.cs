/*
 * A stationary flame-throwing hazard that loops an idle animation and regularly plays a one-shot
 * attack animation. It can hurt the player only while a flame is live. UpdateCreature counts idle
 * frames and starts an attack on every 40th one. The animation's "doshot" event marks the flame as
 * dangerous, and the finish callback returns the thrower to idle. A positive constructor value
 * ties the thrower to a tile-map event; once that event is set, the thrower stays dormant until a
 * fresh Reset.
 */
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;

namespace RobotRiot
{
    #region Flame Thrower Robot
    public class GreenFlameThrower : Creature
    {
        #region Local Variables


        OdinAnimationSet FlamerAnimation;
        /// <summary>
        /// World-space hit box, set once in the constructor. It is 32 wide and 96 tall, centred on
        /// Position.X, and spans from 80 px above Position.Y to 16 px below it. It does not follow
        /// later changes to Position.
        /// </summary>
        DRRectangle CollisionRect;
        Vector2 InitialLocation;
        bool IsAttacking;
        int IdleCount;
        private bool Active;
        /// <summary>
        /// EventActivated marks an event-bound thrower; EventHasTriggerd makes the shutdown run
        /// only once per fresh Reset.
        /// </summary>
        private bool EventActivated, EventHasTriggerd;
        private int EventID;

        public override int GetCollisionDamage()
        {
            return 2;
        }

        #endregion


        public GreenFlameThrower(SpriteSheet tex, Vector2 position, int distance)
            : base(tex, position, new Vector2(0, 0), 0)
        {
            IsAttacking = false;
            IdleCount = 0;
            EventHasTriggerd = false;

            ThemeAtlas = tex;


            Alive = true;

            InitialLocation.X = position.X;
            InitialLocation.Y = position.Y;


            // The third constructor value is an event id: 0 becomes -1, a positive value arms the
            // event shutdown, and a negative value leaves the thrower unbound.
            EventID = distance;


            if (EventID == 0)
            {
                EventID = -1;
            }

            if (EventID > 0)
            {
                EventActivated = true;
            }

            FlamerAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\GreenFlameThrower", tex,
                new OdinAnimationSet.AnimationFinishedCallBack(this.AnimationFinished),
                new OdinAnimationSet.AnimationEventCallBack(this.AnimationEvent));


            Active = true;
            CollisionRect = new DRRectangle(-16, -48, 32, 96);

            FlamerAnimation.SetAnimation("idle", true);

            CollisionRect.X = ((int)position.X) - 16;
            CollisionRect.Y = ((int)position.Y) - 80;

        }



        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {

            // Damage begins at the flagged frame of the attack animation, not when the attack
            // animation is first set.
            if (e.name == "doshot")
            {
                IsAttacking = true;
            }

        }


        private void AnimationFinished()
        {
            // Only the end of an attack switches back to idle; other finishes change nothing.
            if (IsAttacking)
            {
                IsAttacking = false;
                FlamerAnimation.SetAnimation("idle", true);
            }
        }





        public override bool UpdateDuringEventScroll()
        {
            if (EventActivated)
                return true;

            return false;

        }

        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                EventHasTriggerd = false;
                Active = true;
                IsAttacking = false;

                FlamerAnimation.SetAnimation("idle", true);
                IdleCount = 0;
            }

        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            // Contact hurts only between the "doshot" event and the end of the attack animation.
            if (!Alive || !Active || !IsAttacking) return false;


            return Misc.Collisions.BoundingBoxCheck(rect, CollisionRect);
        }



        public override void UpdateCreature(Sprite player)
        {


            if (!IsAttacking)
            {
                // IdleCount stops while a flame is live, so the 40-frame spacing counts only
                // non-attacking frames.
                IdleCount++;
            }

            FlamerAnimation.Update();

            // Once the tile map sets this event, the thrower goes dormant; only Reset(true) turns
            // it back on.
            if (!EventHasTriggerd && EventActivated && DataRegistry.CurrentTileMap.EventIsSet(EventID))
            {
                EventHasTriggerd = true;
                Active = false;
                FlamerAnimation.SetAnimation("idle", true);
            }

            if (Active && IdleCount % 40 == 0)
            {
                FlamerAnimation.SetAnimation("attack", false);
            }
        }


        public override void Draw(Camera cam)
        {
            FlamerAnimation.Animate(cam, Position);

        }


    }
    #endregion
}
