/*
 * Plays a short burst of between one and three explosion animations around a point. The
 * constructor loads a pool of four animation sets. SetExplosion picks how many to use and marks
 * the object busy through IsAvailable. Update starts one more explosion every third call until the
 * chosen count is reached. It clears the busy flag once the last one started has finished. Draw
 * renders only the explosions started so far, each at its own stored offset.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NorriNex;
namespace RobotRiot
{
    public class BotAttackExplosion
    {
        public bool IsAvailable;
        List<OdinAnimationSet> Explosions;
        SpriteSheet ThemeAtlas;
        private int NumExplosions;
        private Point CenterLocation;
        private int DCount;
        private bool ExplosionsAnimating;
        private int ExplosionSetIndex;
        private List<Vector2> Offsets;
        /// <summary>
        /// Only the first ExplosionCount entries of Explosions and Offsets are ever started or
        /// drawn.
        /// </summary>
        private int ExplosionCount; // a random number 1 - 3
        
        public BotAttackExplosion(SpriteSheet tex)
        {
         
            Explosions = new List<OdinAnimationSet>();
            Offsets = new List<Vector2>();
            NumExplosions = 0;
            ThemeAtlas = tex;
            for (int i = 0; i < 4; i++)
            {
                OdinAnimationSet Explosion = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Explosions", ThemeAtlas, null, null);
                Explosions.Add(Explosion);
                NumExplosions += 1;
                Offsets.Add(new Vector2(0, 0));
            }
            ExplosionSetIndex = 0;
            ExplosionsAnimating = false;
            IsAvailable = true;
        }
        public void SetExplosion(Point loc)
        {
            for(int i=0;i<NumExplosions;i++)
            {
                // Stops every explosion, so a reused instance does not carry frames over from an
                // earlier burst.
                Explosions[i].StopAnimating();
            }
            DCount = 0;
            ExplosionsAnimating = true;
            ExplosionSetIndex = 0;
            CenterLocation.X = loc.X;
            CenterLocation.Y = loc.Y;
            // Rand.Next(3) returns 0 to 2, so with four sets loaded this gives 1, 2 or 3
            // explosions.
            ExplosionCount = DataRegistry.Rand.Next(NumExplosions-1)+1;
            IsAvailable = false;
        }
        public void Update()
        {
            if (!ExplosionsAnimating) return;
            // A new explosion starts when DCount is 0, 3, 6, and so on, staggering the burst.
            if ((DCount%3) == 0)
            {
                if (ExplosionSetIndex < ExplosionCount)
                {
                    Explosions[ExplosionSetIndex].SetAnimation("Small", false);
                    if (ExplosionSetIndex == 0)
                    {
                        Vector2 v = Offsets[ExplosionSetIndex];
                        v.X = CenterLocation.X;
                        v.Y = CenterLocation.Y;
                        Offsets[ExplosionSetIndex] = v;
                    }
                    else
                    {
                        Vector2 v = Offsets[ExplosionSetIndex];
                        // Rand.Next(14) returns 0 to 13, so later explosions land 2 to 15 pixels
                        // up and left of the center on each axis.
                        v.X = CenterLocation.X + (-15 + (DataRegistry.Rand.Next(14)));
                        v.Y = CenterLocation.Y + (-15 + (DataRegistry.Rand.Next(14)));
                        Offsets[ExplosionSetIndex] = v;
                    }
                    ExplosionSetIndex += 1;
                }
            }
            for (int i = 0; i < Explosions.Count; i++)
            {
                Explosions[i].Update();
            }
            // Completion is judged by the last explosion started, at index ExplosionCount - 1.
            // SetExplosion keeps that index at 0 or above.
            if (ExplosionsAnimating && ExplosionSetIndex>=ExplosionCount&&Explosions[ExplosionCount-1].IsFinished())
            {
                ExplosionsAnimating = false;
                IsAvailable = true;
            }
            DCount++;
        }
        public void Draw(Camera cam)
        {
            if (ExplosionsAnimating)
            {
                // Stops at ExplosionSetIndex, so explosions that have not been started yet are not
                // drawn at their stale offsets.
                for (int i = 0; i < ExplosionSetIndex; i++)
                {
                    Explosions[i].Animate(cam,Offsets[i]);
                }
            }
        }

    }
}
