/*
 * Implements a checkpoint the player activates by touching it, with the single active checkpoint
 * kept in DataRegistry. A touch makes it active when it is not already the registered one and no
 * Close animation is playing. That raises CheckPointFlagged and sets every other checkpoint in the
 * map to inactive. StartRespawn plays Spawning, whose end marks the respawn complete and plays
 * Close; the end of Close switches the animation to Active. A checkpoint built or reset as the
 * starting one registers itself as active but still shows its inactive animation.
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
    public class CheckPoint:Creature
    {

        public int SequenceNumber;
        private Vector2 InitialLocation;
        private bool IsRespawning;
        private bool DoorClosing;
        private bool OriginalStart;
        private bool IsShowingMsg;
        private bool RemoveMessage;
        private float MsgAlpha;

        private DRRectangle CollisionRect;

        private OdinAnimationSet CheckPointAnimation;
        

        public override bool BackgroundRender()
        {
            return true;
        }

        public CheckPoint(SpriteSheet tex, Vector2 position, bool active, int number): base(tex, position, Vector2.Zero, 0)
        {
            this.IsRespawning = false;
            this.DoorClosing = false;
            this.OriginalStart = false;
            this.IsShowingMsg = false;
            this.RemoveMessage = false;

            this.CheckPointAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CheckPoint", tex, this.AnimationFinished, null);

            this.Alive = true;

            // Remembered so that Reset can restore the starting checkpoint.
            this.OriginalStart = active;
            this.InitialLocation.X = position.X;
            this.InitialLocation.Y = position.Y;

            this.SequenceNumber = number;

            this.MsgAlpha = 0.1f;

            // Both branches show the Inactive animation. Only a starting checkpoint also registers
            // itself as DataRegistry.ActiveCheckPoint, which replaces any checkpoint registered
            // before it.
            if (!active)
            {
                CheckPointAnimation.SetAnimation("Inactive", true);
            }
            else
            {
                CheckPointAnimation.SetAnimation("Inactive", true);
                DataRegistry.ActiveCheckPoint = this;
            }

            // HandlePlayerCollision recomputes X and Y from Position before every test, so only
            // the 47 x 52 size set here lasts.
            CollisionRect.X = (int)(position.X + 23.5f);
            CollisionRect.Y = (int)(position.Y + 26);
            CollisionRect.Width = 47;
            CollisionRect.Height = 52;

            IsShowingMsg = false;
            RemoveMessage = false;
        }

        //Sets the animation to active
        public void SetActive()
        {
            CheckPointAnimation.SetAnimation("Active", true);
        }

        public void SetInactive()
        {
            CheckPointAnimation.SetAnimation("Inactive", true);
        }

        //RESETS the Check POINTS
        public override void Reset(bool fresh)
        {
            // A non-fresh reset changes nothing. A fresh one sets every checkpoint to Inactive and
            // puts the starting one back into DataRegistry; other checkpoints leave the registry
            // as it is.
            if (!fresh) return;

            if (!this.OriginalStart)
            {
                CheckPointAnimation.SetAnimation("Inactive", true);
            }
            else
            {
                CheckPointAnimation.SetAnimation("Inactive", true);
                DataRegistry.ActiveCheckPoint = this;
            }
        }

        //called when an animation finishes
        private void AnimationFinished()
        {
            // Drives the respawn sequence. The end of Spawning starts Close and reports
            // RespawnComplete, and the end of Close loops Active. When neither flag is set, it
            // does nothing.
            if (this.IsRespawning)
            {
                IsRespawning = false;
                DoorClosing = true;
                CheckPointAnimation.SetAnimation("Close", false);
                DataRegistry.RespawnComplete = true;
            }
            else if (this.DoorClosing)
            {
                this.DoorClosing = false;
                this.CheckPointAnimation.SetAnimation("Active", true);
            }
        }

        /// <summary>
        /// Begins the one-shot Spawning animation; AnimationFinished carries the sequence on from
        /// there.
        /// </summary>
        public void StartRespawn()
        {
            IsRespawning = true;
            CheckPointAnimation.SetAnimation("Spawning", false);
        }

        //draws the render
        public override void Draw(Camera cam)
        {
            CheckPointAnimation.Animate(cam, Position);
        }

        //Updates all the other check points so only one is active
        public void UpdateOtherCheckPoints()
        {
            // Sets every other checkpoint in the current map to the Inactive animation without
            // changing DataRegistry.
            TileMap map = DataRegistry.CurrentTileMap;

            for (int c = 0; c < map.Creatures.Count; c++)
            {
                if (map.Creatures[c] is CheckPoint && map.Creatures[c] != this)
                {
                    CheckPoint p = (CheckPoint)map.Creatures[c];
                    p.SetInactive();
                }
            }

        }

        //Sees if the player has hit the CHECK POINT
        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            // The box starts 23 px left of and 26 px above Position and is 47 wide by 52 tall, so
            // it spans about Position ± 23 by ± 26.
            CollisionRect.X = (int)(Position.X-23);
            CollisionRect.Y = (int)(Position.Y-26);

            //If there was a checkpoint already and someone tries changing it fix that.
            TileMap map = DataRegistry.CurrentTileMap;
            
            //This is how we detect a hit. Pretty easy
            bool colVal = Collisions.BoundingBoxCheck(rect, CollisionRect);
            // Activation needs a touch, no Close animation playing, and this not already being the
            // registered checkpoint. Because of the last condition, standing on the active
            // checkpoint does not re-trigger it every frame.
            if (colVal == true && this.DoorClosing == false && DataRegistry.ActiveCheckPoint != this)
            {
                this.SetActive();
                DataRegistry.CheckPointFlagged = true;
                DataRegistry.ActiveCheckPoint = this;

                for (int c = 0; c < map.Creatures.Count; c++)
                {
                    if (map.Creatures[c] is CheckPoint && map.Creatures[c] != this)
                    {
                        CheckPoint p = (CheckPoint)map.Creatures[c];
                        p.SetInactive();
                    }
                }
            }
            else if (colVal == true)
            {
                // Touching while already active or closing: the message shows only while the
                // selected ship (0, 1 or 2) has its own level counter at 0. MsgAlpha restarts from
                // 0.1 if it had faded to zero or below.
                if ((DataRegistry.SelectedShip == 0 && DataRegistry.CurrentGreyLevel == 0) ||
                    (DataRegistry.SelectedShip == 1 && DataRegistry.CurrentPurpleLevel == 0) ||
                    (DataRegistry.SelectedShip == 2 && DataRegistry.CurrentRedLevel == 0))
                {
                    this.IsShowingMsg = true;
                    this.RemoveMessage = false;
                    if (this.MsgAlpha <= 0.0f) this.MsgAlpha = 0.1f;
                }
            }
            else if(colVal == false && this.IsShowingMsg)
            {
                this.IsShowingMsg = false;
                this.RemoveMessage = true;
            }
            
            // Returns false in every case.
            return false;
        }

        

        //updates the checkpoint animation
        public override void UpdateCreature(Sprite player)
        {
            this.CheckPointAnimation.Update();
        }

    }
}
