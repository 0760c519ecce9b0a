/*
 * Bone-name constants for rig attachment points, plus a small holder that pairs a bone name with a
 * texture offset for collision. AttachmentPoint cannot be instantiated, so its members act only as
 * named strings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities
{
	public sealed class AttachmentPoint
	{
		public const string HEAD = "man_head";
		public const string HAT = "man_hat";
		public const string TORSO = "torso";
		public const string NECK = "man_neck";
		public const string RIBCAGE = "man_ribcage";
		public const string STOMACH = "man_stomach";
		public const string BACK_THIGH = "man_thigh_back";
		public const string FRONT_THIGH = "man_thigh_front";
		public const string BACK_LOWERLEG = "man_lowerleg_back";
		public const string FRONT_LOWERLEG = "man_lowerleg_front";
		public const string BACK_UPPERARM = "man_upperarm_back";
		public const string FRONT_UPPERARM = "man_upperarm_front";
		public const string BACK_FOREARM = "man_forearm_back";
		public const string FRONT_FOREARM = "man_forearm_front";
		public const string BACK_FOOT = "man_foot_back";
		public const string FRONT_FOOT = "man_foot_front";
		public const string BACK_HAND = "man_hand_back";
		public const string FRONT_HAND = "man_hand_front";
		public const string PELVIS = "man_pelvis";
		public const string BACK = "man_back";
		/// <summary>
		/// ORIGIN and TORSO lack the "man_" prefix that every other name here carries. Callers must
		/// match these strings exactly.
		/// </summary>
		public const string ORIGIN = "origin";

		/// <summary>
		/// The private constructor blocks instances, so members are read as AttachmentPoint.HEAD
		/// and so on.
		/// </summary>
		private AttachmentPoint() {
		}
	}

	internal class BoneCollisionPoint
	{
		/// <summary>
		/// Both properties are plain get/set wrappers with no checks. An unset BoneName stays null
		/// and an unset offset stays Vector2.Zero.
		/// </summary>
		string _boneName;
		public string BoneName {
			get { return _boneName; }
			set { _boneName = value; }
		}

		Vector2 _collisionPointTextureOffset;
		public Vector2 CollisionPointTextureOffset {
			get { return _collisionPointTextureOffset; }
			set { _collisionPointTextureOffset = value; }
		}

		public BoneCollisionPoint()
		{
		}
	}
}
