using System.Collections.Generic;
using System.Linq;
using NorriNex;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// The level-object animation content the game's flow waits on, loaded through the engine.
    /// Only SetAnimation and Update run, which never touch the sprite sheet, so none is given.
    /// </summary>
    public class LevelObjectAnimationTests
    {
        // 30 updates a second: a one-shot that takes longer than 10 s counts as never finishing.
        private const int MaxUpdates = 300;

        private static OdinAnimationSet Load(string name, OdinAnimationSet.AnimationFinishedCallBack finished, List<string> events)
        {
            return OdinAnimationSet.LoadAnimationSet("Data\\Animations\\" + name, null, finished, (set, e) => events.Add(e.name));
        }

        // Plays one animation once and returns the events it fired, in order.
        private static List<string> PlayOnce(OdinAnimationSet set, string animation, List<string> events)
        {
            events.Clear();
            set.SetAnimation(animation, false);
            for (int i = 0; i < MaxUpdates && !set.IsFinished(); i++)
            {
                set.Update();
            }
            Assert.True(set.IsFinished(), animation + " never finishes");
            return new List<string>(events);
        }

        [Theory]
        [InlineData("CheckPoint", "Spawning")]    // the bot appears only when it ends (CheckPoint.cs:110-128)
        [InlineData("CheckPoint", "Close")]
        [InlineData("Switches", "redexplode")]    // the switch raises its level event when it ends (RedSwitch.cs:44-74)
        public void OneShotAnimationFinishesAndCallsBack(string file, string animation)
        {
            int finishedCalls = 0;
            List<string> events = new List<string>();
            OdinAnimationSet set = Load(file, () => finishedCalls++, events);

            PlayOnce(set, animation, events);

            Assert.Equal(1, finishedCalls);
            Assert.Null(set.CurrentAnimation);
        }

        [Fact]
        public void RedBossFiresOnlyEventsItsCodeCanTake()
        {
            List<string> events = new List<string>();
            OdinAnimationSet set = Load("RedBoss", null, events);

            foreach (string animation in set.Animations.Keys.ToList())
            {
                PlayOnce(set, animation, events);
            }

            // The special fan fires each of RedBoss3's twenty ball events once (RedBoss3.cs:370-449).
            List<string> fan = PlayOnce(set, "stage3_special", events);
            Assert.Equal(Enumerable.Range(1, 20).Select(ball => "ball" + ball).OrderBy(ball => ball), fan.Where(e => e.StartsWith("ball")).OrderBy(ball => ball));

            // The intro and every combat arrival go on only if the arrival leaves DoingTeleport set
            // (RedBoss3.cs:528-586, 1087-1091): a telestage*appear event, no teleoff and no teleporting.
            List<string> arrive = PlayOnce(set, "stage3_teleport_arrive", events);
            Assert.Contains(arrive, e => e.StartsWith("telestage") && e.EndsWith("appear"));
            Assert.DoesNotContain("teleoff", arrive);
            Assert.DoesNotContain("teleporting", arrive);

            // The departure must set DoingTeleport on its first keyframe, inside SetAnimation.
            events.Clear();
            set.SetAnimation("stage3_teleport", false);
            Assert.Contains("teleporting", events);
        }
    }
}
