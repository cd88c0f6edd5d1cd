/*
 * Batches textured quads per texture and draws them through an effect loaded from an embedded
 * resource. getTexture loads and caches images and tags each with an id. Between begin and end,
 * each draw call appends a quad to the bucket keyed by that id, and a new id takes the next of ten
 * buckets in order of first use. end then issues one indexed draw per bucket, binding its texture,
 * and clears all buckets and the begin flag. The static constructor needs the core's device and
 * sprite batch to exist at first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace NorriNex {
	
	public static class Textures {
		/// <summary>
		/// Order[i] holds the texture id of bucket i and CurrentSize counts the buckets in use. The
		/// ten slots match the ten vertex buckets, which bounds the distinct textures per begin and
		/// end.
		/// </summary>
		class RenderOrder {
			public int[] Order;
			public int CurrentIndex;
			public int CurrentSize;
			public RenderOrder() {
				Order = new int[10];
				CurrentIndex = 0;
				CurrentSize = 0;
			}
		}
		
		/// <summary>
		/// The 2000 vertices allow 500 quads at 4 vertices each, and the 4000 indices 666 quads at 6
		/// each; draw doubles both when the vertex array is full.
		/// </summary>
		class VertexInfo {
			public DRVertex[] vertex;
			/// <summary>
			/// _vertexCount and _indexCount are the filled lengths for the current frame; the
			/// arrays keep their capacity between frames.
			/// </summary>
			public int      _vertexCount;
			public short[]   indices;
			public int       _indexCount;
			
			public VertexInfo () {
				vertex = new DRVertex[2000];
				indices = new short[ 4000 ];
				_vertexCount = 0;
			}
		}
		
		/// <summary>
		/// Loaded textures by file name; getTexture returns the cached one on repeat calls.
		/// </summary>
		private static Dictionary<String, Texture2D> textures;
		private static Dictionary<int, VertexInfo>           vertices;
		/// <summary>
		/// Maps ids back to textures so bindTexture can set the shader parameter from a bucket's
		/// id.
		/// </summary>
		private static Dictionary<int, Texture2D>    textureGlidLookUp;
		private static VertexInfo[]                          VertexBuckets = new VertexInfo[10];
		
		static List<int> _renderOrder = new List<int>();
		private static RenderOrder RenderQueue = new RenderOrder();
		
		/// <summary>
		/// Next id to hand out. It only increases, so a released texture's id is not handed out
		/// again.
		/// </summary>
		private static int CurrentGlid = 0;
		/// <summary>
		/// currentTexture is bindTexture's cache and LastBoundTexture is renderToScreen's. Neither
		/// is cleared at end, so a bucket whose id matches the last one bound in the previous frame
		/// skips rebinding.
		/// </summary>
		private static int currentTexture;
		private static int LastBoundTexture;
		private static SpriteBatch batch;
		/// <summary>
		/// Added to every destination in draw; begin sets it and end zeroes it.
		/// </summary>
		private static Vector2 transform;
		private static bool blendAdditive;
		private static bool beginCalled;
		private static Effect batchEffect;
		private static  EffectParameter  matrix;
		private static  EffectParameter textureParam;
		
		private static void SWAP<T>(ref T lhs, ref T rhs){
			T temp;
			temp = lhs;
			lhs = rhs;
			rhs = temp;
		}
		
		/// <summary>
		/// Rebuilds the projection for a width by height target and resets the device states that
		/// the queued quads rely on.
		/// </summary>
		public static void SetViewPort(int width, int height) {
			matrix = batchEffect.Parameters["MatrixTransform"];
			textureParam = batchEffect.Parameters["diffuseTexture"];
			
			Viewport vp = DRCore.GetDevice().Viewport;
			
			// Maps (0,0) to the top-left and (width,height) to the bottom-right with y down. The
			// translation is applied first and moves each vertex up and left by half a pixel.
			Matrix orthographic = Matrix.CreateOrthographicOffCenter(0, width, height, 0, 0, 1);
    		Matrix halfPixelOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
			matrix.SetValue(halfPixelOffset * orthographic);
			
			DRCore.GetDevice().SamplerStates[0] = SamplerState.PointClamp;
			DRCore.GetDevice().DepthStencilState = DepthStencilState.Default;
			DRCore.GetDevice().RasterizerState = RasterizerState.CullCounterClockwise;
			DRCore.GetDevice().BlendState = BlendState.NonPremultiplied;
			
		}
		
		/// <summary>
		/// Runs on first use of Textures. It reads the compiled effect from the embedded resource
		/// and sizes the projection to the device's current viewport.
		/// </summary>
		static Textures() {
			CurrentGlid = 0;
			textures = new Dictionary<string, Texture2D>();
			textureGlidLookUp = new Dictionary<int, Texture2D>();
			vertices = new Dictionary<int, VertexInfo>();
			
			for ( int i = 0; i < 10; i++ ) {
				VertexBuckets[i] = new VertexInfo();
			}
			
			batch = DRCore.GetBatch();
			transform = new Vector2(0,0);
			blendAdditive = false;
			beginCalled = false;
			currentTexture = -1;
			LastBoundTexture = -1;
			Assembly assembly = Assembly.GetExecutingAssembly();
			System.IO.Stream stream = assembly.GetManifestResourceStream("NorriNex.shader360.bin");
		    BinaryReader br = new BinaryReader(stream);
			Byte[] effectCode= br.ReadBytes((int)br.BaseStream.Length);
			
		    batchEffect = new Effect(DRCore.GetDevice(),effectCode);
		    br.Close();
		    br.Dispose();
			stream.Close();
			stream.Dispose();
			
			
			matrix = batchEffect.Parameters["MatrixTransform"];
			
			
			textureParam = batchEffect.Parameters["diffuseTexture"];
			
			
			Viewport vp = DRCore.GetDevice().Viewport;
			
			Matrix orthographic = Matrix.CreateOrthographicOffCenter(0, vp.Width, vp.Height, 0, 0, 1);
    		Matrix halfPixelOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
			matrix.SetValue(halfPixelOffset * orthographic);
			
			DRCore.GetDevice().SamplerStates[0] = SamplerState.PointClamp;
			DRCore.GetDevice().DepthStencilState = DepthStencilState.Default;
			DRCore.GetDevice().RasterizerState = RasterizerState.CullCounterClockwise;
			DRCore.GetDevice().BlendState = BlendState.NonPremultiplied;
			
		}
		
		
		/// <summary>
		/// Drops the texture from both maps and disposes it, so quads already queued with its id
		/// find no texture in bindTexture. Unknown names do nothing.
		/// </summary>
		public static void releaseTexture(String filename) {
			if (textures.ContainsKey(filename)) {
				if (textures[filename] != null) {
					TextureInfo ti = (TextureInfo)textures[filename].Tag;
					if (textureGlidLookUp.ContainsKey(ti.glid)) {
						textureGlidLookUp.Remove(ti.glid);
					}
					textures[filename].Dispose();
					textures[filename] = null;
					textures.Remove(filename);
					
				}
			}
		}
		
		public static Texture2D getTexture(String filename) {
			if (textures.ContainsKey(filename)) {
				return textures[filename];
			}
			Texture2D tex;
			TextureInfo ti;
			// Ids count up from 0 in load order; the id travels in Tag, which draw reads.
			ti.glid = CurrentGlid++;
			ti.refcount = 0;
			// Paths are relative to the Content folder. A missing file throws from OpenStream, and
			// the id counter stays advanced.
			using(Stream s = TitleContainer.OpenStream("Content\\" + filename))
			{
				tex = Texture2D.FromStream(DRCore.GetDevice(), s);
			}
			tex.Name = filename;
			tex.Tag = ti;
			textures[filename] = tex;
			textureGlidLookUp[ti.glid] = tex;
			return tex;
			
		}
		
		/// <summary>
		/// Draws immediately through SpriteBatch with opaque blending, outside the queued quads,
		/// then gives the queued quads back their blend and depth states.
		/// </summary>
		public static void DrawRenderTarget(Texture2D texture, DRRectangle destination) {
			
			// Queued quads reach the device only in end, so a target drawn between begin and end
			// ends up beneath them.
			batch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, null, null);
			batch.Draw(texture, new Rectangle((int)destination.X, (int)destination.Y,
			                                  (int)destination.Width, (int)destination.Height), Color.White);
			batch.End();
			DRCore.GetDevice().DepthStencilState = DepthStencilState.Default;
			DRCore.GetDevice().BlendState = BlendState.NonPremultiplied;
		}
		
		public static void begin() {
			begin(true, Vector2.Zero);
		}
		
		public static void begin(bool blend, Vector2 transformation) {
			blendAdditive = blend;
			transform = transformation;
			beginCalled = true;
		}
		
		/// <summary>
		/// Throws unless begin was called since the last end. Otherwise it flushes the buckets to
		/// the screen and resets the batch state.
		/// </summary>
		public static void end() {
			if(!beginCalled) {
				throw new Exception("Begin must be called before end");
			}
			renderToScreen();
			clearRenderState();
			
		}
		
		/// <summary>
		/// Marks all ten buckets empty and sets their Order slots to -1, so the next frame's draw
		/// calls assign buckets from 0 again.
		/// </summary>
		private static void clearRenderState() {
			for (int i = 0; i < 10; i++) {
				VertexBuckets[i]._vertexCount=0;
				VertexBuckets[i]._indexCount=0;
				RenderQueue.Order[i]=-1;
			}
			RenderQueue.CurrentSize=0;
			RenderQueue.CurrentIndex=0;
			beginCalled = false;
			transform.X = 0;
			transform.Y = 0;
		}
		
		/// <summary>
		/// When the id has no texture, currentTexture still updates but the shader keeps whatever
		/// texture it already had.
		/// </summary>
		private static void bindTexture(int glid){
			if ( glid != currentTexture){
				currentTexture = glid;
				if ( textureGlidLookUp.ContainsKey(glid) ) {
					textureParam.SetValue(textureGlidLookUp[glid]);
				}
			}
		}
		
		private static void renderToScreen () {
			// Buckets draw in order of first use, not in call order. Drawing texture A, then B,
			// then A again renders both A quads before the B quad.
			for( int i = 0; i < RenderQueue.CurrentSize; i++ ) {
				
				VertexInfo vi = VertexBuckets[i];
				
				
    			DRVertex[] vertices = VertexBuckets[i].vertex;
    			
				short[] indices = vi.indices;
				if ( RenderQueue.Order[i] != LastBoundTexture ) {
					bindTexture(RenderQueue.Order[i]);
					LastBoundTexture = RenderQueue.Order[i];
				}

		    	foreach (EffectPass pass in batchEffect.CurrentTechnique.Passes)
		    	{
		        	pass.Apply();
				
					
				// There is one call per bucket, and the triangle count is the index count over
				// three, so two quads give 12 indices and 4 triangles.
				DRCore.GetDevice().DrawUserIndexedPrimitives<DRVertex>(
				    PrimitiveType.TriangleList,
				    vertices,
				    0,
				    vi._vertexCount,
				    indices,
				    0,
				    vi._indexCount/3
				);
				
				vi._vertexCount=0;
				vi._indexCount=0;
				}
			}
		}
		
		private static void addVertex(int bucket, float x, float y, float uvx, float uvy, Color color, float solid){
			// Writes straight into the bucket's next free slot, so the caller has to leave room;
			// draw does this by growing the arrays first. The solid value travels in the x of the
			// second texture coordinate.
			ref DRVertex target = ref VertexBuckets[bucket].vertex[VertexBuckets[bucket]._vertexCount];
    			
    		target = new DRVertex(
					new Vector3(x, y, 0),
        			color,
        			new Vector2(uvx, uvy),
        			new Vector2(solid, 0));
    			
    		VertexBuckets[bucket]._vertexCount++;
			
		}
		
		
		public static void draw(Texture2D texture, DRRectangle destination, DRRectangle source, Color color,
		                 float rotation, float scale, bool flipX_, bool flipY_, bool solid) {
		
		    // The solid flag reaches the shader as 1 or 0; fadeScreen uses 2.
		    float solidValue = 0;
			if (solid) {
				solidValue = 1.0f;
			}
			
			// Only textures from getTexture carry the id in Tag; any other texture throws here.
			if (texture.Tag == null) {
				throw new System.Exception();
			}
			TextureInfo ti = (TextureInfo)texture.Tag;

			int glid = ti.glid;

			bool found = false;
			int index = 0;
			
			// Linear search over at most ten buckets. A new id claims the next bucket and starts
			// it empty.
			for( int i = 0; i < RenderQueue.CurrentSize; i++) {
				if ( RenderQueue.Order[i] == glid ) {
					found = true;
					index = i;
				}
			}
			
			if( !found ) {
				index = RenderQueue.CurrentSize;
				VertexBuckets[ index ]._vertexCount = 0;
				RenderQueue.Order[ RenderQueue.CurrentSize ] = glid;
				RenderQueue.CurrentSize++;
			}
			// A full bucket grows, so any number of quads of one texture fits between begin and end.
			if (VertexBuckets[index]._vertexCount + 4 > VertexBuckets[index].vertex.Length) {
				Array.Resize(ref VertexBuckets[index].vertex, VertexBuckets[index].vertex.Length * 2);
				Array.Resize(ref VertexBuckets[index].indices, VertexBuckets[index].indices.Length * 2);
			}

			float[] uv = new float[2];
			float[] uv2 = new float[2];
			// An all-zero source means the whole texture, from (0,0) to (1,1); otherwise the
			// source edges are divided by the texture size. A flip swaps the start and end
			// coordinates on that axis, so flipX runs u from right to left.
			if (source.X == 0 && source.Y == 0 && source.Width == 0 && source.Height == 0) {
				float x = 1.0f;
				float y = 1.0f;
				float sx = 0.0f;
				float sy = 0.0f;
				
				if (flipX_) {
					SWAP<float>(ref sx,ref x);
				}
				if (flipY_) {
					SWAP<float>(ref sy,ref y);
				}
				uv[0] = sx;
				uv[1] = sy;
				uv2[0] = x;
				uv2[1] = y;
			} else {
				float texWidth = 1.0f;
				float texHeight = 1.0f;
				float sx = 0.0f;
				float sy = 0.0f;
				
				sx = source.X / texture.Width;
				sy = source.Y / texture.Height;
			    
				texWidth = (source.X + source.Width) / texture.Width;
				texHeight = (source.Y + source.Height) / texture.Height;
				

				if (flipX_) {
					SWAP<float>(ref sx,ref texWidth);
				}
				if (flipY_) {
					SWAP<float>(ref sy,ref texHeight);
				}

			    uv[0] = sx;
				uv[1] = sy;
				uv2[0] = texWidth;
				uv2[1] = texHeight;
				

			}



			float x0, x1, x2, x3, y0, y1, y2, y3;
			
			// rotation & scale is probably expencive, specialcase it.
			if (rotation != 0 || scale != 1) {
				// TL TR BR BL, turned and scaled about the destination's centre, each half its
				// diagonal away.
				float cx = destination.X + transform.X + destination.Width / 2;
				float cy = destination.Y + transform.Y + destination.Height / 2;
				// Scale only enters here, so a scale other than 1 with no rotation still takes
				// this path and grows the quad about its centre.
				float halfDiagonal = (float)Math.Sqrt(destination.Width * destination.Width + destination.Height * destination.Height) / 2 * scale;
				float angle;
				
				// note atan2(sin, cos) = theta
				
				// With y down, the corner angle points at BR.
				float corner = (float)Math.Atan2(destination.Height, destination.Width);
				angle = rotation + corner;
				x0 = cx + (float) (Math.Cos(angle) * (halfDiagonal))  ;
				y0 = cy + (float) (Math.Sin(angle) * (halfDiagonal))  ;

				angle = rotation + (float)Math.PI - corner;
				x1 = cx + (float) (Math.Cos(angle) * (halfDiagonal)) ;
				y1 = cy + (float) (Math.Sin(angle) * (halfDiagonal)) ;

				angle = rotation + (float)Math.PI + corner;
				x2 = cx + (float) (Math.Cos(angle) * (halfDiagonal)) ;
				y2 = cy + (float) (Math.Sin(angle) * (halfDiagonal))  ;

				angle = rotation - corner;
				x3 = cx + (float) (Math.Cos(angle) * (halfDiagonal));
				y3 = cy + (float) (Math.Sin(angle) * (halfDiagonal));
				
				// Indices are taken from the vertex count before the four vertices are added.
				// Triangles (0,1,3) and (1,2,3) over TL, TR, BR, BL split the quad along its TR–BL
				// diagonal.
				int curIndex = VertexBuckets[index]._vertexCount;
				short[] indices = VertexBuckets[index].indices;

					indices[ VertexBuckets[index]._indexCount++ ]	= (short)( curIndex );

					indices[ VertexBuckets[index]._indexCount++ ]	= (short)( curIndex+1 );

					indices[ VertexBuckets[ index ]._indexCount++ ] = (short)( curIndex+3 );

					
					indices[ VertexBuckets[index]._indexCount++ ] = (short)( curIndex+1 );

					indices[ VertexBuckets[index]._indexCount++ ] = (short)( curIndex+2 );

					indices[ VertexBuckets[index]._indexCount++ ] = (short)( curIndex+3 );
				
				
				addVertex(index, x2, y2, uv[0], uv[1], color, solidValue);// TL
				addVertex(index, x3, y3, uv2[0], uv[1], color, solidValue);// TR
				addVertex(index, x0, y0, uv2[0], uv2[1], color, solidValue);// BR
				addVertex(index, x1, y1, uv[0], uv2[1], color, solidValue);// BL
				return;
			}

			//TL TR BR BL
			x0 = destination.X+transform.X;
			y0 = destination.Y+transform.Y;

			x1 = x0 + destination.Width;
			y1 = y0;

			x2 = x0;
			y2 = y0 + destination.Height;

			// In the axis-aligned path x3 is never set; the bottom-right corner reuses x1 with y3.
			y3 = y0+ destination.Height;

			// Same index pattern as the rotated path, offset by the bucket's vertex count.
			int curIndex_ = VertexBuckets[index]._vertexCount;
				short[] indices_ = VertexBuckets[index].indices;
				indices_[VertexBuckets[index]._indexCount++] = (short)curIndex_;
				indices_[VertexBuckets[index]._indexCount++] = (short)(curIndex_+1);
				indices_[VertexBuckets[index]._indexCount++] = (short)(curIndex_+3);
				
				indices_[VertexBuckets[index]._indexCount++] = (short)(curIndex_+1);
				indices_[VertexBuckets[index]._indexCount++] = (short)(curIndex_+2);
				indices_[VertexBuckets[index]._indexCount++] = (short)(curIndex_+3);	
				
				addVertex(index, x0, y0, uv[0], uv[1], color, solidValue);
				addVertex(index, x1, y1, uv2[0], uv[1], color, solidValue);
				addVertex(index, x1, y3, uv2[0], uv2[1], color, solidValue);
				addVertex(index, x2, y2, uv[0], uv2[1], color, solidValue);
		}

		/// <summary>
		/// These overloads pass an all-zero source for the whole texture, opaque white, no
		/// rotation, scale 1 and no flips. The Point and Vector2 forms size the destination from
		/// the source, and the Vector2 forms truncate the position to whole pixels.
		/// </summary>
		public static void draw(Texture2D texture, DRRectangle destination) {
			draw(texture,destination, new DRRectangle(0,0,0,0), new Color(255,255,255,255), 0, 1f, false, false, false);
		}
		
		public static void draw(Texture2D texture, Point dest, DRRectangle src) {
			draw(texture, new DRRectangle(dest.X, dest.Y, src.Width, src.Height), src, new Color(255,255,255,255), 0, 1f, false, false, false);
		}
		
		public static void draw(Texture2D texture, Point dest, DRRectangle src, Color color) {
			draw(texture, new DRRectangle(dest.X, dest.Y, src.Width, src.Height), src, color, 0, 1f, false, false, false);
		}
		
		public static void draw(Texture2D texture, Vector2 dest, DRRectangle src) {
			draw(texture, new DRRectangle((int)dest.X, (int)dest.Y, src.Width, src.Height), src, new Color(255,255,255,255), 0, 1f, false, false, false);
		}
		
		public static void draw(Texture2D texture, Vector2 dest, DRRectangle src, Color color) {
			draw(texture, new DRRectangle((int)dest.X, (int)dest.Y, src.Width, src.Height), src, color, 0, 1f, false, false, false);
		}
		
		public static void draw(Texture2D texture, DRRectangle destination, float rotation, float scale, bool flipX_, bool flipY_) {
			draw(texture,destination, new DRRectangle(0,0,0,0), new Color(255,255,255,255), rotation, scale, flipX_, flipY_, false);
		}
		
		public static void draw(Texture2D texture, DRRectangle destination, Color color) {
			draw(texture,destination, new DRRectangle(0,0,0,0), color, 0, 1f, false, false, false);
		}
		
		public static void draw(Texture2D texture, DRRectangle destination, DRRectangle source, Color color) {
			draw(texture,destination, source, color, 0, 1f, false, false, false);
		}
		
		/// <summary>
		/// Queues a quad from (0,0) to (width,height) with the solid value 2 and zero texture
		/// coordinates, ignoring the begin transform. Its bucket is keyed by 0xff rather than a
		/// loaded texture's id and follows the same first-use ordering as other buckets.
		/// </summary>
		public static void fadeScreen(Color color, int width, int height) {
			float solidValue = 2;
			int glid = 0xff;

			bool found = false;
			int index = 0;
			
			for( int i = 0; i < RenderQueue.CurrentSize; i++) {
				if ( RenderQueue.Order[i] == glid ) {
					found = true;
					index = i;
				}
			}
			
			if( !found ) {
				index = RenderQueue.CurrentSize;
				VertexBuckets[index]._vertexCount = 0;
				RenderQueue.Order[ RenderQueue.CurrentSize ] = glid;
				RenderQueue.CurrentSize++;
			}

			float[] uv = new float[2];
			float[] uv2 = new float[2];


			//TL TR BR BL
			float x0, x1, x2, x3, y0, y1, y2, y3;
			
			x0 = 0;
			y0 = 0;
			
			x1 = x0 + width;
			y1 = y0;
			
			x2 = x0;
			y2 = y0 + height;
			
			y3 = y0+ height;
			
			// Writes six indices and four vertices without growing the arrays, so the bucket needs
			// room for one more quad.
			int curIndex_ = VertexBuckets[index]._vertexCount;
			short[] indices_ = VertexBuckets[index].indices;

				indices_[VertexBuckets[index]._indexCount++] = (short)curIndex_;
				indices_[VertexBuckets[index]._indexCount++] = (short)(curIndex_+1);
				indices_[VertexBuckets[index]._indexCount++] = (short)(curIndex_+3);

				indices_[VertexBuckets[index]._indexCount++] = (short)(curIndex_+1);
				indices_[VertexBuckets[index]._indexCount++] = (short)(curIndex_+2);
				indices_[VertexBuckets[index]._indexCount++] = (short)(curIndex_+3);

			addVertex(index, x0, y0, uv[0], uv[1], color, solidValue);
			addVertex(index, x1, y1, uv2[0], uv[1], color, solidValue);
			addVertex(index, x1, y3, uv2[0], uv2[1], color, solidValue);
			addVertex(index, x2, y2, uv[0], uv2[1], color, solidValue);
		}
	}

}
