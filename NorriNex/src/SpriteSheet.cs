/*
 * Maps sprite names to rectangles within one shared texture, and counts its hold on that texture
 * through the reference extensions. The constructor and Reload add a reference and load the table.
 * ClearInfo and the finalizer each release one.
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
		public class SpriteSheet
		{
				public Texture2D Texture;
				
				private Dictionary<string, int> _spriteNames;
				private List<DRRectangle> _spriteRectangles;
				
				public SpriteSheet(string texture, string data)
				{
						_spriteNames = new Dictionary<string, int>();
						_spriteRectangles = new List<DRRectangle>();
						
						Texture = Textures.getTexture(texture);
						Texture.addReference();
						LoadSpriteSheet(data);
				}

				~SpriteSheet()
				{
						Texture.releaseReference();
				}

				public void ClearInfo ()
				{
						Texture.releaseReference();
						_spriteRectangles.Clear();		
						_spriteNames.Clear();
				}

				/// <summary>
				/// Expects ClearInfo to have run first. LoadSpriteSheet maps names to loop indices
				/// from 0 but appends rectangles, so indices match only when the list starts empty.
				/// </summary>
				public void Reload(string filename, string texture) 
				{
						Texture = Textures.getTexture(texture);
						Texture.addReference();
						LoadSpriteSheet(filename);
				}

				public DRRectangle GetSourceRectangle(int index) 
				{
						return _spriteRectangles[index];
				}
				
				public DRRectangle GetSourceRectangle(string name)
				{
						int index = GetIndex(name);
						return _spriteRectangles[index];
				}
				
				/// <summary>
				/// An unknown name throws KeyNotFoundException.
				/// </summary>
				public int GetIndex(string name)
				{
						return _spriteNames[name];
				}
				
				private void LoadSpriteSheet(string filename)
				{
						using (Stream fileStream = TitleContainer.OpenStream("Content\\"+filename)) 
						{
								BinaryReader input = new BinaryReader(fileStream);
								
								// Layout: an Int32 count, then per sprite an Int32 length, that
								// many characters, and X, Y, width and height as Int32 values.
								int numSprites = input.ReadInt32();
								for(int i = 0; i < numSprites; i++) 
								{
										DRRectangle rect = new DRRectangle();
										int len = input.ReadInt32();
										char[] nameChars = input.ReadChars(len);
										// The last character read is dropped, so a length of 6
										// holding torso plus one extra character gives torso. A
										// length of 0 throws ArgumentOutOfRangeException.
										string name = new string(nameChars, 0, len-1);
										// A repeated name points to its later index, but both
										// rectangles stay in the list.
										_spriteNames[name] = i;
										
										rect.X = input.ReadInt32();
										rect.Y = input.ReadInt32();
										rect.Width = input.ReadInt32();
										rect.Height = input.ReadInt32();
										_spriteRectangles.Add(rect);
								}
								input.Close();
								input.Dispose();
						}

				}
		}
}
