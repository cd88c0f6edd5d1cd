/*
 * One drawable piece of a keyframe: a sprite-sheet image name, an offset and a visibility flag. It
 * has a version 0 binary form written as label, image name, index, X, Y and Visible. Deserialize
 * returns after the version Int32 for any other version, and throws on an empty image name.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
 

namespace NorriNex {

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
						int version = br.ReadInt32();
						if (version != 0)
								return;

						char[] labelChars = null;
						int labelLength = br.ReadInt32();
						if (labelLength > 0) {
								labelChars = br.ReadChars (labelLength);
						}
						else 
								labelChars = new char[0];

						char[] imageChars = null;
						int imageLength = br.ReadInt32();
						if (imageLength > 0) {
								imageChars = br.ReadChars (imageLength);
						}
						else 
								throw new Exception("Part with no img name, aborting!");

						index = br.ReadInt32();

						img_name = new string(imageChars);
						// Only the first word found is swapped, and every occurrence of it is
						// replaced. For example, arm_left becomes arm_right, while left_right
						// becomes right_right. The location is not mirrored here; Animate mirrors
						// X when drawing.
						if (flipped) {
								if (img_name.IndexOf("left") != -1)
										img_name = img_name.Replace("left", "right");
								else {
										if (img_name.IndexOf("right") != -1)
												img_name = img_name.Replace("right", "left");
								}
						}
						label = new string(labelChars);

						location.X = br.ReadInt32();
						location.Y = br.ReadInt32();

						Visible = br.ReadBoolean();
				}
		}
}
