/*
 * Crates that fall under gravity, land on tiles or on other crates, and break after enough damage
 * from player attacks. Crate holds the shared physics: UpdateCreature applies gravity and then
 * calls HandleCollisions. HandleCollisions snaps the crate onto the crate or tile surface found
 * beneath it, using the tile map and height map in DataRegistry. RedCrate adds the animation, hit
 * counting and drops: an attack lowers Hits, the end of the die animation marks the crate dead and
 * adds a pickup creature to the current map, and Reset revives it.
 */
using System;
using NorriNex;
using Microsoft.Xna.Framework;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    /// <summary>
    /// A Breakable Crate
    /// </summary>
    public class Crate : Creature
    {
        /// <summary>
        /// Box used for crate stacking and for attack hits; its top sits 24 above Position.Y and it
        /// is 32 wide and 40 tall, so it reaches 16 below Position.Y.
        /// </summary>
        public DRRectangle CollisionRect;
        protected Vector2 velocity;
        /// <summary>
        /// Bottom edge (Position.Y + 16) stored at the end of the previous collision pass, so a
        /// crate lands only on crates it was above last frame.
        /// </summary>
        protected float previousBottom;
        /// <summary>
        /// Set when a crate or tile held the crate up this frame; it keeps the landing checks
        /// running while the crate rests with zero velocity.
        /// </summary>
        protected bool isOnGround;
        protected OdinAnimationSet CrateAnimation;
        protected bool IsDieing;
        /// <summary>
        /// Damage left before breaking; starts at 3 and is lowered by each attack's dmg.
        /// </summary>
        protected int Hits;
        /// <summary>
        /// Chooses which pickup spawns when the die animation ends (1 to 7); any other value drops
        /// nothing.
        /// </summary>
        protected int PowerUpDrop;
        /// <summary>
        /// Chooses the animation variant; only 0 and 1 set an animation.
        /// </summary>
        protected int Type;

        public override bool BackgroundRender()
        {
            return true;
        }

        /// <summary>
        /// Passes a null sheet and a zero position to Creature; RedCrate sets the atlas, position,
        /// rectangle X and Y and the animation afterwards.
        /// </summary>
        public Crate()
            : base (null,Vector2.Zero,Vector2.Zero,0)
        {
            Hits = 3;
            Alive = true;
            IsDieing = false;
            previousBottom = 0;
            isOnGround = false;
            velocity.Y = 0;
            velocity.X = 0;
            
            CollisionRect.Width = 32f;
            CollisionRect.Height = 40;
        }

        public override void Draw(Camera cam)
        {
            if (!Alive)
                return;

            CrateAnimation.Animate(cam, this.Position);
        }

        public override void UpdateCreature(Sprite player)
        {
            if (!Alive)
                return;

            CrateAnimation.Update();

            // Gravity adds 0.915 per update, capped at 8 pixels per update, so a crate falling
            // from rest reaches the cap on the 9th update (9 × 0.915 = 8.235, cut to 8).
            velocity.Y += 0.915f;
            if (velocity.Y > 8f)
            {
                velocity.Y = 8f;
            }
            this.Position.Y += velocity.Y;

            // Only the rectangle's Y follows the fall, and it must be current before
            // HandleCollisions compares it with other crates.
            CollisionRect.Y = (int)(this.Position.Y - 24);


            HandleCollisions();
        }

        /// <summary>
        /// Resolves this frame's fall, first against other living crates and then against layer 0
        /// tiles using per-column heights, moving Position.Y up and zeroing velocity on landing. It
        /// must run after the position update, because it writes previousBottom for the next frame.
        /// </summary>
        private void HandleCollisions()
        {
            bool Collision = false;

            Vector2 depth = Vector2.Zero;
            TileMap map = DataRegistry.CurrentTileMap;
            byte[,] heightdata = DataRegistry.CurrentHeigthMap;

            //CrateCollision
            for(int i=0;i<map.Creatures.Count;i++)
                if(map.Creatures[i] is Crate)
                {
                    Crate c = (Crate)map.Creatures[i];
                    if (c.Alive == false || c == this)
                        continue;

                    // Only a falling or resting crate is checked, so one moving up is never
                    // stopped by a crate above it.
                    if (velocity.Y > 0f || isOnGround)
                    {
                        // The other crate's landing box starts 8 below its rectangle top, which is
                        // its Position.Y - 16, and is 32 by 32, so crates rest on that line rather
                        // than on the top of its 40-high rectangle.
                        DRRectangle Rect = new DRRectangle(c.CollisionRect.X, c.CollisionRect.Y + 8f, 32, 32);
                        depth = RobotRiot.Misc.Collisions.GetIntersectionDepth(this.CollisionRect, Rect);
                        // Lands only when the overlap pushes upward and last frame's bottom was at
                        // most 20 below the other rectangle's top (its Position.Y - 4), so only a
                        // crate that was mostly above the other is put on top.
                        if (depth.Y < 0 && previousBottom <= c.CollisionRect.Y + 20)
                        {
                            // Adding the negative depth lifts the crate out of the overlap, and
                            // the result is cut to whole pixels.
                            Position.Y = (int)(Position.Y + depth.Y);
                            velocity.Y = 0;
                            isOnGround = true;
                            Collision = true;

                        }
                    }
                }

                //Normal Ground
                int tileindex = (int)((Position.X - 16f) / 32); ;
                // Tiles are 32 pixels; the scan covers the columns under X - 16 to X + 16 and the
                // rows under Y - 16 to Y + 16, e.g. X = 100, Y = 50 gives columns 2 to 3 and rows
                // 1 to 2.
                int tileindexright = (int)((Position.X + 16f) / 32);
                int tileindextop = (int)((Position.Y - 16f) / 32);
                int tileindexbottom = (int)((Position.Y + 16f) / 32);

                // heightvaluey and surfacerow hold the best surface found so far; heightvaluey2
                // and lasty hold the current tile's candidate.
                int heightvaluey = 0;
                int lasty = 0;
                int heightvaluey2 = 0;
                int surfacerow = 0;
                int indexpos = 0;
                
                DRRectangle Rect2 = DRRectangle.Empty;
                
                Tile tile = default(Tile);
                for (int i = tileindextop; i <= tileindexbottom; i++)
                {
                    for (int r = tileindex; r <= tileindexright; r++)
                    {

                        // Resetting to Unknown with id -1 makes an out-of-range cell fail the
                        // walkability test below.
                        tile.walkable = RobotRiot.Tile_Engine.Walkability.Unknown;
                        tile.tile_id = -1;
                        bool valid = true;

                        if (r <= map.mapWidth - 1 && i <= map.mapHeight - 1)
                        {
                            if (r < 0)
                                valid = false;
                            else if (i < 0 || i > map.mapHeight - 1)
                                valid = false;
                            else
                                tile = map.mapLayers[0].GetCellIndex(r, i);

                            if (valid && tile.walkable != Walkability.Unknown)
                            {
                                // Shifting by 5 multiplies by 32, giving the tile's pixel
                                // rectangle.
                                Rect2.X = r << 5;
                                Rect2.Y = i << 5;
                                Rect2.Width = 32f;
                                Rect2.Height = 32f;

                                if ((velocity.Y > 0f || isOnGround))
                                {
                                    // A probe 1 pixel wide at the crate's centre X, reaching from
                                    // Position.Y + 10 to Position.Y + 30; only tiles it reaches
                                    // from above yield a height.
                                    depth = RobotRiot.Misc.Collisions.GetIntersectionDepth(new DRRectangle((int)Position.X, (int)Position.Y + 10, 1.0f, 20.0f), Rect2);
                                    if (depth.Y < 0f)
                                    {
                                        // Column inside the tile under the crate's centre, used as
                                        // the index into a height map row and clamped to 31; e.g.
                                        // X = 100 over column 3 (starting at 96) gives 4.
                                        indexpos = (int)System.Math.Abs(this.Position.X - (r * 32));
                                        if (indexpos >= 32)
                                            indexpos = 31;
                                        lasty = i;
                                        // Height map rows are indexed by tile_id - 1 and hold the
                                        // surface height at each of 32 columns, where 32 means a
                                        // full tile.
                                        heightvaluey2 = heightdata[tile.tile_id - 1, indexpos];
                                        // A full-height tile may have a solid tile above it; if
                                        // that tile has any height at this column, its surface in
                                        // the row above is used, otherwise the full height stays.
                                        if (heightvaluey2 == 32)
                                        {
                                            tile = map.mapLayers[0].GetCellIndex(r, lasty - 1);
                                            if (tile.tile_id != -1 && tile.walkable == Walkability.Solid)
                                            {
                                                heightvaluey2 = heightdata[tile.tile_id - 1, indexpos];
                                                if (heightvaluey2 > 0)
                                                    lasty--;
                                                else
                                                    heightvaluey2 = 32;
                                            }
                                        }

                                    }
                                    if (heightvaluey2 > heightvaluey)
                                    {
                                        // Keeps the tallest surface, preferring the same or a
                                        // higher row; surfacerow of 0 also counts as "not set yet".
                                        if (lasty < surfacerow || lasty == surfacerow || surfacerow == 0)
                                        {
                                            heightvaluey = heightvaluey2;
                                            surfacerow = lasty;
                                        }
                                    }
                                }

                            }
                        }

                    }

                }

                // A height of 0 means no tile surface was found, so the crate-stacking result
                // stands.
                if (heightvaluey > 0)
                {
                    // The surface top in pixels is surfacerow * 32 + (32 - height); e.g. height 20
                    // in row 5 gives 160 + 12 = 172, so Position.Y becomes 172 - 16 = 156.
                    int offset = 32 - heightvaluey;
                    Collision = true;
                    isOnGround = true;
                    // Snaps only when the bottom (Position.Y + 16) is below that surface; a crate
                    // above it keeps its position but still counts as on ground.
                    if (Position.Y + 16 > (surfacerow * 32) + offset)
                    {
                        Position.Y = ((surfacerow * 32) - 16) + offset;
                        velocity.Y = 0f;
                        isOnGround = true;
                        Collision = true;
                    }
                }

            // With no support found this frame, isOnGround is cleared, so next frame's landing
            // checks depend on velocity alone.
            if (!Collision)
                this.isOnGround = false;
            // Saved for next frame's crate-landing test.
            previousBottom = this.Position.Y + 16f;
        }
    }

    /// <summary>
    /// Breakable crate in two variants (Type 0 or 1) that takes damage from player attacks, plays a
    /// die animation and then drops the pickup chosen by PowerUpDrop.
    /// </summary>
    public class RedCrate : Crate
    {
        public RedCrate(SpriteSheet tex, Vector2 position,int powerup,int type)
            : base()
        {
            this.ThemeAtlas = tex;
            this.Alive = true;
            this.Position.X = position.X;
            this.Position.Y = position.Y;
            this.IsDieing = false;


            // Uses the same rectangle offsets as Crate: X - 16 to X + 16 across and Y - 24 to Y +
            // 16 down.
            this.CollisionRect.X = (int)this.Position.X - 16;
            this.CollisionRect.Y = (int)this.Position.Y - 24;
            this.CollisionRect.Width = 32f;
            this.CollisionRect.Height = 40;
            this.Type = type;
            // The callbacks tie the animation to this crate: a finished animation completes dying,
            // and a takehit event starts the hit reaction.
            CrateAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Crates", tex, new OdinAnimationSet.AnimationFinishedCallBack(this.AnimationFinished), new OdinAnimationSet.AnimationEventCallBack(this.AnimationEvent));
            if(type==0)
                CrateAnimation.SetAnimation("redidle", true);
            else if(type==1)
                CrateAnimation.SetAnimation("red2idle", true);

            this.PowerUpDrop = powerup;
        }

        /// <summary>
        /// Called when an animation ends, and it acts only after HandlePlayerAttackCollision has
        /// started dying, so the crate stays drawn until the die animation completes.
        /// </summary>
        private void AnimationFinished()
        {
            if (IsDieing == true)
            {
                Alive = false;
                IsDieing = false;

                // Each pickup is added at the crate's position to the current map's creature list,
                // the same list HandleCollisions scans.
                if (PowerUpDrop == 1)
                {
                    //load wrench
                    DataRegistry.CurrentTileMap.Creatures.Add(new Wrench(ThemeAtlas, new Vector2(Position.X, Position.Y)));
                }
                else if (PowerUpDrop == 2)
                {
                    //load Diamond Red 2
                    DataRegistry.CurrentTileMap.Creatures.Add(new BlueDiamond(ThemeAtlas, new Vector2(Position.X, Position.Y),true));
                }
                else if (PowerUpDrop == 3)
                {
                    //load Diamond Red 1
                    DataRegistry.CurrentTileMap.Creatures.Add(new BlueDiamond(ThemeAtlas, new Vector2(Position.X, Position.Y), true));
                }
                else if (PowerUpDrop == 4)
                {
                    //Load PowerUpSheild
                    DataRegistry.CurrentTileMap.Creatures.Add(new PowerUp(ThemeAtlas, new Vector2(Position.X, Position.Y), 0));
                }
                else if (PowerUpDrop == 5)
                {
                    //Load Health
                    DataRegistry.CurrentTileMap.Creatures.Add(new PowerUp(ThemeAtlas, new Vector2(Position.X, Position.Y), 1));
                }
                else if (PowerUpDrop == 6)
                {
                    //Load Speed
                    DataRegistry.CurrentTileMap.Creatures.Add(new PowerUp(ThemeAtlas, new Vector2(Position.X, Position.Y), 2));
                }
                else if (PowerUpDrop == 7)
                {
                    //Load Double Damage
                    DataRegistry.CurrentTileMap.Creatures.Add(new PowerUp(ThemeAtlas, new Vector2(Position.X, Position.Y), 3));
                }
            }
        }

        /// <summary>
        /// Passes a takehit event from the animation data on to the hit reaction.
        /// </summary>
        private void AnimationEvent (NorriNex.OdinAnimationSet animation, NorriNex.OdinEvent e)
        {
            if (e.name == "takehit")
                CrateAnimation.SetTakeHit();
        }

        /// <summary>
        /// Returns whether the attack rectangle overlaps the crate; a dead or dying crate reports
        /// no hit, so it cannot be damaged again.
        /// </summary>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh,float velocity,int dmg)
        {
            if (!Alive || IsDieing)
                return false;

            bool Intersects = RobotRiot.Misc.Collisions.BoundingBoxCheck(rect, CollisionRect);
            

            if (Intersects == true)
            {
                // With Hits starting at 3, damage 1 needs three hits and damage 2 needs two (3 → 1
                // → -1).
                Hits -= dmg;
                if (Hits <= 0)
                {
                    
                    AudioManager.PlayCue("smallexplosion");
                    // Alive stays true until AnimationFinished runs, so the non-looping die
                    // animation keeps being updated and drawn.
                    IsDieing = true;
                    if(Type==0)
                        CrateAnimation.SetAnimation("reddie", false);
                    else if(Type==1)
                        CrateAnimation.SetAnimation("red2die", false);

                }
                else
                    CrateAnimation.SetTakeHit();
            }

            return Intersects;
        }

        /// <summary>
        /// Only a fresh reset revives the crate with 3 hits and its idle animation; Position and
        /// PowerUpDrop stay as they are.
        /// </summary>
        public override void Reset(bool fresh)
        {
            if (fresh==true)
            {
                IsDieing = false;
                Hits = 3;
                if (Type == 0)
                    CrateAnimation.SetAnimation("redidle", true);
                else if (Type == 1)
                    CrateAnimation.SetAnimation("red2idle", true);
                Alive = true;
            }
        }
    }
}
