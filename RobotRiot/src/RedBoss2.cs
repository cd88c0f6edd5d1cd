/*
 * Runs a four-phase boss fight, keyed by MyState: 0 waits for the camera lock, 1 descends and
 * spreads four orbiting discs, 2 runs attack patterns, and 3 blows up the discs and flies the boss
 * away. Each frame, UpdateCreature advances the animations and bullets, then dispatches on
 * MyState. In combat, DoCombat runs whichever attack flag is set, and each attack routine calls
 * SelectAttackPattern when it ends, which sets the next flag from the fixed PatternAI table.
 * Animation callbacks feed back in: AnimationEvent fires the laser shots, and AnimationFinished
 * ends a laser attack or moves a finished death into the exit phase. The disc positions are
 * recomputed from Position, Distance and CurrentAngle and are shared by drawing, collision and the
 * exit explosions.
 */
using System;
using System.Collections.Generic;
using NorriNex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RobotRiot.Misc;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace RobotRiot
{
    public class RedBoss2 : Creature 
    {
        /// <summary>
        /// Main body animations; their finish and event callbacks drive the laser and death
        /// transitions.
        /// </summary>
        OdinAnimationSet BossAnimation;
        /// <summary>
        /// One animation drawn once at each live disc's position.
        /// </summary>
        OdinAnimationSet DiscAnimation;
        /// <summary>
        /// Single large explosion shown where a laser shot last struck the player.
        /// </summary>
        OdinAnimationSet ExplosionAnimation;
        Point ExplosionLocation;
        DRRectangle CollisionRect;
        Vector2 InitialLocation;
        bool GoingRight;
        bool IsAttacking;
        int AttackCoolDown;
        float movement;
        float oldmovement;
        /// <summary>
        /// Distance of each disc from the boss centre along its axis. It grows from 0 to 80 in the
        /// intro, and a special attack swells it to 321 and shrinks it back.
        /// </summary>
        int Distance;
        bool IsIdle;
        int ChangeDirectionDelay;
        bool Turning;
        int Hits;
        bool IsDieing;
        /// <summary>
        /// Phase selector for UpdateCreature: 0 waiting, 1 intro descent, 2 combat, 3 exit.
        /// </summary>
        int MyState;
        bool IsAttackRight;
        bool TurnAround;
        bool WasAttacking;
        int AttackDelay;
        bool IsDoingTakeHit;
        /// <summary>
        /// Disc orbit angle, advanced each frame by the spin rate and reset to 0 once it reaches
        /// 360.
        /// </summary>
        int CurrentAngle;
        Point OpenRingPoint;
        Point NewPoint;
        Point BladesPoint;
        Point CollisionSphere;
        int CollisionSphereRadius;
        int NumberOfRings;
        bool MineGoingRight;
        bool HasFlipped;
        float Velocity;
        float Acceleration;
        int Speed;
        bool IsSwing;
        /// <summary>
        /// Degrees the disc orbit turns per combat frame: 10 normally, 4 during a special attack.
        /// </summary>
        int MaxSpeed;
        bool Delay;
        int DelayCount;
        bool Reverse;
        /// <summary>
        /// Combat frames since a disc last touched the player; damage is reported only once it
        /// reaches 30.
        /// </summary>
        int LastDamagedPlayerCount;
        /// <summary>
        /// Frame counter fed to the sine bob, so every hovering routine shares one phase.
        /// </summary>
        int waveCount;
        Vector2 TailPosition;
        bool TailAlive;
        int IntroDistanceTraveled;
        int DieCounter;
        /// <summary>
        /// Index of the next disc to explode during the exit, counting down from 3 to 0.
        /// </summary>
        int ExplosionIndex;
        int ExplosionDelay;
        /// <summary>
        /// Upward escape speed, incremented before use so the climb accelerates by one pixel per
        /// frame each frame.
        /// </summary>
        int EscapeAcceleration;
        int Links;
        bool WasBlocked;
        bool DoneGainingElevation;
        /// <summary>
        /// The four orbiting discs in a fixed order: below, above, left and right of the boss
        /// before rotation.
        /// </summary>
        List<RotatingPlatformInfo> Platforms;
        int SpecialAttackCount;
        /// <summary>
        /// Hover point 360 pixels below the spawn; flight passes, rams, lasers and special attacks
        /// are all measured from it.
        /// </summary>
        Vector2 SpecialAttackCenter;
        Vector2 FlightPath;
        bool FlyingToCenter;
        Vector2 targetVelocity;
        int SpecialAttackCoolDown;
        bool DoingSpecialAttack;
        bool DoLaserAttack;
        bool DoRamAttack;
        bool DoFly;
        float RamSpeed;


        

        /// <summary>
        /// Current position in PatternAI; it wraps after entry 21.
        /// </summary>
        int PatternIndex;
        /// <summary>
        /// Attack sequence: 0 flight pass, 1 laser, 2 special disc spread, 3 ram.
        /// </summary>
        int[] PatternAI;
       

        /// <summary>
        /// Pool of explosions; only the first four are placed and triggered, one per disc, during
        /// the exit.
        /// </summary>
        List<GenericExplosion> MyExplosions = new List<GenericExplosion>();
        /// <summary>
        /// Pool of five laser shots, reused by FireBullet.
        /// </summary>
        List<GenericBullet> MyBotShots = new List<GenericBullet>();


        /// <summary>
        /// Fixed contact damage of 2 for this boss.
        /// </summary>
        public override int GetCollisionDamage()
        {
            return 2;
        }

        /// <summary>
        /// Sets up the boss at its spawn point with 20 hit points. Distance is forced to 0 before
        /// the discs are created, so all four start on the boss centre and open out only during the
        /// intro.
        /// </summary>
        public RedBoss2(SpriteSheet tex, Vector2 position) : base(tex, position, Vector2.Zero,0)
        {
            // Twenty-two entries, indices 0 to 21, matching the wrap check in SelectAttackPattern.
            int[] patternAI = {0, 0, 1, 1, 3, 0, 
                1, 2, 3, 3, 1, 
                2, 0, 0, 1, 3, 
                1, 3, 2, 1, 0, 1};
            PatternAI = patternAI;
            PatternIndex = 0;
            Speed = 0;
            Links = 0;
            WasBlocked = false;
            DoneGainingElevation = false;
            SpecialAttackCount = 0;
            FlyingToCenter = false;
            SpecialAttackCoolDown = 0;
            DoingSpecialAttack = false;
            DoLaserAttack = false;
            DoRamAttack = false;
            DoFly = false;
            RamSpeed = 0;


        IsAttacking = false;
        IsSwing = true;
        AttackCoolDown = 0;
            movement = 0f;
            oldmovement = 0f;
            IsIdle = false;
            IsAttackRight = false;
            TurnAround = false;
            WasAttacking = false;
            AttackDelay = 70;
            IsDoingTakeHit = false;
            Delay = false;
            DelayCount = 0;
            Reverse = false;
            LastDamagedPlayerCount = 0;
            waveCount = 0;
            TailAlive = true;
        IntroDistanceTraveled = 0;
        DieCounter = 0;
        Distance = 210;
        Hits = 20;
        IsDieing = false;
            Turning = false;
            ChangeDirectionDelay = 0;
            CurrentAngle = 0;
            CollisionSphereRadius = 30;
            NumberOfRings = 10;
            MineGoingRight = false;
            HasFlipped = false;
            Velocity = 0.0f;
            Acceleration = 0.0f;
            MaxSpeed = 0;
            ExplosionIndex = 3;
            ExplosionDelay = 0;
            EscapeAcceleration = -1;

            // The two callbacks tie animation data to gameplay: named events fire shots, and
            // finishing a non-looping clip ends an attack or a death.
            BossAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\RedBoss", tex, new OdinAnimationSet.AnimationFinishedCallBack(AnimationFinished), new OdinAnimationSet.AnimationEventCallBack(AnimationEvent));
            ThemeAtlas = tex;
                Alive = true;
                IsIdle = false;
                GoingRight = false;

                InitialLocation = new Vector2(0, 0);
                InitialLocation.X = position.X;
                InitialLocation.Y = position.Y;
                BossAnimation.SetAnimation("stage2_left", true);

                // X stays at the spawn column and Y is 360 lower, so the intro, which stops at
                // about 400 below the spawn, leaves the boss slightly under this point.
                SpecialAttackCenter.X = position.X;
                SpecialAttackCenter.Y = position.Y + 360;
            
            MyState = 0;
            CurrentAngle = 0;
            Velocity = 0;
            Acceleration = 1f;
            Delay = false;
            HasFlipped = true;
            DelayCount = 0;
            // Overrides the 210 assigned earlier; the discs must start collapsed for the intro's
            // growth to stop at exactly 80.
            Distance = 0;


            // Each flak explosion loads its own animation set so several can play at different
            // frames.
            MaxSpeed = 10;
            //Fill the array with flak explosions
            for (int i = 0; i < NumberOfRings; i++)
            {
                GenericExplosion flak = new GenericExplosion();
                flak.ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\RedBossExplosion", tex, null, null);
                MyExplosions.Add(flak);
            }
            // Body hitbox is 50 by 50, centred on Position.
            CollisionRect = new DRRectangle(-25, -25, 50, 50);

            // Five shots, each with its own animation, so several beams can be in flight at once.
            for (int i = 0; i < 5; i++)
            {
                GenericBullet MyShot = new GenericBullet();
                MyShot.ShotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\botshot", ThemeAtlas,
                    null, null);
                MyBotShots.Add(MyShot);

            }
            Platforms = new List<RotatingPlatformInfo>();

            ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CircleExplosionBig", tex, null, null);
            DiscAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\RedBossEnergyShit", tex, null, null);
            DiscAnimation.SetAnimation("off", true);

            // Order matters: index 0 is below, 1 above, 2 left, 3 right. Reset, DoIntro and
            // DoCombat all rewrite positions by these indices.
            Platforms.Add(new RotatingPlatformInfo(new Point((int)Position.X, (int)Position.Y + Distance), Position));
            Platforms.Add(new RotatingPlatformInfo(new Point((int)Position.X, (int)Position.Y - Distance), Position));
            Platforms.Add(new RotatingPlatformInfo(new Point((int)Position.X - Distance, (int)Position.Y), Position));
            Platforms.Add(new RotatingPlatformInfo(new Point((int)Position.X + Distance, (int)Position.Y), Position));
        }

        /// <summary>
        /// Draws nothing once Alive is false. Otherwise it draws live discs first, then the body,
        /// then the flak, the shots and the hit explosion, so later items appear on top.
        /// </summary>
        public override void Draw(Camera cam)
        {
            if (Alive == false)
                return;
            for (int i = 0; i < Platforms.Count; i++)
            {
                // Discs are drawn at their rotated NextPoint, not at the axis position, because
                // that is where collision tests them too.
                if (Platforms[i].Alive)
                    DiscAnimation.Animate(cam, new Vector2(Platforms[i].NextPoint.X,
                        Platforms[i].NextPoint.Y));
            }

            BossAnimation.Animate(cam, Position);
            
            
            Vector2 location = Vector2.Zero;
            for(int i=0;i<MyExplosions.Count; i++)
            {
                if (MyExplosions[i].Alive == true)
                {
                    location.X = MyExplosions[i].Location.X;
                    location.Y = MyExplosions[i].Location.Y;
                    MyExplosions[i].ExplosionAnimation.Animate(cam, location);
                } 
            }      
            
            for (int i = 0; i < MyBotShots.Count; i++)
            {
                if (MyBotShots[i].Alive == true)
                   MyBotShots[i].ShotAnimation.Animate(cam, new Vector2(MyBotShots[i].Location.X, 
                       MyBotShots[i].Location.Y));
            }

               

            // The hit explosion is drawn every frame at the last impact point; its animation state
            // alone decides what appears.
            location.X = ExplosionLocation.X;
            location.Y = ExplosionLocation.Y;
            ExplosionAnimation.Animate(cam, location);
           
           


        }


        /// <summary>
        /// Reacts to events embedded in the animation data: "dohit" plays the take-hit effect,
        /// "doshot" launches a beam, and "sound" plays the laser cue.
        /// </summary>
        void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            if (e.name == "dohit")
            {
                BossAnimation.SetTakeHit();
            }
            else if (e.name == "doshot")
            {
                FireBullet();
            }
            else if (e.name == "sound")
            {
                AudioManager.PlayCue("laser");
            }
        }

        /// <summary>
        /// Called when a non-looping body animation ends. After a laser it starts the hover that
        /// leads to the next pattern. After the death clip it switches to the escape phase.
        /// </summary>
        void AnimationFinished()
        {
            if (IsAttacking == true)
            {
                
                DiscAnimation.SetAnimation("idle", true);
                // Turning makes DoLaserAttackLogic hover for about 41 frames before choosing the
                // next pattern.
                Turning = true;
                if (GoingRight == true)
                {
                    BossAnimation.SetAnimation("stage2_right", true);
                }
                else
                {
                    BossAnimation.SetAnimation("stage2_left", true);
                }
            }
            // Only reached while UpdateCreature is paused by IsDieing, so this is the sole way
            // into state 3.
            if (IsDieing == true)
            {

                if(GoingRight == true)
                {
                    BossAnimation.SetAnimation("stage1_right", true);
                }
                else
                {
                    BossAnimation.SetAnimation("stage1_left", true);
                }
              
                   
                // Places the flak at the discs' current rotated positions before DoExit starts
                // detonating them.
                SetupExplosions();

                MyState = 3;
                IsDieing = false;
                // Runs the first exit step at once, so disc 3 explodes on the same frame the death
                // clip ends.
                DoExit(null);
            }



        }


        /// <summary>
        /// Uses the first idle shot in the pool. If all five are in flight, shot 0 is restarted
        /// from the boss.
        /// </summary>
        void FireBullet()
        {
            GenericBullet b = null;
            for (int i = 0; i < MyBotShots.Count; i++)
            {
                if (MyBotShots[i].Alive == false)
                {
                    b = MyBotShots[i];
                    break;
                }
            }
            if (b == null)
            {
                b = MyBotShots[0];
            }


            // Beam starts 4 pixels below and 40 pixels ahead of the centre, on the side the boss
            // faces.
            b.Location.Y = (int)Position.Y + 4;
            int offset = 0;
            if (GoingRight == true)
            {
                // 32 pixels per frame; with the 780 limit in UpdateBullets, a beam lives 25 frames
                // (24 times 32 is 768, 25 times 32 is 800).
                b.Velocity.X = 32;
                offset = 40;
                b.ShotAnimation.SetAnimation("beam", true);
            }
            else
            {
                b.Velocity.X = -32;
                offset = -40;

                b.ShotAnimation.SetAnimation("beam", true);
            }

            b.Location.X = (int)Position.X + offset;
            b.Alive = true;

            // Small 7 by 3 hitbox anchored at the shot's top-left location.
            b.CollisionRect.Width = 7;
            b.CollisionRect.Height = 3;
            b.CollisionRect.X = b.Location.X;
            b.CollisionRect.Y = b.Location.Y;
            b.Traveled = 0; //used for falloff
        }


        /// <summary>
        /// Moves each live shot by its horizontal velocity and keeps its hitbox on it. Traveled is
        /// signed, so both directions expire past 780 pixels.
        /// </summary>
        void UpdateBullets()
        {
            for (int i = 0; i < MyBotShots.Count; i++)
            {
                if (MyBotShots[i].Alive == true)
                {
                    MyBotShots[i].ShotAnimation.Update();
                    MyBotShots[i].Location.X += (int)MyBotShots[i].Velocity.X;
                    MyBotShots[i].Traveled += (int)MyBotShots[i].Velocity.X;
                    MyBotShots[i].CollisionRect.X = MyBotShots[i].Location.X;
                    MyBotShots[i].CollisionRect.Y = MyBotShots[i].Location.Y;
                    if (MyBotShots[i].Traveled > 780 || MyBotShots[i].Traveled < -780)
                    {
                        MyBotShots[i].Alive = false;
                    }
                }
            }
        }


        /// <summary>
        /// Pairs explosion i with disc i, so DoExit can blow up disc and flak by the same index.
        /// </summary>
        void SetupExplosions()
        {
            for (int i = 0; i < Platforms.Count; i++)
            {
                MyExplosions[i].Location.X = Platforms[i].NextPoint.X;
                MyExplosions[i].Location.Y = Platforms[i].NextPoint.Y;

            }

        }

        /// <summary>
        /// Tests a player attack against the 50 by 50 body box. Returns true on contact even when
        /// that blow starts the death.
        /// </summary>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            // Hits start at 20 and each player attack takes off its damage. Reaching zero or below
            // starts the die animation, and further attacks are then ignored, through the flight
            // in state 3 too.
            if (Alive == false || IsDieing == true || MyState == 3)
                return false;

            DRRectangle bossrect = new DRRectangle(Position.X + CollisionRect.X, Position.Y
                + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height);
            bool IsAttackHit = Collisions.BoundingBoxCheck(rect, bossrect);
            if (IsAttackHit == true)
            {

                AudioManager.PlayCue("hit1");
                Hits -= dmg;
                if (Hits <= 0)
                {
                    IsDieing = true;
                    if (GoingRight == true)
                    {
                        BossAnimation.SetAnimation("stage1_die_right", false);
                    }
                    else
                    {
                        BossAnimation.SetAnimation("stage1_die_left", false);
                    }
                }
                else
                {
                    
                    // A non-lethal hit only plays the take-hit effect; the attack pattern carries
                    // on.
                    BossAnimation.SetTakeHit();
                }
            }

            return IsAttackHit;
        }

        /// <summary>
        /// Returns the damage the boss deals to the player's box this frame: 3 for each beam that
        /// hits, or 1 for touching a disc.
        /// </summary>
        public override int HandleBulletPlayerCollision(DRRectangle rect)
        {
            if (Alive == false)
                return 0;
            int HitCount = 0;

            // Shared grace period: beams and discs deal no damage until 30 combat frames have
            // passed since the last disc touch.
            if (LastDamagedPlayerCount < 30)
                return 0;

            for (int i = 0; i < MyBotShots.Count; i++)
            {
                if (MyBotShots[i].Alive == true)
                {
                    bool IsShotHit = Collisions.BoundingBoxCheck(rect, MyBotShots[i].CollisionRect);
                    if (IsShotHit == true)
                    {
                        MyBotShots[i].Alive = false;
                        // Integer division on the rectangle sizes centres the explosion on the
                        // player's box.
                        ExplosionLocation.X = (int)(rect.X + rect.Width / 2);
                        ExplosionLocation.Y = (int)(rect.Y + rect.Height / 2);
                        ExplosionAnimation.SetAnimation("Explode", false);
                        // Each beam that hits adds 3, so two beams on one frame report 6, unless a
                        // disc touch below replaces the total.
                        HitCount += 3;
                    }
                }
            }

            for (int i = 0; i < Platforms.Count; i++)
            {
                // Disc check uses a radius of 20 around the rotated position; the first touch sets
                // the result to 1 and restarts the grace count.
                Point point = new Point(Platforms[i].NextPoint.X, Platforms[i].NextPoint.Y);
                //for mine
              if (  Platforms[i].Alive && Collisions.CircleRectangleCollide(point, 20, rect) == true)
              {
                  LastDamagedPlayerCount = 0;
                  HitCount = 1;
                  break;
              }
            }
           


            return HitCount;
        }
        /// <summary>
        /// Body contact test for the player, using the same box as the attack check; ignored while
        /// dead, dying or escaping.
        /// </summary>
        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (Alive == false || IsDieing == true || MyState == 3)
                return false;

            DRRectangle bossrect = new DRRectangle(Position.X + CollisionRect.X, Position.Y
                + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height);
            return Collisions.BoundingBoxCheck(rect, bossrect);
        }

        /// <summary>
        /// Restores the fight to its pre-intro state. It puts the boss back at the spawn, collapses
        /// the discs onto it, revives them and kills all shots. CurrentAngle, MaxSpeed, Turning and
        /// the turn timers keep their values.
        /// </summary>
        public override void Reset(bool fresh)
        {
            IsDieing = false;
            TailAlive = true;
            ExplosionIndex = 3;
            ExplosionDelay = 0;
            EscapeAcceleration = -1;
            PatternIndex = 0;
            Hits = 20;
            Position.X = InitialLocation.X;
            Position.Y = InitialLocation.Y;
            // Combat opens with a flight pass once the intro finishes, although DoIntro also sets
            // this.
            DoFly = true;
            MyState = 0;
            IsAttacking = false;
            GoingRight = false;
            DoingSpecialAttack = false;
            DoRamAttack = false;
            DoLaserAttack = false;

            WasBlocked = false;
            Distance = 0;

            Platforms[0].Position.Y = (int)Position.Y + Distance;
            Platforms[0].Position.X = (int)Position.X;
            Platforms[1].Position.X = (int)Position.X;
            Platforms[1].Position.Y = (int)Position.Y - Distance;
            Platforms[2].Position.X = (int)Position.X - Distance;
            Platforms[2].Position.Y = (int)Position.Y;
            Platforms[3].Position.X = (int)Position.X + Distance;
            Platforms[3].Position.Y = (int)Position.Y;
            // Pushes the collapsed positions through each disc's update so NextPoint matches
            // before the next draw.
            for (int i = 0; i < Platforms.Count; i++)
            {
                Platforms[i].Alive = true;
                Platforms[i].UpdateOrigin(Position);
                Platforms[i].Update(CurrentAngle);
            }

            SpecialAttackCoolDown = 0;

            waveCount = 0;
            Alive = true;
            for (int i = 0; i < MyBotShots.Count; i++)
            {

                MyBotShots[i].Alive = false;

            }

            FlyingToCenter = false;
            IntroDistanceTraveled = 0;
            DoneGainingElevation = false;
            SpecialAttackCount = 0;
            DiscAnimation.SetAnimation("off", true);
            // Clears map event 100, which DoExit sets when the boss leaves.
            DataRegistry.CurrentTileMap.ClearEvent(100);
         
        }

        /// <summary>
        /// Moves one step toward SpecialAttackCenter and returns true only once within 1 pixel,
        /// setting DoneGainingElevation.
        /// </summary>
        bool FlyToCenter()
        {
            DiscAnimation.SetAnimation("idle", true);
            FlightPath.X = SpecialAttackCenter.X - Position.X;
            FlightPath.Y = SpecialAttackCenter.Y - Position.Y;

            // Remaining distance drives both the stop test and the slowdown.
            float l = FlightPath.Length();
            if (l < 1)
            {
                DoneGainingElevation = true;
                return true;
            }
            // Full speed is 6 pixels per frame. Within 20 pixels, speed scales with distance, for
            // example 10 pixels away gives 3. Each step then covers 30 percent of the gap,
            // reaching under 1 pixel in about nine frames from 20.
            float speed;
            if (l > 20)
                speed = 6;
            else
                speed = (6 * l) / 20;

            targetVelocity.X = FlightPath.X;
            targetVelocity.Y = FlightPath.Y;

            // Safe to normalise because lengths under 1 already returned.
            targetVelocity.Normalize();
            targetVelocity.X *= speed;
            targetVelocity.Y *= speed;

            // Facing follows the horizontal direction of travel.
            if (targetVelocity.X > 0)
            {
                BossAnimation.SetAnimation("stage2_right", true);
            }
            else
            {
                BossAnimation.SetAnimation("stage2_left", true);
            }

            Position.X += targetVelocity.X;
            Position.Y += targetVelocity.Y;


            return false;
        }

        /// <summary>
        /// Flies to the hover point, then spreads the discs outward at a slower spin and pulls them
        /// back. The attack ends by handing over to a flight pass.
        /// </summary>
        void DoSpecialAttack()
        {

            DiscAnimation.SetAnimation("idle", true);
           
                // DoneGainingElevation is set only by FlyToCenter on arrival, so the spread waits
                // until the boss is in place.
                if (DoneGainingElevation == false)
                {
                    if (FlyToCenter() == false)
                        return;
                }

                // Adding sin(waveCount times 0.1) each frame makes the boss drift up and down by
                // up to about 20 pixels over a cycle of roughly 63 frames.
                Position.Y = Position.Y + (float)(1 * System.Math.Sin(waveCount * 0.1)); ;
                SpecialAttackCount++;
                // First counted frame jumps straight from 1 to 120, so growth starts immediately.
                if (SpecialAttackCount < 120)
                    SpecialAttackCount = 120;
                if (SpecialAttackCount >= 120)
                {

                    // Counts 120 to 360 are 241 frames at one pixel each, taking Distance from 80
                    // to 321. Counts 361 to 400 hold the spread.
                    if (SpecialAttackCount <= 360)
                    {
                        MaxSpeed = 4;
                        Distance += 1;
                    }
                   
                    else if (SpecialAttackCount >= 400)
                    {

                        if (SpecialAttackCount > 400)
                        {
                            Distance -= 1;
                            // Shrinks one pixel per frame from count 401. It ends only when
                            // Distance equals 80 exactly, which holds because the growth started
                            // from 80 in whole steps.
                            if (Distance == 80)
                            {
                                SpecialAttackCount = 0;
                                DoingSpecialAttack = false;
                                DoFly = true;
                                MaxSpeed = 10;
                                // Random cooldown of 90 to 129 frames.
                                SpecialAttackCoolDown = 90 + DataRegistry.Rand.Next(40);
                                DoneGainingElevation = false;
                            }
                        }
                    }
                }
            

        }

        /// <summary>
        /// One combat frame: runs at most one attack routine, chosen in the order ram, laser,
        /// flight, special. It then spins the discs and repositions them around the boss.
        /// </summary>
        void DoCombat(Sprite player)
        {
            waveCount++;
            SpecialAttackCoolDown--;

            // If several flags were set at once, only the first in this order runs each frame.
            if (DoRamAttack)
            {
                DoRamAttackLogic();
            }

            else if (DoLaserAttack)
            {
                DoLaserAttackLogic();
            }
            else if (DoFly)
            {
                DoFlightPass();
            }
            else if (DoingSpecialAttack)
            {
                DoSpecialAttack();
            }
            
           
           

            // At the normal rate of 10 the angle reaches exactly 360 and wraps to 0. At 4 it can
            // overshoot, and the excess is dropped.
            CurrentAngle += MaxSpeed;

            // Counted only here, so the disc and beam grace period advances only during combat.
            LastDamagedPlayerCount++;

            if (CurrentAngle >= 360)
            {
                CurrentAngle = 0;
            }

            // Axis offsets at radius Distance, which each disc then rotates by CurrentAngle around
            // the boss position.
            Platforms[0].Position.Y = (int)Position.Y + Distance;
            Platforms[0].Position.X = (int)Position.X;
            Platforms[1].Position.X = (int)Position.X;
            Platforms[1].Position.Y = (int)Position.Y - Distance;
            Platforms[2].Position.X = (int)Position.X - Distance;
            Platforms[2].Position.Y = (int)Position.Y;
            Platforms[3].Position.X = (int)Position.X + Distance;
            Platforms[3].Position.Y = (int)Position.Y;
            for (int i = 0; i < Platforms.Count; i++)
            {
                Platforms[i].UpdateOrigin(Position);
                Platforms[i].Update(CurrentAngle);
            }

        



        }

        /// <summary>
        /// Sets the attack flag for the current PatternAI entry and advances the index. Callers
        /// clear their own flag first, so normally one flag is set at a time.
        /// </summary>
        void SelectAttackPattern()
        {
            //'0 = Flified flight pass' 
            //'1 = laser bank shot'
            //'2 = Special' 
            switch (PatternAI[PatternIndex])
            {
                case 0:
                    DoFly = true;
                    // A flight pass starts with a pause of about 26 frames before moving.
                    Turning = true;
                    break;
                case 1:
                    DoLaserAttack = true;
                    break;
                case 2:
                    DoingSpecialAttack = true;
                    break;
                case 3:
                    RamSpeed = 0;
                    DoRamAttack = true;
                    break;

            }

            PatternIndex++;
            // Past entry 21, all four flags are cleared, including the one just set, and selection
            // runs again at entry 0 in the same call.
            if(PatternIndex > 21)
            {
                PatternIndex = 0;
                RamSpeed = 0;
                DoRamAttack = false;
                DoingSpecialAttack = false;
                DoLaserAttack = false;
                DoFly = false;
                SelectAttackPattern();
            }
        }

        /// <summary>
        /// Ram attack: rises to 70 pixels below the hover point if needed, drops to that line, then
        /// charges horizontally. At 210 pixels from the spawn column it turns, hovers and picks the
        /// next pattern.
        /// </summary>
        void DoRamAttackLogic()
        {
            DiscAnimation.SetAnimation("idle", true);
            // RamSpeed of 0 means the charge has not begun, so the height is fixed only before
            // charging.
            if (Position.Y > SpecialAttackCenter.Y + 70 && RamSpeed == 0)
            {
                Position.Y -= 3;
                if (Position.Y <= SpecialAttackCenter.Y)
                {
                    Position.Y = SpecialAttackCenter.Y;
                    return;
                }
            }
            else if (Turning == true)
            {
                // After the charge, the boss bobs for 41 frames, counting while
                // ChangeDirectionDelay exceeds 40, then hands over to the next pattern.
                Position.Y = Position.Y + (float)(1 * System.Math.Sin(waveCount * 0.1)); ;
                ChangeDirectionDelay++;

                if (ChangeDirectionDelay > 40)
                {
                    Turning = false;
                    ChangeDirectionDelay = 0;
                    DoRamAttack = false;
                    SelectAttackPattern();

                }
            }
            else if (Turning == false)
            {
                // Descends 3 pixels per frame and snaps to exactly 70 below the hover point.
                if (Position.Y - SpecialAttackCenter.Y < 70)
                {
                    Position.Y += 3;

                    if (Position.Y > SpecialAttackCenter.Y + 70)
                    {
                        Position.Y = SpecialAttackCenter.Y + 70;
                        return;
                    }

                }
                else
                {
                    if (GoingRight)
                    {
                        BossAnimation.SetAnimation("stage2_right", true);

                        // Rightward charge gains 0.7 per frame and caps at 10 after 15 frames,
                        // covering about 73 pixels while speeding up. The leftward charge below
                        // gains 1 per frame.
                        RamSpeed += .7f;
                        if (RamSpeed > 10)
                            RamSpeed = 10;
                      
                      

                        Position.X += RamSpeed;

                        

                        // The same 210-pixel limits as the flight pass keep the boss inside its
                        // arena.
                        if (Position.X > InitialLocation.X + 210)
                        {
                            Position.X = InitialLocation.X + 210;
                            BossAnimation.SetAnimation("stage2_left", true);
                            GoingRight = false;
                            DoFly = false;
                            Turning = true;
                        }
                    }
                    else
                    {
                        BossAnimation.SetAnimation("stage2_left", true);

                        RamSpeed += 1f;
                        if (RamSpeed > 10)
                            RamSpeed = 10;
                     
                        Position.X -= RamSpeed;

                        
                        if (Position.X < InitialLocation.X - 210)
                        {
                            Position.X = InitialLocation.X - 210;
                            BossAnimation.SetAnimation("stage2_right", true);
                            GoingRight = true;
                            DoFly = false;
                            Turning = true;
                        }
                    }

                }
            }
        }


        /// <summary>
        /// Laser attack: descends to 135 pixels below the hover point, then plays the non-looping
        /// attack clip. Its "doshot" events fire beams, and its end sets Turning through
        /// AnimationFinished.
        /// </summary>
        void DoLaserAttackLogic()
        {
            // Hover of 41 frames after the shot clip, then the next pattern is chosen.
            if (Turning == true)
            {
                Position.Y = Position.Y + (float)(1 * System.Math.Sin(waveCount * 0.1)); ;
                ChangeDirectionDelay++;
                if (ChangeDirectionDelay > 40)
                {
                    Turning = false;
                    ChangeDirectionDelay = 0;
                    DoLaserAttack = false;
                    SelectAttackPattern();

                }

            }
            // Once the hover has picked another pattern, the laser no longer runs this frame.
            if (Turning == false && DoLaserAttack)
            {
                // From the hover point this descent takes about 45 frames at 3 pixels each, give
                // or take the bob.
                if (Position.Y - SpecialAttackCenter.Y < 135)
                {

                    Position.Y += 3;

                }
                else
                {
                    
                    // Set every frame at depth until the clip ends; AnimationFinished checks this
                    // flag.
                    IsAttacking = true;
                    DiscAnimation.SetAnimation("off", true);
                    if (GoingRight)
                    {
                        BossAnimation.SetAnimation("stage2_attack_right", false);
                    }
                    else
                    {
                        BossAnimation.SetAnimation("stage2_attack_left", false);

                    }

                }
            }  


        }

        /// <summary>
        /// Flight pass: returns to the hover line if below it, pauses while Turning is set, then
        /// glides at 4 pixels per frame to the far edge. There it reverses facing and picks the
        /// next pattern.
        /// </summary>
        void DoFlightPass()
        {
            DiscAnimation.SetAnimation("idle", true);
            // Y grows downward, so this moves up; arriving from the intro at about 402 below the
            // spawn takes 14 frames to reach 360.
            if (Position.Y > SpecialAttackCenter.Y)
            {
                Position.Y -= 3;
                if (Position.Y <= SpecialAttackCenter.Y)
                {
                    Position.Y = SpecialAttackCenter.Y;
                    return;
                }
            }
            else
            {
                Position.Y = Position.Y + (float)(1 * System.Math.Sin(waveCount * 0.1)); ;
                if (Turning == true)
                {
                   
                    ChangeDirectionDelay++;

                    // Pause lasts 26 frames, then movement resumes on the next frame.
                    if (ChangeDirectionDelay > 25)
                    {
                        Turning = false;
                        ChangeDirectionDelay = 0;
                        return;
                    }
                }
                else if (GoingRight)
                {
                    BossAnimation.SetAnimation("stage2_right", true);
                    // Crossing the full 420-pixel span takes 105 frames.
                    Position.X += 4;
                    if (Position.X > InitialLocation.X + 210)
                    {
                        Position.X = InitialLocation.X + 210;
                        BossAnimation.SetAnimation("stage2_left", true);
                        GoingRight = false;
                        DoFly = false;
                        SelectAttackPattern();
                        
                    }
                }
                else
                {
                    BossAnimation.SetAnimation("stage2_left", true);
                    Position.X -= 4;
                    if (Position.X < InitialLocation.X - 210)
                    {
                        Position.X = InitialLocation.X - 210;
                        BossAnimation.SetAnimation("stage2_right", true);
                        GoingRight = true;
                        DoFly = false;
                        SelectAttackPattern();
                    }
                }
            }
        }


        /// <summary>
        /// Waits until the camera lock is engaged, then starts the intro.
        /// </summary>
        void DoIdle(Sprite player)
        {
            if (DataRegistry.CameraLock == true)
            {
                MyState = 1;
            }

        }


        /// <summary>
        /// Exit phase: detonates the four discs from index 3 down to 0, three frames apart, each
        /// with a sound and flak. Once no flak is playing, the boss climbs with rising speed, and
        /// it is removed after leaving the top of the map.
        /// </summary>
        void DoExit(Sprite player)
        {
            bool explosionsDone = true;
            // ExplosionDelay is set to 3 and then lowered to 2 in the same call, so the next
            // detonation comes on the third frame after.
            if (ExplosionIndex >= 0 && ExplosionDelay == 0)
            {
                MyExplosions[ExplosionIndex].Alive = true;
                MyExplosions[ExplosionIndex].ExplosionAnimation.SetAnimation("explode", false);
                Platforms[ExplosionIndex].Alive = false;

                AudioManager.PlayCue("smallexplosion");
                ExplosionIndex--;
                ExplosionDelay = 3;
            }
            ExplosionDelay--;

            // Flak animations advance only here, so they play only during the exit.
            for (int i = 0; i < MyExplosions.Count; i++)
            {
                if (MyExplosions[i].Alive == true)
                {
                    explosionsDone = false;
                    MyExplosions[i].ExplosionAnimation.Update();
                    if (MyExplosions[i].ExplosionAnimation.IsFinished() == true)
                    {
                        MyExplosions[i].Alive = false;
                    }
                }

            }
            // TailAlive stays false once set, so the climb continues even if no flak is live.
            if (explosionsDone == true)
            {
                TailAlive = false;
            }
            if (TailAlive == false)
            {
                // EscapeAcceleration starts at -1, so upward speed runs 0, 1, 2, ... pixels per
                // frame. Reset sets it back.
                EscapeAcceleration++;
                Position.Y -= EscapeAcceleration;



                // Position.Y below -60 puts the sprite above the map. Clearing Alive, setting
                // event 100 and releasing the camera then end the fight.
                if (Position.Y + 60 < 0)
                {
                    Alive = false;
                    DataRegistry.CurrentTileMap.SetEvent(100);
                    DataRegistry.EventScrollDone = true;
                    DataRegistry.DoEventScroll = false;
                    DataRegistry.CameraLock = false;
                }
            }

        }

        /// <summary>
        /// Intro: descends 3 pixels per frame until about 400 below the spawn. It then spins and
        /// spreads the discs 2 pixels and 2 degrees per frame until Distance is 80, and switches to
        /// combat.
        /// </summary>
        void DoIntro(Sprite player)
        {


            // Reaches the depth after 134 frames (134 times 3 is 402), which stops the descent at
            // 402.
            if (Position.Y - InitialLocation.Y < 400)
            {
                Position.Y += 3;
               
            }
 
            // The boss moves only vertically here, so discs 0 and 1 keep the X set at construction
            // or reset.
            Platforms[0].Position.Y = (int)Position.Y + Distance;
            Platforms[1].Position.Y = (int)Position.Y - Distance;
            Platforms[2].Position.X = (int)Position.X - Distance;
            Platforms[2].Position.Y = (int)Position.Y;
            Platforms[3].Position.X = (int)Position.X + Distance;
            Platforms[3].Position.Y = (int)Position.Y;
            for (int i = 0; i < Platforms.Count; i++)
            {
                Platforms[i].UpdateOrigin(Position);
                Platforms[i].Update(CurrentAngle);
            }



            if (Position.Y - InitialLocation.Y >= 400)
            {
                CurrentAngle += 2;
                Distance += 2;

                if (CurrentAngle >= 360)
                {
                    CurrentAngle = 0;
                }
                // From 0 in steps of 2, Distance equals 80 after 40 frames; the exact test relies
                // on that even start.
                if (Distance == 80)
                {
                    DoFly = true;
                    MyState = 2;
                    DiscAnimation.SetAnimation("idle", true);
                }
            }

        }

        /// <summary>
        /// Per-frame entry point. Animations and shots always advance, but the phase logic stops
        /// while dead or dying.
        /// </summary>
        public override void UpdateCreature(Sprite player)
        {
           

            // Updating before the dying check lets the death clip run to its end and trigger
            // AnimationFinished while the phases are paused.
            BossAnimation.Update();
            UpdateBullets();
            DiscAnimation.Update();
            ExplosionAnimation.Update();
            // Bullets keep flying during the death clip because UpdateBullets already ran.
            if (Alive == false || IsDieing == true)
                return;

            switch (MyState)
            {
                case 0: //Beginning
                    DoIdle(player);
                    break;
                case 1: // Raising up
                    DoIntro(player);

                    break;
                case 2:
                    DoCombat(player);
                    break;
                case 3:
                    DoExit(player);
                    break;
            }
        }

       



    }
}
