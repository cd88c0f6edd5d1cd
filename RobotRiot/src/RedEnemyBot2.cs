/*
 * Runs a flying enemy that patrols sideways, looks for the player along tile lines of sight, and
 * fires a horizontal beam that stops at raised terrain. UpdateCreature advances the animations and
 * then one step of a three-state machine kept in MyState: wander, combat and guard. The body
 * animation calls back into AnimationEvent, which toggles vulnerability and fires the beam on set
 * frames, and into AnimationFinished, which ends one-shot states and handles death. FireBeamCannon
 * measures the beam with BeamCannonGetLength, hurts crates and leaves BeamCannonLength and the
 * beam flags for Draw and HandleBulletPlayerCollision to read. Player attacks only cost hit points
 * in the vulnerable window; outside it the bot blocks and switches to combat.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NorriNex;
using RobotRiot.Tile_Engine;
using RobotRiot.Misc;
namespace RobotRiot
{
    public class RedEnemyBot2 : Creature
    {

        OdinAnimationSet BotAnimation;
        OdinAnimationSet ExplosionAnimation;
        DRRectangle CollisionRect;
        /// <summary>
        /// Where the explosion plays; set by BeamCannonGetLength when the beam stops at terrain,
        /// and still updated and drawn after death.
        /// </summary>
        Vector2 ExplosionLocation;

        /// <summary>
        /// Left edge of the patrol; the bot wanders between this X and this X plus Distance, and a
        /// fresh Reset returns it here.
        /// </summary>
        Vector2 InitialLocation;

        bool GoingRight;
        /// <summary>
        /// Once true, AquireEnemy drops the facing check and uses the wider 340 by 150 sight box;
        /// any failed sighting sets it false again.
        /// </summary>
        bool SeenPlayer;
        bool IsAttacking;
        /// <summary>
        /// Set to AttackDelay on each shot and decremented on every combat step, so a new attack
        /// starts only about 70 combat steps after the last shot; it keeps going below zero while
        /// the bot waits.
        /// </summary>
        int AttackCoolDown;
        int Distance;


        /// <summary>
        /// Direction of the current or last shot; it also picks the fly animation when combat is
        /// idle and the side the beam is drawn and tested on.
        /// </summary>
        bool IsAttackRight;
        /// <summary>
        /// True while the idle played at a patrol end runs; it pauses movement, sighting and the
        /// shield until AnimationFinished clears it.
        /// </summary>
        bool TurnAround;
        /// <summary>
        /// Marks that an attack animation was started, so AnimationFinished knows to end the attack
        /// when an animation ends.
        /// </summary>
        bool WasAttacking;
        /// <summary>
        /// Hit points; starts at 8 and the bot begins dying at zero or below.
        /// </summary>
        int Hits;
        int AttackDelay;
        bool IsDieing;

        int MyState;  //0 wander, 1 combat, 2 guard
        /// <summary>
        /// Counts guard steps; after 50 without a sighting the bot goes back to wandering.
        /// </summary>
        int GuardTimer;
        /// <summary>
        /// Incremented on each AquireEnemy call and zeroed on a sighting or a block; combat gives
        /// up once it passes 120 with no sighting.
        /// </summary>
        int LastSeenCount;
        bool IsDoingTakeHit;
        bool IsBlocking;
        /// <summary>
        /// Set and cleared only by animation events; only while true do player attacks cost hit
        /// points.
        /// </summary>
        bool Vunerable;

        Sprite BotShield;
        /// <summary>
        /// Atlas indices for the ten shield frames; frames below index 5 are drawn behind the bot
        /// and the rest in front of it.
        /// </summary>
        int[] BotShieldFrames;
        int[] BotShieldDelays;

        /// <summary>
        /// Pixel length of the last beam measured from the muzzle; read by Draw and
        /// HandleBulletPlayerCollision.
        /// </summary>
        int BeamCannonLength;
        bool DrawBeamCannon;
        /// <summary>
        /// Fresh means the current beam has not hit the player yet; HandleBulletPlayerCollision
        /// clears it on the first hit.
        /// </summary>
        bool BeamCannonFresh;

        /// <summary>
        /// Places the bot at position and lets it patrol distance pixels to the right of it; the
        /// sheet supplies body, explosion, shield and beam images.
        /// </summary>
        public RedEnemyBot2(SpriteSheet tex, Vector2 position,int distance)
            : base(tex, position, Vector2.Zero, 0)
        {
            IsAttacking = false;
            AttackCoolDown = 0;
            IsAttackRight = false;
            GuardTimer = 0;
            LastSeenCount = 0;
            IsDoingTakeHit = false;
            IsBlocking = false;
            Vunerable = false;
            DrawBeamCannon = false;
            BeamCannonFresh = false;

            Distance = distance;

            // Hooking AnimationFinished and AnimationEvent here lets animation playback drive
            // shooting, vulnerability, the end of attacks and death.
            BotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Enemybot2", tex, new OdinAnimationSet.AnimationFinishedCallBack(AnimationFinished), new OdinAnimationSet.AnimationEventCallBack(AnimationEvent));
            ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CircleExplosionBig", tex, null, null);

            this.ThemeAtlas = tex;

            Alive = true;
            SeenPlayer = false;
            GoingRight = true;
            InitialLocation.X = position.X;
            InitialLocation.Y = position.Y;
            BotAnimation.SetAnimation("Fly Right", true);
            MyState = 0;
            Hits = 8;
            AttackDelay = 70;
            // A 30 by 30 body box centred on Position, used both for body contact and for player
            // attacks.
            CollisionRect = new DRRectangle(-15, -15, 30, 30);

            BotShieldFrames = new int[10];
            BotShieldDelays = new int[10];


            BotShield = new Sprite(ThemeAtlas, new Vector2(0f, 0f), new Vector2(0f, 0f), 0);
            BotShieldFrames[0] = ThemeAtlas.GetIndex("shield_back1");
            BotShieldFrames[1] = ThemeAtlas.GetIndex("shield_back2");
            BotShieldFrames[2] = ThemeAtlas.GetIndex("shield_back3");
            BotShieldFrames[3] = ThemeAtlas.GetIndex("shield_back4");
            BotShieldFrames[4] = ThemeAtlas.GetIndex("shield_back5");
            BotShieldFrames[5] = ThemeAtlas.GetIndex("shield_front1_left");
            BotShieldFrames[6] = ThemeAtlas.GetIndex("shield_front2");
            BotShieldFrames[7] = ThemeAtlas.GetIndex("shield_front3");
            BotShieldFrames[8] = ThemeAtlas.GetIndex("shield_front4");
            BotShieldFrames[9] = ThemeAtlas.GetIndex("shield_front5");
            
            // Alternates delays across the ten frames: even frames get 1 and odd frames get 2.
            for (int i = 0; i < 10; i++)
            {
                if ((i % 2) == 0)
                {
                    BotShieldDelays[i] = 1;
                }
                else
                {
                    BotShieldDelays[i] = 2;
                }
            }

            
            BotShield.AddAnimation(0, 10, BotShieldFrames, BotShieldDelays, false, true);


            DrawBeamCannon = false;
            BeamCannonFresh = false;
            IsAttacking = false;
            WasAttacking = false;
            TurnAround = false;
        
        }

        /// <summary>
        /// Draws the explosion, then the beam as a row of 32 pixel tiles, then the body and shield
        /// in an order set by the shield frame.
        /// </summary>
        public override void Draw(Camera cam)
        {
            // Placed before the Alive check so an explosion started by the beam still plays after
            // the bot dies.
            ExplosionAnimation.Animate(cam, new Vector2(ExplosionLocation.X, ExplosionLocation.Y));
            if (!Alive)
            {
                DrawBeamCannon = false;
                return;
            }

            if ((DrawBeamCannon) && (BeamCannonLength > 0))
            {
                // Splits the beam into whole 32 pixel tiles plus a remainder; a length of 80 gives
                // 2 and 16.
                int frame_count = BeamCannonLength / 32;
                int frame_extra = BeamCannonLength % 32;

                int start_xpos=(int)(Position.X);
                int start_ypos = (int)(Position.Y) ;

                // A leftward beam starts 40 pixels left of the bot, the same start used to measure
                // it and to test it against the player.
                int start_offset = 40;
                                
                if (!IsAttackRight)
                {
                    start_xpos -= start_offset;
                }
                DRRectangle sourceR = DRRectangle.Empty;
                Point position = Point.Zero;
                // Runs frame_count plus one times, stepping 32 pixels in the beam direction;
                // length 80 going right from X 100 draws tiles at 100, 132 and 164.
                for (int i = 0; i <= frame_count; i++)
                {
                    sourceR = ThemeAtlas.GetSourceRectangle("beamcannon");
                    position.X = start_xpos - cam.position.X;
                    position.Y = start_ypos - cam.position.Y;
                    
                    Textures.draw(ThemeAtlas.Texture, position, sourceR);

                    if (IsAttackRight)
                    {
                        start_xpos += 32;
                    }
                    else
                    {
                        start_xpos -= 32;
                    }
                    
                }
                // The remainder reuses the source rectangle from the loop and is drawn where the
                // loop stopped, which for a leftward beam is first moved back toward the bot by
                // the remainder.
                if (frame_extra > 0)
                {
                    if (!IsAttackRight)
                    {
                        start_xpos += frame_extra;
                    }
                    position.X = start_xpos - cam.position.X;
                    position.Y = start_ypos - cam.position.Y;
                    
                    Textures.draw(ThemeAtlas.Texture, position, sourceR);
                }


            }




            // Frames 0 to 4 are drawn before the body so the bot covers them; frames 5 to 9 are
            // drawn after it and cover the bot.
            if (BotShield.frameIndex < 5)
            {
                // The shield is hidden while attacking, dying, blocking or turning around.
                if ((!IsAttacking) && (!IsDieing) && (!IsBlocking) && (!TurnAround))
                {
                    BotShield.Animate(cam, 0,true);
                }

                BotAnimation.Animate(cam, Position);
            }
            else
            {
                BotAnimation.Animate(cam, Position);
                if ((!IsAttacking) && (!IsDieing) && (!IsBlocking) && (!TurnAround))
                {
                    BotShield.Animate(cam, 0, true);
                }
            }

        }

        /// <summary>
        /// Called from AnimationEvent on a shoot frame after IsAttackRight is set; measures the
        /// beam, turns on drawing and player damage, hurts crates along it and restarts the attack
        /// cooldown.
        /// </summary>
        private void FireBeamCannon()
        {
            BeamCannonFresh = true;
            Point position = Point.Zero;
            DRRectangle beamCannonRect = DRRectangle.Empty;
            position.X =(int)( Position.X);
            position.Y =(int)( Position.Y);
            // The length is measured from a muzzle 40 pixels left of the bot for a leftward shot,
            // and from the bot itself for a rightward one.
            if (!IsAttackRight)
            {
                position.X -= 40;
            }
            TileMap map = DataRegistry.CurrentTileMap;
            BeamCannonLength = BeamCannonGetLength(position);
            DrawBeamCannon = true;
            // The crate box is 4 pixels tall and ends or starts at the bot itself; at X 200 with
            // length 96 it spans 104 to 200 going left.
            if (IsAttackRight)
            {
                beamCannonRect = new DRRectangle((int)Position.X, (int)Position.Y, BeamCannonLength, 4);               
            }
            else
            {
                beamCannonRect = new DRRectangle((int)Position.X - BeamCannonLength, (int)Position.Y, BeamCannonLength, 4);
            }
            for (int i = 0; i < map.Crates.Count; i++)
            {
                if (map.Crates[i].Alive)
                {
                    // Each live crate is tested with 5 damage and a velocity of -1.
                    map.Crates[i].HandlePlayerAttackCollision(beamCannonRect, true, -1, 5);
                }
            }

            
            //reset
            AttackCoolDown = AttackDelay;
        }

        /// <summary>
        /// Walks a 32 by 4 probe from pos in 16 pixel steps in the shot direction and returns the
        /// distance covered when it meets a solid tile whose surface is more than 25 pixels from
        /// pos.Y, or 800 after 50 steps with no such tile. The length grows before the first check,
        /// so the smallest result is 16. On a stop it also places and starts the explosion.
        /// </summary>
        private int BeamCannonGetLength(Point pos)
        {
            
            int length = 0;
            int xpos = pos.X;
            

            while (length < 800)
            {
                
                
                if (IsAttackRight)
                {
                    xpos += 16;
                }
                else
                {
                    xpos -= 16;
                }

                

                length += 16;


                // Tile columns and rows the probe touches; at xpos 40 it covers columns 1 and 2,
                // and the 4 pixel tall probe spans one row, or two when it crosses a tile edge.
                int tileX1 = (xpos) / 32;
                int tileX2 = (xpos + 32) / 32;
                int tileY1 = (pos.Y) / 32;
                int tileY2 = (pos.Y + 4) / 32;

                int offset=0;

                TileMap map = DataRegistry.CurrentTileMap;
                byte[,] HeightMap = DataRegistry.CurrentHeigthMap;
                DRRectangle rect=DRRectangle.Empty;

                for (int i = tileY1; i <= tileY2; i++)
                {
                    for (int j = tileX1; j <= tileX2; j++)
                    {
                        
                                               
                        Tile tile = new Tile();
                        tile.walkable = Walkability.Unknown;
                        tile.tile_id = -1;


                        // Cells past the right or bottom edge are skipped here; negative indices
                        // are marked just below so they are skipped as well.
                        if (j > (map.mapWidth - 1) || i > (map.mapHeight - 1))
                        {
                            continue;
                        }

                        bool noException = true;
                        if (j < 0)
                        {
                            noException = false;
                        }else if( i < 0 || i > (map.mapHeight - 1))
                        {
                            noException = false;
                        }
                        else
                        {
                            tile = map.mapLayers[0].GetCellIndex(j, i);
                        }
                        



                        // Only cells whose walkability is known take part; Unknown cells are
                        // passed through.
                        if ((noException) && (tile.walkable!= Walkability.Unknown))
                        {
                            //using temp rectangles to be more memory efficient.    
                            rect.X = j<<5;
                            rect.Y = i<<5;
                            rect.Width = 32;
                            rect.Height = 32;


                            Vector2 depth = Collisions.GetIntersectionDepth(new DRRectangle(xpos, pos.Y, 32, 4), rect);
                           
                                                        
                            if ((depth.X > 0) || (depth.X < 0))
                            {
                                

                                // A negative depth takes the column from the probe's right edge,
                                // otherwise from its left edge; it is then clamped to at most 31
                                // to index the height map.
                                if (depth.X < 0)
                                {
                                    offset = Math.Abs((xpos + 32) - j * 32);
                                }
                                else
                                {
                                    offset = Math.Abs((xpos) - j * 32);
                                }
                                
                                
                                if(offset >= 32) 
                                { 
                                offset = 31; 
                                }
                                
                                // Height map rows start at tile id 1, so this relies on tile_id
                                // being at least 1 for every known cell reached here.
                                int collisionheigth = HeightMap[tile.tile_id - 1, offset];
                                if (collisionheigth > 0 && tile.walkable==Walkability.Solid)
                                {
                                    collisionheigth = 32 - collisionheigth;

                                    // This works out to i*32 minus the height: in row 10 a height
                                    // of 32 gives 288, so a beam at Y 330 is 42 pixels off and
                                    // stops, while a height of 8 gives 312, 18 pixels off, and the
                                    // beam passes.
                                    float Y = (float)(i * 32) + collisionheigth;

                                    Y = Y - 32; // we want top, not bottom
                                    if (Math.Abs(pos.Y - Y) > 25)
                                    {
                                        // The explosion goes 32 pixels ahead of the probe going
                                        // right or 12 behind it going left, at the beam's height.
                                        ExplosionLocation.X = xpos;
                                        if (IsAttackRight)
                                        {
                                            ExplosionLocation.X += 32;
                                        }
                                        else
                                        {
                                            ExplosionLocation.X -= 12;
                                        }

                                        ExplosionLocation.Y = pos.Y;
                                        ExplosionAnimation.SetAnimation("Explode", false);


                                        return length;
                                        
                                    }
                                    
                                }

                            }


                        }

                        
                    }
                }
        
        
            }
            return length;




        }

        /// <summary>
        /// Receives named events from the body animation by exact string match; names not listed
        /// are ignored.
        /// </summary>
        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            if (e.name == "invunerable")
            {
                Vunerable = false;
                return;
            }
            if (e.name == "vunerable")
            {
                Vunerable = true;
                return;
            }
            if (e.name == "dohit")
            {
                BotAnimation.SetTakeHit();
                return;
            }
            // The shoot events set the direction before FireBeamCannon reads it.
            if (e.name == "shoot left")
            {
                IsAttackRight = false;
                FireBeamCannon();
                return;
            }
            if (e.name == "shoot right")
            {
                IsAttackRight = true;
                FireBeamCannon();
                return;
            }
            // Ends player damage and beam drawing, while IsAttacking stays set until the attack
            // animation finishes.
            if (e.name == "endattack")
            {
                BeamCannonFresh = false;
                DrawBeamCannon = false;
            }

        }

        /// <summary>
        /// Called by the body animation set when an animation ends; it ends whichever one-shot
        /// state was running, and several flags can be cleared in one call.
        /// </summary>
        private void AnimationFinished()
        {

            // The end of a die animation removes the bot and awards 5000 points, shown 15 pixels
            // above it.
            if (IsDieing)
            {

                Alive = false;
                DataRegistry.Score.AddScore(5000);

                Vector2 scoreLocation = Vector2.Zero;
                scoreLocation.X = this.Position.X;
                scoreLocation.Y = this.Position.Y - 15;
                DataRegistry.ScoreDisplayEngine.AddFloatingScore(5000, scoreLocation);
                DrawBeamCannon = false;
                BeamCannonFresh = false;
                IsDieing = false;
                // drop items randomly
                if (DataRegistry.Rand.NextDouble() < 0.4)
                {
                    // Two separate random draws: a wrench with chance 0.4, otherwise a diamond
                    // with chance 0.6 of the remaining 0.6, so 0.36 overall, leaving 0.24 for no
                    // drop.
                    DataRegistry.CurrentTileMap.Creatures.Add(new Wrench(ThemeAtlas, new Vector2(Position.X, Position.Y)));
                } else if (DataRegistry.Rand.NextDouble() < 0.6)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new BlueDiamond(ThemeAtlas, new Vector2(Position.X, Position.Y),true));
                }
                return;
            }

            if (IsBlocking)
            {
                IsBlocking = false;
            }



            if (WasAttacking)
            {
                IsAttacking = false;
                WasAttacking = false;
                DrawBeamCannon = false;
                BeamCannonFresh = false;
            }

            // Ends the pause at a patrol end so DoWander moves and looks for the player again.
            if (TurnAround)
            {
                TurnAround = false;
                IsAttacking = false;
                WasAttacking = false;
            }

        }

        /// <summary>
        /// Tests the player's attack box against the body box and returns whether they touch,
        /// whether or not damage was done.
        /// </summary>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {

            if (!Alive)
            {
                return false;
            }

            if (IsDieing)
            {
                return false;
            }

            bool collides = Collisions.BoundingBoxCheck(rect, new DRRectangle((int)Position.X + CollisionRect.X, (int)Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));

            // Damage only lands in the vulnerable window; from 8 hit points three hits of 3 leave
            // 5, 2 and then -1, and the third starts the death.
            if ((collides) && (Vunerable))
            {

                Hits -= dmg;
                        
                if (Hits <= 0)
                {
                    AudioManager.PlayCue("smallexplosion");
                    IsDieing = true;
                    DrawBeamCannon = false;
                    BeamCannonFresh = false;
                    // A positive attack velocity plays Die Left and any other value Die Right; the
                    // block below picks its side the same way.
                    if (velocity > 0)
                    {
                        BotAnimation.SetAnimation("Die Left", false);
                    }
                    else
                    {
                        BotAnimation.SetAnimation("Die Right", false);
                    }
                }
                else
                {
                    BotAnimation.SetTakeHit();
                }

                
            }
            else if ((collides)&&(!Vunerable)&&(!IsAttacking))
            {
                // A touch outside the vulnerable window while not attacking becomes a block: the
                // beam is cancelled and the bot enters combat with a fresh sighting, so it cannot
                // leave combat until more than 120 sighting checks pass.
                DrawBeamCannon = false;
                BeamCannonFresh = false;
                SeenPlayer = true;
                IsBlocking = true;
                LastSeenCount = 0;
                MyState = 1;
             
                if (velocity > 0)
                {
                    BotAnimation.SetAnimation("Block Left", false);
                }
                else
                {
                    BotAnimation.SetAnimation("Block Right", false);
                }

            }
            



            return collides;



        }

        /// <summary>
        /// Only a blocking bot gives a nonzero horizontal offset, negative for the left side and
        /// positive for the right.
        /// </summary>
        public override int GetPlayerHitOffsetX(bool leftside)
        {
            if (IsBlocking)
            {
                if (leftside)
                {
                    return -30;
                }
                else
                {
                    return 35;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Body contact test using the same 30 by 30 box as attacks; a dead or dying bot returns
        /// false.
        /// </summary>
        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (!Alive)
            {
                return false;
            }

            if (IsDieing)
            {
                return false;
            }


            return Collisions.BoundingBoxCheck(rect, new DRRectangle((int)Position.X + CollisionRect.X, (int)Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));




        }

        /// <summary>
        /// Returns 5 damage when the live beam overlaps rect, and 0 otherwise.
        /// </summary>
        public override int HandleBulletPlayerCollision(DRRectangle rect)
        {
            int result = 0;
            if ((!DrawBeamCannon) || (!BeamCannonFresh))
            {
                return 0;
            }

            DRRectangle beamCannonRect = DRRectangle.Empty;
            int xPos = (int)Position.X;
            int yPos = (int)Position.Y;
            int xOffset = 40;
            if (!IsAttackRight)
            {
                xPos -= xOffset;
            }

            // The player test box starts at the muzzle: going left from X 200 with length 96 it
            // spans 64 to 160, going right 200 to 296.
            if (IsAttackRight)
            {
                beamCannonRect = new DRRectangle(xPos, yPos, BeamCannonLength, 4);
            }
            else
            {
                beamCannonRect = new DRRectangle(xPos - BeamCannonLength, yPos, BeamCannonLength, 4);
            }

            if (Collisions.BoundingBoxCheck(rect, beamCannonRect))
            {
                result += 5;
                // Clearing the flag limits each shot to one hit on the player.
                BeamCannonFresh = false;
            }

            return result;




        }




        /// <summary>
        /// A fresh reset returns the bot to its spawn point alive and wandering; otherwise
        /// position, Alive, IsDieing and the animation stay as they are while hit points and
        /// behaviour flags are restored.
        /// </summary>
        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                Alive = true;

                IsAttacking = false;


                Position.X = InitialLocation.X;
                Position.Y = InitialLocation.Y;
                GoingRight = true;
                Hits = 8;
                SeenPlayer = false;
                WasAttacking = false;
                BotAnimation.SetAnimation("Fly Right", true);
                TurnAround = false;
                IsDoingTakeHit = false;
                IsDieing = false;
                MyState = 0;
                BeamCannonFresh = false;


            }
            else
            {
                WasAttacking = false;
                Hits = 8;
                MyState = 0;
                SeenPlayer = false;
                IsAttacking = false;
                IsDoingTakeHit = false;
                TurnAround = false;
                BeamCannonFresh = false;
                DrawBeamCannon = false;
                IsBlocking = false;
            }
        }



        #region State Code
        /// <summary>
        /// Patrols 2 pixels per update between InitialLocation.X and that plus Distance, looking
        /// for the player each step unless paused at a turn.
        /// </summary>
        private void DoWander(Sprite player)
        {
            DrawBeamCannon = false;
            // A sighting switches to combat and runs a combat step in the same update.
            if ((!TurnAround) && (AquireEnemy(player)))
            {
                MyState = 1;
                DoCombat(player);
            }
            else
            {
                // While TurnAround is set the bot holds still until AnimationFinished clears it.
                if ((!TurnAround) && (!IsDieing))
                {
                    if (GoingRight)
                    {

                        // go right
                        BotAnimation.SetAnimation("Fly Right", true);
                        Position.X += 2;
                        // Clamps at the end and pauses on a one-shot idle; from X 100 with
                        // Distance 64 the bot reaches 164 after 32 updates and turns there.
                        if (Position.X >= InitialLocation.X + Distance)
                        {
                            Position.X = InitialLocation.X + Distance;
                            GoingRight = false;
                            TurnAround = true;
                            BotAnimation.SetAnimation("idle", false);

                        }
                    }
                    else
                    {
                        // go left
                        BotAnimation.SetAnimation("Fly Left", true);
                        Position.X -= 2;
                        if (Position.X <= InitialLocation.X)
                        {
                            Position.X = InitialLocation.X;
                            GoingRight = true;
                            TurnAround = true;
                            BotAnimation.SetAnimation("idle", false);
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Hovers idle; with no sighting it goes back to wandering once GuardTimer reaches 50,
        /// about 50 guard steps after combat ended.
        /// </summary>
        private void DoGuard(Sprite player)
        {
            BotAnimation.SetAnimation("idle", true);
            bool sawEnemy=AquireEnemy(player);
            if (!sawEnemy && GuardTimer >= 50)
            {
                MyState = 0;
                DoWander(player);
                return;
            }
            else
            {
                // A sighting runs a combat step now but sets MyState to 0, so the next update
                // starts in wander, whose own sighting check can move it back to combat.
                if (sawEnemy)
                {
                    MyState = 0;
                    DoCombat(player);
                }
            }


            GuardTimer++;
        }

        /// <summary>
        /// Holds position and attacks toward the player whenever the cooldown has run out; only the
        /// player's X decides the side.
        /// </summary>
        private void DoCombat(Sprite player)
        {
            // Combat gives way to guard only after more than 120 sighting checks without seeing
            // the player, and never during an attack.
            if ((!AquireEnemy(player)) && (LastSeenCount > 120) && (!IsAttacking))
            {
                MyState = 2;
                GuardTimer = 0;
                DoGuard(player);
                IsAttacking = false;
                WasAttacking = false;
                return;
            }

            // Starting an attack clears any block; the beam itself is fired later by a shoot event
            // from the attack animation.
            if ((!IsDieing) && (!IsDoingTakeHit)&&(!IsAttacking)&&(AttackCoolDown<=0))
            {
                // attack
                IsBlocking = false;
                if (player.Position.X > Position.X)
                {
                    BotAnimation.SetAnimation("Attack Right", false);
                    IsAttackRight = true;                    
                }
                else
                {
                    BotAnimation.SetAnimation("Attack Left", false);
                    IsAttackRight = false;
                }
                IsAttacking = true;
                WasAttacking = true;
            }
            else if ((!IsAttacking) && (!IsDieing) && (!IsDoingTakeHit)&&(!IsBlocking))
            {
                // doing nothing
                if (IsAttackRight)
                {
                    BotAnimation.SetAnimation("Fly Right", true);
                }
                else
                {
                    BotAnimation.SetAnimation("Fly Left", true);
                }

            }
            // Decremented on every combat step, including steps that start an attack.
            AttackCoolDown--;
            

        }
        #endregion


        #region Special Code





        /// <summary>
        /// Tests a line in tile coordinates, stepping one tile along the longer axis and moving the
        /// other by the slope. A tile whose walkability is not Unknown, or a live crate whose box
        /// overlaps a visited tile, blocks the line. The start tile is visited and the end tile is
        /// not: from (3,5) to (8,6) the visited tiles are (3,5) to (7,5).
        /// </summary>
        bool LOS(int x, int y, int x2, int y2)
        {
            TileMap tileMap = DataRegistry.CurrentTileMap;
            int deltaY = y2 - y;
            int deltaX = x2 - x;
            bool swap;

            // Swapping makes deltaX the longer axis, so each step moves exactly one tile on it and
            // the other axis moves by at most one.
            if (Math.Abs(deltaY) > Math.Abs(deltaX))
            {
                int temp = deltaY;
                deltaY = deltaX;
                deltaX = temp;
                swap = true;
            }
            else
            {
                swap = false;
            }

            int step = deltaX < 0 ? -1 : 1;
            // slope is the shorter axis's change per step; with deltaX zero both deltas are
            // zero and the loop never runs, so a same-tile line is always clear.
            float slope = deltaX == 0 ? deltaY : (deltaY / (float)deltaX);

            if (swap)
            {
                // In this branch i walks rows, and the column is x plus i times slope, truncated
                // toward zero.
                for (int i = 0; i != deltaX; i += step)
                {
                    if (tileMap.mapLayers[0].GetCellIndex((int)(x + i * slope), y + i).walkable != Walkability.Unknown)
                    {
                        return false;
                    }

                    for (int j = 0; j < tileMap.Crates.Count; j++)
                    {
                        Crate c = tileMap.Crates[j];
                        if (!c.Alive)
                        {
                            continue;
                        }


                        // Crate boxes are 32 by 32 centred on the crate position and are compared
                        // with the visited tile in pixels.
                        if (Collisions.BoundingBoxCheck(new DRRectangle((((int)(x + i * slope)) * 32), (((y + i)) * 32), 32, 32), new DRRectangle(((int)c.Position.X - 16), ((int)c.Position.Y - 16), 32, 32)))
                        {
                            return false;
                        }
                    }




                }
            }
            else
            {
                for (int i = 0; i != deltaX; i += step)
                {

                    if (tileMap.mapLayers[0].GetCellIndex(x + i, (int)(y + i * slope)).walkable != Walkability.Unknown)
                    {
                        return false;
                    }

                    for (int j = 0; j < tileMap.Crates.Count; j++)
                    {
                        Crate c = tileMap.Crates[j];
                        if (!c.Alive)
                        {
                            continue;
                        }


                        if (Collisions.BoundingBoxCheck(new DRRectangle(((x + i) * 32), ((int)(y + i * slope) * 32), 32, 32), new DRRectangle(((int)c.Position.X - 16), ((int)c.Position.Y - 16), 32, 32)))
                        {
                            return false;
                        }
                    }


                }
            }


            return true;
        }




        /// <summary>
        /// Decides whether the player is seen this step and updates SeenPlayer and LastSeenCount,
        /// so each call counts as one sighting check.
        /// </summary>
        bool AquireEnemy(Sprite player)
        {
          
            int distanceX = (int)Math.Abs(this.Position.X - player.Position.X);
            int distanceY = (int)Math.Abs(this.Position.Y - player.Position.Y);

            // The line runs from the tile 20 pixels up and left of the bot to the tile holding a
            // point 6 pixels above the player's position.
            int tileX1 = (int)(this.Position.X - 20) / 32;
            int tileY1 = (int)(this.Position.Y - 20) / 32;

            int tileX2 = (int)(player.Position.X) / 32;
            int tileY2 = (int)(player.Position.Y - 6) / 32;

            int seenRange = 340;
            int somewhatSeenRange = 150;


            //Draw a line from this monster to the player, and see if it collides with any walls.  
            //If it doesn't, then we can see the player.


            LastSeenCount++;

            // Before a first sighting the bot only looks the way it is patrolling.
            if ((!SeenPlayer) && (GoingRight) && (player.Position.X < this.Position.X))
            {
                return false;
            }
            else if ((!SeenPlayer) && (!GoingRight) && ((player.Position.X > this.Position.X)))
            {
                
                return false;
            }


            if (!SeenPlayer) // seen player means we have already seen the player, so make it easier to find player with broader view.
            {
                seenRange = 240;
                somewhatSeenRange = 70;
            }

            // Unseen, the player must be within 240 pixels across and 70 up or down; after a
            // sighting the box grows to 340 by 150.
            if ((distanceX < seenRange) && (distanceY < somewhatSeenRange))
            {

                if (LOS(tileX1, tileY1, tileX2, tileY2))
                {
                    SeenPlayer = true;
                    LastSeenCount = 0;



                    return true;
                }
                else
                {
                    // If the direct line is blocked, a second line from one tile higher is tried.
                    if (LOS(tileX1, tileY1 - 1, tileX2, tileY2))
                    {
                        SeenPlayer = true;
                        LastSeenCount = 0;
                        return true;
                    }
                }




            }

            // Failing the range or both lines forgets the player, so the next check uses the
            // narrower, facing-only rule again.
            SeenPlayer = false;
            return false;
        }
        #endregion








        /// <summary>
        /// Entry for each frame: the explosion updates even when dead, then the shield follows the
        /// bot, both animations advance, which may fire AnimationEvent and AnimationFinished, and
        /// finally one step of the current state runs.
        /// </summary>
        public override void UpdateCreature(Sprite player)
        {
            ExplosionAnimation.Update();
            if (!Alive)
            {
                return;
            }

            
            if (!IsDieing)
            {
                //update the Shield.
                BotShield.Position.X = Position.X;
                // The shield follows the body animation's part Y offset, raised 16 pixels, and
                // stays where it is while the bot is dying.
                BotShield.Position.Y = Position.Y + BotAnimation.GetPartYOffset() - 16;
            }
            BotShield.Update();
            BotAnimation.Update();

            // Values of MyState other than 0, 1 and 2 run no behaviour.
            switch (MyState)
            {
                case 0:
                    DoWander(player);
                    break;
                case 1:
                    DoCombat(player);
                    break;
                case 2:
                    DoGuard(player);
                    break;


            }
        }

    }
}
