/*
 * Checks the shipped menu content against the animation names the game's code sets. One test loads
 * each sprite sheet once on the shared game's device, then loads every listed animation set
 * against each sheet it is drawn from. It gathers every missing animation name or part sprite into
 * one sorted report. The other test loads each one-shot animation with no sheet, plays it to its
 * end, and counts its finished callbacks and the events it fires.
 */
using System;
using System.Collections.Generic;
using NorriNex;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// The shipped menu animation sets (and Transition) hold every animation name the game sets on
    /// them, each visible part's sprite is in the sheet the set is drawn from, and the one-shot
    /// animations the menu flow waits for finish, with their flow events after keyframe 0.
    /// </summary>
    [Collection("Game")]
    public class MenuContentTests
    {
        private readonly GameFixture fixture;

        public MenuContentTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Transition is drawn from each of these sheets, so it is checked against all three.
        /// </summary>
        private static readonly string[] Themes = { "ThemeRed", "ThemePurple", "ThemeGreen" };
        private static readonly string[] Menu = { "MenuAtlas" };

        // Set file, sheets it is drawn from, animation names the code sets (Game1.*.cs).
        private static readonly List<Tuple<string, string[], string[]>> Sets = new List<Tuple<string, string[], string[]>>
        {
            Set("menu", Menu, "idle"),
            Set("LevelSelect", Menu, "GreyLevel1Unlocked", "GreyLevel2Unlocked",
                "PurpleLevel1Unlocked", "PurpleLevel2Unlocked", "PurpleLevel3Unlocked", "PurpleLevel4Unlocked", "PurpleLevel5Unlocked",
                "RedLevel1Unlocked", "RedLevel2Unlocked", "RedLevel3Unlocked", "RedLevel4Unlocked", "RedLevel5Unlocked"),
            Set("LevelNumbers", Menu, "idle_grey", "idle"),
            Set("LevelSelectFrame", Menu, "Closed", "OpenFrame", "Opened"),
            Set("PauseMenu", Menu, "Pause Bring Up", "Pause Idle Up", "Pause Continue Highlight", "Pause Restart Highlight",
                "Pause Mainmenu Highlight", "Pause Dismiss Continue", "Pause Dismiss Restart", "Pause Dismiss Mainmenu"),
            Set("FailedMenu", Menu, "Failed Bring Up", "Failed Idle Up", "Failed Try Highlight", "Failed Quit Highlight",
                "Failed Dismiss Try", "Failed Dismiss Quit"),
            Set("MissionComplete", Menu, "Passed Bring Up", "Passed Idle Up", "Passed Next Highlight", "Passed Ship Highlight",
                "Passed Dismiss Next", "Passed Dismiss Ship"),
            Set("SlugShip", Menu, "idle", "idle2"),
            Set("IRSShip", Menu, "idle2", "idle"),
            Set("ContinueGamePrompt", Menu, "idle"),
            Set("Menu_Arrows", Menu),
            Set("BackButton", Menu),
            Set("nextbtn", Menu),
            Set("ShipSelect", Menu),
            Set("Transition", Themes, "Transition"),
        };

        // One-shot animations the flow waits for (set, animation, event that must fire after keyframe 0).
        private static readonly string[][] OneShots =
        {
            new[] { "Transition", "Transition", "dotransition" },
            new[] { "LevelSelectFrame", "OpenFrame", "frameopened" },
            new[] { "PauseMenu", "Pause Bring Up", null },
            new[] { "PauseMenu", "Pause Dismiss Continue", null },
            new[] { "PauseMenu", "Pause Dismiss Restart", null },
            new[] { "PauseMenu", "Pause Dismiss Mainmenu", null },
            new[] { "FailedMenu", "Failed Bring Up", null },
            new[] { "FailedMenu", "Failed Dismiss Try", null },
            new[] { "FailedMenu", "Failed Dismiss Quit", null },
            new[] { "MissionComplete", "Passed Bring Up", null },
            new[] { "MissionComplete", "Passed Dismiss Next", null },
            new[] { "MissionComplete", "Passed Dismiss Ship", null },
        };

        /// <summary>
        /// Names is a params argument, so an entry with none, such as Menu_Arrows, checks only its
        /// part sprites.
        /// </summary>
        private static Tuple<string, string[], string[]> Set(string file, string[] sheets, params string[] names)
        {
            return Tuple.Create(file, sheets, names);
        }

        [Fact]
        public void MenuAnimationNamesAndPartSpritesExist()
        {
            // SpriteSheet loads its texture on the one device Textures keeps: the shared game's.
            Assert.NotNull(fixture.Device);
            // The set is sorted and deduplicated, so a sprite missing from many keyframes is
            // listed once and the report reads in a stable order.
            SortedSet<string> missing = new SortedSet<string>();
            Dictionary<string, SpriteSheet> sheets = new Dictionary<string, SpriteSheet>();
            // The union of Menu and Themes: each sheet is loaded once and shared by every set
            // drawn from it.
            foreach (string name in new[] { "MenuAtlas", "ThemeRed", "ThemePurple", "ThemeGreen" })
            {
                // The textures are the game's cached ones (the fixture's device). The finalizer is
                // suppressed so it never releases a texture the game may be drawing with later.
                SpriteSheet sheet = new SpriteSheet(@"Data\Art\" + name + ".png", @"Data\Art\" + name + ".dat");
                GC.SuppressFinalize(sheet);
                sheets[name] = sheet;
            }
            foreach (Tuple<string, string[], string[]> entry in Sets)
            {
                // A set with several sheets, here Transition, is loaded once per sheet, since the
                // loader takes the sheet as an argument.
                foreach (string sheetName in entry.Item2)
                {
                    OdinAnimationSet set = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\" + entry.Item1, sheets[sheetName]);
                    foreach (string anim in entry.Item3)
                    {
                        // A name counts as missing when it is absent or when its animation has no
                        // keyframes.
                        if (!set.Animations.ContainsKey(anim) || set.Animations[anim].KeyFrames.Count == 0)
                        {
                            missing.Add(entry.Item1 + ": animation '" + anim + "'");
                        }
                    }
                    // The loader has already swapped left/right in the part names of flipped animations.
                    foreach (OdinAnimation anim in set.Animations.Values)
                    {
                        // Every animation in the set is walked, not only the named ones.
                        foreach (OdinKeyFrame frame in anim.KeyFrames)
                        {
                            foreach (OdinPart part in frame.Parts)
                            {
                                // Hidden parts are skipped, so their sprite need not be in the
                                // sheet.
                                if (part.Visible)
                                {
                                    try
                                    {
                                        // Only the lookup matters: a name not in the sheet throws
                                        // KeyNotFoundException, which is caught below and
                                        // recorded.
                                        sheets[sheetName].GetIndex(part.img_name);
                                    }
                                    catch (KeyNotFoundException)
                                    {
                                        missing.Add(entry.Item1 + ": sprite '" + part.img_name + "' not in " + sheetName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // One assertion covers the whole run, and its message lists every gap at once.
            Assert.True(missing.Count == 0, string.Join("\n", missing));
        }

        [Fact]
        public void OneShotMenuAnimationsFinishAndFireTheirEventsAfterKeyframeZero()
        {
            foreach (string[] shot in OneShots)
            {
                // A fresh list and counter for each animation, so nothing carries over from the
                // previous one.
                List<string> events = new List<string>();
                int finished = 0;
                // No sheet is given, since SetAnimation and Update never use it.
                OdinAnimationSet set = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\" + shot[0], null,
                    () => finished++, (s, e) => events.Add(e.name));
                // Keyframe 0's events fire inside SetAnimation, so whatever is in the list now
                // came from keyframe 0.
                set.SetAnimation(shot[1], false);
                if (shot[2] != null)
                {
                    // Before any Update runs, the flow event must not have fired yet.
                    Assert.DoesNotContain(shot[2], events);
                }
                // 300 updates are 10 s at 30 a second; past that, the animation counts as never
                // finishing.
                for (int i = 0; i < 300 && !set.IsFinished(); i++)
                {
                    set.Update();
                }
                Assert.True(set.IsFinished(), shot[0] + "/" + shot[1] + " does not finish within 10 s");
                // The callback must run exactly once for one play.
                Assert.Equal(1, finished);
                if (shot[2] != null)
                {
                    // By the end, the flow event has fired.
                    Assert.Contains(shot[2], events);
                }
            }
        }
    }
}
