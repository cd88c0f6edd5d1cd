/*
 * Writes an 8x8 test texture under Content, loads it back through Textures, draws it into 480x320
 * render targets on the shared fixture device, and reads back the pixels to check position,
 * orientation, colour and blending. Every check goes through AssertPixel, which allows each
 * channel to be off by one. Textures.SetViewPort is called after each target is set and before
 * drawing, and each batch of draws sits between Textures.begin and Textures.end.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NorriNex;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// Tests in the Game collection share one GameFixture, and xUnit runs them one after another,
    /// so they never use the device at the same time.
    /// </summary>
    [Collection("Game")]
    public class TexturesTests
    {
        private readonly GameFixture fixture;

        public TexturesTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        // Texel (x, y) of the 8x8 test texture; its last column is transparent.
        private static Color Texel(int x, int y)
        {
            // Columns 0..6 stay in byte range, topping out at 6 * 32 = 192 red and 7 * 32 = 224
            // green; for example texel (1, 1) is (32, 32, 200, 255).
            return x == 7 ? new Color(0, 0, 0, 0) : new Color(x * 32, y * 32, 200, 255);
        }

        // What a pixel of colour c becomes under the fade (0, 0, 255, 128) with NonPremultiplied blending.
        private static Color Faded(Color c)
        {
            // Non-premultiplied blending gives src * a + dst * (1 - a) with the fade colour (0, 0,
            // 255) as source, so black fades to (0, 0, 128), because 255 * 128 / 255 = 128.
            float a = 128 / 255f;
            return new Color((int)Math.Round(c.R * (1 - a)), (int)Math.Round(c.G * (1 - a)), (int)Math.Round(255 * a + c.B * (1 - a)));
        }

        private static void AssertPixel(Color expected, Color[] pixels, int x, int y)
        {
            // The pixels are row-major in a 480-wide target, so (x, y) sits at index y * 480 + x.
            Color actual = pixels[y * 480 + x];
            // The one-step tolerance absorbs rounding in the blend, and alpha is not compared.
            bool close = Math.Abs(actual.R - expected.R) <= 1 && Math.Abs(actual.G - expected.G) <= 1 && Math.Abs(actual.B - expected.B) <= 1;
            Assert.True(close, $"pixel ({x},{y}): expected {expected}, got {actual}");
        }

        // The 8x8 test texture, loaded as the game loads its art.
        private Texture2D Grid()
        {
            GraphicsDevice device = fixture.Device;

            // Textures loads only through Content\, so the test texture is written there first.
            Color[] texels = new Color[64];
            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    texels[y * 8 + x] = Texel(x, y);
                }
            }
            // The source texture only exists to write the PNG and is disposed afterwards; the
            // texture that is returned comes from a separate load.
            using (Texture2D source = new Texture2D(device, 8, 8))
            {
                source.SetData(texels);
                string dir = Path.Combine(AppContext.BaseDirectory, "Content", "TexturesTests");
                Directory.CreateDirectory(dir);
                using (Stream file = File.Create(Path.Combine(dir, "grid.png")))
                {
                    source.SaveAsPng(file, 8, 8);
                }
            }
            // The path is relative to Content, which is why the file is written into
            // Content\TexturesTests.
            return Textures.getTexture("TexturesTests\\grid.png");
        }

        // Draws into a fresh 480x320 target as Game1.Draw does and returns its pixels.
        private Color[] Render(Action<Texture2D> draw)
        {
            GraphicsDevice device = fixture.Device;
            Texture2D texture = Grid();
            using (RenderTarget2D target = new RenderTarget2D(device, 480, 320))
            {
                // The target is set before the viewport and the clear so that both apply to it,
                // and it is unset before GetData reads it back.
                device.SetRenderTarget(target);
                Textures.SetViewPort(480, 320);
                device.Clear(Color.Blue);
                draw(texture);
                device.SetRenderTarget(null);
                Color[] pixels = new Color[480 * 320];
                target.GetData(pixels);
                return pixels;
            }
        }

        [Fact]
        public void TexturedSolidAndFadeQuadsLandOnTheRightPixels()
        {
            GraphicsDevice device = fixture.Device;
            Texture2D texture = Grid();

            // As Game1.Draw: the 480x320 target, the screen's quads, then a fade in its own batch.
            RenderTarget2D target = new RenderTarget2D(device, 480, 320);
            device.SetRenderTarget(target);
            Textures.SetViewPort(480, 320);
            Textures.begin();
            device.Clear(Color.Black);
            Textures.draw(texture, new Point(10, 20), new DRRectangle(0, 0, 8, 8));
            Textures.draw(texture, new DRRectangle(100, 50, 8, 8), new DRRectangle(0, 0, 8, 8), new Color(255, 255, 255, 255), 0f, 1.0f, false, false, true);
            Textures.end();
            Textures.begin();
            // The fade runs after the first batch has ended, so it blends over every quad and over
            // the cleared background.
            Textures.fadeScreen(new Color(0, 0, 255, 128), 480, 320);
            Textures.end();
            device.SetRenderTarget(null);

            Color[] pixels = new Color[480 * 320];
            target.GetData(pixels);
            // Black cleared and faded gives (0, 0, 128), the value expected wherever no quad was
            // drawn.
            Color background = Faded(Color.Black);

            // Each texel lands 1:1, upright, on pixels 10..17 x 20..27; the solid quad is white
            // wherever the texture is not transparent.
            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    AssertPixel(x == 7 ? background : Faded(Texel(x, y)), pixels, 10 + x, 20 + y);
                    AssertPixel(x == 7 ? background : Faded(Color.White), pixels, 100 + x, 50 + y);
                }
            }
            // These pixels sit just outside each 8x8 destination, on its left, top and bottom
            // edges, and show that nothing spills over.
            AssertPixel(background, pixels, 9, 20);
            AssertPixel(background, pixels, 10, 19);
            AssertPixel(background, pixels, 10, 28);
            AssertPixel(background, pixels, 99, 50);
            AssertPixel(background, pixels, 100, 58);
            // The far corner checks the fade covers the whole 480x320 target.
            AssertPixel(new Color(0, 0, 128), pixels, 479, 319);
            target.Dispose();
        }

        [Fact]
        public void ATurnedOrScaledQuadStaysOnItsDestination()
        {
            DRRectangle source = new DRRectangle(0, 0, 8, 4);
            Color[] pixels = Render(texture =>
            {
                Textures.begin();
                // A scale just above one takes the scaled path without changing the size in
                // pixels.
                Textures.draw(texture, new DRRectangle(100, 50, 8, 4), source, Color.White, 0f, 1.0001f, false, false, false);
                Textures.draw(texture, new DRRectangle(200, 50, 8, 4), source, Color.White, (float)Math.PI, 1f, false, false, false);
                Textures.end();
            });

            // Scaled by next to nothing, each texel lands 1:1 and upright on 100..107 x 50..53;
            // turned half round, texel (x, y) lands on (207 - x, 53 - y).
            for (int y = 0; y < 4; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    AssertPixel(x == 7 ? Color.Blue : Texel(x, y), pixels, 100 + x, 50 + y);
                    AssertPixel(x == 7 ? Color.Blue : Texel(x, y), pixels, 207 - x, 53 - y);
                }
            }
            // Row 54 is just below the four rows of the destination.
            AssertPixel(Color.Blue, pixels, 100, 54);
            AssertPixel(Color.Blue, pixels, 99, 50);
        }

        [Fact]
        public void SixHundredQuadsOfOneTextureAllReachTheScreen()
        {
            Color[] pixels = Render(texture =>
            {
                Textures.begin();
                for (int i = 0; i < 600; i++)
                {
                    // With 60 quads per row, i = 599 lands at (472, 72), so the 600 quads fill ten
                    // rows of 8 pixels across the full 480-pixel width.
                    Textures.draw(texture, new Point(i % 60 * 8, i / 60 * 8), new DRRectangle(0, 0, 8, 8));
                }
                Textures.end();
            });

            AssertPixel(Texel(1, 1), pixels, 1, 1);
            // (473, 73) lies inside the last quad, so a match shows that all 600 were drawn.
            AssertPixel(Texel(1, 1), pixels, 59 * 8 + 1, 9 * 8 + 1);
        }

        [Fact]
        public void QuadsQueuedAfterTheRenderTargetIsDrawnKeepTheirTransparency()
        {
            Color[] pixels = Render(texture =>
            {
                // As Game1.Draw ends a frame: the target's picture drawn through the sprite batch.
                Textures.DrawRenderTarget(texture, new DRRectangle(300, 200, 8, 8));
                Textures.begin();
                Textures.draw(texture, new Point(10, 20), new DRRectangle(0, 0, 8, 8));
                Textures.end();
            });

            AssertPixel(Texel(0, 0), pixels, 10, 20);
            // Pixel 17 is the transparent column 7 of the quad, so the blue background must show
            // through it.
            AssertPixel(Color.Blue, pixels, 17, 20);
        }
    }
}
