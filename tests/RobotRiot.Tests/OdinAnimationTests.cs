/*
 * Exercises the keyframe animation classes without the game. One test steps an alpha ramp on an
 * animation set built in code; the other writes a keyframe with a BinaryWriter and reads it into a
 * fresh one.
 */
using System.IO;
using NorriNex;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// The engine's keyframe animations: alpha ramps and the saved keyframe records.
    /// </summary>
    public class OdinAnimationTests
    {
        [Fact]
        public void AFadeOutRampStopsAtItsMinimum()
        {
            OdinKeyFrame frame = new OdinKeyFrame();
            frame.duration = 20;
            // The first event sets the ramp's floor at 0; the second sets a falling speed.
            frame.Events.Add(new OdinEvent(0, 1, "setalpharamp"));
            frame.Events.Add(new OdinEvent(-30, 1, "setalpharampspeed"));
            OdinAnimation fade = new OdinAnimation();
            fade.KeyFrames.Add(frame);
            OdinAnimationSet set = new OdinAnimationSet(null);
            set.Animations["fade"] = fade;

            set.SetAnimation("fade", false);
            // Five updates are enough for the ramp to go below its floor, so the clamp is what
            // keeps the alpha at 0.
            for (int i = 0; i < 5; i++)
            {
                set.Update();
            }

            // 1.0 less 0.3 four times passes 0; the alpha is held at the minimum, 0.
            Assert.Equal(0f, set.GetAlpha());
        }

        [Fact]
        public void AKeyFrameWithEmptyNamesLoadsBackAsSaved()
        {
            OdinKeyFrame saved = new OdinKeyFrame();
            // Every string here is empty, the edge case being tested: name, event name and part
            // label must round-trip as empty rather than null or shifted.
            saved.name = "";
            saved.duration = 3;
            saved.Events.Add(new OdinEvent(7, 1, ""));
            OdinPart part = new OdinPart("body", 2);
            part.label = "";
            saved.Parts.Add(part);

            MemoryStream stream = new MemoryStream();
            saved.Serialize(new BinaryWriter(stream));
            // Rewinds to the start so the read sees exactly the bytes just written.
            stream.Position = 0;
            OdinKeyFrame loaded = new OdinKeyFrame();
            loaded.Deserialize(new BinaryReader(stream), false);

            Assert.Equal("", loaded.name);
            Assert.Equal(3, loaded.duration);
            Assert.Equal("", loaded.Events[0].name);
            Assert.Equal(7, loaded.Events[0].value);
            Assert.Equal("", loaded.Parts[0].label);
            Assert.Equal("body", loaded.Parts[0].img_name);
            // Reading ends where writing ended: the reader takes no more and no fewer fields than
            // the writer wrote.
            Assert.Equal(stream.Length, stream.Position);
        }
    }
}
