/*
 * Plays frame animations for one sprite from a sheet. AddAnimation stores frame and delay lists by
 * key, and Update counts ticks and steps the frame index. Animate selects a key, handles looping
 * or completion and queues the current frame through Textures.draw. Update and Animate share
 * frameIndex and frameTime, so both are called each tick.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace NorriNex {
    public class Sprite {
    	private SpriteSheet SpriteData;
    	
    	public bool Alive;
    	public bool Animating;
    	public bool Dieing;
    	public int CurrentAnimation;
    	public Vector2 Position;
    	public int frameIndex;
    	public float frameTime;
    	public int currentFrame;
    	public int direction;
		public Vector2 offset;
		public int idType;
		public bool finishedAnimating;
		
		public struct AnimData{
			public List<int> frames;
			public List<int> pauses;
			public bool flip;
			public bool loop;
		}
		
		public void AddAnimation(int key, int count, int[] frames, int[] delays, bool flip) {
			this.AddAnimation(key, count, frames, delays, flip, true);
		}
		
		/// <summary>
		/// Copies the first count entries of both arrays, so each array needs at least count items.
		/// A key that is already present is replaced.
		/// </summary>
		public void AddAnimation(int key, int count, int[] frames, int[] delays, bool flip, bool loop) {
			AnimData a;
			a.frames = new List<int>();
			a.pauses = new List<int>();
			for (int j=0; j<count; j++) {
				a.frames.Add(frames[j]);
				a.pauses.Add(delays[j]);
			}
			a.flip = flip;
			a.loop = loop;
			Animations[key] = a;
		}
		
		public Dictionary<int, AnimData> Animations = new Dictionary<int, AnimData>();
		
		public Sprite(SpriteSheet tex, Vector2 position, Vector2 offset, int type) {
			SpriteData = tex;
			Alive = true;
			Animating = false;
			Dieing = false;
			finishedAnimating = false;
			Position = position;
			this.offset = offset;
			direction = 1;
			CurrentAnimation = 0;
			this.frameIndex = 0;
			this.frameTime = 0;
			this.idType = type;
		}
	    
	    /// <summary>
	    /// frameTime counts calls, not seconds. With frameTime starting at 0 and a pause of 3, the
	    /// fourth call steps the index and leaves frameTime at 1, so later frames with pause 3 last
	    /// three calls. Past the last frame it stops, and Animate then loops or finishes.
	    /// </summary>
	    public virtual void Update() {
		    if (frameIndex >= Animations[CurrentAnimation].pauses.Count) {
		    	return;
		    }
		    if (frameTime >= Animations[CurrentAnimation].pauses[frameIndex]) {
		    	frameIndex++;
		    	frameTime=0;
		    }
		    if (frameTime < 0) {
		    	frameTime=0;
		    }
		    frameTime++;
	    }
	    
	    public int Animate(Camera cam, int key) {
	    	return Animate(cam, key, false);
	    }
		
	    public int Animate(Camera cam, int key, bool center) {
	    	Animating = true;
	    	finishedAnimating = false;
	    	if (CurrentAnimation != key) {
	    		CurrentAnimation = key;
	    		frameIndex = 0;
	    		frameTime=0;
	    	}
	    	
	    	// Reached once Update has stepped past the last frame. A looping animation restarts at
	    	// frame 0; otherwise 0 is returned and nothing is drawn.
	    	if (frameIndex >= Animations[CurrentAnimation].frames.Count) {
	    		if (Animations[CurrentAnimation].loop) {
	    			frameIndex = 0;
	    		} else {
		    		Animating = false;
		    		finishedAnimating = true;
		    		return 0; //Completed Animation
	    		}
	    	}
	    	
	    	int hw = 0;
	    	int hh = 0;
	    	
	    	DRRectangle a = SpriteData.GetSourceRectangle(Animations[CurrentAnimation].frames[frameIndex]);
	    	if (center) {
    			// Half sizes truncate, so a 33-pixel-wide frame shifts left by 16.
    			hw = (int)(a.Width * 0.5);
    			hh = (int)(a.Height * 0.5);
    		}
	    	Textures.draw( 
	               SpriteData.Texture, 
	               new DRRectangle((int)(Position.X + offset.X-hw-cam.position.X), (int)(Position.Y + offset.Y-hh-cam.position.Y), a.Width, a.Height), // this is the destination
	               a,
	               new Color(255,255,255,255),
	               0,
	               1f,
	               Animations[CurrentAnimation].flip, 
	               false,
	               false );
	    	return 1;
	    }
	    
    }
}
