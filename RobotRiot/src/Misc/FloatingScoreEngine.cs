/*
 * Keeps a fixed pool of 50 FloatingScore objects created up front and reuses them instead of
 * making new ones. Adding text or a score takes the first entry that is not alive. When all 50 are
 * alive, it overwrites the first slot instead. Update and DrawFloatingScores pass over every
 * pooled entry, live or not.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NorriNex;

namespace RobotRiot.Misc
{
    // This class manages floating scores. It's a pretty simple class BUt makes it easy to carry around and modify
    public class FloatingScoreEngine
    {
        List<FloatingScore> Scores = new List<FloatingScore>();

        public FloatingScoreEngine()
        {
            //Adds a buncha floatnig scores to the list
            for (int i = 0; i < 50; i++)
            {
                FloatingScore score = new FloatingScore();
                Scores.Add(score);
            }
        }

        public void AddFloatingText(string text, Vector2 location)
        {
            // Uses a default duration of 50.
            AddFloatingText(text, location, 50);
        }

        public void AddFloatingText(string text, Vector2 location, int duration)
        {
            for (int i = 0; i < Scores.Count; i++)
            {
                if (Scores[i].Alive == false)
                {
                    // The location is truncated to whole pixels, so (10.9, 3.2) becomes (10, 3).
                    Scores[i].InitString(text, new Point((int)location.X, (int)location.Y), duration);
                    return;
                }
            }

            // When the pool is full, entry 0 is reused, which cuts short whatever it was showing.
            Scores[0].InitString(text, new Point((int)location.X, (int)location.Y), duration);
        }

        public void AddFloatingScore(int score, Vector2 location)
        {
            AddFloatingScore(score, location, 50);
        }

        public void AddFloatingScore(int score, Vector2 location, int duration)
        {
            for (int i = 0; i < Scores.Count; i++)
            {
                if (Scores[i].Alive == false)
                {
                    Scores[i].Init(score, new Point((int)location.X, (int)location.Y), duration);
                    return;
                }
            }

            Scores[0].Init(score, new Point((int)location.X, (int)location.Y), duration);
        }

        //Updates itself
        public void Update()
        {
            for (int i = 0; i < Scores.Count; i++)
            {
                Scores[i].Update();
            }
        }

        //Drawsa all the scores
        public void DrawFloatingScores(Camera cam)
        {
            for (int i = 0; i < Scores.Count; i++)
            {
                Scores[i].Draw(cam);
            }
        }
    }
}
