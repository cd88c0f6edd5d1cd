/*
 * Counts references to a Texture2D in its Tag, boxed as a TextureInfo. Because the struct is
 * copied out on unboxing, each change is written back to Tag. addReference starts the count at 1.
 * releaseReference does nothing when Tag is null, and calls Textures.releaseTexture once the count
 * reaches zero.
 */
using Microsoft.Xna.Framework.Graphics;

namespace NorriNex
{
		public struct TextureInfo
		{
				public int glid;
				public int refcount;
		}

		public static class Texture2DExtensions 
		{
				public static void addReference(this Texture2D texture) 
				{
						if(texture.Tag != null) 
						{
								TextureInfo ti = (TextureInfo)texture.Tag;
								ti.refcount++;
								texture.Tag = ti;
						}
						else {
								TextureInfo ti = new TextureInfo();
								ti.refcount = 1;
								texture.Tag = ti;
						}
			
				}

				public static void releaseReference(this Texture2D texture) 
				{
						if(texture.Tag != null) {
								TextureInfo ti = (TextureInfo)texture.Tag;
								ti.refcount--;
				
								if(ti.refcount <= 0) {
										Textures.releaseTexture(texture.Name);
								}
								else {
										texture.Tag = ti;
								}
						}
				}
		}
}
