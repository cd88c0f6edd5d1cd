/*
 * Resolves one frame of the player bot's collisions, first against the objects in
 * tileMap.Creatures and then against the tile map's first layer, and separately puts the bot back
 * at a start point after a death or a new run. HandleCollisions adjusts Bot.Position and velocity
 * in place, sets grounding, platform and conveyor flags, and applies damage or starts a death
 * through DataRegistry, Anims and AudioManager. Grounding depends on previousBottom, which the
 * method stores at the end of each call and reads in the landing tests of the next call, so it
 * expects one call per frame. RespawnBot clears the same flags and calls Reset on every creature,
 * with extra resets when fresh is true.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NorriNex;
using RobotRiot.Tile_Engine;
using RobotRiot.Misc;
namespace RobotRiot
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Returns true only when the bot is squeezed, either by a stomper while standing on
        /// something or by a ceiling tile while riding a platform; every other path returns false,
        /// because UpdateScores is never set. Object collisions run before tile collisions, so a
        /// tile can still move the bot after an object has placed it.
        /// </summary>
        private bool HandleCollisions()
        {
            // While the death sequence runs, no collisions are resolved and false is returned.
            if (isDieing)
                return false;
            // Last frame's grounding is saved before the flags below are reset for this frame;
            // isOnGround itself is only cleared at the end if no object or tile grounded the bot.
            wasOnGround = isOnGround;
            OnPlatformID = -1;
            int PlatformToTrack = 0;
            bool Grounded = false;
            canJump = true;
            isOnPlatform = false;
            bool UpdateScores = false;
            float depth = 0;
            // -1 means no moving platform is being tracked; a flying or purple platform the bot
            // lands on replaces it with that platform's last Y, read by the ceiling test further
            // down.
            float PusherPosition = -1;

            int botheight = 0;

            OnConveyorBelt = false;

            Vector2 depth2;
            // Each creature is tested by its runtime type, and a creature goes through every block
            // whose type test it passes. A continue in the crate or door blocks skips all
            // remaining checks for that creature.
            for (int i = 0; i < tileMap.Creatures.Count; i++)
            {
                //Crate collision here
                if (tileMap.Creatures[i] is Crate)
                {
                    // Crates act as solid blocks, landable from above and pushing the bot
                    // sideways.
                    Crate rb = ((Crate)tileMap.Creatures[i]);

                    if (!rb.Alive)
                        continue;

                    // Landing is only tested while falling (positive Y velocity) or already
                    // grounded, so a rising jump passes up through the top of the crate.
                    if (velocity.Y > 0 || isOnGround)
                    {
                        // Left foot probe, a 1 px wide strip 7 px left of the bot's centre
                        // starting 10 px below it. The code adds the returned depth to the bot's
                        // position to separate the two rectangles, so a negative Y depth means the
                        // bot overlaps from above.
                        depth2 = Collisions.GetIntersectionDepth(new DRRectangle(Bot.Position.X - 7.0f, Bot.Position.Y + 10, 1, botheight), rb.CollisionRect);

                        // The landing counts only if last frame's bottom was no more than 20 px
                        // below the crate top; the Y is truncated to a whole pixel after the snap.
                        if (depth2.Y < 0 && (previousBottom <= rb.CollisionRect.Y + 20))
                        {
                            // on top
                            Bot.Position.Y = (int)(Bot.Position.Y + depth2.Y);
                            velocity.Y = 0;
                            isOnGround = true;
                            Grounded = true;
                            FallingCount = 0;
                            didJump = false;
                            JumpCount = 0;
                        }

                        // Right foot probe, the mirror of the left one; either foot alone can land
                        // the bot on the edge of a crate.
                        depth2 = Collisions.GetIntersectionDepth(new DRRectangle(Bot.Position.X + 7.0f, Bot.Position.Y + 10, 1, botheight), rb.CollisionRect);

                        if (depth2.Y < 0 && (previousBottom <= rb.CollisionRect.Y + 20))
                        {
                            // on top
                            Bot.Position.Y = (int)(Bot.Position.Y + depth2.Y);
                            velocity.Y = 0;
                            isOnGround = true;
                            Grounded = true;
                            FallingCount = 0;
                            didJump = false;
                            JumpCount = 0;
                        }
                    }

                    // Side push uses the full bot rectangle and applies only when last frame's
                    // bottom was more than 20 px below the crate top, so a bot standing on the
                    // crate is not shoved off by its own overlap.
                    depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), rb.CollisionRect);
                    if (depth2.X > 0 || depth2.X < 0)
                    {

                        if (!(previousBottom <= rb.CollisionRect.Y + 20))
                        {
                            // hit a wall
                            Bot.Position.X += depth2.X;

                            velocity.X = 0;
                        }
                    }

                }

                if (tileMap.Creatures[i] is ConveyorBelt)
                {
                    // Conveyor belts combine a ceiling bump from below, the same two-foot landing
                    // as crates, and a side push.
                    ConveyorBelt cb = (ConveyorBelt)(tileMap.Creatures[i]);

                    // PlayerIsOn is cleared first so only a belt actually stood on this frame
                    // reports it.
                    cb.PlayerIsOn = false;
                    // Rising and airborne into the belt's underside: a positive Y depth means the
                    // bot is below, so it is pushed down past the overlap plus 4 px and given a
                    // small downward velocity to end the jump.
                    if (velocity.Y < 0 && !isOnGround)
                    {
                        depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), cb.CollisionRect);

                        if (depth2.Y > 0)
                        {
                            velocity.Y = 1;

                            Bot.Position.Y += (Math.Abs(depth2.Y) + 4);
                        }
                    }

                    if (velocity.Y > 0 || isOnGround)
                    {
                        //Check bottom left of player
                        depth2 = Collisions.GetIntersectionDepth(new DRRectangle(Bot.Position.X - 7.0f, Bot.Position.Y + 10, 1, botheight), cb.CollisionRect);

                        if (depth2.Y < 0 && (previousBottom <= cb.CollisionRect.Y + 20))
                        {
                            
                            Bot.Position.Y = (int)(Bot.Position.Y + depth2.Y);

                            velocity.Y = 0;
                            isOnGround = true;
                            Grounded = true;
                            isOnPlatform = true;
                            cb.PlayerIsOn = true;
                            WasOnConveyor = true;
                            FallingCount = 0;
                            didJump = false;
                            OnConveyorBelt = true;
                            // ConveyorGoingLeft copies the belt's Reverse flag, so the last belt
                            // landed on this frame decides the carry direction.
                            if (cb.Reverse)
                                ConveyorGoingLeft = true;
                            else
                                ConveyorGoingLeft = false;
                            JumpCount = 0;
                        }

                        //Check bottom right of player
                        depth2 = Collisions.GetIntersectionDepth(new DRRectangle(Bot.Position.X + 7.0f, Bot.Position.Y + 10, 1, botheight), cb.CollisionRect);

                        if (depth2.Y < 0 && (previousBottom <= cb.CollisionRect.Y + 20))
                        {
                            
                            Bot.Position.Y = (int)(Bot.Position.Y + depth2.Y);

                            velocity.Y = 0;
                            isOnGround = true;
                            Grounded = true;
                            isOnPlatform = true;
                            WasOnConveyor = true;
                            cb.PlayerIsOn = true;
                            FallingCount = 0;
                            OnConveyorBelt = true;
                            if (cb.Reverse)
                                ConveyorGoingLeft = true;
                            else
                                ConveyorGoingLeft = false;
                            didJump = false;
                            JumpCount = 0;
                        }
                    }

                    // Same side-push rule as crates, with the 20 px margin below the belt top.
                    depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), cb.CollisionRect);
                    if (depth2.X > 0 || depth2.X < 0)
                    {

                        if (!(previousBottom <= cb.CollisionRect.Y + 20))
                        {
                            // hit a wall
                            Bot.Position.X += depth2.X;

                            velocity.X = 0;
                        }
                    }

                }

                //Twirling platform here.
                if (tileMap.Creatures[i] is TwirlingPlatform)
                {
                    TwirlingPlatform t = (TwirlingPlatform)(tileMap.Creatures[i]);

                    // A platform with Twirling set and TwirlCount above 1 is skipped entirely, so
                    // the bot can fall through it during that phase.
                    if (t.Twirling && t.TwirlCount > 1)
                        continue;

                    if (velocity.Y > 0 || isOnGround)
                    {
                        // Unlike crates and belts, the landing test uses the whole bot rectangle
                        // rather than the foot probes.
                        depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), t.CollisionRect);

                        // The margin is written the other way round: last frame's bottom may be up
                        // to 32 px below the platform top. OnPlatformID 255 is shared by all the
                        // moving platform kinds below.
                        if (depth2.Y < 0 && (previousBottom - 32 <= t.CollisionRect.Y))
                        {
                            Bot.Position.Y = (int)(Bot.Position.Y + depth2.Y);
                            velocity.Y = 0;
                            isOnGround = true;
                            Grounded = true;
                            isOnPlatform = true;
                            OnPlatformID = 255;
                            FallingCount = 0;
                            didJump = false;
                            JumpCount = 0;
                        }
                    }

                }

                //Stomper collison goes here.
                if (tileMap.Creatures[i] is Stomper)
                {
                    Stomper st = (Stomper)(tileMap.Creatures[i]);

                    // Stomper contact from below counts only when the bot is under it (positive Y
                    // depth) and overlaps it by more than 10 px horizontally, so a brush against
                    // its side is handled by the wall push further down instead.
                    depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), st.GetEnemyCollisionRect());

                    if (depth2.Y > 0 && Math.Abs(depth2.X) > 10)
                    {
                        // Because depth2.Y is positive here, the depth always gets 0.1 added as a
                        // small extra push.
                        depth = depth2.Y;
                        if (depth2.Y < 0)
                            depth -= 0.1f;
                        else
                            depth += 0.1f;

                        // Pressed from above while standing on something, the bot is squeezed: the
                        // method returns at once without resolving the remaining creatures or
                        // tiles.
                        if (isOnGround)
                        {
                            return true;
                        }

                        // In the air the bot is pushed below the stomper by the overlap plus 5 px
                        // and set falling.
                        velocity.Y = 1;
                        Bot.Position.Y += depth + 5;
                    }

                    // Depth is taken again because the vertical push above may already have moved
                    // the bot.
                    depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), st.GetEnemyCollisionRect());

                    if (depth2.X > 0 || depth2.X < 0)
                    {
                        // hit a wall
                        Bot.Position.X += depth2.X;

                        velocity.X = 0;
                    }

                }
                

                // Any creature that reports BlocksPlayerMovement pushes the bot out horizontally;
                // no landing is tested for it.
                if (tileMap.Creatures[i].BlocksPlayerMovement())
                {
                    depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), tileMap.Creatures[i].GetEnemyCollisionRect());

                    if (depth2.X > 0 || depth2.X < 0)
                    {
                        // hit a wall
                        Bot.Position.X += depth2.X;

                        velocity.X = 0;
                    }
                }

                //Key Door Blocks Player
                if (tileMap.Creatures[i] is KeyDoor)
                {
                    KeyDoor kd = ((KeyDoor)(tileMap.Creatures[i]));

                    // Doors and gates that are off are not solid, and continue skips any later
                    // checks for this creature.
                    if (kd.IsOff)
                        continue;

                    depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), kd.myRect);

                    if (depth2.X > 0 || depth2.X < 0)
                    {
                        Bot.Position.X += depth2.X;
                        velocity.X = 0;
                    }
                }

                //Key Door Blocks Player
                if (tileMap.Creatures[i] is KeyDoorPurple)
                {
                  KeyDoorPurple kd = ((KeyDoorPurple)(tileMap.Creatures[i]));

                  if (kd.IsOff)
                    continue;

                  depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), kd.myRect);

                  if (depth2.X > 0 || depth2.X < 0)
                  {
                    Bot.Position.X += depth2.X;
                    velocity.X = 0;
                  }
                }

                //Triggered Gate Blocks Player
                if (tileMap.Creatures[i] is TriggeredGate)
                {
                    TriggeredGate tg = ((TriggeredGate)(tileMap.Creatures[i]));

                    if (tg.IsOff)
                        continue;

                    depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), tg.myRect);

                    if (depth2.X > 0 || depth2.X < 0)
                    {
                        Bot.Position.X += depth2.X;
                        velocity.X = 0;
                    }
                }

                //Purple One Way Door Blocks Player
                if (tileMap.Creatures[i] is DoorPurpleOneWay)
                {
                    DoorPurpleOneWay dp = ((DoorPurpleOneWay)(tileMap.Creatures[i]));

                    if (dp.IsOff)
                        continue;

                    depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), dp.CollisionRect);

                    if (depth2.X > 0 || depth2.X < 0)
                    {
                        Bot.Position.X += depth2.X;
                        velocity.X = 0;
                    }
                }

                //Rotating Platform Attached
                if (tileMap.Creatures[i] is RotatingPlatform)
                {
                    RotatingPlatform rp = ((RotatingPlatform)(tileMap.Creatures[i]));
                    

                    for (int j = 0; j < rp.Platforms.Count; j++)
                    {
                        // Each attached platform is cleared and then tested on its own, so the bot
                        // can be marked on more than one if they overlap it together.
                        rp.Platforms[j].PlayerIsOn = false;
                        if (velocity.Y > 0 || isOnGround)
                        {
                            depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), rp.Platforms[j].CollisionRect);

                            // Landing counts while last frame's bottom was not below this
                            // platform's bottom edge, which is a wider margin than the fixed 20 px
                            // used for crates.
                            if (depth2.Y < 0 && (previousBottom <= rp.Platforms[j].CollisionRect.Y + rp.Platforms[j].CollisionRect.Height))
                            {
                                rp.Platforms[j].PlayerIsOn = true;
                                Bot.Position.Y = (int)(Bot.Position.Y + depth2.Y);

                                velocity.Y = 0;
                                isOnGround = true;
                                Grounded = true;
                                isOnPlatform = true;

                                OnPlatformID = 255;

                                FallingCount = 0;
                                didJump = false;
                                JumpCount = 0;
                            }

                            
                        }

                     
                    }
                }

                //Moving Platform Flyer 
                if (tileMap.Creatures[i] is FlyingPlatform)
                {
                    FlyingPlatform fp = ((FlyingPlatform)(tileMap.Creatures[i]));
                    
                    // Flying and purple platforms use MyRectangle2 for landing and also record
                    // tracking data for the ceiling crush test.
                    fp.PlayerIsOn = false;
                    if (velocity.Y > 0 || isOnGround)
                    {
                        depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), fp.MyRectangle2);

                        if (depth2.Y < 0 && (previousBottom <= fp.MyRectangle2.Y + fp.MyRectangle2.Height))
                        {
                            fp.PlayerIsOn = true;
                            Bot.Position.Y = (int)(Bot.Position.Y + depth2.Y);


                            velocity.Y = 0;
                            isOnGround = true;
                            Grounded = true;
                            isOnPlatform = true;
                            // PusherPosition holds the platform's last Y and PlatformToTrack its
                            // index in Creatures; the ceiling test compares that last Y with the
                            // creature's current Position.Y to tell whether the platform is
                            // rising.
                            PusherPosition = fp.LastPlatformPosition.Y;
                            PlatformToTrack = i;


                            OnPlatformID = 255;



                            FallingCount = 0;
                            didJump = false;
                            JumpCount = 0;
                        }
                    }

                }

                //Purple Platform Big
                if (tileMap.Creatures[i] is PurplePlatformBig)
                {
                    // Same landing and tracking as the flying platform; if the bot stands on
                    // several tracked platforms, the last one in Creatures order is tracked.
                    PurplePlatformBig b = ((PurplePlatformBig)(tileMap.Creatures[i]));
                    b.PlayerIsOn = false;
                    if (velocity.Y > 0 || isOnGround)
                    {
                        depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), b.MyRectangle2);

                        if (depth2.Y < 0 && (previousBottom <= b.MyRectangle2.Y + b.MyRectangle2.Height))
                        {
                            b.PlayerIsOn = true;
                            Bot.Position.Y = (int)(Bot.Position.Y + depth2.Y);


                            velocity.Y = 0;
                            isOnGround = true;
                            Grounded = true;
                            
                            PlatformToTrack = i;
                            PusherPosition = b.LastPlatformPosition.Y;
                            isOnPlatform = true;
                            OnPlatformID = 255;



                            FallingCount = 0;
                            didJump = false;
                            JumpCount = 0;
                        }
                    }

                }

                //Purple Platform Small
                if (tileMap.Creatures[i] is PurplePlatformSmall)
                {
                    // Same as the big purple platform; only the type differs.
                    PurplePlatformSmall b = ((PurplePlatformSmall)(tileMap.Creatures[i]));
                    b.PlayerIsOn = false;
                    if (velocity.Y > 0 || isOnGround)
                    {
                        depth2 = Collisions.GetIntersectionDepth(GetBotRectangle(), b.MyRectangle2);

                        if (depth2.Y < 0 && (previousBottom <= b.MyRectangle2.Y + b.MyRectangle2.Height))
                        {
                            b.PlayerIsOn = true;
                            Bot.Position.Y = (int)(Bot.Position.Y + depth2.Y);


                            velocity.Y = 0;
                            isOnGround = true;
                            Grounded = true;

                            PlatformToTrack = i;
                            PusherPosition = b.LastPlatformPosition.Y;
                            isOnPlatform = true;
                            OnPlatformID = 255;



                            FallingCount = 0;
                            didJump = false;
                            JumpCount = 0;
                        }
                    }

                }

            }
            //Everything below here is ground collision.

            int tileXMin = (int)(Bot.Position.X - 32.0f) / 32;
            // Tile range is the bot position ±32 px in 32 px cells, usually a 3×3 block. Integer
            // division truncates toward zero, so X = 100 gives columns 68/32 = 2 to 132/32 = 4,
            // and X = 10 gives column 0 as the minimum because -22/32 is 0.
            int tileXMax = (int)(Bot.Position.X + 32.0f) / 32;
            int tileYMin = (int)(Bot.Position.Y - 32.0f) / 32;
            int tileYMax = (int)(Bot.Position.Y + 32.0f) / 32;

            // h is a pixel column 0 to 31 inside the tile being tested, used to index the height
            // map.
            int h = 0;

            // FoundHeight and HighestFoundY keep the best ground surface seen by any foot probe
            // over all cells; a HighestFoundY of 0 also stands for nothing found yet.
            int FoundHeight = 0;
            int TempHeight = 0;
            int FoundY = 0;

            int HighestFoundY = 0;

            // The foot probes used on tiles are 15 px tall from 10 px below the bot's centre.
            botheight = 15;

            //down tile collision calcs
            DRRectangle rec = DRRectangle.Empty;

            rec.Width = 32;
            rec.Height = 32;

            Tile toChange = new Tile();

            for (int tileY = tileYMin; tileY <= tileYMax; tileY++)
            {
                for (int tileX = tileXMin; tileX <= tileXMax; tileX++)
                {
                    // The scratch tile is reset for each cell so an out-of-range cell is not
                    // judged by a previous cell's data.
                    toChange.walkable = Walkability.Unknown;
                    toChange.tile_id = -1;
                    bool ok = true;

                    // Cells past the right or bottom edge fail this test and are skipped; negative
                    // columns or rows set ok to false.
                    if (tileX <= tileMap.mapWidth - 1 && tileY <= tileMap.mapHeight - 1)
                    {

                        if (tileX < 0)
                            ok = false;
                        else if (tileY < 0 || tileY > tileMap.mapHeight - 1)
                            ok = false;
                        else
                            toChange = tileMap.mapLayers[0].GetCellIndex(tileX, tileY);

                        if (ok)
                        {
                            // Cells whose walkability equals zero take part in no collision at
                            // all.
                            if (toChange.walkable == 0)
                                continue;

                            // rec is reused as the 32×32 pixel box of the current cell.
                            rec.X = tileX * 32;
                            rec.Y = tileY * 32;

                            // The side probe is 5 px tall on the ground and 10 px tall in the air.
                            int maxToCheck = 5;

                            if (!isOnGround)
                                maxToCheck = 10;

                            // Side probe, 39 px wide centred on the bot and starting 2 px above
                            // the centre; it is taller in the air so walls are caught at higher
                            // fall speeds.
                            depth2 = Collisions.GetIntersectionDepth(new DRRectangle(Bot.Position.X - 19.0f, Bot.Position.Y - 2.0f, 39, maxToCheck), rec);

                            if (depth2.X > 0 || depth2.X < 0)
                            {
                                // Touching a kill tile knocks the bot 2 px/frame away from the
                                // tile's centre column and 4 px/frame upward and starts
                                // invulnerability, which keeps further kill tiles from hurting it
                                // until that ends.
                                if (toChange.walkable == Walkability.Kill && !PlayerInvunerable)
                                {
                                    velocity.X = Math.Sign(Bot.Position.X - (tileX * 32 + 16)) * 2;
                                    velocity.Y = -4;
                                    IsRebounding = true;
                                    ReboundFrameCount = 0;

                                    //Play player invunern
                                    PlayerInvunerable = true;
                                    PlayerInvunerableCount = 0;

                                    // An active shield absorbs the 2 points of damage but is used
                                    // up either way.
                                    if (!DataRegistry.HasShieldUp)
                                        DataRegistry.PlayerHealth -= 2;

                                    // Surviving the hit plays the hit animation and breaks out of
                                    // this row of cells; rows below are still scanned.
                                    if (DataRegistry.PlayerHealth > 0)
                                    {
                                        if (!DataRegistry.HasShieldUp)
                                            Anims.SetTakeHit();

                                        PerfectPlay = false;
                                        DataRegistry.HasShieldUp = false;
                                        break;
                                    }



                                    // Health at zero or less starts the death sequence, picking
                                    // the death animation from the facing or idle direction.
                                    AudioManager.PlayCue("death");


                                    PerfectPlay = false;
                                    DataRegistry.HasShieldUp = false;

                                    if (Dir == Right || IdleDir == IdleRight)
                                        Anims.SetAnimation("Death Right", false);
                                    else
                                        Anims.SetAnimation("Death Left", false);

                                    // isDieing makes the next calls return early; invulnerability
                                    // is dropped here so it does not carry into the respawn.
                                    isDieing = true;
                                    PlayerInvunerable = false;
                                    break;
                                }
                                else
                                {
                                    // When depth X is negative the bot is left of the tile, so the
                                    // column is measured from the probe's right edge (X + 20);
                                    // otherwise from its left edge (X − 19). With X = 100 and tile
                                    // column 3 (left edge 96), a negative depth gives h = |120 −
                                    // 96| = 24.
                                    if (depth2.X < 0)
                                        h = (int)(Math.Abs((Bot.Position.X - 19.0f) + 39 - tileX * 32));
                                    else
                                        h = (int)(Math.Abs((Bot.Position.X - 19.0f) - tileX * 32));

                                    if (h >= 32)
                                        h = 31;
                                    // Height map rows are indexed by tile_id − 1, so tile ids are
                                    // 1-based here; the value is the solid height in pixels of
                                    // column h, measured up from the tile bottom.
                                    int height = DataRegistry.CurrentHeigthMap[toChange.tile_id - 1, h];

                                    if (height > 0)
                                    {
                                        if (toChange.walkable == Walkability.Solid || toChange.walkable == Walkability.WallJump)
                                        {


                                            // Found is the surface's offset from the tile top and
                                            // newCoord the bot Y that would stand on it. With
                                            // tileY = 5 and height 32: Found = 0 and newCoord =
                                            // 128.
                                            int Found = 32 - height;

                                            float newCoord = tileY * 32 + Found - 32;

                                            // Only a surface more than 25 px from the bot's Y
                                            // counts as a wall. Bot Y = 150 against 128 differs by
                                            // 22, a step the foot probes climb; Y = 170 differs by
                                            // 42 and is pushed out sideways.
                                            if (Math.Abs(Bot.Position.Y - newCoord) > 25.0f)
                                            {
                                                if (depth2.X < 0)
                                                    Bot.Position.X -= Math.Abs(depth2.X);
                                                else if (depth2.X > 0)
                                                    Bot.Position.X += Math.Abs(depth2.X);


                                                // Hitting a wall in the air clears any ground height
                                                // found so far in this scan.
                                                if (!isOnGround)
                                                    FoundHeight = 0;

                                                velocity.X = 0;
                                            }
                                        }
                                    }
                                }
                            }
                            // Ground probes run only while falling or grounded, matching the
                            // object landings, so a rising jump is not snapped onto a floor.
                            if (velocity.Y > 0 || isOnGround)
                            {
                                //Check bottom left of player
                                depth2 = Collisions.GetIntersectionDepth(new DRRectangle(Bot.Position.X - 7.0f, Bot.Position.Y + 10, 1, botheight), rec);

                                if (depth2.Y < 0 || depth2.Y > 0)
                                {

                                    // The same knockback and death rules as the side probe, except
                                    // that on flyer levels the foot probes never hurt the bot.
                                    if (toChange.walkable == Walkability.Kill && !IsFlyerLevel && !PlayerInvunerable)
                                    {
                                        velocity.X = Math.Sign(Bot.Position.X - (tileX * 32 + 16)) * 2;
                                        velocity.Y = -4;
                                        IsRebounding = true;
                                        ReboundFrameCount = 0;

                                        //Play player invunern
                                        PlayerInvunerable = true;
                                        PlayerInvunerableCount = 0;
                                        if (!DataRegistry.HasShieldUp)
                                            DataRegistry.PlayerHealth -= 2;

                                        if (DataRegistry.PlayerHealth > 0)
                                        {
                                            if (!DataRegistry.HasShieldUp)
                                                Anims.SetTakeHit();

                                            PerfectPlay = false;
                                            DataRegistry.HasShieldUp = false;
                                            break;
                                        }



                                        PerfectPlay = false;
                                        DataRegistry.HasShieldUp = false;
                                        AudioManager.PlayCue("death");

                                        if (Dir == Right || IdleDir == IdleRight)
                                            Anims.SetAnimation("Death Right", false);
                                        else
                                            Anims.SetAnimation("Death Left", false);

                                        PlayerInvunerable = false;
                                        isDieing = true;
                                        break;
                                    }

                                    {
                                        // Column under the left foot, 7 px left of centre, clamped
                                        // to 31.
                                        h = (int)(Math.Abs(Bot.Position.X - 7.0f - tileX * 32));

                                        if (h >= 32)
                                            h = 31;


                                        // FoundY and TempHeight keep their previous values when
                                        // this probe does not overlap, so the comparison below may
                                        // repeat the last result.
                                        FoundY = tileY;

                                        TempHeight = DataRegistry.CurrentHeigthMap[toChange.tile_id - 1, h];

                                        // A full 32 px column may continue into the tile above; if
                                        // that one is Solid with height in the same column, the
                                        // surface is taken from it and FoundY moves up one row,
                                        // otherwise the full height is kept.
                                        if (TempHeight == 32)
                                        {
                                            //Project up
                                            toChange = tileMap.mapLayers[0].GetCellIndex(tileX, FoundY - 1);

                                            if (toChange.tile_id != -1)
                                            {
                                                if (toChange.walkable == Walkability.Solid)
                                                {
                                                    TempHeight = DataRegistry.CurrentHeigthMap[toChange.tile_id - 1, h];
                                                    if (TempHeight > 0)
                                                        FoundY--;
                                                    else
                                                        TempHeight = 32;
                                                }
                                            }
                                        }
                                    }
                                }

                                // A taller surface replaces the best one only if it lies in the
                                // same or a higher row than the current best, or if none has been
                                // found.
                                if (TempHeight > FoundHeight)
                                {
                                    if (FoundY < HighestFoundY || FoundY == HighestFoundY || HighestFoundY == 0)
                                    {
                                        FoundHeight = TempHeight;
                                        HighestFoundY = FoundY;

                                    }

                                }

                                // The project-up step may have replaced toChange with the tile
                                // above, so the current cell is read back before the right foot
                                // and ceiling tests use it.
                                if (tileX < 0 || tileX > tileMap.mapWidth - 1)
                                    toChange.walkable = Walkability.Solid;
                                else if (tileY < 0 || tileY > tileMap.mapHeight - 1)
                                    toChange.walkable = Walkability.Solid;
                                else
                                {
                                    toChange = tileMap.mapLayers[0].GetCellIndex(tileX, tileY);
                                }

                                //Check bottom right of player
                                depth2 = Collisions.GetIntersectionDepth(new DRRectangle(Bot.Position.X + 7.0f, Bot.Position.Y + 10, 1, botheight), rec);

                                // Right foot, 7 px right of centre; it repeats the left foot logic
                                // so a bot half over a ledge or slope takes the higher of the two
                                // surfaces.
                                if (depth2.Y < 0 || depth2.Y > 0)
                                {
                                    if (toChange.walkable == Walkability.Kill && !IsFlyerLevel && !PlayerInvunerable)
                                    {
                                        velocity.X = Math.Sign(Bot.Position.X - (tileX * 32 + 16)) * 2;
                                        velocity.Y = -4;
                                        IsRebounding = true;
                                        ReboundFrameCount = 0;

                                        //Play player invunern
                                        PlayerInvunerable = true;
                                        PlayerInvunerableCount = 0;

                                        if (!DataRegistry.HasShieldUp)
                                            DataRegistry.PlayerHealth -= 2;

                                        if (DataRegistry.PlayerHealth > 0)
                                        {
                                            if (!DataRegistry.HasShieldUp)
                                                Anims.SetTakeHit();

                                            PerfectPlay = false;
                                            DataRegistry.HasShieldUp = false;
                                            break;
                                        }



                                        PerfectPlay = false;
                                        DataRegistry.HasShieldUp = false;
                                        AudioManager.PlayCue("death");

                                        if (Dir == Right || IdleDir == IdleRight)
                                            Anims.SetAnimation("Death Right", false);
                                        else
                                            Anims.SetAnimation("Death Left", false);

                                        PlayerInvunerable = false;
                                        isDieing = true;
                                        break;
                                    }
                                    {
                                        // Column under the right foot, clamped to 31 like the left
                                        // one.
                                        h = (int)(Math.Abs(Bot.Position.X + 7.0f - tileX * 32));

                                        if (h >= 32)
                                            h = 31;


                                        FoundY = tileY;

                                        TempHeight = DataRegistry.CurrentHeigthMap[toChange.tile_id - 1, h];

                                        if (TempHeight == 32)
                                        {
                                            //Project up
                                            toChange = tileMap.mapLayers[0].GetCellIndex(tileX, FoundY - 1);

                                            if (toChange.tile_id != -1)
                                            {
                                                if (toChange.walkable == Walkability.Solid)
                                                {
                                                    TempHeight = DataRegistry.CurrentHeigthMap[toChange.tile_id - 1, h];
                                                    if (TempHeight > 0)
                                                        FoundY--;
                                                    else
                                                        TempHeight = 32;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Same rule for replacing the best surface as for the left foot.
                                if (TempHeight > FoundHeight)
                                {
                                    if (FoundY < HighestFoundY || FoundY == HighestFoundY || HighestFoundY == 0)
                                    {
                                        FoundHeight = TempHeight;
                                        HighestFoundY = FoundY;

                                    }

                                }

                            }

                            //PlayerWorld Kill Collison
                            int checkYOffset = 30 ;
                            if (IsFlyerLevel)
                                checkYOffset = 30;

                            // Head probe, 7×20 px starting 30 px above the bot's centre and 7 px
                            // left of it; both branches use the same 30 px offset.
                            depth2 = Collisions.GetIntersectionDepth(new DRRectangle(Bot.Position.X - 7.0f, Bot.Position.Y - checkYOffset, 7, 20), rec);

                            // Only an overlap deeper than 11 px from below counts as hitting a
                            // ceiling.
                            if (depth2.Y > 11)
                            {
                                // On an untracked platform any such ceiling hit squeezes the bot;
                                // on a tracked one it squeezes only if the platform's last Y is
                                // greater than its current Y, that is, it is moving up.
                                if (isOnPlatform)
                                {
                                    bool doKill = true;
                                    if (PusherPosition != -1)
                                        doKill = (PusherPosition > tileMap.Creatures[PlatformToTrack].Position.Y);

                                    if (doKill)
                                        return true;
                                }
                                // A kill tile overhead hurts or kills the bot with the same rules
                                // as the side and foot probes.
                                if (toChange.walkable == Walkability.Kill && !IsFlyerLevel && !PlayerInvunerable)
                                {
                                    velocity.X = Math.Sign(Bot.Position.X - (tileX * 32 + 16)) * 2;
                                    velocity.Y = -4;
                                    IsRebounding = true;
                                    ReboundFrameCount = 0;

                                    //Play player invunern
                                    PlayerInvunerable = true;
                                    PlayerInvunerableCount = 0;

                                    if (!DataRegistry.HasShieldUp)
                                        DataRegistry.PlayerHealth -= 2;

                                    if (DataRegistry.PlayerHealth > 0)
                                    {
                                        if (!DataRegistry.HasShieldUp)
                                            Anims.SetTakeHit();

                                        PerfectPlay = false;
                                        DataRegistry.HasShieldUp = false;
                                        break;
                                    }

                                    PerfectPlay = false;
                                    DataRegistry.HasShieldUp = false;
                                    AudioManager.PlayCue("death");

                                    if (Dir == Right || IdleDir == IdleRight)
                                        Anims.SetAnimation("Death Right", false);
                                    else
                                        Anims.SetAnimation("Death Left", false);

                                    PlayerInvunerable = false;
                                    isDieing = true;
                                    break;
                                }
                                // The push is the overlap plus 0.1, less the 11 px allowance.
                                // Depth 15 moves the bot down 15.1 − 11 = 4.1 px and stops any
                                // upward speed.
                                depth = depth2.Y;

                                if (depth2.Y < 0)
                                    depth -= 0.1f;
                                else
                                    depth += 0.1f;

                                velocity.Y = 0;
                                Bot.Position.Y += depth - 11;
                            }

                        }

                    }

                }
            }
            int origValue = 0;
            // Any ground found by the foot probes grounds the bot and ends the jump, even if its
            // position is not changed below.
            if (FoundHeight > 0)
            {

                Grounded = true;
                isOnGround = true;
                didJump = false;
                // origValue is the surface's offset below the top of row HighestFoundY, so the
                // surface lies at HighestFoundY * 32 + origValue.
                origValue = 32 - FoundHeight;



                // With HighestFoundY = 6 and FoundHeight = 20 the surface is 192 + 12 = 204. Bot Y
                // = 180 gives 212 > 204 and snaps Y to 179; Y = 175 also snaps, moving down 4 px
                // onto it; Y = 172 gives exactly 204 and is left alone.
                if (Bot.Position.Y + (32) > (HighestFoundY ) * 32 + origValue)
                {
                    // The snap places the bot's centre 25 px above the surface.
                    Bot.Position.Y = ((HighestFoundY * 32) + origValue) - 25;
                    velocity.Y = 0;
                    isOnGround = true;
                    Grounded = true;




                }

            }

            // Grounded gathers every object landing and tile ground found this call; without any,
            // the bot is airborne.
            if (!Grounded)
            {
                isOnGround = false;

            }



            // The bottom edge stored here is the previousBottom that the landing margins compare
            // against on the next call.
            previousBottom = (Bot.Position.Y + (GetBotRectangle().Height * .5f));
            // Always false here; true is only returned from the squeeze checks earlier.
            return UpdateScores;
        }


        /// <summary>
        /// Respawns without the fresh-start resets.
        /// </summary>
        private void RespawnBot(Vector2 pos)
        {
            RespawnBot(pos, false);
        }

        /// <summary>
        /// Brings the bot back to life at pos; fresh also resets platforms, the run timer, the
        /// quake effect, keys and the checkpoint flag.
        /// </summary>
        private void RespawnBot(Vector2 pos, bool fresh)
        {
            PlayerInvunerable = false;
            Bot.Alive = true;

            if (!IsFlyerLevel)
                Anims.SetAnimation("fly right", true);
            else
                Anims.SetAnimation("bot_flyer_right", true);
            // The active terminal is cleared and health restored to the maximum on every respawn.
            DataRegistry.LastActiveTerminal = null;

            DataRegistry.PlayerHealth = DataRegistry.MaxPlayerHealth;

            DataRegistry.DeltaCount = 0;

            //If it is a completely new start, reset all platform values (positions).
            if (fresh && tileMap.Platforms != null)
            {
                // Only on a fresh start and when Platforms is not null, the loop runs over
                // PlatformCount entries and, on each record read into temp, sets the location back
                // to InitialLocation and clears the return-trip flag, delay counters and distance.
                for (int i = 0; i < tileMap.PlatformCount; i++)
                {
                    PlatformData temp = tileMap.Platforms[i];
                    temp.Location.X = temp.InitialLocation.X;
                    temp.Location.Y = temp.InitialLocation.Y;
                    temp.OnReturnTrip = false;
                    temp.InitialDelayDelta = 0;
                    temp.MoveDelayDelta1 = 0;
                    temp.MoveDelayDelta2 = 0;
                    temp.DistanceTraveled = 0;
                }
            }


            // Weapon upgrades, double guns and the shield are lost on every respawn, fresh or not.
            DoubleGunsOn = false;
            DataRegistry.RecoilUpgrade = false;
            DataRegistry.WeaponUpgraded = false;
            DataRegistry.HasShieldUp = false;

            DataRegistry.RespawnComplete = false;
            isRespawning = false;
            isDieing = false;
            wasDieing = false;

            isJumping = false;
            didJump = false;
            jumpDelay = false;
            wasJumping = false;
            isOnGround = false;

            velocity.X = 0.0f;
            velocity.Y = 0.0f;
            JumpCount = 0;
            // deathcount goes up on every call, including fresh starts.
            deathcount++;


            IdleDir = IdleRight;
            Dir = Right;
            Turning = false;

            // Every creature is reset with the same fresh flag before the bot is placed.
            for (int i = 0; i < tileMap.Creatures.Count; i++)
                tileMap.Creatures[i].Reset(fresh);

            
            // The bot is moved only after all state is reset, and the velocity is zeroed again
            // afterwards.
            Bot.Position.X = pos.X;
            Bot.Position.Y = pos.Y;

            velocity.X = 0;
            velocity.Y = 0;

            // The run timer restarts from the current total game time in whole milliseconds, and
            // any quake is ended.
            if (fresh)
            {
                timer = 0;
                startTime = (uint)time.TotalGameTime.TotalMilliseconds;
                elapsedTime = 0;
                DataRegistry.DeltaCount = 0;

                DataRegistry.QuakeMang.EndQuake();

                
            }
            // Collected keys and the checkpoint flag are cleared only on a fresh start, so an
            // ordinary respawn keeps them.
            if (fresh)
            {
                DataRegistry.HasRedKey = false;
                DataRegistry.HasYellowKey = false;
                DataRegistry.HasBlueKey = false;
                DataRegistry.CheckPointFlagged = false;

            }
            
        }
    }
}
