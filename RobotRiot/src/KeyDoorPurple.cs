/*
 * Defines a locked door drawn from the theme atlas: a frame with coloured gem pieces in front and
 * two sliding halves behind. It stays shut (IsIdle) until the player overlaps its 12-by-128 strip
 * while holding the key flag that matches Color. From then on, UpdateCreature advances switchStage
 * once every two updates, and Draw moves the upper half up and the lower half down by 15 pixels
 * per stage. At stage 5 the door becomes IsOff, and its halves are no longer drawn. While not off,
 * HandlePlayerAttackCollision reports attack overlaps with the strip as true. Only a fresh Reset
 * closes it again.
 */
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;
using Microsoft.Xna.Framework;

namespace RobotRiot
{
    public class KeyDoorPurple : Creature
    {
        int Color;
        public DRRectangle myRect;
        public bool IsOff;
        /// <summary>
        /// In the shown code IsIdle, IsSwitchingOff and IsOff are three successive phases, and at
        /// most one of them is true at a time.
        /// </summary>
        bool IsIdle;
        bool IsSwitchingOff;
        /// <summary>
        /// switchCount counts updates within a stage (0 or 1). switchStage counts stages up to 5.
        /// </summary>
        int switchCount;
        int switchStage;

        public override bool BackgroundRender()
        {
            return true;
        }

