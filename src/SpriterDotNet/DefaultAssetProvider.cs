// Completes the game's SpriterDotNet fork.
using System.Collections.Generic;

namespace SpriterDotNet
{
	/// <summary>
	/// Assets by folder and file id. The pushed character maps are searched from the top of the
	/// stack down; the first instruction for a file decides what is drawn instead.
	/// </summary>
	public class DefaultAssetProvider<T> : IAssetProvider<T>
	{
		private readonly Dictionary<KeyValuePair<int, int>, T> _assets = new Dictionary<KeyValuePair<int, int>, T>();
		/// <summary>
		/// Applied after the character-map lookup, so one loaded asset can stand in for another.
		/// </summary>
		private readonly Dictionary<T, T> _swaps = new Dictionary<T, T>();
		private readonly Stack<SpriterCharacterMap> _charMaps = new Stack<SpriterCharacterMap>();

		public SpriterCharacterMap CharacterMap
		{
			get { return _charMaps.Count > 0 ? _charMaps.Peek() : null; }
		}

		public T Get(int folderId, int fileId)
		{
			KeyValuePair<int, int> mapping = GetMapping(folderId, fileId);
			T asset;
			// A character map that sends a file to a negative file id hides it, and Get returns
			// default.
			if (mapping.Value < 0 || !_assets.TryGetValue(mapping, out asset))
			{
				return default(T);
			}

			T replacement;
			// Swaps are keyed by the asset itself, so every file that maps to that asset gets the
			// replacement.
			if (asset != null && _swaps.TryGetValue(asset, out replacement))
			{
				return replacement;
			}
			return asset;
		}

		public KeyValuePair<int, int> GetMapping(int folderId, int fileId)
		{
			// A Stack enumerates from the last push down, so the newest map wins. With no maps,
			// the ids map to themselves.
			foreach (SpriterCharacterMap charMap in _charMaps)
			{
				foreach (SpriterMapInstruction map in charMap.Maps)
				{
					if (map.FolderId == folderId && map.FileId == fileId)
					{
						return new KeyValuePair<int, int>(map.TargetFolderId, map.TargetFileId);
					}
				}
			}
			return new KeyValuePair<int, int>(folderId, fileId);
		}

		public void Set(int folderId, int fileId, T asset)
		{
			// Setting the same ids again replaces the earlier asset.
			_assets[new KeyValuePair<int, int>(folderId, fileId)] = asset;
		}

		public void Swap(T original, T replacement)
		{
			_swaps[original] = replacement;
		}

		public void Unswap(T original)
		{
			_swaps.Remove(original);
		}

		public Stack<SpriterCharacterMap> GetCurrentCharMaps()
		{
			// Returns the live stack, so pushes and pops through it change what Get returns.
			return _charMaps;
		}

		public void PushCharMap(SpriterCharacterMap charMap)
		{
			_charMaps.Push(charMap);
		}

		public void PopCharMap()
		{
			// Popping an empty stack does nothing.
			if (_charMaps.Count > 0)
			{
				_charMaps.Pop();
			}
		}
	}
}
