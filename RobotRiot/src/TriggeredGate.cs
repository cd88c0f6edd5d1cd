/*
 * A gate with powered and unpowered states that animates through power-on and power-off sequences.
 * A glow sprite slides up and down inside it while it is powered. The constructor value picks the
 * mode: 0 or 1 switch the gate by the player's horizontal position, and larger values tie it to a
 * tile-map event id. UpdateCreature only raises the switching flags. Draw plays the matching
 * sequence and commits the new state when Animate returns 0, so transitions depend on Draw being
 * called. Attacks register against a 30x128 box only while the gate is powered.
 */
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;

namespace RobotRiot
{
    public class TriggeredGate : Creature
    {

        #region Local Variables
        /// <summary>
        /// True while unpowered; every Draw branch and the attack check depend on it.
        /// </summary>
        public bool IsOff;
        bool IsIdle;
        bool IsSwitchingOff;
        bool IsSwitchingOn;

        /// <summary>
        /// Frame index arrays for the four animations: 0 idle, 1 off, 2 power off (full, mid, low)
        /// and 3 power on (low, mid, full).
        /// </summary>
        int[] Idle = new int[1];
        int[] PowerOff = new int[3];
        int[] PowerOn = new int[3];
        int[] Off = new int[1];
        int[] PowerOffDelays = new int[3];
        int[] IdleDelays = new int[1];

        Sprite Glow;
        int[] GlowFrames = new int[4];
        int[] GlowDelays = new int[4];
        bool GlowGoingDown;

        public DRRectangle myRect;
        public DRRectangle myBulletRect;

        /// <summary>
        /// Mode value from the constructor: 0 and 1 select proximity switching, and larger values
        /// are the event id.
        /// </summary>
        int TrigDistance;

        bool EventTriggered;
        int EventID;
        bool EventHasTriggerd;
        
        #endregion

        public TriggeredGate(SpriteSheet tex, Vector2 position, int dis)
            : base(tex, position, new Vector2(0, 0), 0)
        {
            IsOff = false;
            IsSwitchingOff = false;
            IsSwitchingOn = false;
            EventHasTriggerd = false;
            EventTriggered = false;
            TrigDistance = 0;
            GlowGoingDown = false;
            IsIdle = false;

            EventID = -1;

            Off[0] = tex.GetIndex("gate_off");

            TrigDistance = dis;

            // Values above 1 make an event gate that starts powering on immediately; other values
            // start off and wait for the player.
            if (TrigDistance > 1)
            {

                EventTriggered = true;
                EventID = TrigDistance;

            }

            if (EventTriggered)
            {
                IsSwitchingOn = true;
                IsOff = true;
            }
            else
            {
                IsOff = true;
            }

            Idle[0] = tex.GetIndex("gate_trigger_full");



            PowerOn[0] = tex.GetIndex("gate_trigger_low");
            PowerOn[1] = tex.GetIndex("gate_trigger_mid");
            PowerOn[2] = tex.GetIndex("gate_trigger_full");



            PowerOff[2] = tex.GetIndex("gate_trigger_low");
            PowerOff[1] = tex.GetIndex("gate_trigger_mid");
            PowerOff[0] = tex.GetIndex("gate_trigger_full");

            ThemeAtlas = tex;


            IdleDelays[0] = 50;
            PowerOffDelays[0] = 1;
            PowerOffDelays[1] = 1;
            PowerOffDelays[2] = 1;


            for (int x = 0; x < 4; x++)
            {
                GlowDelays[x] = 2;
            }


            AddAnimation(0, 1, Idle, IdleDelays, false);
            AddAnimation(1, 1, Off, IdleDelays, false);



            AddAnimation(2, 3, PowerOff, PowerOffDelays, false, false);
            // Power-on reuses the one-frame power-off delays.
            AddAnimation(3, 3, PowerOn, PowerOffDelays, false, false);



            // The glow starts 8 px below the gate's top and stays hidden until power-on completes.
            Glow = new Sprite(tex, new Vector2(Position.X, Position.Y + 8), new Vector2(0, 0), 0);
            GlowFrames[0] = tex.GetIndex("door_glow1");
            GlowFrames[1] = tex.GetIndex("door_glow2");
            GlowFrames[2] = tex.GetIndex("door_glow3");
            GlowFrames[3] = tex.GetIndex("door_glow4");


            Glow.AddAnimation(0, 4, GlowFrames, GlowDelays, true);
            Glow.Alive = false;

            GlowGoingDown = true;
            Alive = true;

            myRect.Width = 20;
            myRect.Height = 128;
            myRect.X = (int)Position.X;
            myRect.Y = (int)Position.Y;




            // The attack box is 30 px wide and 128 tall at the gate's constructed position, and it
            // is not moved afterwards.
            myBulletRect = new DRRectangle(0, 0, 30, 128);
            myBulletRect.X = (int)Position.X;
            myBulletRect.Y = (int)Position.Y;




        }