        public KeyDoorPurple(SpriteSheet tex, Vector2 position, int color) : base(tex, position, Vector2.Zero, 0)
        {
            switchCount = 0;
            switchStage = 0;
            IsOff = false;
            IsSwitchingOff = false;
            IsIdle = true;
            ThemeAtlas = tex;
            Color = color;
            Alive = true;
            myRect.Width = 12;
            myRect.Height = 128;
            // The strip starts 9 px right of the door's X and never moves as the door opens. IsOff
            // is what turns collision off.
            myRect.X = (int)Position.X + 9;
            myRect.Y = (int)Position.Y;
        }

        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                Alive = true;
                switchCount = 0;
                switchStage = 0;
                IsIdle = true;
                IsOff = false;
                IsSwitchingOff = false;
            }
        }

        /// <summary>
        /// Runs in every state, so the frame and gems stay drawn after the door opens. The frame
        /// top sits at Position and the bottom piece 96 px lower.
        /// </summary>
        public override void DrawForeGround(Camera cam)
        {
            Point Location = Point.Zero;
            DRRectangle Source = ThemeAtlas.GetSourceRectangle("doorframe_top");

            Location.X = (int)Position.X - cam.position.X;
            Location.Y = (int)Position.Y - cam.position.Y;
            Textures.draw(ThemeAtlas.Texture, Location, Source);

            Source = ThemeAtlas.GetSourceRectangle("doorframe_bottom");
            Location.X = (int)Position.X - cam.position.X;
            Location.Y = (int)Position.Y + 96 - cam.position.Y;
            Textures.draw(ThemeAtlas.Texture, Location, Source);

            // For a Color outside 0 to 2, Source is still doorframe_bottom, and that piece is
            // drawn again at the gem spots.
            if (Color == 0)
            {
                Source = ThemeAtlas.GetSourceRectangle("greengemtop");
            }
            else if (Color == 1)
            {
                Source = ThemeAtlas.GetSourceRectangle("yellowgemtop");
            }
            else if (Color == 2)
            {
                Source = ThemeAtlas.GetSourceRectangle("bluegemtop");
            }

         

            Location.X = (int)Position.X + 12 - cam.position.X;
            // Ship 1 places the gems 4 px higher than other ships: +5 and +108 instead of +9 and
            // +112.
            if (DataRegistry.SelectedShip == 1)
            {
                Location.Y = (int)Position.Y + 5 - cam.position.Y;
            }
            else
            {
                Location.Y = (int)Position.Y + 9 - cam.position.Y;
            }
            Textures.draw(ThemeAtlas.Texture, Location, Source);

            if (Color == 0)
            {
                Source = ThemeAtlas.GetSourceRectangle("greengembottom");
            }
            else if (Color == 1)
            {
                Source = ThemeAtlas.GetSourceRectangle("yellowgembottom");
            }
            else if (Color == 2)
            {
                Source = ThemeAtlas.GetSourceRectangle("bluegembottom");
            }

            if (DataRegistry.SelectedShip == 1)
            {
                Location.Y = (int)Position.Y + 108 - cam.position.Y;
            }
            else
            {
                Location.Y = (int)Position.Y + 112 - cam.position.Y;
            }

            Textures.draw(ThemeAtlas.Texture, Location, Source);

        }

        public override void Draw(Camera cam)
        {
            Point Location = Point.Zero;
            DRRectangle Source = DRRectangle.Empty;

            // At rest both halves are 10 px in from X, with the lower half at +64 and the upper
            // half at -18.
            if (IsIdle)
            {
                Source = ThemeAtlas.GetSourceRectangle("doorlower");
                Location.X = (int)Position.X + 10 - cam.position.X;
                Location.Y = (int)Position.Y + 64 - cam.position.Y;
                Textures.draw(ThemeAtlas.Texture, Location, Source);


                Source = ThemeAtlas.GetSourceRectangle("doorupper");
                Location.X = (int)Position.X + 10 - cam.position.X;
                Location.Y = ((int)Position.Y) - 18 - cam.position.Y;
                Textures.draw(ThemeAtlas.Texture, Location, Source);
                return;
            }

            if (IsSwitchingOff)
            {
                Source = ThemeAtlas.GetSourceRectangle("doorlower");
                Location.X = (int)Position.X + 10 - cam.position.X;
                // Only stages 0 to 4 are drawn here. At stage 4 each half is 60 px from its rest
                // spot. Stage 5 is never drawn, because the same update that reaches it clears
                // IsSwitchingOff.
                Location.Y = (int)Position.Y + 64 + (15 * switchStage) - cam.position.Y;
                Textures.draw(ThemeAtlas.Texture, Location, Source);


                Source = ThemeAtlas.GetSourceRectangle("doorupper");
                Location.X = (int)Position.X + 10 - cam.position.X;
                Location.Y = ((int)Position.Y) - 18 - (15 * switchStage) - cam.position.Y;
                Textures.draw(ThemeAtlas.Texture, Location, Source);
                return;
            }
        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            // Once open, the door ignores the player until a fresh Reset closes it.
            if (IsOff)
            {
                return false;
            }

            // Opening starts only when the overlap and the matching key flag both hold. Further
            // hits while switching just set the same flags again and do not restart the count.
            bool CanHit = Collisions.BoundingBoxCheck(rect, myRect);
            bool HasKey = false;
            if (Color == 0 && DataRegistry.HasRedKey)
            {
                HasKey = true;
            }
            else if (Color == 1 && DataRegistry.HasYellowKey)
            {
                HasKey = true;
            }
            else if (Color == 2 && DataRegistry.HasBlueKey)
            {
                HasKey = true;
            }

            if (CanHit)
            {
                if (HasKey)
                {
                    IsSwitchingOff = true;
                    IsIdle = false;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true for an attack overlapping the strip until the door is off.
        /// </summary>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            if (Alive == false || IsOff)
            {
                return false;
            }
            bool CanHit = Collisions.BoundingBoxCheck(rect, myRect);
            return CanHit;
        }

        public override void UpdateCreature(Sprite player)
        {
            // Two updates per stage times five stages means the door is fully open 10 updates
            // after the hit.
            if (IsSwitchingOff)
            {
                switchCount++;
                if (switchCount >= 2)
                {
                    switchCount = 0;
                    switchStage++;
                }
                if (switchStage >= 5)
                {
                    IsSwitchingOff = false;
                    IsOff = true;
                }
            }
        }
    }
}
