/*
 * Animates a two-panel purple door that blocks player attacks only while it is switched on, and
 * switches it from the player's horizontal position or from a tile-map event. UpdateCreature picks
 * a direction and then steps switchStage between 0 and 5, one step every two updates. Draw reads
 * switchStage to slide the upper and lower panels 15 pixels apart per stage, and
 * HandlePlayerAttackCollision reads IsOff. The constructor's dis argument selects the mode: 0 and
 * 1 are two opposite player-position rules, and any value above 1 is used as the event id. Reset
 * marks the door off and re-arms event doors.
 */
namespace RobotRiot
{
    using NorriNex;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using RobotRiot.Misc;

    public class DoorPurpleOneWay : Creature
    {   
        /// <summary>
        /// A 12-wide, 128-tall box at Position.X plus 9, set once in the constructor and never read
        /// or moved in this class.
        /// </summary>
        public DRRectangle CollisionRect;

        /// <summary>
        /// A 25-wide box with the same origin, so it ends at X plus 34 instead of X plus 21; this
        /// is the box HandlePlayerAttackCollision tests.
        /// </summary>
        public DRRectangle myRectBullets;

        /// <summary>
        /// While true, attacks pass through. It stays true for the whole switching-on slide, and
        /// false for the whole switching-off slide.
        /// </summary>
        public bool IsOff;

        /// <summary>
        /// Set only when switching on finishes; Draw then shows both panels at their stage-0
        /// resting offsets.
        /// </summary>
        private bool IsIdle;

        private bool IsSwitchingOff;

        private bool IsSwitchingOn;

        /// <summary>
        /// Counts updates so that switchStage moves once every 2 updates; a full move across 5
        /// stages therefore takes 10 updates.
        /// </summary>
        private int switchCount;

        /// <summary>
        /// Stage 0 puts the panels at rest. Stage 5 moves each panel 75 pixels away from rest, 15
        /// per stage.
        /// </summary>
        private int switchStage;

        /// <summary>
        /// The raw dis argument. A value of 0 or 1 selects a player-position rule, and any value
        /// above 1 is also copied into EventID.
        /// </summary>
        private int TrigDistance;

        private bool EventTriggered;

        private int EventID;

        /// <summary>
        /// Latches once the event has been seen, so the opening runs only once per Reset.
        /// </summary>
        private bool EventHasTriggerd;

        public DoorPurpleOneWay(SpriteSheet tex, Vector2 position, int dis)
            : base(tex, position, Vector2.Zero, 0)
        {
            this.IsSwitchingOff = false;
            this.IsSwitchingOn = false;
            this.EventTriggered = false;
            this.EventHasTriggerd = false;
            this.switchCount = 0;
            this.switchStage = 0;

            this.IsOff = false;
            this.IsSwitchingOff = false; 

            this.IsIdle = false;

            this.ThemeAtlas = tex;

            this.Alive = true;

            CollisionRect.Width = 12f;
            CollisionRect.Height = 128f;
            CollisionRect.X = (int)(this.Position.X + 9f);
            CollisionRect.Y = (int)(this.Position.Y);

            myRectBullets.Width = 25f;
            myRectBullets.Height = 128f;
            myRectBullets.X = (int)(this.Position.X + 9f);
            myRectBullets.Y = (int)(this.Position.Y);

            // -1 means no event; only a dis above 1 replaces it.
            this.EventID = -1;
            this.TrigDistance = dis;
            if (this.TrigDistance > 1)
            {
                this.EventTriggered = true;
                this.EventID = this.TrigDistance;
            }

            // An event door starts switching on at stage 0, so its first UpdateCreature finishes
            // the slide at once: the door is on and drawn at rest from that update. A non-event
            // door starts off and is not drawn until its player rule turns it on.
            if (this.EventTriggered == true)
            {
                this.IsSwitchingOn = true;
                this.IsOff = true;
            }
            else
            {
                this.IsOff = true;
            }
        }

        /// <summary>
        /// Marks the door off and sets stage and count back to 0. An event door also clears its
        /// latch and re-arms switching on, which, as in the constructor, completes on the next
        /// update. The fresh argument is not read.
        /// </summary>
        public override void Reset(bool fresh)
        {
            this.IsOff = true;
            this.IsSwitchingOff = false;

            if (this.EventTriggered == true)
            {
                this.EventHasTriggerd = false;
                this.IsSwitchingOn = true;
                this.IsOff = true;
            }

            this.switchCount = 0;
            this.switchStage = 0;

            this.IsIdle = false;

            this.Alive = true;
        }

