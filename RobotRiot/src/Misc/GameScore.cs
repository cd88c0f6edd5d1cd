/*
 * Keeps a displayed score that chases a target. AddScore raises targetScore at once. Each Update
 * moves the float score 2500 × 33/1000 = 82.5 toward the target and snaps to it once the gap is
 * under 2500.
 */
using System;
using Microsoft.Xna.Framework;


namespace RobotRiot.Misc
{
    public class GameScore
    {
        public int targetScore;
        float score;

        public GameScore()
        {
            score = 0;
        }

        public int GetScore()
        {
            return (int)score;
        }

        public void AddScore(int increment)
        {
            targetScore += increment;
        }

        public void Reset()
        {
            targetScore = 0;
            score = 0;
        }

        public void Update()
        {
            if (GetScore() != targetScore)
            {
                float mag = targetScore > GetScore() ? 2500 : -2500;
                float dif = Math.Abs((float)targetScore - GetScore());
                // Example, target 10000 from 0: after 91 steps the score is 7507.5 and the gap is
                // 2493, so the 92nd Update sets it to 10000.
                if(dif < Math.Abs(mag))
                {
                    //close enough
                    score = targetScore;
                }
                else
                {
                    score += mag * (33f / 1000f);
                }
            }
        }
    }
}
