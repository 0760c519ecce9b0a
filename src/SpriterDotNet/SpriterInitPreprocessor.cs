// Completes the game's SpriterDotNet fork.
using System;
using System.Linq;

namespace SpriterDotNet
{
	/// <summary>
	/// Fills what the XML leaves empty: back links to the spriter and entity, keys sorted by
	/// time, and object pivots left out of a key taken from the image file.
	/// </summary>
	public class SpriterInitPreprocessor : ISpriterPreprocessor
	{
		/// <summary>
		/// SpriterReader runs this once on each parsed Spriter. Any array left null becomes an
		/// empty one, so later code can loop over every array without checking for null.
		/// </summary>
		public void Preprocess(Spriter spriter)
		{
			spriter.Folders = spriter.Folders ?? new SpriterFolder[0];
			spriter.Entities = spriter.Entities ?? new SpriterEntity[0];
			spriter.Tags = spriter.Tags ?? new SpriterElement[0];
			spriter.Atlases = spriter.Atlases ?? new SpriterElement[0];

			foreach (SpriterEntity entity in spriter.Entities)
			{
				entity.Spriter = spriter;
				entity.CharacterMaps = entity.CharacterMaps ?? new SpriterCharacterMap[0];
				entity.Animations = entity.Animations ?? new SpriterAnimation[0];
				foreach (SpriterCharacterMap charMap in entity.CharacterMaps)
				{
					charMap.Maps = charMap.Maps ?? new SpriterMapInstruction[0];
				}

				foreach (SpriterAnimation animation in entity.Animations)
				{
					animation.Entity = entity;
					// OrderBy is a stable sort, so mainline keys that share a time keep their XML
					// order while the keys as a whole are put in ascending order of Time.
					animation.MainlineKeys = (animation.MainlineKeys ?? new SpriterMainlineKey[0]).OrderBy(k => k.Time).ToArray();
					animation.Timelines = animation.Timelines ?? new SpriterTimeline[0];
					animation.Eventlines = animation.Eventlines ?? new SpriterTimeline[0];
					foreach (SpriterMainlineKey key in animation.MainlineKeys)
					{
						key.BoneRefs = key.BoneRefs ?? new SpriterRef[0];
						key.ObjectRefs = key.ObjectRefs ?? new SpriterRef[0];
					}

					// Eventline keys carry only a time and no ObjectInfo, so for them this loop
					// only replaces a null Keys array.
					foreach (SpriterTimeline timeline in animation.Timelines.Concat(animation.Eventlines))
					{
						timeline.Keys = timeline.Keys ?? new SpriterTimelineKey[0];
						foreach (SpriterTimelineKey key in timeline.Keys)
						{
							// Bone keys carry BoneInfo instead of ObjectInfo and get no pivot.
							if (key.ObjectInfo != null)
							{
								FillPivot(spriter, key.ObjectInfo);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// SpriterObject defaults its pivots to NaN, so NaN means the key gave no pivot. Folders
		/// and files are matched by Id, not by array position. If the folder or file is not found,
		/// the pivot falls back to 0 and 1, the same defaults SpriterFile uses, and a pivot the key
		/// does give is kept.
		/// </summary>
		private static void FillPivot(Spriter spriter, SpriterObject info)
		{
			SpriterFolder folder = Array.Find(spriter.Folders, f => f.Id == info.FolderId);
			SpriterFile file = folder == null || folder.Files == null ? null : Array.Find(folder.Files, f => f.Id == info.FileId);

			if (float.IsNaN(info.PivotX))
			{
				info.PivotX = file != null ? file.PivotX : 0f;
			}
			if (float.IsNaN(info.PivotY))
			{
				info.PivotY = file != null ? file.PivotY : 1f;
			}
		}
	}
}
