// Replaces the Demina skeletal animation runtime: the animation data (Animation, Keyframe, Bone,
// BoneCollection) that the game's own AnimationReader fills from .anim XML.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Demina
{
    public class Animation
    {
        public string Version { get; set; }
        public int FrameRate { get; set; }
        /// <summary>-1: plays once. At or past the last keyframe: the loop wraps there back to
        /// frame 0, blending the last keyframe into the first. Before it: the loop jumps back to it.</summary>
        public int LoopFrame { get; set; }
        public float LoopTime { get; set; }
        public bool Loop { get; set; }
        public List<Keyframe> Keyframes { get; set; } = new List<Keyframe>();
        public List<TextureEntry> Textures { get; set; } = new List<TextureEntry>();
        public TextureDictionary TDict { get; set; }

        /// <summary>Frame number of the last keyframe.</summary>
        public int FrameCount
        {
            get { return Keyframes.Count == 0 ? 0 : Keyframes[Keyframes.Count - 1].FrameNumber; }
        }
    }

    public class Keyframe
    {
        public int FrameNumber { get; set; }
        public float FrameTime { get; set; }
        public string Trigger { get; set; }
        public bool FlipHorizontally { get; set; }
        public bool FlipVertically { get; set; }
        public BoneCollection Bones { get; set; } = new BoneCollection();

        /// <summary>Puts the bones in SelfIndex order, so Bones[i] goes with BoneTransformations[i].</summary>
        public void SortBones()
        {
            Bones.SortBySelfIndex();
        }
    }

    public class Bone
    {
        public string Name { get; set; }
        /// <summary>How many bones of the same name come before this one in its keyframe.</summary>
        public int Instance { get; set; }
        public bool Hidden { get; set; }
        public bool TextureFlipHorizontal { get; set; }
        public bool TextureFlipVertical { get; set; }
        /// <summary>Index of the parent bone in the keyframe, -1 for a root bone.</summary>
        public int ParentIndex { get; set; } = -1;
        public int TextureIndex { get; set; } = -1;
        public int SelfIndex { get; set; }
        /// <summary>Position, rotation and scale relative to the parent bone.</summary>
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 Scale { get; set; } = Vector2.One;
    }

    /// <summary>A keyframe's bones in order; a name finds the first bone of that name.</summary>
    public class BoneCollection : Collection<Bone>
    {
        public Bone this[string boneName]
        {
            get
            {
                int index = IndexOf(boneName);
                return index < 0 ? null : this[index];
            }
        }

        public bool Contains(string boneName)
        {
            return IndexOf(boneName) >= 0;
        }

        public int IndexOf(string boneName)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Name == boneName) return i;
            }
            return -1;
        }

        internal void SortBySelfIndex()
        {
            ((List<Bone>)Items).Sort((a, b) => a.SelfIndex.CompareTo(b.SelfIndex));
        }
    }
}