        public override bool BackgroundRender()
        {
            return true;
        }

        /// <summary>
        /// 6 and 24 lie just outside the 9-to-21 span that CollisionRect covers relative to
        /// Position.X.
        /// </summary>
        public override int GetPlayerHitOffsetX(bool leftside)
        {
            if(leftside)
                return 6;

            return 24;
        }

        /// <summary>
        /// Draws the top frame piece at Position and the bottom piece 96 pixels lower, both
        /// unscaled and shifted into screen space by the camera. The bottom piece reuses the width
        /// and height set for the top piece.
        /// </summary>
        public override void DrawForeGround(Camera cam)
        {
            DRRectangle SourceRectanglechange = this.ThemeAtlas.GetSourceRectangle("doorframe_top");
            DRRectangle destination = DRRectangle.Empty;
            destination.X = (int)(this.Position.X - cam.position.X);
            destination.Y = (int)(this.Position.Y - cam.position.Y);
            destination.Width = SourceRectanglechange.Width;
            destination.Height = SourceRectanglechange.Height;
            Textures.draw(this.ThemeAtlas.Texture, destination, SourceRectanglechange, new Color(255, 255, 255, 255));

            SourceRectanglechange = this.ThemeAtlas.GetSourceRectangle("doorframe_bottom");
            destination.X = (int)(this.Position.X - cam.position.X);
            destination.Y = (int)(this.Position.Y + 96 - cam.position.Y);
            Textures.draw(this.ThemeAtlas.Texture, destination, SourceRectanglechange, new Color(255, 255, 255, 255));
        }

        /// <summary>
        /// Nothing is drawn while the door is off and not sliding. Both sliding branches use the
        /// same offsets, so the direction of the slide comes only from switchStage rising or
        /// falling. Example: at stage 3 the lower panel sits at Y+64+45 and the upper panel at
        /// Y-18-45.
        /// </summary>
        public override void Draw(Camera cam)
        {
            DRRectangle SourceRectanglechange = this.ThemeAtlas.GetSourceRectangle("doorlower");
            DRRectangle destination = DRRectangle.Empty;
            if (this.IsIdle == true)
            {
                destination.X = (int)(this.Position.X + 10 - cam.position.X);
                destination.Y = (int)(this.Position.Y + 64 - cam.position.Y);
                destination.Width = SourceRectanglechange.Width;
                destination.Height = SourceRectanglechange.Height;
                Textures.draw(this.ThemeAtlas.Texture, destination, SourceRectanglechange, new Color(255, 255, 255, 255));

                SourceRectanglechange = this.ThemeAtlas.GetSourceRectangle("doorupper");
                destination.X = (int)(this.Position.X + 10 - cam.position.X);
                destination.Y = (int)(this.Position.Y - 18 - cam.position.Y);
                destination.Width = SourceRectanglechange.Width;
                destination.Height = SourceRectanglechange.Height;
                Textures.draw(this.ThemeAtlas.Texture, destination, SourceRectanglechange, new Color(255, 255, 255, 255));
            }
            else if (this.IsSwitchingOff == true)
            {
                SourceRectanglechange = this.ThemeAtlas.GetSourceRectangle("doorlower");
                destination.X = (int)(this.Position.X + 10 - cam.position.X);
                destination.Y = (int)(this.Position.Y + 64 + 15 * this.switchStage - cam.position.Y);
                destination.Width = SourceRectanglechange.Width;
                destination.Height = SourceRectanglechange.Height;
                Textures.draw(this.ThemeAtlas.Texture, destination, SourceRectanglechange, new Color(255, 255, 255, 255));

                SourceRectanglechange = this.ThemeAtlas.GetSourceRectangle("doorupper");
                destination.X = (int)(this.Position.X + 10 - cam.position.X);
                destination.Y = (int)(this.Position.Y - 18 - 15 * this.switchStage - cam.position.Y);
                destination.Width = SourceRectanglechange.Width;
                destination.Height = SourceRectanglechange.Height;
                Textures.draw(this.ThemeAtlas.Texture, destination, SourceRectanglechange, new Color(255, 255, 255, 255));
            }
            else if (this.IsSwitchingOn == true)
            {
                SourceRectanglechange = this.ThemeAtlas.GetSourceRectangle("doorlower");
                destination.X = (int)(this.Position.X + 10 - cam.position.X);
                destination.Y = (int)(this.Position.Y + 64 + 15 * this.switchStage - cam.position.Y);
                destination.Width = SourceRectanglechange.Width;
                destination.Height = SourceRectanglechange.Height;
                Textures.draw(this.ThemeAtlas.Texture, destination, SourceRectanglechange, new Color(255, 255, 255, 255));

                SourceRectanglechange = this.ThemeAtlas.GetSourceRectangle("doorupper");
                destination.X = (int)(this.Position.X + 10 - cam.position.X);
                destination.Y = (int)(this.Position.Y - 18 - 15 * this.switchStage - cam.position.Y);
                destination.Width = SourceRectanglechange.Width;
                destination.Height = SourceRectanglechange.Height;
                Textures.draw(this.ThemeAtlas.Texture, destination, SourceRectanglechange, new Color(255, 255, 255, 255));
            }
        }

