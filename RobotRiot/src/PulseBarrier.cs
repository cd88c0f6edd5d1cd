/*
 * Runs a pulse barrier: a straight row of beam tiles between an emitter and a receiver, laid out
 * horizontally or vertically, that reports player collisions while it is on. The constructor reads
 * the layout and timing from a binary level stream, builds the collision strip and fills a pool of
 * Pulse objects. Each UpdateCreature call advances one frame of a cycle (off, on, switching off),
 * fires pulses at the emitter and moves them one tile per frame to the receiver. Draw renders that
 * state with sprite frames chosen by the counters the update keeps in 0..3. Pulses move from
 * AvailablePulses to ActivePulses when fired and back when they finish, with PulsesToRemove as a
 * staging list emptied at the end of each update and by Reset(true).
 */
using System.Collections.Generic;
using System.IO;
using NorriNex;
using Microsoft.Xna.Framework;
using RobotRiot.Misc;

namespace RobotRiot
{
    public class PulseBarrier : Creature
    {
        /// <summary>
        /// Thin strip along the barrier's full length, set once in the constructor and tested only
        /// while the barrier is on.
        /// </summary>
        DRRectangle CollisionRect;

        /// <summary>
        /// Beam tiles between the ends as read from the level; the drawn beam has NumberOfTiles + 2
        /// tiles, and pulses travel PulseCount 0..NumberOfTiles + 1.
        /// </summary>
        int NumberOfTiles;

        /// <summary>
        /// Frames the barrier stays fully on before it starts switching off; 0 turns timed toggling
        /// off.
        /// </summary>
        int ToggleOffEveryXFrames;

        /// <summary>
        /// Frames since the last burst started, counted only while on; a burst starts when it
        /// reaches BurstDelay.
        /// </summary>
        int BurstCount;
        int BurstDelay;
        /// <summary>
        /// Emitter animation frame, kept in 0..3 and advanced only during a burst sequence.
        /// </summary>
        int FrameCount;

        /// <summary>
        /// Receiver animation frame; a finished pulse sets it to 4 and the same update decrements
        /// it, so drawing sees 3, 2, 1, then 0.
        /// </summary>
        int RecieveCount;

        bool StartBurstSequence;
        /// <summary>
        /// True while the receiver animation is counting down.
        /// </summary>
        bool DoRecievePulse;

        bool Vertical;
        /// <summary>
        /// The off phase lasts until ShutoffCount exceeds this value.
        /// </summary>
        int OffDelay;
        bool SwitchingOff;
        /// <summary>
        /// Shared by the on timer and the off timer; each hands over by resetting it to 0.
        /// </summary>
        int ShutoffCount;
        bool IsSwitchedOff;
        /// <summary>
        /// Fade frame used to pick beam and pulse sprites while switching off; 0 is full strength,
        /// and it returns to 0 when the barrier is off.
        /// </summary>
        int SwitchingOffCount;
        bool ToggleOffFromEvent;
        /// <summary>
        /// -1 means no event; it also gives damage 4 and makes IgnoreInvunerability return false.
        /// </summary>
        int EventID;
        /// <summary>
        /// Once set, the off branch in UpdateCreature never turns the barrier back on, so an event
        /// shutdown lasts until Reset(true) clears it.
        /// </summary>
        bool HasDoneEventToggle;

        /// <summary>
        /// After construction the pool is only moved between these lists; no Pulse is allocated
        /// later.
        /// </summary>
        List<Pulse> AvailablePulses = new List<Pulse>();
        List<Pulse> ActivePulses = new List<Pulse>();
        List<Pulse> PulsesToRemove = new List<Pulse>();

        public override bool IgnoreInvunerability()
        {
            if (EventID == -1)
                return false;
            return true;
        }

        public override float GetBounceX()
        {
            return Position.X + 16;
        }

        public override int GetCollisionDamage()
        {
            if (EventID == -1)
                return 4;
            return 1;
        }

        /// <summary>
        /// Reset(true) puts the barrier back in its starting off state with every counter at zero,
        /// so it turns on again on the (OffDelay + 1)th update. The values read from the level are
        /// kept.
        /// </summary>
        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                HasDoneEventToggle = false;
                BurstCount = 0;
                SwitchingOff = false;
                SwitchingOffCount = 0;
                ShutoffCount = 0;
                IsSwitchedOff = true;
                StartBurstSequence = false;
                DoRecievePulse = false;
                RecieveCount = 0;
                FrameCount = 0;

