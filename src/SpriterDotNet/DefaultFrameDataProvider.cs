// Completes the game's SpriterDotNet fork.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpriterDotNet
{
	/// <summary>
	/// Works out the sprites and points of an animation at a time: finds the mainline key,
	/// interpolates each referenced timeline key towards the next one along its curve, and
	/// carries every object into the space of its parent bones. With a second animation both
	/// are sampled at the same progress and blended by factor.
	/// </summary>
	public class DefaultFrameDataProvider : IFrameDataProvider
	{
		public FrameData GetFrameData(float time, float deltaTime, float factor, SpriterAnimation first, SpriterAnimation second = null)
		{
			FrameData firstData = Compute(first, time);
			if (second == null || factor <= 0f)
			{
				return firstData;
			}

			// The second animation is sampled at the same progress. With a first length of 1000,
			// time 250 and a second length of 400, it is sampled at 100.
			float secondTime = first.Length > 0f ? time / first.Length * second.Length : 0f;
			FrameData secondData = Compute(second, secondTime);
			factor = Math.Min(factor, 1f);

			// The result starts from whichever animation is nearer and moves towards the other by
			// at most 0.5. A factor of 0.7 starts from the second and moves 0.3 towards the first.
			FrameData baseData = factor < 0.5f ? firstData : secondData;
			FrameData otherData = factor < 0.5f ? secondData : firstData;
			float towardsOther = factor < 0.5f ? factor : 1f - factor;

			foreach (SpriterObject info in baseData.SpriteData)
			{
				// Sprites are paired by timeline name. A sprite found in only one frame keeps its
				// values, and a sprite found only in the other frame is left out.
				SpriterObject other = otherData.SpriteData.FirstOrDefault(o => o.BoneName == info.BoneName);
				if (other != null)
				{
					Blend(info, other, towardsOther);
				}
			}
			foreach (KeyValuePair<string, SpriterObject> point in baseData.PointData)
			{
				SpriterObject other;
				if (otherData.PointData.TryGetValue(point.Key, out other))
				{
					Blend(point.Value, other, towardsOther);
				}
			}
			// The base frame's own objects are changed in place and returned.
			return baseData;
		}

		public static FrameData Compute(SpriterAnimation animation, float time)
		{
			FrameData frameData = new FrameData();
			if (animation == null || animation.MainlineKeys.Length == 0)
			{
				return frameData;
			}

			SpriterMainlineKey mainKey = animation.MainlineKeys[0];
			// Takes the last mainline key that is not later than time. A time before the first key
			// still uses the first key.
			foreach (SpriterMainlineKey key in animation.MainlineKeys)
			{
				if (key.Time > time)
				{
					break;
				}
				mainKey = key;
			}

			SpriterObject[] bones = new SpriterObject[mainKey.BoneRefs.Length];
			for (int i = 0; i < bones.Length; i++)
			{
				// Bones are built in reference order, so a bone's parent is applied only if it
				// comes earlier in BoneRefs.
				bones[i] = GetObject(animation, mainKey.BoneRefs[i], bones, time);
			}

			// Objects are added in ascending ZIndex, and references to timelines that do not exist
			// are skipped.
			foreach (SpriterRef objectRef in mainKey.ObjectRefs.OrderBy(r => r.ZIndex))
			{
				if (objectRef.TimelineId < 0 || objectRef.TimelineId >= animation.Timelines.Length)
				{
					continue;
				}

				SpriterTimeline timeline = animation.Timelines[objectRef.TimelineId];
				if (timeline.ObjectType == SpriterObjectType.Sprite)
				{
					frameData.SpriteData.Add(GetObject(animation, objectRef, bones, time));
				}
				else if (timeline.ObjectType == SpriterObjectType.Point)
				{
					// Points are keyed by timeline name, so a later point with the same name
					// replaces an earlier one.
					frameData.PointData[timeline.Name] = GetObject(animation, objectRef, bones, time);
				}
			}
			return frameData;
		}

		private static SpriterObject GetObject(SpriterAnimation animation, SpriterRef spriterRef, SpriterObject[] bones, float time)
		{
			SpriterTimeline timeline = animation.Timelines[spriterRef.TimelineId];
			SpriterTimelineKey key = timeline.Keys[spriterRef.KeyId];
			SpriterObject result = Copy(key);
			result.BoneName = timeline.Name;

			int nextIndex = spriterRef.KeyId + 1;
			if (nextIndex >= timeline.Keys.Length)
			{
				// A looping animation interpolates its last key towards its first. A non-looping
				// one holds its last key.
				nextIndex = animation.Looping ? 0 : -1;
			}

			// A timeline with a single key wraps to itself and is not interpolated.
			if (nextIndex >= 0 && nextIndex != spriterRef.KeyId)
			{
				SpriterTimelineKey nextKey = timeline.Keys[nextIndex];
				float keyTime = key.Time;
				// Times are unwrapped across the loop. With length 1000, a key at 900 and the next
				// at 100, nextTime is 1100. Time 50 becomes 1050, giving t = 150/200 = 0.75 before
				// the curve.
				float nextTime = nextKey.Time <= keyTime ? nextKey.Time + animation.Length : nextKey.Time;
				float sampleTime = time < keyTime ? time + animation.Length : time;
				if (nextTime > keyTime)
				{
					float factor = ApplyCurve(key, (sampleTime - keyTime) / (nextTime - keyTime));
					Interpolate(result, Copy(nextKey), factor, key.Spin);
				}
			}

			if (spriterRef.ParentId >= 0 && spriterRef.ParentId < bones.Length && bones[spriterRef.ParentId] != null)
			{
				ApplyParent(bones[spriterRef.ParentId], result);
			}
			return result;
		}

		private static SpriterObject Copy(SpriterTimelineKey key)
		{
			SpriterObject copy = new SpriterObject();
			// Position, angle, scale and alpha come from the object key, else the bone key. Only
			// object keys carry image ids and pivots.
			SpriterSpatial source = (SpriterSpatial)key.ObjectInfo ?? key.BoneInfo ?? new SpriterSpatial();
			copy.X = source.X;
			copy.Y = source.Y;
			copy.Angle = source.Angle;
			copy.ScaleX = source.ScaleX;
			copy.ScaleY = source.ScaleY;
			copy.Alpha = source.Alpha;

			SpriterObject info = key.ObjectInfo;
			if (info != null)
			{
				copy.AnimationId = info.AnimationId;
				copy.EntityId = info.EntityId;
				copy.FolderId = info.FolderId;
				copy.FileId = info.FileId;
				copy.PivotX = info.PivotX;
				copy.PivotY = info.PivotY;
				copy.T = info.T;
			}
			return copy;
		}

		private static void Interpolate(SpriterObject a, SpriterObject b, float f, int spin)
		{
			float targetAngle = b.Angle;
			// Spin picks the turning direction. From 350 to 10 with positive spin, the target
			// becomes 370, so halfway is 360. Zero spin holds the start angle.
			if (spin > 0 && targetAngle < a.Angle)
			{
				targetAngle += 360f;
			}
			else if (spin < 0 && targetAngle > a.Angle)
			{
				targetAngle -= 360f;
			}
			else if (spin == 0)
			{
				targetAngle = a.Angle;
			}

			a.X = Lerp(a.X, b.X, f);
			a.Y = Lerp(a.Y, b.Y, f);
			a.Angle = Lerp(a.Angle, targetAngle, f);
			a.ScaleX = Lerp(a.ScaleX, b.ScaleX, f);
			a.ScaleY = Lerp(a.ScaleY, b.ScaleY, f);
			a.Alpha = Lerp(a.Alpha, b.Alpha, f);
			a.PivotX = Lerp(a.PivotX, b.PivotX, f);
			a.PivotY = Lerp(a.PivotY, b.PivotY, f);
			a.T = Lerp(a.T, b.T, f);
		}

		private static void Blend(SpriterObject a, SpriterObject b, float f)
		{
			// Takes the shorter way round. From 350 to 10, -340 becomes +20, so f = 0.5 gives 360.
			// Pivots and image ids are not blended.
			float delta = (b.Angle - a.Angle) % 360f;
			if (delta > 180f)
			{
				delta -= 360f;
			}
			else if (delta < -180f)
			{
				delta += 360f;
			}

			a.X = Lerp(a.X, b.X, f);
			a.Y = Lerp(a.Y, b.Y, f);
			a.Angle += delta * f;
			a.ScaleX = Lerp(a.ScaleX, b.ScaleX, f);
			a.ScaleY = Lerp(a.ScaleY, b.ScaleY, f);
			a.Alpha = Lerp(a.Alpha, b.Alpha, f);
		}

		/// <summary>
		/// Moves a child from its parent's space (Spriter: Y up, degrees counter-clockwise) into
		/// the space the parent itself is in.
		/// </summary>
		private static void ApplyParent(SpriterObject parent, SpriterObject child)
		{
			float px = child.X * parent.ScaleX;
			float py = child.Y * parent.ScaleY;
			double radians = parent.Angle * Math.PI / 180.0;
			float sin = (float)Math.Sin(radians);
			float cos = (float)Math.Cos(radians);

			// Scales by the parent, rotates by its angle and adds its position. A child at (5,0)
			// under a parent at (10,0) turned 90 degrees lands at (10,5).
			child.X = px * cos - py * sin + parent.X;
			child.Y = px * sin + py * cos + parent.Y;
			// A parent mirrored on exactly one axis reverses the child's own angle before the
			// parent's angle is added.
			child.Angle = (parent.ScaleX * parent.ScaleY < 0f ? -child.Angle : child.Angle) + parent.Angle;
			child.ScaleX *= parent.ScaleX;
			child.ScaleY *= parent.ScaleY;
			child.Alpha *= parent.Alpha;
			child.Parent = parent;
		}

		public static float ApplyCurve(SpriterKey key, float t)
		{
			// t is clamped, so overshooting times stay at the key values. Instant keeps the first
			// key's values until the next key.
			t = Math.Max(0f, Math.Min(1f, t));
			switch (key.CurveType)
			{
				case SpriterCurveType.Instant:
					return 0f;
				case SpriterCurveType.Quadratic:
					return Bezier(t, 0f, key.C1, 1f);
				case SpriterCurveType.Cubic:
					return Bezier(t, 0f, key.C1, key.C2, 1f);
				case SpriterCurveType.Quartic:
					return Bezier(t, 0f, key.C1, key.C2, key.C3, 1f);
				case SpriterCurveType.Quintic:
					return Bezier(t, 0f, key.C1, key.C2, key.C3, key.C4, 1f);
				case SpriterCurveType.Bezier:
					return SolveBezier(key.C1, key.C2, key.C3, key.C4, t);
				default:
					// Linear and unknown curve types use t unchanged.
					return t;
			}
		}

		/// <summary>
		/// One-dimensional Bezier curve through the given control values (de Casteljau).
		/// </summary>
		private static float Bezier(float t, params float[] values)
		{
			float[] points = (float[])values.Clone();
			for (int n = points.Length - 1; n > 0; n--)
			{
				for (int i = 0; i < n; i++)
				{
					// Each pass replaces neighbours by their lerp, leaving one fewer value.
					// Bezier(0.5, 0, 0.5, 1) gives 0.5.
					points[i] = Lerp(points[i], points[i + 1], t);
				}
			}
			return points[0];
		}

		/// <summary>
		/// Two-dimensional cubic Bezier from (0,0) to (1,1) with controls (x1,y1) and (x2,y2):
		/// finds where the curve's X equals t by bisection and returns its Y there.
		/// </summary>
		private static float SolveBezier(float x1, float y1, float x2, float y2, float t)
		{
			float low = 0f;
			float high = 1f;
			float u = t;
			// Each of the 24 halvings narrows the range; it ends about 1/16,000,000 wide.
			for (int i = 0; i < 24; i++)
			{
				u = (low + high) / 2f;
				if (Bezier(u, 0f, x1, x2, 1f) < t)
				{
					low = u;
				}
				else
				{
					high = u;
				}
			}
			return Bezier(u, 0f, y1, y2, 1f);
		}

		private static float Lerp(float a, float b, float f)
		{
			// f is not clamped here; callers pass values from 0 to 1.
			return a + (b - a) * f;
		}
	}
}
