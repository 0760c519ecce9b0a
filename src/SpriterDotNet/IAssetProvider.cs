/*
 * Contract for looking up assets by folder and file id, mapping ids, swapping one asset for
 * another, and keeping a stack of character maps that are pushed and popped.
 */
using System.Collections.Generic;

namespace SpriterDotNet
{
	public interface IAssetProvider<T>
	{
		SpriterCharacterMap CharacterMap { get; }

		T Get(int folderId, int fileId);
		KeyValuePair<int, int> GetMapping(int folderId, int fileId);
		void Set(int folderId, int fileId, T asset);

		void Swap(T original, T replacement);
		void Unswap(T original);

		Stack<SpriterCharacterMap> GetCurrentCharMaps();
		void PushCharMap(SpriterCharacterMap charMap);
		void PopCharMap();
    }
} 
