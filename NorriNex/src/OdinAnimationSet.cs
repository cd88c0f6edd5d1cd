/*
 * Plays one named animation from a set loaded from a .odn file and draws its current keyframe.
 * Call SetAnimation to choose the animation, Update once per tick to advance time, and Animate to
 * draw. These share currentKeyFrame, FrameCount and HasDoneEvents. Keyframe events named
 * setalpharamp, setalphamin, setalphamax, setalpharampspeed, setalpha or setloopdestination adjust
 * playback here, and any other event goes to the event callback. A non-looping animation clears
 * CurrentAnimation when it runs out and then calls the finished callback.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NorriNex
{
		public class OdinAnimationSet
		{
				public delegate void AnimationFinishedCallBack();
				public delegate void AnimationEventCallBack(OdinAnimationSet animation, OdinEvent e);

				public Dictionary<string, OdinAnimation> Animations;
				public OdinAnimation CurrentAnimation;
				private SpriteSheet SpriteData;
				private int currentKeyFrame;
				private bool HasFinishedPlaying;
				private bool LoopAnimation;
				/// <summary>
				/// Updates spent on the current keyframe. A keyframe advances once FrameCount
				/// exceeds its duration. With duration 3, the first keyframe lasts 5 updates and
				/// later ones last 4, because the advancing update leaves FrameCount at 1.
				/// </summary>
				private int FrameCount;
				private Point drawPoint;
				/// <summary>
				/// Called after a non-looping animation ends. CurrentAnimation is already null, so
				/// calling SetAnimation from it starts playback even with the same name.
				/// </summary>
				private AnimationFinishedCallBack finishedCallBack;
				private AnimationEventCallBack eventCallBack;

				/// <summary>
				/// Set by SetTakeHit. TakeHitFrame counts part draws, not updates, so keyframes
				/// with many parts end the flash sooner.
				/// </summary>
				private bool IsTakingHit;
				private int TakeHitFrame;
				private float AlphaStart;
				private bool AlphaRamp;
				private float AlphaMax;
				private float AlphaMin;
				private float AlphaRampSpeed;
				private float AlphaValue;
				private bool HasDoneEvents;
				/// <summary>
				/// Keyframe index that a looping animation restarts from. A setloopdestination
				/// event sets it, and SetAnimation resets it to 0.
				/// </summary>
				private int LoopFrame;

				public OdinAnimationSet (SpriteSheet sheet)
				{
						SpriteData = sheet;
						finishedCallBack = null;
						eventCallBack = null;
						CurrentAnimation = null;
						Animations = new Dictionary<string, OdinAnimation>();
				}

				public OdinAnimationSet (SpriteSheet sheet, AnimationFinishedCallBack finishedcb, AnimationEventCallBack eventcb)
				{
						SpriteData = sheet;
						finishedCallBack = finishedcb;
						eventCallBack = eventcb;
						CurrentAnimation = null;
						Animations = new Dictionary<string, OdinAnimation>();
				}

				~OdinAnimationSet()
				{
						Animations.Clear ();
						SpriteData = null;
						finishedCallBack = null;
						eventCallBack = null;
						CurrentAnimation = null;
				}

				public void SetAlpha(float alpha) { AlphaValue = alpha; }
				public void SetAlphaStart(float start) { AlphaStart = start; }
				public void SetAlphaMin(float min) { AlphaMin = min; }
				public void SetAlphaMax(float max) { AlphaMax = max; }
				public void SetAlphaRamp(bool yes) { AlphaRamp = yes; }
				public void SetAlphaRampSpeed(float speed) { AlphaRampSpeed = speed; }

				public void SetTakeHit() 
				{
						IsTakingHit = true;
						TakeHitFrame = 0;
				}

				public float GetAlpha() { return AlphaValue; }

				public bool IsFinished ()
				{
						return HasFinishedPlaying;
				}

				public void StopAnimating()
				{
						CurrentAnimation = null;
						HasFinishedPlaying = false;
						HasDoneEvents = false;
				}

				/// <summary>
				/// Sets a looping animation.
				/// </summary>
				public void SetAnimation (string name)
				{
						SetAnimation (name, true);
				}

				public void SetAnimation (string name, bool loop)
				{
						// Choosing the animation that is already playing returns without
						// restarting it, even if loop differs. An unknown name throws
						// KeyNotFoundException.
						if (Animations [name] == CurrentAnimation) return;

						LoopFrame = 0;
						HasDoneEvents = false;
						CurrentAnimation = Animations [name];
						currentKeyFrame = 0;
						LoopAnimation = loop;
						HasFinishedPlaying = false;
						FrameCount = 0;
						// Alpha state returns to fully opaque with no ramp, so settings from the
						// previous animation do not carry over.
						AlphaRamp = false;
						AlphaMax = 1.0f;
						AlphaMin = 0.0f;
						AlphaRampSpeed = 0.0f;
						AlphaStart = 0.0f;
						AlphaValue = 1.0f;


						// Events on the first keyframe run right away. Values are percentages, so
						// setalpha with value 50 gives alpha 0.5.
						if (!HasDoneEvents && CurrentAnimation.KeyFrames [currentKeyFrame].Events.Count > 0) 
						{
								for (int i = 0; i < CurrentAnimation.KeyFrames [currentKeyFrame].Events.Count; i++) 
								{
										OdinEvent e = CurrentAnimation.KeyFrames [currentKeyFrame].Events [i];
										if (e.name == "setalpharamp") 
										{
												SetAlphaRamp (true);
										}
										else if (e.name == "setalphamin")
										{
												SetAlphaMin (e.value/100.0f);
										}
										else if (e.name == "setalphamax")
										{
												SetAlphaMax (e.value/100.0f);
										}
										else if (e.name == "setalpharampspeed")
										{
												SetAlphaRampSpeed (e.value/100.0f);
										}
										else if (e.name == "setalpha")
										{
												AlphaValue = e.value/100.0f;
										}
										else if (e.name == "setloopdestination")
										{
												LoopFrame = currentKeyFrame;
										}
										else if (eventCallBack != null)
										{
												eventCallBack (this, CurrentAnimation.KeyFrames [currentKeyFrame].Events [i]);
										}

								}

								HasDoneEvents = true;
						}
				}

				public void Update ()
				{
						if (CurrentAnimation == null) {
								return;
						}

						// Catches first-keyframe events that are still pending. This happens when
						// SetAnimation found none to run, or when a loop has gone back to keyframe
						// 0 and cleared HasDoneEvents.
						if (!HasDoneEvents && currentKeyFrame == 0) 
						{
								for (int i = 0; i < CurrentAnimation.KeyFrames [currentKeyFrame].Events.Count; i++) 
								{
										OdinEvent e = CurrentAnimation.KeyFrames [currentKeyFrame].Events [i];
										if (e.name == "setalpharamp") 
										{
												SetAlphaRamp (true);
										}
										else if (e.name == "setalphamin")
										{
												SetAlphaMin (e.value/100.0f);
										}
										else if (e.name == "setalphamax")
										{
												SetAlphaMax (e.value/100.0f);
										}
										else if (e.name == "setalpharampspeed")
										{
												SetAlphaRampSpeed (e.value/100.0f);
										}
										else if (e.name == "setalpha")
										{
												AlphaValue = e.value/100.0f;
										}
										else if (e.name == "setloopdestination")
										{
												LoopFrame = currentKeyFrame;
										}
										else if (eventCallBack != null)
										{
												eventCallBack (this, CurrentAnimation.KeyFrames [currentKeyFrame].Events [i]);
										}
								}

								HasDoneEvents = true;
						}
		

						// The ramp adds its speed every update and stops once alpha reaches either
						// bound, where it is held. A negative speed fades out.
						if (AlphaRamp)
						{
								AlphaValue += AlphaRampSpeed;
								if (AlphaValue <= AlphaMin) AlphaRamp = false;
								if (AlphaValue >= AlphaMax) AlphaRamp = false;
								AlphaValue = MathHelper.Clamp(AlphaValue, AlphaMin, AlphaMax);
						}


						int duration = CurrentAnimation.KeyFrames [currentKeyFrame].duration;

						// After advancing, events run only for a keyframe inside the list. Past
						// the end, the animation either loops or finishes.
						if (FrameCount > duration) 
						{
								HasDoneEvents = false;
								currentKeyFrame++;
								FrameCount = 0;


								if (currentKeyFrame > CurrentAnimation.KeyFrames.Count-1) 
								{
										if (LoopAnimation)
										{
												// If LoopFrame is above 0, that keyframe's events do
												// not run again. The block above only handles
												// keyframe 0.
												currentKeyFrame = LoopFrame;
												FrameCount = 0;
												HasFinishedPlaying = false;
										}
										else 
										{
												HasFinishedPlaying = true;
												CurrentAnimation = null;
												FrameCount = 0;
												if (finishedCallBack != null)
														finishedCallBack ();
										}
								}
								else if (CurrentAnimation.KeyFrames[currentKeyFrame].Events.Count > 0)
								{
										for (int i = 0; i < CurrentAnimation.KeyFrames [currentKeyFrame].Events.Count; i++) 
										{
												OdinEvent e = CurrentAnimation.KeyFrames [currentKeyFrame].Events [i];
												if (e.name == "setalpharamp") 
												{
														SetAlphaRamp (true);
												}
												else if (e.name == "setalphamin")
												{
														SetAlphaMin (e.value/100.0f);
												}
												else if (e.name == "setalphamax")
												{
														SetAlphaMax (e.value/100.0f);
												}
												else if (e.name == "setalpharampspeed")
												{
														SetAlphaRampSpeed (e.value/100.0f);
												}
												else if (e.name == "setalpha")
												{
														AlphaValue = e.value/100.0f;
												}
												else if (e.name == "setloopdestination")
												{
														LoopFrame = currentKeyFrame;
												}
												else if (eventCallBack != null)
												{
														eventCallBack (this, CurrentAnimation.KeyFrames [currentKeyFrame].Events [i]);
												}
										}

										HasDoneEvents = true;
								}
						}

						FrameCount++;
				}

				/// <summary>
				/// Draws each visible part of the current keyframe. Part offsets are mirrored in X
				/// for flipped animations, and image names were already swapped when loading.
				/// </summary>
				public void Animate (Camera cam, Vector2 position) { Animate(cam, position, false); }
				public void Animate(Camera cam, Vector2 position, bool ignorecam)
				{
						if (CurrentAnimation == null) {
								return;
						}

						OdinKeyFrame keyFrame = CurrentAnimation.KeyFrames [currentKeyFrame];
					
			
						for (int j = 0; j < keyFrame.Parts.Count; j++) 
						{
								OdinPart part = keyFrame.Parts [j];
				
								if (part.Visible) {
										int flip = 1;
										if (CurrentAnimation.flipped) {
												flip = -1;
										}
					
										DRRectangle rect = SpriteData.GetSourceRectangle (part.img_name);
					
										drawPoint.X = (int)position.X;
										drawPoint.Y = (int)position.Y;
										if (!ignorecam) {
												drawPoint.X -= cam.position.X;
												drawPoint.Y -= cam.position.Y;
										}
										// The sprite is centred on its point. For example,
										// position (100,200), camera (40,0), rect 20x30 and
										// flipped part offset (6,-4) give (44,181).
										drawPoint.X -= (int)(rect.Width / 2);
										drawPoint.Y -= (int)(rect.Height / 2);
					
										drawPoint.X += part.location.X * flip;
										drawPoint.Y += part.location.Y;
					
										
										// Hit flash: the first four part draws use full opacity
										// with the last draw flag set. The next uses alpha 127 and
										// ends the flash.
										if (IsTakingHit && TakeHitFrame <= 3) 
										{
												Textures.draw(SpriteData.Texture, new DRRectangle(drawPoint.X, drawPoint.Y, rect.Width, rect.Height), rect, new Color(255,255,255,255), 0f, 1.0f, false, false, true);
												TakeHitFrame++;
										}
										else if (IsTakingHit && TakeHitFrame<=6 && TakeHitFrame >=4)
										{
												Textures.draw(SpriteData.Texture, new DRRectangle(drawPoint.X, drawPoint.Y, rect.Width, rect.Height), rect, new Color(255,255,255,127), 0f, 1.0f, false, false, true);
												IsTakingHit = false;
										}
										else if (AlphaRamp || AlphaValue < 1.0f)
										{
												Textures.draw(SpriteData.Texture, 
														new DRRectangle(drawPoint.X, drawPoint.Y, rect.Width, rect.Height),
														rect, new Color(255,255,255,(int)(byte)(AlphaValue*255)), 0f, 1.0f, false, false, false);
										}
										else 
										{
												Textures.draw(SpriteData.Texture, new DRRectangle(drawPoint.X, drawPoint.Y, rect.Width, rect.Height), rect, new Color(255,255,255,255), 0f, 1.0f, false, false, false);
										}					
								}	
						}
				}

				/// <summary>
				/// Returns the Y offset of the current keyframe's first part, or 0 with no
				/// animation or no parts.
				/// </summary>
				public int GetPartYOffset()
				{
						if (CurrentAnimation == null) 
						{
								return 0;
						}

						OdinKeyFrame keyFrame = CurrentAnimation.KeyFrames [currentKeyFrame];

						if (keyFrame.Parts.Count > 0) 
						{
								return keyFrame.Parts [0].location.Y;
						}

						return 0;
				}

				public static OdinAnimationSet LoadAnimationSet (string filename, SpriteSheet sheet)
				{
						return LoadAnimationSet (filename, sheet, null, null);
				}

				public static OdinAnimationSet LoadAnimationSet (string filename, SpriteSheet sheet, AnimationFinishedCallBack fcb)
				{
						return LoadAnimationSet (filename, sheet, fcb, null);
				}

				public static OdinAnimationSet LoadAnimationSet (string filename, SpriteSheet sheet, AnimationFinishedCallBack fcb, AnimationEventCallBack ecb)
				{
						// Reads Content\<filename>.odn and passes both callbacks to the new set. A
						// version other than 0 returns an empty set.
						using (Stream fileStream = TitleContainer.OpenStream("Content\\"+filename+".odn"))
						{
								BinaryReader br = new BinaryReader (fileStream);
 
								int version = br.ReadInt32();
								OdinAnimationSet anim = new OdinAnimationSet(sheet, fcb, ecb);
								switch (version) 
								{
										case 0:
										{
												int numevents = br.ReadInt32();
												// The two Int32 values here are used as byte lengths
												// and skipped by moving the stream position, not
												// parsed.
												br.BaseStream.Position += numevents;
												int numsplines = br.ReadInt32();
												br.BaseStream.Position += numsplines;

												int numanimations = br.ReadInt32();
												for (int i = 0; i < numanimations; i++) 
												{
														OdinAnimation a = new OdinAnimation();
														a.Deserialize(br);
														// Animations are keyed by name, so a later animation
														// with a duplicate name replaces the earlier one.
														anim.Animations[a.name] = a;
												}
										}
										break;
										default: break;
								}


								br.Close();
								br.Dispose();
								
								return anim;
						}
				}
		}
}
