/*
 * Implements a breakable yellow crate with five looks chosen by type 0 to 4, each with its own
 * idle and die animation names. A player attack that overlaps its box lowers Hits by the damage.
 * At zero or below the crate plays a sound and a one-shot die animation; otherwise it shows a
 * take-hit effect. When the die animation finishes, the crate becomes dead and may add a pickup to
 * the current map, depending on PowerUpDrop. A fresh Reset restores 3 hits, the idle look and
 * life.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using NorriNex;
using RobotRiot.Misc;
namespace RobotRiot
{
    public class YellowCrate : Crate
    {
        public YellowCrate(SpriteSheet tex, Vector2 position, int powerup, int type)
        {

            this.ThemeAtlas = tex;

            Alive = true;

            Position.X = position.X;
            Position.Y = position.Y;

            // The box is fixed here from the starting position: 32 wide and 40 tall, starting 16
            // px left of and 24 px above it.
            CollisionRect.X = (int)Position.X - 16;
            CollisionRect.Y = (int)Position.Y - 24;

            CollisionRect.Width = 32;
            CollisionRect.Height = 40;

            this.Type = type;

            this.IsDieing = false;
            CrateAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Crates", tex, this.AnimationFinished, this.AnimationEvent);

            // A type outside 0 to 4 leaves no animation set here.
            if (type == 0)
                this.CrateAnimation.SetAnimation("yellow1idle", true);
            else if (type == 1)
                this.CrateAnimation.SetAnimation("yellow2idle", true);
            else if (type == 2)
                this.CrateAnimation.SetAnimation("yellow3idle", true);
            else if (type == 3)
                this.CrateAnimation.SetAnimation("yellow4idle", true);
            else if (type == 4)
                this.CrateAnimation.SetAnimation("yellow5idle", true);

            this.PowerUpDrop = powerup;
        }

        private void AnimationFinished()
        {
            // Only the end of the die animation matters; other finished animations are ignored
            // because IsDieing is false.
            if (this.IsDieing == true)
            {

                this.Alive = false;
                this.IsDieing = false;

                // Drop codes: 1 is a wrench, 2 and 3 give the same blue diamond, and 4 to 7 give
                // PowerUp kinds 0 to 3 (code minus 4). Any other value drops nothing.
                if (this.PowerUpDrop == 1)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new Wrench(ThemeAtlas, new Vector2(Position.X, Position.Y)));
                }
                
                else if (this.PowerUpDrop == 2)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new BlueDiamond(ThemeAtlas, new Vector2(Position.X, Position.Y), true));
                }
                else if (this.PowerUpDrop == 3)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new BlueDiamond(ThemeAtlas, new Vector2(Position.X, Position.Y), true));
                }
                else if (this.PowerUpDrop == 4)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new PowerUp(ThemeAtlas, new Vector2(Position.X, Position.Y), 0));
                }
                else if (this.PowerUpDrop == 5)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new PowerUp(ThemeAtlas, new Vector2(Position.X, Position.Y), 1));
                }
                else if (this.PowerUpDrop == 6)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new PowerUp(ThemeAtlas, new Vector2(Position.X, Position.Y), 2));
                }
                else if (this.PowerUpDrop == 7)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new PowerUp(ThemeAtlas, new Vector2(Position.X, Position.Y), 3));
                }
            }
        }

        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            // An animation event named takehit triggers the same take-hit effect that a non-lethal
            // hit uses.
            if (e.name == "takehit") this.CrateAnimation.SetTakeHit();
        }

        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            // A dead or dying crate ignores hits, so the die animation cannot restart.
            if (!this.Alive || this.IsDieing)
                return false;

            bool val = Collisions.BoundingBoxCheck(rect, this.CollisionRect);
            if (val == true)
            {
                // Example: from 3 hits, a 2-damage attack leaves 1 and shows a take-hit; a second
                // such attack leaves -1 and starts the die animation.
                this.Hits -= dmg;

                if (this.Hits <= 0)
                {
                    AudioManager.PlayCue("smallexplosion");
                    this.IsDieing = true;


                    if (this.Type == 0)
                        this.CrateAnimation.SetAnimation("yellow1die", false);
                    else if (this.Type == 1)
                        this.CrateAnimation.SetAnimation("yellow2die", false);
                    else if (this.Type == 2)
                        this.CrateAnimation.SetAnimation("yellow3die", false);
                    else if (this.Type == 3)
                        this.CrateAnimation.SetAnimation("yellow4die", false);
                    else if (this.Type == 4)
                        this.CrateAnimation.SetAnimation("yellow5die", false);
                }
                else
                {
                    CrateAnimation.SetTakeHit();
                }
            }
            // Returns whether the attack box overlapped, whether or not the crate broke.
            return val;

        }

        public override void Reset(bool fresh)
        {
            // On a fresh reset only, Hits goes back to 3 along with the idle animation for the
            // crate's type and life.
            if (fresh)
            {
                IsDieing = false;
                this.Hits = 3;
                if (this.Type == 0)
                    this.CrateAnimation.SetAnimation("yellow1idle", true);
                else if (this.Type == 1)
                    this.CrateAnimation.SetAnimation("yellow2idle", true);
                else if (this.Type == 2)
                    this.CrateAnimation.SetAnimation("yellow3idle", true);
                else if (this.Type == 3)
                    this.CrateAnimation.SetAnimation("yellow4idle", true);
                else if (this.Type == 4)
                    this.CrateAnimation.SetAnimation("yellow5idle", true);
                this.Alive = true;
            }

        }
    }
}
