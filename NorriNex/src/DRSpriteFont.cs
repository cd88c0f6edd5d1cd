/*
 * Renders bitmap text from glyph rectangles read out of a binary table, drawing each glyph's
 * region of one texture. Load must run first. It adds a reference to the texture and fills the
 * character-to-glyph map. MeasureString and DrawText share the same advance rule: a space moves 4
 * pixels without a lookup, and every other character moves by its glyph width.
 */
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace NorriNex
{
		public class DRSpriteFont
		{
				private struct GlyphInfo 
				{
						public int pxLocX;
						public int pxLocY;
						public int pxWidth;
						public int pxHeight;
				};

				private Dictionary<char, GlyphInfo> GlyphData;
				private Texture2D fontTexture;

				public DRSpriteFont() 
				{
						GlyphData = new Dictionary <char, GlyphInfo>();
				}

				public void Load (string fileName, Texture2D texture) 
				{
						fontTexture = texture;
						// Each Load call adds a reference to the texture.
						fontTexture.addReference();

						using (Stream fileStream = TitleContainer.OpenStream("Content\\"+fileName)) 
						{
								BinaryReader br = new BinaryReader (fileStream);
								
								// The layout is an Int32 count, then per glyph an Int32 character
								// code followed by X, Y, width and height as Int32 values. A
								// repeated code overwrites the earlier entry.
								int numGlyphs = br.ReadInt32();
		
								
								for (int i = 0; i < numGlyphs; i++) 
								{
										char c = (char) br.ReadInt32();
										GlyphInfo g;
					
										g.pxLocX = br.ReadInt32();
										g.pxLocY = br.ReadInt32();
										g.pxWidth = br.ReadInt32();
										g.pxHeight = br.ReadInt32();
										GlyphData[c] = g;
								}
								
								
								br.Close();
								br.Dispose();
						}
				}


				public int MeasureString(string text) 
				{
						int w = 0;
						int numChars = text.Length;
						for (int i = 0; i < numChars; i++) 
						{
								if (text [i] == ' ') 
								{
										w += 4;
								}
								else 
								{
										// A character missing from the table throws
										// KeyNotFoundException from the dictionary indexer; the
										// same holds in DrawText.
										GlyphInfo g = GlyphData [text [i]];
										w += (g.pxWidth);	
								}
						}
						return w;
				}

				public void DrawText (string text, Vector2 position, Color col) 
				{
						DrawText(text, position, col, false); 
				}
		
				public void DrawText (string text, Vector2 position, Color col, bool rightalign) 
				{
						int numChars = text.Length;
						// For right alignment, position.X is the right edge, so the start moves
						// left by the measured width.
						if (rightalign)
								position.X -= MeasureString(text);

						for (int i = 0; i < numChars; i++) 
						{
								if (text [i] == ' ') 
								{
										position.X += 4;
								}
								else 
								{
										GlyphInfo g = GlyphData [text [i]];
										// Zero-sized glyphs are not drawn, but the pen still
										// advances by their width.
										if ((g.pxWidth != 0) && (g.pxHeight != 0)) {
												DRRectangle source = new DRRectangle (g.pxLocX, g.pxLocY, g.pxWidth, g.pxHeight);
												Textures.draw (fontTexture, new DRRectangle ((int)position.X, (int)position.Y, g.pxWidth, g.pxHeight), source, col, 0f, 1.0f, false, false, false);
										}

										position.X += g.pxWidth;
								}
						}
				}
		}
}
