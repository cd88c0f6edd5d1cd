/*
 * Describes a 32-byte vertex of colour, two texture-coordinate pairs and position, which Textures
 * fills for each quad corner and the device reads through the shared declaration.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NorriNex {
	internal struct DRVertex : IVertexType
	{
	    public Color color;
	    public Vector2 tex0;
	    public Vector2 tex1;

		public Vector3 Position;
		public readonly static VertexDeclaration VertexDeclaration;
		
		public DRVertex(Vector3 pos, Color col, Vector2 t0, Vector2 t1)
		{
			this.Position = pos;
			this.color = col;
			this.tex0 = t0;
			this.tex1 = t1;
		}
		
		VertexDeclaration IVertexType.VertexDeclaration {
			get {
				return VertexDeclaration;
			}
		}
		
		static DRVertex()
		{
			// Offsets are in bytes and follow the field order: 4 for the colour and 8 for each
			// Vector2, so tex1 starts at 12 and position at 20. Reordering the fields breaks this
			// match.
			VertexElement[] elements = new VertexElement[] {
				new VertexElement(0,      VertexElementFormat.Color,   VertexElementUsage.Color,             0),
				new VertexElement(4,      VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
				new VertexElement(4 * 3,  VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1),
				new VertexElement(4 * 5,  VertexElementFormat.Vector3, VertexElementUsage.Position,          0)
			};
			VertexDeclaration = new VertexDeclaration(elements);
		}
	}
}
