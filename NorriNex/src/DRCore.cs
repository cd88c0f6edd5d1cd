/*
 * Holds one GraphicsDevice and one SpriteBatch built on it; both getters return null until Init
 * has been called.
 */
using Microsoft.Xna.Framework.Graphics;

namespace NorriNex
{
		public static class DRCore
		{
				private static SpriteBatch batch;
				private static GraphicsDevice gd;

				public static void Init(GraphicsDevice device) 
				{
					gd = device;
					batch = new SpriteBatch(device);
				}

				public static GraphicsDevice GetDevice() {
					return gd;
				}

				public static SpriteBatch GetBatch() 
				{
					return batch;
				}
		}
}
