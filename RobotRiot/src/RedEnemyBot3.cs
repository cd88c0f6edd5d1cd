/*
 * A stationary red robot enemy that turns to face the player once it notices them. It absorbs 10
 * points of damage. HandlePlayerAttackCollision subtracts damage and, at zero, sets IsDieing and
 * plays a non-looping die animation. When any animation finishes, AnimationFinished runs. If the
 * bot is dying, it marks the bot dead, adds 2000 points and a floating score, and may spawn a
 * wrench or diamond pickup. While dying, the bot ignores hits, touches and movement blocking.
 * Fresh resets restore its start position.
 */
using System;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using RobotRiot.Tile_Engine;


namespace RobotRiot
{
    public class RedEnemyBot3 : Creature
    {
          private OdinAnimationSet BotAnimation;
         private DRRectangle CollisionRect;
        private Vector2 InitialLocation;
         private bool SeenPlayer;
        private int Hits; // how many hits it can take before dying
        private bool IsDieing;
          
        public RedEnemyBot3(SpriteSheet tex,Vector2 position, int distance)
            : base(tex, position,Vector2.Zero,0)
        {
            SeenPlayer = false;
            IsDieing = false;
            BotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Enemybot3",tex,AnimationFinished,AnimationEvent);
            ThemeAtlas = tex;
            Alive = true;
            InitialLocation.X = position.X;
            InitialLocation.Y = position.Y;
            BotAnimation.SetAnimation("Right", true);
            // Starts at 10, as Reset sets it.
            Hits = 10;
            // Collision box is 42 by 40 and centered on Position, spanning -21 to 21 and -20 to
            // 20. Every collision method adds Position to it.
            CollisionRect = new DRRectangle(-21, -20, 42, 40);
        }

        public override void Draw(Camera cam)
        {
            if (!Alive) return;
            BotAnimation.Animate(cam, Position);

        }
        /// <summary>
        /// A "dohit" event fired from inside an animation also plays the take-hit reaction.
        /// </summary>
        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            if (e.name == "dohit")
            {
                BotAnimation.SetTakeHit();
            }
        }

        /// <summary>
        /// Runs for every finished animation, but only acts while the bot is dying. Clearing
        /// IsDieing ensures the score and drop happen once.
        /// </summary>
        private void AnimationFinished()
        {
            if (IsDieing)
            {
                Alive = false;
                DataRegistry.Score.AddScore(2000);
                Vector2 loc = Vector2.Zero;
                loc.X = Position.X;
                loc.Y = Position.Y-15;
                DataRegistry.ScoreDisplayEngine.AddFloatingScore(2000, loc);
                IsDieing = false;
                // Drop odds: 40% wrench. Otherwise there is a 60% chance of a diamond, which is
                // 36% overall, leaving 24% with no drop.
                if (DataRegistry.Rand.NextDouble() < .4)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new Wrench(ThemeAtlas, new Vector2(Position.X, Position.Y)));
                }
                else
                {
                    if (DataRegistry.Rand.NextDouble() < .6)
                        DataRegistry.CurrentTileMap.Creatures.Add(new BlueDiamond(ThemeAtlas, new Vector2(Position.X, Position.Y), true));
                }
            }

        }
      

        override public bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {

            if (!Alive) return false;

            // A dying bot reports no collision, so further hits cannot restart the death or score
            // twice.
            if (IsDieing)
            {
                return false;
            }
            bool collides = Collisions.BoundingBoxCheck(rect, new DRRectangle((int)Position.X + CollisionRect.X, (int)Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));
            if (collides)
            {

                // With dmg 1, the bot dies on the tenth hit; a single hit of 10 or more kills it
                // at once.
                Hits -= dmg;
                if (Hits <= 0)
                {
                    AudioManager.PlayCue("smallexplosion");
                    IsDieing = true;
                    // A positive attack velocity plays "Die Left"; zero or negative plays "Die
                    // Right".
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
                    if (collides)
                    {
                        BotAnimation.SetTakeHit();
                    }
                }
            }
            return collides;
        }
        override public int GetPlayerHitOffsetX(bool leftside)
        {
            if (leftside) return -30; else return 35;
        }
        override public bool HandlePlayerCollision(DRRectangle rect)
        {
            if (!Alive) return false;
            if (IsDieing)
            {

                return false;
            }
            bool collides = Collisions.BoundingBoxCheck(rect, new DRRectangle((int)Position.X + CollisionRect.X, (int)Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));

            return collides;
        }

        /// <summary>
        /// A fresh reset restores everything. A non-fresh reset only restores Hits and leaves Alive
        /// and Position unchanged.
        /// </summary>
        override public void Reset(bool fresh)
        {
            if (fresh)
            {
                Alive = true;
                Position.X = InitialLocation.X;
                Position.Y = InitialLocation.Y;
                Hits = 10;
                SeenPlayer = false;
                BotAnimation.SetAnimation("Right", true);
                IsDieing = false;
            }
            else
            {
                Hits = 10;
            }
        }
        private void DoCombat(Sprite player)
        {
            bool acquired = AquireEnemy(player);
            if (!acquired) return;
            // Facing is updated only while the player stays acquired and the bot is not dying.
            if ((!IsDieing) && SeenPlayer)
            {
                {
                    if (player.Position.X > Position.X)
                    {
                        BotAnimation.SetAnimation("Right", true);
                    }
                    else
                        BotAnimation.SetAnimation("Left", true);
                }
            }
        }


        /// <summary>
        /// Uses two ranges. An unseen player must be within 250 pixels horizontally and 40
        /// vertically to be noticed. Once seen, the player is tracked out to 600 and 100. For
        /// example, a player 300 pixels away is not noticed but stays tracked if already seen.
        /// </summary>
        private bool AquireEnemy(Sprite player)
        {

            int Distance = (int)Math.Abs(Position.X - player.Position.X);
            int Height = (int)Math.Abs(Position.Y - player.Position.Y);
            int MaxDistance = 600;
            int MaxHeight = 100;
            if (SeenPlayer == false)
            {
                MaxDistance = 250;
                MaxHeight = 40;
            }
            if ((Distance < MaxDistance) && (Height < MaxHeight))
            {
                SeenPlayer = true;
                return true;
            }
            // Leaving the range clears SeenPlayer, so the player must come within the near range
            // again.
            SeenPlayer = false;
            return false;
        }


        public override bool BlocksPlayerMovement()
        {
            if (!Alive) return false;
            if (IsDieing)
            {

                return false;
            }
            return true;
        }
        override public DRRectangle GetEnemyCollisionRect()
        {
            return new DRRectangle((int)Position.X + CollisionRect.X, (int)Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height);
        }
        /// <summary>
        /// A dying bot is still alive here, so its die animation keeps advancing until
        /// AnimationFinished runs.
        /// </summary>
        override public void UpdateCreature(Sprite player)
        {
            if (!Alive) return;

            BotAnimation.Update();
            DoCombat(player);
        }
    }


    }
