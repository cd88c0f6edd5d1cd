/*
 * Keeps the integer scroll offset that OdinAnimationSet.Animate subtracts from world positions,
 * and moves it in two ways. LockToTarget follows a target every frame. It snaps Y and eases X
 * inside a dead zone. LockToEventTarget glides towards a point over many calls and returns true on
 * arrival. On its first call it saves the current position in oldposition, and it does not save
 * again until a later LockToTarget call clears EventLock. floatposition holds the glide's
 * fractional progress, and both lock methods copy position back into it.
 */
using System;
using Microsoft.Xna.Framework;

namespace NorriNex
{
		public class Camera
		{
				public Point position;
				public bool IsMoving;
				public Point oldposition;
				private Vector2 floatposition;
				private int speed;
				/// <summary>
				/// Increased by one each time LockToEventTarget finds the camera already on its
				/// destination.
				/// </summary>
				public int EventCount;
				private bool EventLock;
				private Vector2 direction;
				private Vector2 Velocity;
				private float targetSpeed;
				private Point destination;

				public Camera (int speed) {
						this.speed = speed;
						this.EventCount = 0;
						position = new Point (0, 0);
						oldposition = new Point (0, 0);
						direction = Vector2.Zero;
						Velocity = Vector2.Zero;
						destination = Point.Zero;
						floatposition = Vector2.Zero;
				}

				public virtual void Init (Point location) {
						position.X = location.X;
						position.Y = location.Y;
						floatposition.X = location.X;
						floatposition.Y = location.Y;
				}

				/// <summary>
				/// Call once per frame until it returns true. The destination centres pos on the
				/// screen and is floored at 0; for example, pos (800,400) on a 640x480 screen gives
				/// (480,160).
				/// </summary>
				public virtual bool LockToEventTarget(Vector2 pos, int screenWidth, int screenHeight)
				{
						if (!EventLock) 
						{
							oldposition.X = position.X;
							oldposition.Y = position.Y;
							EventLock = true;
						}
						destination.X = (int)(pos.X - screenWidth / 2);
						destination.Y = (int)(pos.Y - screenHeight / 2);

						if (destination.X < 0) destination.X = 0;
						if (destination.Y < 0) destination.Y = 0;

						if ( position.X == destination.X && position.Y == destination.Y )
						{
								IsMoving = false;
								destination.X = 0;
								destination.Y = 0;
								EventCount++;
								return true;
						}
						
						IsMoving = true;
						direction.X = (float)destination.X - (float)position.X;
						direction.Y = (float)destination.Y - (float)position.Y;
						float mag = direction.Length ();
						// Under one pixel away, the camera snaps to the destination and returns
						// true. Unlike the equality branch, this path leaves IsMoving, destination
						// and EventCount unchanged.
						if (mag < 1.0f)
						{
								position.X = destination.X;
								position.Y = destination.Y;
								floatposition.X = destination.X;
								floatposition.Y = destination.Y;
								return true;
						}

						// While more than 32 pixels remain, speed grows by 1 per call up to 32.
						// Closer than that, it equals the remaining distance, so the last stretch
						// is covered in one step. targetSpeed is not reset between events.
						if (mag > 32.0f) 
						{
								targetSpeed++;
						}
						else
						{
								targetSpeed = mag;
						}

						targetSpeed = Math.Min (targetSpeed, 32.0f);
		
						Velocity = direction;
						Velocity.Normalize ();
						Velocity *= targetSpeed;
						floatposition.X += Velocity.X;
						floatposition.Y += Velocity.Y;
						position.X = (int)floatposition.X;
						position.Y = (int)floatposition.Y;

						return false;
				}

				public virtual void LockToTarget(Point location, Point end, Vector2 spritesize, int screenWidth, int screenHeight, bool platform, bool onground, bool onboar) {
						LockToTarget (location, end, spritesize, screenWidth, screenHeight, platform, onground, onboar, false);
				}
				public virtual void LockToTarget (Point location, Point end, Vector2 spritesize, int screenWidth, int screenHeight, bool platform, bool onground, bool onboar, bool camlocked) {
						EventLock = false;
						// For example, target Y 500, sprite height 64 and screen height 480 give
						// 500-70+32-240 = 222. The result is then clamped to 0 through end.Y -
						// screenHeight.
						destination.Y = (int)(location.Y-70 + spritesize.Y/2.0f - screenHeight / 2);

						if (destination.Y < 0) destination.Y = 0;
						if (destination.Y > (end.Y - screenHeight)) destination.Y = (end.Y - screenHeight);
			
						if (!camlocked) {
								int diffx = 0;

								// The target's on-screen X is kept within 16 pixels of the centre,
								// and unless onboar each call moves at most 10 pixels. With width
								// 640 the band is 304 to 336, so a target at 350 gives diffx 14,
								// capped to 10.
								if (location.X - position.X > (screenWidth / 2 + 16)) {
										diffx = (location.X - position.X) - (screenWidth / 2 + 16);
										if (diffx > 10 && !onboar) diffx = 10;
										position.X += diffx;
								}
								if (location.X - position.X < (screenWidth / 2 - 16)) {
										diffx = (location.X - position.X) - (screenWidth / 2 - 16);
										if (diffx < -10 && !onboar) diffx = -10;
										position.X += diffx;
								}
						}
		
						position.Y = destination.Y;

						// Only the right bound is applied to X here.
						if (position.X > (end.X - screenWidth))
								position.X = (end.X - screenWidth);
									
						floatposition.X = position.X;
						floatposition.Y = position.Y;
				}

				/// <summary>
				/// width and height act directly as the largest X and Y, not as sizes added to minx
				/// and miny. The minimum checks run last, so they win if the bounds cross.
				/// </summary>
				public void ClampToArea (int minx, int miny, int width, int height) {	
						if (position.X > width)
								position.X = width;

						if (position.Y > height)
								position.Y = height;

						if (position.X < minx)
								position.X = minx;

						if (position.Y < miny)
								position.Y = miny;			
				}
		}
}
