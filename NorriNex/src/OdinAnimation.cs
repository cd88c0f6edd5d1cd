/*
 * A named animation made of an ordered list of keyframes, with a binary form written and read
 * field by field. The flipped flag is stored once here and passed down when reading, so parts can
 * swap their left and right image names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
 

namespace NorriNex {

		public class OdinAnimation {

				public string name;
				public bool flipped;
				public List <OdinKeyFrame> KeyFrames = new List<OdinKeyFrame> ();

				public OdinAnimation () {
						name = "";
				}

				public OdinKeyFrame GetKeyFrame (int idx) {
						return KeyFrames [idx];
				}

				public void SetKeyFrame (int idx, OdinKeyFrame _keyFrame) {
						KeyFrames [idx] = _keyFrame;
				}

				public override string ToString () {

				return this.name;
				}


				/// <summary>
				/// Writes version 0, the name length and characters, flipped, the frame count, then
				/// each frame. An empty name writes, but Deserialize rejects it.
				/// </summary>
				public void Serialize (BinaryWriter bw)
				{	//version
						bw.Write (0);
						bw.Write (name.Length);
						if (name.Length > 0)
								bw.Write (name.ToCharArray ());

						bw.Write (flipped);
						bw.Write (KeyFrames.Count);
						foreach (OdinKeyFrame frame in KeyFrames) {
								frame.Serialize (bw);
						}
				}


				public void Deserialize(BinaryReader br)
				{
						// Any version but 0 consumes only the version Int32 and leaves the object
						// unchanged.
						int version = br.ReadInt32();
						switch (version) 
						{
								case 0:
								{
										int strlen = br.ReadInt32 ();
										if (strlen > 0) {
												char[] str = br.ReadChars (strlen);
												name = new string (str);
										}
										else 
												throw new Exception("Animation with no name, aborting!");

										flipped = br.ReadBoolean();
										int numFrames = br.ReadInt32();
										for (int i = 0; i < numFrames; i++) 
										{
												OdinKeyFrame frame = new OdinKeyFrame();
												frame.Deserialize(br, flipped);
												KeyFrames.Add (frame);
										}
								}
								break;
								default: break;
						}
				}
		}
}
