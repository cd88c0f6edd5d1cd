/*
 * Defines a key pickup that animates in one of three colours. When the player's rectangle overlaps
 * its 32-by-18 box, it plays a sound, sets the matching HasXKey flag in DataRegistry and
 * disappears. Alive gates drawing, updating and collision. Only a fresh Reset brings a collected
 * key back, and that Reset does not clear the DataRegistry flag.
 */
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;
using Microsoft.Xna.Framework;

namespace RobotRiot
{
    public class KeyCode : Creature
    {
        OdinAnimationSet KeyAnimation;
        int Color;
        DRRectangle myRect;

        public override bool BackgroundRender()
        {
            return true;
        }

        public KeyCode(SpriteSheet tex, Vector2 position, int color) : base(tex, position, Vector2.Zero, 0)
        {
            KeyAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Keys", tex, null, null);
            Alive = true;
            Color = color;
            // Colour codes are 0 idle_green, 1 idle_yellow and 2 idle_blue. Any other value sets
            // no animation here.
            if (Color == 0)
            {
                KeyAnimation.SetAnimation("idle_green", true);
            }
            else if (Color == 1)
            {
                KeyAnimation.SetAnimation("idle_yellow", true);
            }
            else if (Color == 2)
            {
                KeyAnimation.SetAnimation("idle_blue", true);
            }
            Alive = true;
            myRect.Width = 32;
            myRect.Height = 18;
            // The box is centred on Position and fixed here. At (100,50) it spans X 84 to 116 and
            // Y 42 to 60.
            myRect.X = (int)Position.X - 16;
            myRect.Y = (int)Position.Y - 8;
        }

        public override void Draw(Camera cam)
        {
            if (Alive == false)
            {
                return;
            }
            KeyAnimation.Animate(cam, Position);
        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (Alive == false)
            {
                return false;
            }

            bool Col = Collisions.BoundingBoxCheck(rect, myRect);

            if (Col)
            {
                AudioManager.PlayCue("hit1");
                // Colour 0 draws green but sets HasRedKey. KeyDoorPurple also tests HasRedKey for
                // its colour 0, so the two colour-0 pieces pair through that flag.
                if (Color == 0)
                {
                    DataRegistry.HasRedKey = true;
                } else if (Color == 1)
                {
                    DataRegistry.HasYellowKey = true;
                }
                else if (Color == 2)
                {
                    DataRegistry.HasBlueKey = true;
                }
                Alive = false;
            }
            return false;
        }

        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                Alive = true;
            }
        }

        public override void UpdateCreature(Sprite player)
        {
            if (Alive == false)
            {
                return;
            }

            KeyAnimation.Update();
        }
    }
}