                // Every active pulse is staged. The second loop then removes the front of
                // ActivePulses once per staged pulse, which empties the list because the counts
                // match.
                for (int i = 0; i < ActivePulses.Count; i++)
                {
                    PulsesToRemove.Add(ActivePulses[i]);
                }
                for(int i = 0;i < PulsesToRemove.Count; i++)
                {
                    AvailablePulses.Add(PulsesToRemove[i]);
                    ActivePulses.Remove(ActivePulses[0]);
                }
                PulsesToRemove.Clear();
            }
        }

        /// <param name="tex"> Texture </param>
        /// <param name="br"> Binary reader for the .bin file </param>
        public PulseBarrier(SpriteSheet tex, BinaryReader br)
            :base(tex, Vector2.Zero, Vector2.Zero, 0)
        {
            // Stream layout: x, y, tile count, vertical flag, toggle period, off delay, event
            // flag, event id; the reads must stay in this order.
            int x = br.ReadInt32();
            int y = br.ReadInt32();

            Position.X = x;
            Position.Y = y;

            ThemeAtlas = tex;
            BurstCount = 0;
            // BurstDelay is not read from the stream, so every barrier fires one pulse per 10
            // frames while on.
            BurstDelay = 10;
            FrameCount = 0;

            RecieveCount = 0;

            StartBurstSequence = false;
            DoRecievePulse = false;


            Vertical = false;
            ToggleOffEveryXFrames = 0;
            OffDelay = 0;

            SwitchingOff = false;
            ShutoffCount = 0;
            SwitchingOffCount = 0;
            IsSwitchedOff = true;
            ToggleOffFromEvent = false;
            EventID = -1;
            HasDoneEventToggle = false;
            
            // These reads overwrite the defaults assigned above.
            NumberOfTiles = br.ReadInt32();
            Vertical = br.ReadBoolean();
            ToggleOffEveryXFrames = br.ReadInt32();
            OffDelay = br.ReadInt32();
            ToggleOffFromEvent = br.ReadBoolean();
            EventID = br.ReadInt32();



            // Example: 25 tiles give 25 / 10 + 3 = 5 pooled pulses. A pulse stays active for
            // NumberOfTiles + 2 updates and one fires every 10 frames, so a barrier that stays on
            // has at most 3 active at once.
            int max = NumberOfTiles / 10 + 3;
            for(int i = 0;i < max;i++)
            {
                Pulse p = new Pulse();
                AvailablePulses.Add(p);
            }


            // Horizontal: the strip is 10 pixels high, moved 11 down, and 32 * (NumberOfTiles + 4)
            // pixels wide from Position.X, so 3 tiles give a width of 224; vertical swaps the
            // axes.
            CollisionRect.X = (int)Position.X;
            CollisionRect.Y = (int)Position.Y;
            if (Vertical)
            {
                CollisionRect.Width = 10;
                CollisionRect.X += 11;
                CollisionRect.Height = 32 * 4 + (32 * NumberOfTiles);
            }
            else
            {
                CollisionRect.Y += 11;
                CollisionRect.Height = 10;
                CollisionRect.Width = 32 * 4 + (32 * NumberOfTiles);
            }
        }

        /// <summary>
        /// Draws in layers: beam tiles and the pulses at either end first, then the emitter and
        /// receiver over them, then the pulses between the ends. The vertical branch repeats this
        /// on the Y axis, and while off only the emitter and receiver are drawn.
        /// </summary>
        public override void Draw(Camera cam)
        {
            DRRectangle selectRect = DRRectangle.Empty;
            Point drawLoc = Point.Zero;
            int xPlus = (int)Position.X;
            int yPlus = (int)Position.Y;
            if (!Vertical)
            {
                // The beam starts one tile past Position.
                xPlus += 32;

                drawLoc.Y = (int)(Position.Y - cam.position.Y);

                //Draw the beams
                if(!IsSwitchedOff)
                {
                    // Tile i lands at Position.X + 32 + 32 * i, so the last tile (i =
                    // NumberOfTiles + 1) sits at Position.X + 64 + 32 * NumberOfTiles, the
                    // receiver's x.
                    for (int i = 0; i < NumberOfTiles + 2; i++)
                    {
                        if (SwitchingOffCount == 0)
                            selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_beam");
                        else if (SwitchingOffCount == 1)
                            selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_beam1");
                        else if (SwitchingOffCount == 2)
                            selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_beam2");
                        else if (SwitchingOffCount == 3)
                            selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_beam3");

                        drawLoc.X = xPlus;
                        drawLoc.X = drawLoc.X - cam.position.X;
                        Textures.draw(ThemeAtlas.Texture, drawLoc, selectRect);
                        xPlus += 32;
                    }

                    //Draw the pulses
                    //Just head and tail
                    if (SwitchingOffCount == 0)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_pulse");
                    else if (SwitchingOffCount == 1)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_pulse2");
                    else if (SwitchingOffCount == 2)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_pulse3");
                    else if (SwitchingOffCount == 3)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_pulse4");

                    for (int i = 0; i < ActivePulses.Count; i++)
                    {
                        // PulseCount 0 is the first beam tile and NumberOfTiles + 1 is the
                        // receiver's position. These end pulses are drawn before the emitter and
                        // receiver, so those sprites are painted after them.
                        if (ActivePulses[i].PulseCount == 0 || ActivePulses[i].PulseCount == NumberOfTiles + 1)
                        {
                            // Example with 3 tiles: PulseCount 4 gives Position.X + 32 + 128 =
                            // Position.X + 160, the receiver's x.
                            drawLoc.X = (int)(Position.X + 32 + ActivePulses[i].PulseCount * 32);
                            drawLoc.X = drawLoc.X - cam.position.X;
                            Textures.draw(ThemeAtlas.Texture, drawLoc, selectRect);
                        }
                    }
                }


                xPlus = (int)Position.X;
                //Draw the emitter
                if (FrameCount == 0)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_on_left1");
                else if (FrameCount == 1)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_on_left2");
                else if (FrameCount == 2)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_on_left3");
                else if (FrameCount == 3)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_on_left4");

                // The emitter frame follows FrameCount, which the update keeps in 0..3, so one of
                // the four branches above always matches.
                drawLoc.X = (int)(Position.X - cam.position.X);
                drawLoc.Y = (int)(Position.Y - cam.position.Y);
                Textures.draw(ThemeAtlas.Texture, drawLoc, selectRect);

                //Draw the reciever
                xPlus = (int)(Position.X + 64 + (NumberOfTiles * 32));
                // RecieveCount is 0 except for the 3, 2, 1 countdown after a pulse arrives.
                if (RecieveCount == 0)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_on_right1");
                else if (RecieveCount == 1)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_on_right2");
                else if (RecieveCount == 2)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_on_right3");
                else if (RecieveCount == 3)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_on_right4");

                drawLoc.X = xPlus;
                drawLoc.X = drawLoc.X - cam.position.X;
                Textures.draw(ThemeAtlas.Texture, drawLoc, selectRect);


                // Pulses between the two ends are drawn after the emitter and receiver.
                if (!IsSwitchedOff)
                {
                    if (SwitchingOffCount == 0)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_pulse");
                    else if (SwitchingOffCount == 1)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_pulse2");
                    else if (SwitchingOffCount == 2)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_pulse3");
                    else if (SwitchingOffCount == 3)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_horizontal_pulse4");

                    for (int i = 0; i < ActivePulses.Count; i++)
                    {
                        // This test is the complement of the end test above, so each active pulse
                        // is drawn once per call while the barrier is on.
                        if (ActivePulses[i].PulseCount != 0 && ActivePulses[i].PulseCount != NumberOfTiles + 1)
                        {
                            drawLoc.X = (int)(Position.X + 32 + ActivePulses[i].PulseCount * 32);
                            drawLoc.X = drawLoc.X - cam.position.X;
                            Textures.draw(ThemeAtlas.Texture, drawLoc, selectRect);
                        }
                    }
                }
            }
            else
            {
                // Same layout as the horizontal branch with X and Y swapped; the beam starts one
                // tile below Position.
                yPlus += 32;

                drawLoc.X = (int)(Position.X - cam.position.X);

                //Draw the beams
                if(!IsSwitchedOff)
                {
                    for (int i = 0; i < NumberOfTiles + 2; i++)
                    {
                        if (SwitchingOffCount == 0)
                            selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_beam");
                        else if (SwitchingOffCount == 1)
                            selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_beam2");
                        else if (SwitchingOffCount == 2)
                            selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_beam3");
                        else if (SwitchingOffCount == 3)
                            selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_beam4");
                        drawLoc.Y = yPlus;
                        drawLoc.Y = drawLoc.Y - cam.position.Y;
                        Textures.draw(ThemeAtlas.Texture, drawLoc, selectRect);
                        yPlus += 32;
                    }

                    //Draw the pulses
                    //Just head and tail
                    if (SwitchingOffCount == 0)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_pulse");
                    else if (SwitchingOffCount == 1)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_pulse2");
                    else if (SwitchingOffCount == 2)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_pulse3");
                    else if (SwitchingOffCount == 3)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_pulse4");

                    for (int i = 0; i < ActivePulses.Count; i++)
                    {
                        if (ActivePulses[i].PulseCount == 0 || ActivePulses[i].PulseCount == NumberOfTiles + 1)
                        {
                            drawLoc.Y = (int)(Position.Y + 32 + ActivePulses[i].PulseCount * 32);
                            drawLoc.Y = drawLoc.Y - cam.position.Y;
                            Textures.draw(ThemeAtlas.Texture, drawLoc, selectRect);
                        }
                    }
                }

                yPlus = (int)Position.Y;
                //Draw the emitter
                if (FrameCount == 0)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_on_top1");
                else if (FrameCount == 1)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_on_top2");
                else if (FrameCount == 2)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_on_top3");
                else if (FrameCount == 3)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_on_top4");

                drawLoc.X = (int)(Position.X - cam.position.X);
                drawLoc.Y = (int)(Position.Y - cam.position.Y);
                Textures.draw(ThemeAtlas.Texture, drawLoc, selectRect);

                //Draw the reciever
                yPlus = (int)(Position.Y + 64 + (NumberOfTiles * 32));
                if (RecieveCount == 0)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_on_bottom1");
                else if (RecieveCount == 1)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_on_bottom2");
                else if (RecieveCount == 2)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_on_bottom3");
                else if (RecieveCount == 3)
                    selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_on_bottom4");

                // The receiver sits at Position.Y + 64 + 32 * NumberOfTiles, the same row as the
                // last beam tile.
                drawLoc.Y = yPlus;
                drawLoc.Y = drawLoc.Y - cam.position.Y;
                Textures.draw(ThemeAtlas.Texture, drawLoc, selectRect);

                if (!IsSwitchedOff)
                {
                    if (SwitchingOffCount == 0)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_pulse");
                    else if (SwitchingOffCount == 1)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_pulse2");
                    else if (SwitchingOffCount == 2)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_pulse3");
                    else if (SwitchingOffCount == 3)
                        selectRect = ThemeAtlas.GetSourceRectangle("barrier_vertical_pulse4");

                    for (int i = 0; i < ActivePulses.Count; i++)
                    {
                        if (ActivePulses[i].PulseCount != 0 && ActivePulses[i].PulseCount != NumberOfTiles + 1)
                        {
                            drawLoc.Y = (int)(Position.Y + 32 + ActivePulses[i].PulseCount * 32);
                            drawLoc.Y = drawLoc.Y - cam.position.Y;
                            Textures.draw(ThemeAtlas.Texture, drawLoc, selectRect);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Uses IsSwitchedOff rather than SwitchingOff, so the barrier still collides during the
        /// fade frames.
        /// </summary>
        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (!IsSwitchedOff && Collisions.BoundingBoxCheck(rect, CollisionRect))
                return true;
            return false;
        }


        /// <summary>
        /// AvailablePulses must not be empty here, because indexing an empty List throws
        /// ArgumentOutOfRangeException. PulseCount starts at -1 because the move loop in the same
        /// update raises it to 0, the first beam tile.
        /// </summary>
        private Pulse GetAvailablePulse()
        {
            Pulse p = AvailablePulses[0];
            p.xLocation = 0;
            p.PulseCount = -1;
            AvailablePulses.Remove(AvailablePulses[0]);
            return p;
        }

        public override bool UpdateDuringEventScroll()
        {
            if (ToggleOffFromEvent)
                return true;
            return false;
        }

        /// <summary>
        /// Each call is one frame. The blocks below run in order, so a state change made early in a
        /// call is seen by later blocks in the same call; for example, the frame that turns the
        /// barrier on also runs the on block.
        /// </summary>
        public override void UpdateCreature(Sprite player)
        {
            // The event is checked only while the barrier is on. Setting HasDoneEventToggle keeps
            // it off once the fade finishes.
            if(!IsSwitchedOff && ToggleOffFromEvent && DataRegistry.CurrentTileMap.EventIsSet(EventID))
            {
                HasDoneEventToggle = true;
                SwitchingOff = true;
            }



            //Pulse Barrier is switching off
            if(!IsSwitchedOff && SwitchingOff)
            {
                // The fade frames run 1, 2, 3; at 4 the barrier is off and its animation and burst
                // counters return to 0. Pulses in ActivePulses keep their PulseCount and resume
                // moving when the barrier turns on again.
                SwitchingOffCount++;
                if(SwitchingOffCount >= 4)
                {
                    SwitchingOffCount = 0;
                    IsSwitchedOff = true;
                    BurstCount = 0;
                    SwitchingOff = false;
                    FrameCount = 0;
                    RecieveCount = 0;
                }
            }


            //Check if its time to switch off the pulse branier for a period of time
            if(ToggleOffEveryXFrames != 0 && !SwitchingOff && !IsSwitchedOff)
            {
                // Example with ToggleOffEveryXFrames 60: ShutoffCount is checked at 0 through 60,
                // so switching off starts on the 61st fully on frame. Because the increment
                // follows the reset, ShutoffCount is already 1 when the off timer takes over.
                if(ShutoffCount >= ToggleOffEveryXFrames)
                {
                    SwitchingOff = true;
                    ShutoffCount = 0;
                }
                ShutoffCount++;
            }
                ///Pulse barrier is currently off
            if(IsSwitchedOff && !HasDoneEventToggle)
            {
                // Example with OffDelay 30 from a fresh start: ShutoffCount reaches 31 on the 31st
                // off frame and turns the barrier on. After a timed shutdown, the leftover count
                // from the timer above makes the off phase one frame shorter.
                ShutoffCount++;
                if(ShutoffCount > OffDelay)
                {
                    IsSwitchedOff = false;
                    ShutoffCount = 0;
                }
            }
            ///Pulse barrier is on
            if (!IsSwitchedOff)
            {
                //fire a pulse
                if (BurstCount >= BurstDelay)
                {
                    // BurstCount rises once per on frame, so a burst starts every 10 frames.
                    StartBurstSequence = true;
                    BurstCount = 0;
                }

                //Play burst animation in starting tile
                if (StartBurstSequence)
                {
                    // The emitter shows frames 1, 2 and 3; on the fourth call FrameCount returns
                    // to 0 and the pulse is launched.
                    FrameCount++;
                    if (FrameCount >= 4)
                    {
                        FrameCount = 0;
                        StartBurstSequence = false;

                        //Place burst pulse
                        //Start count
                        ActivePulses.Add(GetAvailablePulse());
                    }
                }

                //Move pulses
                for (int i = 0; i < ActivePulses.Count; i++)
                {
                    // A pulse at NumberOfTiles + 1 was shown at the receiver on the previous
                    // frame. It is staged for removal and starts the receiver animation. Its
                    // increment below does no harm, because GetAvailablePulse resets PulseCount
                    // when the pulse is reused.
                    if(ActivePulses[i].PulseCount >= NumberOfTiles + 1)
                    {
                        DoRecievePulse = true;
                        RecieveCount = 4;
                        PulsesToRemove.Add(ActivePulses[i]);
                    }
                    ActivePulses[i].PulseCount++;
                }


                if(DoRecievePulse)
                {
                    // Decrementing right after the set to 4 gives receiver frames 3, 2, 1, 0 over
                    // four calls.
                    RecieveCount--;
                    if(RecieveCount <= 0)
                    {
                        RecieveCount = 0;
                        DoRecievePulse = false;
                    }
                }


                // This removes the front of ActivePulses once per staged pulse. It works because
                // pulses are appended at PulseCount 0 and all advance together, so the finished
                // ones are always the oldest, at the front.
                for (int i = 0; i < PulsesToRemove.Count; i++)
                {
                    AvailablePulses.Add(PulsesToRemove[i]);
                    ActivePulses.Remove(ActivePulses[0]);
                }
                PulsesToRemove.Clear();


                // BurstCount keeps counting during the burst animation, so the 10-frame spacing
                // runs from one burst start to the next.
                BurstCount++;
            }
        }

    }
}