        /// <summary>
        /// Attacks are blocked only while the door is alive and on. A hit is a box overlap with
        /// myRectBullets, and fresh, velocity and dmg do not change the result.
        /// </summary>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            if (this.Alive == false || this.IsOff == true)
            {
                return false;
            }
            return Collisions.BoundingBoxCheck(rect, myRectBullets);
        }

        public override void UpdateCreature(Sprite player)
        {
            // With dis 0, the door turns on once the player is more than 10 pixels left of
            // Position.X and off once the player is more than 15 pixels right of it. With dis 1
            // the rule is mirrored: on past 25 to the right, off past 5 to the left. The gap
            // between the two thresholds stops the door toggling while the player stands in the
            // doorway.
            if (this.EventTriggered == false)
            {
                if (this.TrigDistance == 0)
                {
                    if ((player.Position.X < this.Position.X - 10.0f) && this.IsOff == true)
                    {
                        this.IsIdle = false;
                        this.IsSwitchingOn = true;
                        // A door that is off at stage 0, as after construction or Reset, jumps to
                        // stage 5 so the panels slide in from fully apart. Once a slide is under
                        // way, its stage is kept.
                        if (this.switchStage == 0)
                        {
                            this.switchStage = 5;
                        }
                    }
                    else if ((player.Position.X > this.Position.X + 15.0f) && this.IsOff == false)
                    {
                        this.IsIdle = false;
                        this.IsSwitchingOff = true;
                        // Rewinds a stage of 5 or more to 0, so the opening slide starts with the
                        // panels at rest.
                        if (this.switchStage >= 5)
                        {
                            this.switchStage = 0;
                        }
                    }
                }
                if (this.TrigDistance == 1)
                {
                    if ((player.Position.X > this.Position.X + 25.0f) && this.IsOff == true)
                    {
                        this.IsIdle = false;
                        this.IsSwitchingOn = true;
                        if (this.switchStage == 0)
                        {
                            this.switchStage = 5;
                        }
                    }
                    else if ((player.Position.X < this.Position.X - 5.0f) && this.IsOff == false)
                    {
                        this.IsIdle = false;
                        this.IsSwitchingOff = true;
                        if (this.switchStage >= 5)
                        {
                            this.switchStage = 0;
                        }
                    }
                }
            }
            else // event trigger
            {
                // The event is checked on every update until it is first found set. The latch then
                // stops further checks, and the door opens once.
                if(this.EventHasTriggerd == false && this.EventTriggered == true && DataRegistry.CurrentTileMap.EventIsSet(this.EventID) == true)
                {
                    this.EventHasTriggerd = true;
                    this.IsIdle = false;
                    this.IsSwitchingOff = true;
                    if (this.switchStage >= 5)
                    {
                        this.switchStage = 0;
                    }
                }
            }

            // The stage rises every second update. Reaching 5 ends the opening: the door is off
            // and is no longer drawn.
            if (this.IsSwitchingOff == true)
            {
                this.switchCount++;
                if (this.switchCount >= 2)
                {
                    this.switchCount = 0;
                    this.switchStage++;
                }
                if(this.switchStage >= 5)
                {
                    this.IsSwitchingOff = false;
                    this.IsOff = true;
                    this.IsIdle = false;
                }
            }

            // The stage falls every second update. Reaching 0 ends the closing: the door turns on,
            // so attacks are blocked, and Draw shows the panels at rest.
            if (this.IsSwitchingOn == true)
            {
                this.switchCount++;
                if (this.switchCount >= 2)
                {
                    this.switchCount = 0;
                    this.switchStage--;
                }
                if (this.switchStage <= 0)
                {
                    this.IsSwitchingOn = false;
                    this.IsOff = false;
                    this.IsIdle = true;
                }
            }
        }  
    }
}
