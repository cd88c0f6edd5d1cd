using System;
using System.IO;
using Microsoft.Xna.Framework;
 

namespace NorriNex {

		/// <summary>
		/// One sprite part of a keyframe, offset from the animation origin.
		/// </summary>
		public class OdinPart {
				public Point location;
				public string img_name;
				public int index;
				public bool Visible;

				public string label = "new part";

				public OdinPart (string imagename, int idx) {
						img_name = imagename;
						index = idx; 
						Visible = true;
				}

				public OdinPart ()  {
						Visible = true;
				}

				/// <summary>
				/// Field order must match Deserialize: version, label, image name, index, X, Y,
				/// visible.
				/// </summary>
				public void Serialize (BinaryWriter bw) 
				{
						bw.Write (0);

						bw.Write (label.Length);
						if (label.Length > 0) {
								bw.Write (label.ToCharArray ());
						}
						bw.Write (img_name.Length);
						if (img_name.Length > 0) {
								bw.Write (img_name.ToCharArray ());
						}
						bw.Write (index);
						bw.Write (location.X);
						bw.Write (location.Y);
						bw.Write (Visible);
				}

				public void Deserialize(BinaryReader br, bool flipped)
				{
						int tmp = br.ReadInt32();
						// Non-zero versions return with nothing read, which leaves the stream
						// misaligned.
						if (tmp != 0)
								return;

						char[] str1 = null;
						int strlen1 = br.ReadInt32();
						if (strlen1 > 0) {
								str1 = new char[strlen1];
								str1 = br.ReadChars (strlen1);
						}
						else 
								str1 = new char[0];

						char[] str2 = null;
						int strlen2 = br.ReadInt32();
						if (strlen2 > 0) {
								str2 = new char[strlen2];
								str2 = br.ReadChars (strlen2);
						}
						else 
								throw new Exception("Part with no img name, aborting!");

						int i = br.ReadInt32();

						img_name = new string(str2);
						// Flipped animations swap "left" for "right" in the image name, or else
						// "right" for "left", so mirrored sprites are used. Every occurrence is
						// replaced.
						if (flipped) {
								int z = img_name.IndexOf("left");
								if (z != -1)
										img_name = img_name.Replace("left", "right");
								else {
										z = img_name.IndexOf("right");
										if (z != -1)
												img_name = img_name.Replace("right", "left");
								}
						}
						index = i;
						label = new string(str1);

						location.X = br.ReadInt32();
						location.Y = br.ReadInt32();

						Visible = br.ReadBoolean();
				}
		}
}
