/*
 * A coloured gate (0 red, 1 yellow, 2 blue) that opens when the player touches it while holding
 * the key of the same colour. It moves from idle to switching off to off: HandlePlayerCollision
 * starts the switch, and Draw plays the three-frame power-off animation, then marks the door off
 * when that animation reports completion. Until then, a glow sprite slides up and down the gate in
 * UpdateCreature, and the door answers attack overlap with its bullet box. Once off, it ignores
 * both player contact and attacks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    public class KeyDoor : Creature
    {
        public DRRectangle myRect;
        public DRRectangle myBulletRect;
        public bool IsOff;
        private bool IsIdle;
        private bool IsSwitchingOff;
        /// <summary>
        /// Frame index arrays for the animation slots registered below: slot 0 idle, slot 1 off,
        /// slot 2 power-off.
        /// </summary>
        private int[] Idle;
        private int[] PowerOff;
        private int[] Off;
        private int[] PowerOffDelays;
        private int[] IdleDelays;
        private int Color;
        private Sprite Glow;
        private int[] GlowFrames;
        private bool GlowGoingDown;
        private int[] GlowDelays;
        public KeyDoor(SpriteSheet tex, Vector2 position, int color) :
            base(tex, position, Vector2.Zero, 0)
        {
            IsOff = false;
            IsSwitchingOff = false;
            GlowGoingDown = false;
            IsIdle = true;
            Off = new int[1];
            Off[0] = tex.GetIndex("gate_off");
            Idle = new int[1];


            PowerOff = new int[3];

            IdleDelays = new int[1];
            PowerOffDelays = new int[3];
            GlowDelays = new int[4];
            GlowFrames = new int[4];
            Color = color;
            ThemeAtlas = tex;
            // Any colour other than 0, 1 or 2 leaves Idle and PowerOff holding the default index
            // 0. HandlePlayerCollision then never finds a matching key, so such a door never
            // opens.
            if (Color == 0)
            {
                Idle[0] = tex.GetIndex("gate_red_full");

                PowerOff[0] = tex.GetIndex("gate_red_full");
                PowerOff[1] = tex.GetIndex("gate_red_mid");
                PowerOff[2] = tex.GetIndex("gate_red_low");


            }
            else if (Color == 1)
            {

                Idle[0] = tex.GetIndex("gate_yellow_full");
                PowerOff[0] = tex.GetIndex("gate_yellow_full");
                PowerOff[1] = tex.GetIndex("gate_yellow_mid");
                PowerOff[2] = tex.GetIndex("gate_yellow_low");


            }
            else if (Color == 2)
            {
                Idle[0] = tex.GetIndex("gate_blue_full");
                PowerOff[0] = tex.GetIndex("gate_blue_full");
                PowerOff[1] = tex.GetIndex("gate_blue_mid");
                PowerOff[2] = tex.GetIndex("gate_blue_low");
            }

            IdleDelays[0] = 50;


            PowerOffDelays[0] = 1;
            PowerOffDelays[1] = 1;
            PowerOffDelays[2] = 1;

            for (int i = 0; i < 4; i++)
            {
                GlowDelays[i] = 2;
            }


            AddAnimation(0, 1, Idle, IdleDelays, false);
            // The off slot reuses IdleDelays, so its single frame also uses a delay of 50.
            AddAnimation(1, 1, Off, IdleDelays, false);
            AddAnimation(2, 3, PowerOff, PowerOffDelays, false, false);

            // The glow starts 8 pixels below the door's top and travels between Position.Y + 8 and
            // Position.Y + 103.
            Glow = new Sprite(tex, new Vector2(Position.X, Position.Y + 8), new Vector2(0, 0), 0);
            GlowFrames[0] = tex.GetIndex("door_glow1");
            GlowFrames[1] = tex.GetIndex("door_glow2");
            GlowFrames[2] = tex.GetIndex("door_glow3");
            GlowFrames[3] = tex.GetIndex("door_glow4");
            Glow.AddAnimation(0, 4, GlowFrames, GlowDelays, true);
            Glow.Alive = true;
            GlowGoingDown = true;
            Alive = true;
            // Two boxes are kept, both 128 high and anchored at Position: the 20-pixel-wide myRect
            // for player contact and the 30-pixel-wide myBulletRect for attacks.
            myRect = new DRRectangle();
            myRect.Width = 20;
            myRect.Height = 128;


            //aligns
            myRect.X = (int)Position.X;
            myRect.Y = (int)Position.Y;


            myBulletRect = new DRRectangle(0, 0, 30, 128);
            myBulletRect.X = (int)Position.X;
            myBulletRect.Y = (int)Position.Y;
        }


        public override void Reset(bool fresh)
        {
            // Only a fresh reset closes an opened door; a non-fresh reset leaves its state
            // unchanged.
            if (fresh)
            {
                GlowGoingDown = true;
                Alive = true;
                Glow.Alive = true;
                IsIdle = true;
                IsOff = false;
                IsSwitchingOff = false;
            }
        }
        public override void Draw(Camera cam)
        {

            if (IsIdle)
            {
                Animate(cam, 0, false);
            }
            else if (IsSwitchingOff)
            {
                // The state change is driven from Draw, so the door only finishes switching off
                // while it is being drawn. The code treats a return of 0 from animating slot 2 as
                // the end of the power-off sequence, and draws the off frame in the same call.
                if (Animate(cam, 2, false) == 0)
                {
                    IsSwitchingOff = false;
                    Animate(cam, 1, false);
                    IsOff = true;
                    Glow.Alive = false;
                }
            }
            else if (IsOff)
            {
                Animate(cam, 1, false);
            }

            if (Glow.Alive)
            {
                Glow.Animate(cam, 0, false);
            }

        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            // The return is false whether or not the player is touching; touching only matters for
            // opening the door.
            if (IsOff)
            {
                return false;
            }
          
            bool touching = Collisions.BoundingBoxCheck(rect, myRect);
            bool haskey = false;
            if (Color == 0)
            {
                
                if (DataRegistry.HasRedKey)
                {
                    haskey = true;
                }
            }
            else if (Color == 1)
            {
                if (DataRegistry.HasYellowKey)
                {
                    haskey = true;
                }
            }
            else if (Color == 2)
            {
                if (DataRegistry.HasBlueKey)
                {
                    haskey = true;
                }
            }

            if (touching)
            {
                // Touching without the key leaves the door idle, and the key flags are only read
                // here, never cleared.
                if (haskey)
                {
                    IsSwitchingOff = true;
                    IsIdle = false;

                }
            }

            return false;
        }

        
        public override int GetPlayerHitOffsetX(bool leftside)
        {
            if (leftside)
            {
                return 7;
            }
            return 17;
        }
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            if (Alive == false || IsOff)
            {
                return false;
            }
            bool retval = Collisions.BoundingBoxCheck(rect, myBulletRect);

            return retval;
        }



        


        public override void UpdateCreature(Sprite player)
        {

            if (IsOff == false)
            {

                // The glow moves 2 pixels per update, so starting from Position.Y + 8 it reaches
                // the bottom after 48 updates (8 + 96 = 104, clamped to 103), then climbs back.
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
            
            this.Update();
        }
    }
}
