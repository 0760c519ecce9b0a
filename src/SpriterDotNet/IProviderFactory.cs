/*
 * Creates the sprite, sound and frame-data providers for each SpriterEntity, with sprite and sound
 * asset types left generic.
 */
namespace SpriterDotNet
{
	public interface IProviderFactory<TSprite, TSound>
	{
		IAssetProvider<TSprite> GetSpriteProvider(SpriterEntity entity);
		IAssetProvider<TSound> GetSoundProvider(SpriterEntity entity);
		IFrameDataProvider GetDataProvider(SpriterEntity entity);
	}
}