        public override void Reset(bool fresh)
        {
            // Every reset returns the gate to unpowered with the glow hidden. Event gates also
            // restart their power-on and re-arm the event.
            GlowGoingDown = true;
            Alive = true;
            Glow.Alive = false;

            IsOff = true;
            IsIdle = false;
            IsSwitchingOff = false;


            if (EventTriggered)
            {

                IsSwitchingOn = true;
                IsOff = true;
                EventHasTriggerd = false;
            }

        }

        public override void Draw(Camera cam)
        {


            if (IsIdle && !IsSwitchingOn && !IsSwitchingOff)
            {
                Animate(cam, 0);
            }

            // Power-on proceeds only from the off state. On a zero return from Animate, the gate
            // becomes idle and powered and the glow is shown.
            if (IsSwitchingOn && IsOff)
            {
                if (Animate(cam, 3) == 0)
                {
                    IsSwitchingOn = false;
                    Animate(cam, 0);
                    IsOff = false;
                    IsIdle = true;
                    Glow.Alive = true;
                }
            }

            // Power-off mirrors this, ending on the off frame with the glow hidden.
            if (IsSwitchingOff && !IsOff)
            {
                if (Animate(cam, 2) == 0)
                {
                    IsSwitchingOff = false;
                    Animate(cam, 1);
                    IsOff = true;
                    IsIdle = false;
                    Glow.Alive = false;
                }
            }




            if (IsOff && !IsSwitchingOff && !IsSwitchingOn)
            {
                Animate(cam, 1);
            }

            if (Glow.Alive)
            {
                Glow.Animate(cam, 0);
            }


        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            // Touching the gate never reports a collision here.
            return false;
        }

        public override int GetPlayerHitOffsetX(bool leftside)
        {
            if (leftside)
                return 7;

            return 17;
        }


        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            // Attacks register only while the gate is powered; the result reports overlap without
            // changing the gate's state.
            if (!Alive || IsOff) return false;

            bool result = Misc.Collisions.BoundingBoxCheck(rect, myBulletRect);


            return result;

        }

        public override void UpdateCreature(Sprite player)
        {
            if (!EventTriggered)
            {
                if (TrigDistance == 0)
                {
                    // Mode 0 powers up while the player is more than 10 px left of the gate, and
                    // powers down once they are right of that line. With the gate at X=400, a
                    // player at 385 turns it on and one at 395 turns it off; exactly 390 changes
                    // nothing.
                    if (player.Position.X < Position.X - 10 && IsOff)
                    {
                        IsSwitchingOn = true;
                    }
                    else if (player.Position.X > Position.X - 10 && !IsOff)
                    {
                        IsSwitchingOff = true;
                    }
                }

                if (TrigDistance == 1)
                {
                    if (player.Position.X > Position.X + 30 && IsOff)
                    {
                        IsSwitchingOn = true;
                    }
                    else if (player.Position.X < Position.X + 30 && !IsOff)
                    {
                        IsSwitchingOff = true;
                    }
                }

            }
            else
            {

                // Event gates switch off once when their event is set; EventHasTriggerd blocks
                // repeats until Reset.
                if (!EventHasTriggerd && EventTriggered && DataRegistry.CurrentTileMap.EventIsSet(EventID))
                {
                    EventHasTriggerd = true;
                    IsSwitchingOff = true;

                }
            }

            if (!IsOff)
            {

                // While powered, the glow moves 2 px per frame between 8 and 103 px below the
                // gate's top. That takes 48 frames in each direction, with clamping at each end.
                if (GlowGoingDown)
                {
                    Glow.Position.Y += 2;
                    if (Glow.Position.Y >= Position.Y + 103)
                    {

                        Glow.Position.Y = Position.Y + 103;
                        GlowGoingDown = false;
                    }

                }
                else
                {
                    Glow.Position.Y -= 2;
                    if (Glow.Position.Y <= Position.Y + 8)
                    {

                        Glow.Position.Y = Position.Y + 8;
                        GlowGoingDown = true;
                    }
                }

            }



            Glow.Update();

            base.Update();
        }


    }
}
