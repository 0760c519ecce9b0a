/*
 * A breakable wall with two hit points that switches sprite regions and tile data as it is damaged
 * and, when broken, pops a XeniteKeystone item. Damage, XML loading and network deserialization
 * all go through SetHealth, so the three paths agree on bounds, collision flags and tiles; only
 * Damage passes doDrops, so only a hit can spawn the keystone. Update reapplies the destroyed
 * tiles and plays a one-time introduction line when the player comes near.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
	class SP_AsteroidStoryWeakenedWall : SpriteStaticPrefab
	{

		private static string _fullSprite = "asteroid_wall";
		private static string _damagedSprite = "asteroid_wall_damaged";
		private static string _destroyedSprite = "asteroid_wall_destroyed";
		private Rectangle _fullBounds;
		public Rectangle _damagedBounds;
		public Rectangle _destroyedBounds;

		/// <summary>
		/// Tile data while standing: a 5 by 2 grid, the same shape as _destroyedTileData, so the
		/// swap changes only the cell values.
		/// </summary>
		private static int[,] _intactTileData = new int[,]
						{ {999, 999}, {999, 999},
					{999, 999}, {999, 999}, {999, 999} };
		/// <summary>
		/// Destroyed layout; every cell keeps the int default. SetHealth and Update compare
		/// _tileData to these static arrays by reference to skip redundant SetTileData calls.
		/// </summary>
		private static int[,] _destroyedTileData = new int[5, 2];

		private int _maxHealth = 2;
		/// <summary>
		/// Two hits destroy the wall: 2 -&gt; 1 shows the damaged sprite, 1 -&gt; 0 breaks it.
		/// </summary>
		public int _health = 2;

		private Vector2 _crystalOffset = new Vector2(32, 101);

		public SP_AsteroidStoryWeakenedWall() : base("Asteroid Story Weakened Wall",
			_intactTileData, StaticPrefabType.ASTEROID_STORY_WEAKENED_WALL,
			"SpriteSheets/prefabSpriteSheet")
		{
			_cutOutBounds = true;
			_fullBounds = ContentHandler.GetPrefabTextureBounds(_fullSprite);
			_damagedBounds = ContentHandler.GetPrefabTextureBounds(_damagedSprite);
			_destroyedBounds = ContentHandler.GetPrefabTextureBounds(_destroyedSprite);
			_currentBounds = _fullBounds;

			_requiresFloor = false;
			ReceivesMeleeCollisions = true;
			CanBeShot = true;
			BouncesWhenHit = true;
			AccurateMeleeCollisions = false;

			_density = 256;


			Description = "This seems to be some kind of rock wall with a " +
					"strange glowing bit of material inside.";

			CodexCategory = "Asteroid Environmental";

		}


		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// A wall loaded or synced at zero health may get its Map later, so the destroyed tiles
			// are applied here once Map is set.
			if (_health <= 0)
			{
				if (Map != null && _tileData != _destroyedTileData)
				{
					SetTileData(_destroyedTileData);
				}
			}

			// The flag is stored on the player, so the intro dialogue plays once per player, and
			// only within 250 units, in line of sight and when the AI can be interrupted.
			if (GeomUtils.isWithin(SpaceGame._playerEntity.CurGlobalCenter, GlobalCenter, 250) &&
				!SpaceGame._playerEntity.GetFlagValue("INTRODUCED_STORY_WEAKENED_WALL") &&
				Map.IsLineOfSight(SpaceGame._playerEntity.CurGlobalCenter, GlobalCenter, this) &&
				SpaceGame._playerEntity.AIEntity.CanInterrupt())
			{
				SpaceGame._playerEntity.SetFlagValue("INTRODUCED_STORY_WEAKENED_WALL", true);
				SpaceGame._playerEntity.AIEntity.SayDialogue(432);
			}
		}

		public override void Draw(SpriteBatch spriteBatch, Matrix transformMatrix)
		{
			// Immediate sort mode sends each Draw at once, so the scissor rectangle set by
			// HandleScissorRect clips this sprite and can be restored before End.
			spriteBatch.Begin(sortMode: SpriteSortMode.Immediate, transformMatrix: transformMatrix,
					blendState: BlendState.AlphaBlend, rasterizerState: _scissorRasterizerState);

			Rectangle oldScissorRect = spriteBatch.GraphicsDevice.ScissorRectangle;

			if (_cutOutBounds)
				HandleScissorRect(spriteBatch);

			spriteBatch.Draw(_texture, new Vector2(Position.X, Position.Y),
				_currentBounds, Color.White);

			if (_cutOutBounds)
				spriteBatch.GraphicsDevice.ScissorRectangle = oldScissorRect;

			spriteBatch.End();
		}

		/// <summary>
		/// Screen-space variant with no scissor clipping, drawing the current sprite region at the
		/// given coordinates.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch, float screenX, float screenY,
			Color color, Matrix transformMatrix)
		{
			spriteBatch.Begin(SpriteSortMode.Deferred, blendState: BlendState.AlphaBlend,
					transformMatrix: transformMatrix);
			spriteBatch.Draw(_texture, new Vector2(screenX, screenY),
				_currentBounds, Color.White);
			spriteBatch.End();
		}

		public override void WriteXMLAttributes(XmlWriter xmlWriter)
		{
			base.WriteXMLAttributes(xmlWriter);
			xmlWriter.WriteStartAttribute("Health");
			xmlWriter.WriteString(_health.ToString());
			xmlWriter.WriteEndAttribute();
		}

		public override void ReadXMLAttributes(XElement itemXMLData)
		{
			base.ReadXMLAttributes(itemXMLData);

			// A missing Health attribute leaves the default of 2; loading never passes doDrops, so
			// it cannot spawn a keystone.
			if (itemXMLData.Attribute("Health") != null)
				SetHealth(int.Parse(itemXMLData.Attribute("Health").Value, System.Globalization.CultureInfo.InvariantCulture));
		}

		public override void Damage(DynamicEntity entityDamager, Vector2 position, int pickPower)
		{
			System.Console.WriteLine("Damage");
			// Each hit removes exactly one point, whatever pickPower is.
			int newHealth = _health - 1;
			SetHealth(newHealth, true);


			PlayDamagedParticleEffect(position);


		}

		private void SetHealth(int newHealth, bool doDrops=false)
		{
			// Once health is zero it never changes again: later hits or syncs only re-disable
			// collisions and reapply destroyed tiles, so no second keystone drops.
			if (_health <= 0)
			{
				ReceivesMeleeCollisions = false;
				CanBeShot = false;
				if (Map != null && _tileData != _destroyedTileData)
				{
					SetTileData(_destroyedTileData);
				}
				return;
			}

			_health = newHealth;
			if (_health <= 0)
			{
				_currentBounds = _destroyedBounds;
				ReceivesMeleeCollisions = false;
				CanBeShot = false;

				// A client connected to a remote server skips the sound, particles and item,
				// leaving the drop to the side that is not connected to a remote server.
				if (doDrops && !NetworkUtils.IsConnectedToRemoteServer)
				{
					AudioHandler.PlayPositionalSoundFX("asteroid_key_item_wall_break", GlobalCenter, 0f);

					PlayBrokeParticleEffect();
					InventoryItem item = new XeniteKeystone();
					Map.PopItemAt(GlobalCenter.X, GlobalCenter.Y, item);
				}

				if (Map != null && _tileData != _destroyedTileData)
				{
					SetTileData(_destroyedTileData);
				}
			}
			else if (_health <= 1)
			{
				// Health 1 shows the damaged sprite but keeps the intact tiles, so the wall still
				// blocks.
				_currentBounds = _damagedBounds;
				if (Map != null && _tileData != _intactTileData)
				{
					SetTileData(_intactTileData);
				}
			}
			else
			{
				if (Map != null && _tileData != _intactTileData)
				{
					SetTileData(_intactTileData);
				}
			}
		}


		public override void DropItems()
		{
			base.DropItems();

			// A wall already at zero health popped its keystone in SetHealth; any other wall
			// removed while still standing pops one here instead.
			if (_health <= 0)
				return;

			PlayBrokeParticleEffect();
			InventoryItem item = new XeniteKeystone();
			Map.PopItemAt(GlobalCenter.X, GlobalCenter.Y, item);
		}

		protected void PlayDamagedParticleEffect(Vector2 position)
		{
			ParticleHandler.TriggerManagedOnce("ParticleEffects/asteroid_spray", position, ParticleDepth.UNDER_LIGHTING);
		}

		protected void PlayBrokeParticleEffect()
		{
			ParticleHandler.TriggerManagedOnce("ParticleEffects/asteroid_wall_destroyed", new Vector2(X + (Width / 2), Y + (Height / 2)), ParticleDepth.UNDER_LIGHTING);
		}

		public override void NetworkSerialize(BinaryWriter outmsg)
		{
			base.NetworkSerialize(outmsg);

			// Health is written after the base data, and NetworkDeserializeProperties reads it
			// back as an Int32 in the same order.
			outmsg.Write(_health);
		}

		public override void NetworkDeserializeProperties(BinaryReader binReader)
		{
			base.NetworkDeserializeProperties (binReader);

			// Like XML loading, this applies health without doDrops, so receiving the state never
			// spawns items.
			SetHealth(binReader.ReadInt32());
		}
	}
}
