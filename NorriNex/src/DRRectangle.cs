/*
 * A float rectangle; containsPoint excludes the left and top edges and includes the right and
 * bottom ones, so with X 0 and Width 10, x 0 is outside and x 10 inside.
 */
namespace NorriNex
{
    public struct DRRectangle
		{
				public float X;
				public float Y;
				public float Width;
				public float Height;
				
				public DRRectangle(float x, float y, float w, float h) {
						this.X = x;
						this.Y = y;
						this.Width = w;
						this.Height = h;
				}

				public static DRRectangle Empty
				{
						get { return new DRRectangle(0f, 0f, 0f, 0f); }
				}

				public bool containsPoint(Microsoft.Xna.Framework.Vector2 value) 
				{
						if (value.X > this.X && value.X <= this.X+this.Width)
								if (value.Y > this.Y && value.Y <= this.Y+this.Height)
										return true;
						return false;
				}

		}
}
