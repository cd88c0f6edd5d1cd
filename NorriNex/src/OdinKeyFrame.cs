/*
 * A keyframe with a duration, a name, its drawable parts and its events, and a versioned binary
 * form. Serialize always writes version 1. Deserialize accepts version 0, which has no event
 * block, and version 1.
 */
using System;
using System.IO;
using System.Collections.Generic;
 

namespace NorriNex {

		public class OdinKeyFrame {

				public int duration;
				public string name;
				public List <OdinPart> Parts = new List<OdinPart> ();
				public List <OdinEvent> Events = new List<OdinEvent>();

				public OdinKeyFrame () {
						duration = 0;
						name = "new frame";
				}

				public OdinPart GetPart (int idx) {
						return Parts [idx];
				}

				public void SetPart (int idx, OdinPart _part) {
						Parts [idx] = _part;
				}

				public override string ToString () {
						return this.name;
				}

				public void Serialize (BinaryWriter bw) {
						//version
						bw.Write (1);
						bw.Write (Events.Count);
						
						foreach (OdinEvent e in Events) 
						{
								e.Serialize (bw);
						}
			
						bw.Write (name.Length);
						if (name.Length > 0)
								bw.Write (name.ToCharArray ());
			
						bw.Write (duration);
						bw.Write (Parts.Count);
			
						if (Parts.Count > 0) {
								foreach (OdinPart part in Parts) {
										part.Serialize (bw);
								}
						}
				}

				public void Deserialize(BinaryReader br, bool flipped)
				{
						int version = br.ReadInt32();
						switch (version) 
						{
								// Version 0 skips events and goes straight on to the name and
								// parts.
								case 0: break;
								case 1: 
								{
										int numevents = br.ReadInt32();
										for (int i = 0; i < numevents; i++) 
										{
												// Each event is constructed and then filled in by
												// its own Deserialize.
												OdinEvent ev = new OdinEvent(0,0,"name");
												ev.Deserialize(br);
												Events.Add (ev);
										}
								}
								break;
								// Other versions consume only the version Int32 and leave the
								// keyframe unchanged.
								default: return;
						}
					
						int strlen = br.ReadInt32();
						if (strlen > 0) 
						{
								char[] str = br.ReadChars (strlen);
								name = new string (str);
						}
						else 
								name = "";
						duration = br.ReadInt32();
						int numparts = br.ReadInt32();
						
						for (int i = 0; i < numparts; i++) 
						{
								OdinPart part = new OdinPart();
								part.Deserialize(br, flipped);
								Parts.Add (part);
						}
					
				}
		}
}
