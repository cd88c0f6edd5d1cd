/*
 * An anti-gravity column built from level data: a vertical stack of tiles with a scrolling
 * particle strip over it, and a box that reports player overlap. If its event flag is set, it
 * stays hidden and reports no overlap until the current tile map reports its event ID as set,
 * which UpdateCreature checks each update. A fresh Reset hides it again. Draw both advances the
 * scroll offsets and renders, and which layers it draws depends on DataRegistry.SelectedShip.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    public class GravityElevator : Creature
    {
        public override bool BackgroundRender()
        {
            return true;
        }


        /// <summary>
        /// Height of the column in 32-pixel tiles; tile 0 sits at Position.Y and the column grows
        /// upward from there.
        /// </summary>
        private int NumberOfTiles;
        public override bool IgnoreInvunerability()
        {
            return true;
        }
        private DRRectangle myRect;
        /// <summary>
        /// Scroll positions into the particle strip, wrapped to 0 once past the column height; the
        /// first advances by 2 per Draw call, and the second is used only for ship 1 and advances
        /// by 5.
        /// </summary>
        private int ParticleYoffset;
        private int ParticleYoffset2;
        private DRRectangle myParticleRect;
        private DRRectangle myParticleRect2;
        public override int GetCollisionDamage()
        {
            return 0;
        }
        private int EventID;
        private bool EventActivated;
        private bool EventHasTriggerd;


        public GravityElevator(SpriteSheet tex, System.IO.BinaryReader br) :
            base(tex, Vector2.Zero, Vector2.Zero, 0)
        {
            // The stream is read as X, Y, tile count, event flag, event ID, so the level data must
            // be written in that same order.
            int x = br.ReadInt32();
            int y = br.ReadInt32();

            Position.X = x;
            Position.Y = y;
            ThemeAtlas = tex;
            NumberOfTiles = br.ReadInt32();
            EventActivated = br.ReadBoolean();
            EventID = br.ReadInt32();
            // For example, 3 tiles at Position (200, 400) give a box at X 184 and Y 400 - 64 + 90
            // - 16 = 410, 64 wide and 112 high.
            myRect.X = (int)Position.X - 16;
            myRect.Y = (int)Position.Y - ((NumberOfTiles - 1) * 32);
            myRect.Y += 90;
            myRect.Y -= 16;
            myRect.Width = 64;
            myRect.Height = (NumberOfTiles * 32) + 16;
           

        }
        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                EventHasTriggerd = false;
                
            }
           
        }

        public override void Draw(Camera cam)
        {

            DRRectangle Source = DRRectangle.Empty;
            Point DestLocation = Point.Zero;


            //particle  strip 
            if (EventActivated && EventHasTriggerd == false)
            {
                return;
            }

            // The offset moves once per Draw call, so the scroll speed follows the draw rate; with
            // 4 tiles (128 pixels) it runs 0, 2, ... 128 and then wraps to 0.
            ParticleYoffset += 2;
            int PlatformHeight = NumberOfTiles * 32;
            if (ParticleYoffset > PlatformHeight)
            {
                ParticleYoffset = 0;
            }
            DestLocation.X = (int)Position.X - cam.position.X;
            // This puts the strip's top at the top edge of the highest tile, which the tile loop
            // draws at Position.Y - 32 * (NumberOfTiles - 1).
            DestLocation.Y = ((int)Position.Y + 32) - PlatformHeight - cam.position.Y;
           
            //the top section
            int DrawHeight = PlatformHeight - ParticleYoffset;
            
            // The strip is drawn in two pieces to make it wrap: first the source rows below the
            // offset, then, directly under them, the first ParticleYoffset rows of the source.
            // With 128 pixels and offset 30, that is 98 rows from source Y + 30, then 30 rows from
            // source Y.
            Source = ThemeAtlas.GetSourceRectangle("particlestrip");
            myParticleRect.X = Source.X;
            myParticleRect.Y = Source.Y;
            myParticleRect.Width = Source.Width;
            myParticleRect.Height = Source.Height;
            myParticleRect.Y += ParticleYoffset;
            myParticleRect.Height = DrawHeight;
            Textures.draw(ThemeAtlas.Texture, DestLocation, myParticleRect);


            DestLocation.Y += DrawHeight;
            //the main
            DrawHeight = PlatformHeight - DrawHeight;
           
            Source = ThemeAtlas.GetSourceRectangle("particlestrip");
            myParticleRect.X = Source.X;
            myParticleRect.Y = Source.Y;
            myParticleRect.Width = Source.Width;
            myParticleRect.Height = Source.Height;
            myParticleRect.Height = DrawHeight;
            Textures.draw(ThemeAtlas.Texture, DestLocation, myParticleRect);



            // Ship 0 gets one strip, and ship 1 gets a second, faster strip over it. Both branches
            // return before the tile loop, so the column's tiles are drawn only for other
            // SelectedShip values.
            if (DataRegistry.SelectedShip == 0)
            {
                return;
            }
            else if (DataRegistry.SelectedShip == 1)
            {

                Point DestLocation2 = Point.Zero;
                ParticleYoffset2 += 5;
                PlatformHeight = NumberOfTiles * 32;
                if (ParticleYoffset2 > PlatformHeight)
                {
                    ParticleYoffset2 = 0;
                }
                DestLocation2.X = (int)Position.X - cam.position.X;
                DestLocation2.Y = ((int)Position.Y + 32) - PlatformHeight - cam.position.Y;
           
                //the top section
                DrawHeight = PlatformHeight - ParticleYoffset2;
            
                Source = ThemeAtlas.GetSourceRectangle("particlestrip");
                myParticleRect2.X = Source.X;
                myParticleRect2.Y = Source.Y;
                myParticleRect2.Width = Source.Width;
                myParticleRect2.Height = Source.Height;
                myParticleRect2.Y += ParticleYoffset2;
                myParticleRect2.Height = DrawHeight;
                Textures.draw(ThemeAtlas.Texture, DestLocation2, myParticleRect2);


                DestLocation2.Y += DrawHeight;
                //the main
                DrawHeight = PlatformHeight - DrawHeight;
           
                Source = ThemeAtlas.GetSourceRectangle("particlestrip");
                myParticleRect2.X = Source.X;
                myParticleRect2.Y = Source.Y;
                myParticleRect2.Width = Source.Width;
                myParticleRect2.Height = Source.Height;
                myParticleRect2.Height = DrawHeight;
                Textures.draw(ThemeAtlas.Texture, DestLocation2, myParticleRect2);
                return;
            }

            for (int i = 0; i < NumberOfTiles; i++)
            {
                
                DestLocation.X = (int)Position.X -  cam.position.X ;
                DestLocation.Y = (int)Position.Y - (32 * i) - cam.position.Y;
                // Tile 0 at the bottom and the last tile at the top take end pieces, and the rest
                // take the body piece; a single-tile column uses only the bottom piece.
                if (i == 0)
                {
                    Source = ThemeAtlas.GetSourceRectangle("antigave_bottom");
                }
                else if (i == (NumberOfTiles - 1))
                {
                    Source = ThemeAtlas.GetSourceRectangle("antigrav_top");
                }
                else
                {
                    Source = ThemeAtlas.GetSourceRectangle("antigrav_body");
                }
                Textures.draw(ThemeAtlas.Texture, DestLocation, Source);
            
            }
        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (EventActivated && EventHasTriggerd == false)
            {
                return false;
            }
            
            return Collisions.BoundingBoxCheck(rect, myRect);

           
           
        }

        public override void UpdateCreature(Sprite player)
        {

            // Once triggered, the flag stays set until a fresh Reset, so the map event is not
            // checked again.
            if (EventHasTriggerd == false)
            {
                //check for event
                if (EventActivated && DataRegistry.CurrentTileMap.EventIsSet(EventID))
                {
                    EventHasTriggerd = true;
                }

            }
          

        }


    }
}
