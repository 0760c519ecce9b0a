/*
 * Places a mod-defined structure in the world and draws it in one of three ways chosen by
 * AnimationType: a static sprite cut from a sprite sheet, a Demina bone animation run by
 * AnimationPlayer, or a Spriter animation run by SpriterAnimator. DetermineDrawPosition turns the
 * tile position and the two anchors into the draw origin. Drawing, pixel hit tests and bone
 * position queries all start from that origin. An attached Lua table supplies optional callbacks
 * for use, state changes, hit testing, damage, animation events and messages, and the structure
 * exposes itself to that script as InWorldStructure. Clone builds per-instance Demina or Spriter
 * animators and a fresh Lua table, and PostClone then hooks the animator events. Each Update
 * refreshes lights, advances the animation and keeps continuous and timed particle effects
 * running.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Demina;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NLua;
using ProjectMercury;
using SignsOfLife.Crafting;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Spriter;
using SignsOfLife.Utils;
using SignsOfLife.XML.Animations;
using SpriterDotNet;
using SpriterDotNet.MonoGame.Sprites;

namespace SignsOfLife.Prefabs.StaticPrefabs {
	internal class LoadedPrefab : StaticPrefab {
		/// <summary>
		/// Name of a Spriter character map that PostClone pushes onto the animator's sprite
		/// provider if the entity defines a map with that name.
		/// </summary>
		public new string CharMap;
		/// <summary>
		/// These five lists run in parallel: index i in each describes the same timed effect.
		/// PlayParticleEffectDuration appends to all five and Update removes from all five, so they
		/// must always stay the same length.
		/// </summary>
		protected List<int> _activeParticleEffectIDs;
		protected List<ParticleEffect> _activeParticleEffects;
		protected List<string> _activeParticleEffectPaths;
		protected List<float> _activeParticleEffectDurations;
		protected List<Vector2> _activeParticleEffectPositions;
		/// <summary>
		/// Filled by SetBaseBone. DetermineDrawPosition reads its size and origin to anchor Demina
		/// animations, so it must be set before an anchored Demina prefab is drawn.
		/// </summary>
		protected TextureBounds _animationBaseBoneTextureBounds;
		protected LuaTable _luaTable;
		/// <summary>
		/// Each Func_ field is looked up by SetLuaTable and stays null when the script does not
		/// define that function, so every call site checks for null first.
		/// </summary>
		protected LuaFunction Func_DamagedBone;
		protected LuaFunction Func_AnimationComplete;
		protected LuaFunction Func_EventTriggered;
		protected LuaFunction Func_Use;
		protected LuaFunction Func_SetState;
		protected LuaFunction Func_IsAtPoint;
		protected LuaFunction Func_ReceivedMessage;

		/// <summary>
		/// If either anchor is NONE, SPRITE and DEMINA prefabs are not drawn by Draw(SpriteBatch,
		/// Matrix) or DrawInSpriteBatch. In that case DetermineDrawPosition gives those types (0,0)
		/// and gives SPRITER the bottom-centre of the tile rectangle.
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
		public DrawAnchor HorizontalAnchor;

		[JsonConverter(typeof(StringEnumConverter))]
		public DrawAnchor VerticalAnchor;

		/// <summary>
		/// Both constructors create empty timed-effect lists and set _cutOutBounds, which makes
		/// DrawInSpriteBatch clip drawing to HandleScissorRect's scissor rectangle.
		/// </summary>
		public LoadedPrefab() {
			_activeParticleEffectIDs=new List<int>();
			_activeParticleEffects=new List<ParticleEffect>();
			_activeParticleEffectPaths=new List<string>();
			_activeParticleEffectDurations=new List<float>();
			_activeParticleEffectPositions=new List<Vector2>();
			_cutOutBounds=true;
		}

		public LoadedPrefab(string name,int[,] tileData,StaticPrefabType staticPrefabType) : base(name,tileData,staticPrefabType) {
			_activeParticleEffectIDs=new List<int>();
			_activeParticleEffects=new List<ParticleEffect>();
			_activeParticleEffectPaths=new List<string>();
			_activeParticleEffectDurations=new List<float>();
			_activeParticleEffectPositions=new List<Vector2>();
			_cutOutBounds=true;
		}

		/// <summary>
		/// Joined to ModDirectoryPath by plain string concatenation, here and for every other
		/// mod-relative path, so ModDirectoryPath needs its trailing separator for the result to
		/// name a real file.
		/// </summary>
		public string LuaScriptPath { get; set; }

		public ZipArchive ModZipArchive { get; set; }

		public string ModDirectoryPath { get; set; }

		public string LuaText { get; set; }

		public string UniqueModPrefix { get; set; }

		public string UniqueIdentifier { get; set; }

		[JsonConverter(typeof(StringEnumConverter))]
		public PrefabAnimationType AnimationType { get; set; }

		public string AnimationDictionaryPath { get; set; }

		public string AnimationSpriteSheetPath { get; set; }

		public string AnimationPath { get; set;  }

		public Texture2D AnimationTexture { get; set; }

		public TextureDictionary AnimationTextureDictionary { get; set; }

		public string StructureSpriteSheetPath { get; set; }

		public string StructureSpriteSheetMapPath { get; set; }

		public string StructureSpriteName { get; set; }

		public Texture2D StructureSpriteSheet { get; set; }

		public Dictionary<string,Rectangle> StructureSpriteSheetMap { get; set; }

		public DrawAnchor DrawAnchor { get; set; }

		public Recipe Recipe { get; set; }

		public string TypeIDString { get; set; }

		public string FullTypeIDString { get; set; }

		public Rectangle SpriteBounds { get; set; }

		/// <summary>
		/// Names skipped by the pixel hit tests: always in GetSpriterBoneDataAtPoint, and in
		/// GetBoneAtPoint when ignoreBones is true.
		/// </summary>
		public List<string> CollisionBoneIgnoreNames { get; set; } = new List<string>();

		/// <summary>
		/// In radians. UpdateRotation sets it for Spriter prefabs, and the Demina hit tests rotate
		/// the test point back by it around the draw position.
		/// </summary>
		public float Rotation { get; set; }

		public bool CanHitMelee { get; set; }

		/// <summary>
		/// Hides the base member and reads and writes the same _tileData field that
		/// SetTileData(int) swaps.
		/// </summary>
		public new int[,] TileData {
			get { return _tileData; }
			set { _tileData=value; }
		}

		/// <summary>
		/// Alternative tile layouts. SetTileData(int) makes one of them the active _tileData.
		/// </summary>
		private List<int[,]> _additionalTileData = new List<int[,]>();

		//Animations
		public AnimationPlayer AnimationPlayer { get; set; }

		public int AnimationWidth { get; set; }

		public int AnimationHeight { get; set; }

		public string AnimationBaseBoneName { get; set; }

		public string DefaultAnimation { get; set; }

		public Dictionary<string,string> AnimationData { get; set; }

		public MonoGameDebugAnimator SpriterAnimator { get; set; }

		//Sound Effects (Must Be .wav as per the restrictions of MonoGame)
		private Dictionary<string, SoundEffect> _soundEffectsByName = new Dictionary<string, SoundEffect>();
		
		//Particle Effects
		private Dictionary<string,int> particleKeyToParticleID = new Dictionary<string,int>();

		//Bounds
		private Rectangle _localDrawBounds = Rectangle.Empty;
		/// <summary>
		/// Used instead of _localDrawBounds while _printing is set. Rectangle.Empty in either field
		/// means no custom bounds, and GetGlobalFullDrawRect then falls back to the base rectangle.
		/// </summary>
		private Rectangle _printingDrawBounds = Rectangle.Empty;

		//Lights
		private Dictionary<string,RegisteredLight> _registeredLightBylabel = new Dictionary<string,RegisteredLight>();

		public List<int[,]> TileDataList {
			get { return _additionalTileData; }
			set { _additionalTileData = value; }
		}

		/// <summary>
		/// A quarter turn back (-π/2). It is added to a sprite's rotation when the atlas stores
		/// that sprite rotated, so hit tests line up with the stored pixels.
		/// </summary>
		private static readonly float SpriteAtlasRotation = MathHelper.ToRadians(-90f);


		public new bool RequiresFloor {
			get { return _requiresFloor; }
			set { _requiresFloor=value; }
		}

		/// <summary>
		/// MemberwiseClone is a shallow copy. The clone shares every reference field with the
		/// original, such as the effect lists, light, sound and particle-ID dictionaries and
		/// TileDataList, unless a field is replaced below. The clone gets a new Guid so it has its
		/// own identity.
		/// </summary>
		public LoadedPrefab Clone() {
			LoadedPrefab clonedPrefab = MemberwiseClone() as LoadedPrefab;
			clonedPrefab.Guid = Guid.NewGuid();

			if (clonedPrefab.AnimationType==PrefabAnimationType.DEMINA) {
				clonedPrefab.AnimationPlayer=new AnimationPlayer();

				// Names and animations are copied into arrays by two separate loops. Index i pairs
				// a name with its animation only because the keys and values enumerate in matching
				// order.
				int animCount = AnimationPlayer.animations.Count;

				string[] animationNameList = new string[animCount];
				Animation[] animationList = new Animation[animCount];
				int i = 0;
				foreach (string animName in AnimationPlayer.animations.Keys) {
					animationNameList[i]=animName;

					i+=1;
				}

				i=0;
				foreach (Animation anim in AnimationPlayer.animations.Values) {
					animationList[i]=anim;

					i+=1;
				}

				i=0;
				while (i<animCount) {
					clonedPrefab.AnimationPlayer.AddAnimation(animationNameList[i],animationList[i]);

					i+=1;
				}
				// The script is reloaded only when the file exists on disk. Otherwise the clone
				// keeps the original's _luaTable and Func_ fields from the memberwise copy, and
				// that table's InWorldStructure still refers to the original.
				if (this.LuaScriptPath != null) {
					if (System.IO.File.Exists(this.ModDirectoryPath+this.LuaScriptPath)) {
						clonedPrefab.SetLuaTable(LuaHandler.GetLuaTable(this.ModDirectoryPath+this.LuaScriptPath));
					}
				}

				clonedPrefab.AnimationPlayer.StartAnimation(this.DefaultAnimation);
			}
			else if (clonedPrefab.AnimationType==PrefabAnimationType.SPRITER) {
				// Each clone loads its own Spriter animator from the file, so playback, scale and
				// character maps start fresh. PostClone and UpdateAnimations later restore the
				// character map and the flip.
				string absoluteAnimationPath = this.ModDirectoryPath+this.AnimationPath;
				clonedPrefab.SpriterAnimator=SpriterUtils.LoadSpriterAnimator(absoluteAnimationPath);
				if (this.LuaScriptPath!=null) {
					if (System.IO.File.Exists(this.ModDirectoryPath+this.LuaScriptPath)) {
						clonedPrefab.SetLuaTable(LuaHandler.GetLuaTable(this.ModDirectoryPath+this.LuaScriptPath));
					}
				}

				clonedPrefab.SpriterAnimator.Play(this.DefaultAnimation);
			}

			return clonedPrefab;
		}

		/// <summary>
		/// The base class changes the rotation state first, then UpdateRotation carries it over to
		/// the Spriter animator.
		/// </summary>
		public override void Rotate() {
			base.Rotate();

			UpdateRotation();
		}

		public override void UpdateRotation() {
			if (AnimationType==PrefabAnimationType.SPRITER) {
				// Quarter turns: fi = 2 gives π, and fi = 3 gives 3π/2. Only Spriter prefabs
				// update Rotation here.
				Rotation=fi*((float)Math.PI/2);

				SpriterAnimator.Rotation=Rotation;
			}
		}

		/// <summary>
		/// Runs each Update. It visits every point object in the current Spriter frame and does
		/// nothing before the animator has produced frame data.
		/// </summary>
		protected void HandleContinuousParticleEffects(Map map) {
			if (SpriterAnimator==null) {
				return;
			}

			if(SpriterAnimator.FrameData != null)
			foreach (SpriterObject pointObject in SpriterAnimator.FrameData.PointData.Values) {
				HandleContinuousParticleEffectsOnPoint(SpriterAnimator,pointObject);
			}
		}

		/// <summary>
		/// Point names carry the effect as '|' separated fields. At least five fields are needed,
		/// field 2 must be "CNTS", field 3 picks the lighting depth and field 4 is the effect path.
		/// For example "a|b|CNTS|UND_LGT|smoke" emits "ParticleEffects/smoke" under lighting. Any
		/// other point is ignored.
		/// </summary>
		private void HandleContinuousParticleEffectsOnPoint(MonoGameDebugAnimator animator,SpriterObject pointObject) {
			string boneName=pointObject.BoneName;
			string[] keyParts = boneName.Split('|');
			if (keyParts.Length>=5 && keyParts[2]=="CNTS") {

				string particlePath = keyParts[4];

				int id;

				// One managed ID per full point name, allocated the first time the point is seen
				// and reused on every later frame. Each point therefore keeps feeding the same
				// persistent effect.
				if (particleKeyToParticleID.ContainsKey(pointObject.BoneName)) {
					id=particleKeyToParticleID[pointObject.BoneName];
				}
				else {
					id=ParticleHandler.GetNextParticleID();
					particleKeyToParticleID.Add(pointObject.BoneName,id);
				}

				float spriterEmitPositionX;
				float spriterEmitPositionY;
				float spriterEmitRotation;
				animator.GetPositionAndRotation(pointObject,out spriterEmitPositionX,out spriterEmitPositionY,out spriterEmitRotation);

				ParticleDepth pfxDepth = PFXStringToLightingDepth(keyParts[3].ToUpper());

				// A flipped prefab turns the emitter half a circle, so effects point the mirrored
				// way.
				if (Flipped) {
					spriterEmitRotation=spriterEmitRotation+(float)Math.PI;
				}

				ParticleHandler.TriggerManagedPersistent(id,"ParticleEffects/"+particlePath,new Vector2(spriterEmitPositionX,spriterEmitPositionY),pfxDepth,spriterEmitRotation);
			}
		}

		/// <summary>
		/// Callers pass the field upper-cased. Any string other than the two known ones gives
		/// OVER_LIGHTING.
		/// </summary>
		protected ParticleDepth PFXStringToLightingDepth(string lightingTypeString) {
			switch (lightingTypeString) {
				case "UND_LGT":
					return ParticleDepth.UNDER_LIGHTING;
				case "OVR_LGT":
					return ParticleDepth.OVER_LIGHTING;
				default:
					return ParticleDepth.OVER_LIGHTING;
			}
		}

		/// <summary>
		/// Returns the colour under a world point for the current animation type, or Transparent
		/// when nothing is hit. SPRITE samples the sprite sheet, DEMINA samples the first bone
		/// texture that covers the point, and SPRITER returns a fixed marker colour on a hit.
		/// </summary>
		public override Color GetPixelColor(Vector2 globalPoint) {
			if (AnimationType == PrefabAnimationType.SPRITE) {
				//Wrap around for testing bounds.
				if (!IsWithinSimpleBounds(globalPoint)) {
					return Color.Transparent;
				}

				// Wraps X into the world's width, so -10 in a 1000 px wide world becomes 990, and
				// 1010 becomes 10.
				if (globalPoint.X < 0) {
					globalPoint.X = Map.GetWorldBounds().Width + globalPoint.X;

				}


				if (globalPoint.X > Map.GetWorldBounds().Width) {
					globalPoint.X = globalPoint.X - Map.GetWorldBounds().Width;
				}

				// The test is strict, so points exactly on the tile rectangle's edges count as
				// outside.
				if (globalPoint.X > X && globalPoint.X < X + Width && globalPoint.Y > Y && globalPoint.Y < Y + Height) {
					Vector2 mousePositionOnScreen = globalPoint;
					// The animation offset moves the sprite's origin, so pixel offsets are
					// measured in world space from there, whatever the camera zoom.
					Vector2 animationPositionOnScreen = new Vector2(X+_animationOffset.X,Y+_animationOffset.Y);

					//Find the point on the source rectangle
					int mouseXSource = (int)Math.Floor(mousePositionOnScreen.X-animationPositionOnScreen.X);
					int mouseYSource = (int)Math.Floor(mousePositionOnScreen.Y-animationPositionOnScreen.Y);

					//Prevent flip glitching
					if (Flipped) {
						// Mirrors the column inside the tile width: with Width 64, column 10
						// becomes 54.
						mouseXSource=Width-mouseXSource;
					}

					int finalX = SpriteBounds.X+mouseXSource;
					int finalY = SpriteBounds.Y+mouseYSource;

					return TextureUtils.GetColorAtPoint(StructureSpriteSheet,new IntPoint(finalX,finalY));
				}
			}
			else if (AnimationType == PrefabAnimationType.DEMINA) {
				// Bones are taken from the first keyframe only for their order, texture and name.
				// Their placement comes from the player's current BoneTransformations. Unlike
				// GetBoneAtPoint, the first bone whose texture rectangle contains the point
				// answers, even where its pixel is transparent.
				Animation animation = this.AnimationPlayer.Animations[AnimationPlayer.CurrentAnimation];
				if (animation!=null) {
					Keyframe firstKeyFrame = animation.Keyframes[0];
					if (firstKeyFrame!=null) {
						foreach (Bone bone in firstKeyFrame.Bones) {
							if (!bone.Hidden) {
								int textureIndex = bone.TextureIndex;
								TextureEntry boneTextureEntry = animation.Textures[textureIndex];

								int animationTransformId = AnimationPlayer.GetBoneTransformIndex(bone.Name);
								BoneTransformation animationTransform = AnimationPlayer.BoneTransformations[animationTransformId];

								TextureBounds textureBounds = boneTextureEntry.TextureBounds;

								Vector2 drawPosition = DetermineDrawPosition();

								//Factor the animation rotation
								Vector2 rotatedPoint = GeomUtils.rotatePoint(globalPoint,drawPosition,-Rotation);
								Vector2 workingPoint = new Vector2(rotatedPoint.X-drawPosition.X,rotatedPoint.Y-drawPosition.Y);

								//Factor flipped
								if (Flipped) {
									workingPoint.X=-workingPoint.X;
								}

								//Factor the bone offset and rotation
								Vector2 offsetRotatedPoint = GeomUtils.rotatePoint(new Vector2(workingPoint.X-animationTransform.Position.X+textureBounds.Origin.X,workingPoint.Y-animationTransform.Position.Y+textureBounds.Origin.Y),textureBounds.Origin,-animationTransform.Rotation);

								if (offsetRotatedPoint.X>0 && offsetRotatedPoint.X<textureBounds.Location.Width) {
									if (offsetRotatedPoint.Y>0 && offsetRotatedPoint.Y<textureBounds.Location.Height) {
										int initialXP = (int)(textureBounds.Location.X+offsetRotatedPoint.X);
										int initialYP = (int)(textureBounds.Location.Y+offsetRotatedPoint.Y);

										Color bonePixelColor = TextureUtils.GetColorAtPoint(boneTextureEntry.Texture,new IntPoint(initialXP,initialYP));

										return bonePixelColor;
									}
								}
							}
						}
					}
				}
			}
			else if (AnimationType==PrefabAnimationType.SPRITER) {
				// Any non-transparent result counts as a hit, so a fixed colour is returned
				// instead of a sampled pixel.
				if (IsAtPointPreciseSlow(globalPoint)) {
					return Color.Purple;
				}
			}

			return Color.Transparent;
		}

		/// <summary>
		/// Draw bounds are relative to DetermineDrawPosition and are used only for SPRITER prefabs
		/// outside printing mode.
		/// </summary>
		public void SetDrawBounds(int x,int y,int width,int height) {
			SetDrawBounds(new Rectangle(x,y,width,height));
		}

		public void SetDrawBounds(Rectangle drawBounds) {
			_localDrawBounds=drawBounds;
		}

		public void SetPrintingDrawBounds(int x,int y,int width,int height) {
			_printingDrawBounds=new Rectangle(x,y,width,height);
		}

		/// <summary>
		/// Gives the world rectangle the prefab draws into. SPRITE uses the sprite size at the draw
		/// position, and SPRITER uses the printing or local bounds when they are set. Everything
		/// else falls back to the base rectangle.
		/// </summary>
		protected override Rectangle GetGlobalFullDrawRect() {
			if (AnimationType==PrefabAnimationType.SPRITE) {
				Vector2 drawPosition = DetermineDrawPosition();

				Rectangle drawRectangle = new Rectangle((int)drawPosition.X,(int)drawPosition.Y,SpriteBounds.Width,SpriteBounds.Height);

				return drawRectangle;
			}
			else if (this.AnimationType==PrefabAnimationType.SPRITER) {
				// While printing, only _printingDrawBounds is used. If it is empty the base
				// rectangle is returned, even when local bounds are set.
				if (_printing) {
					if (_printingDrawBounds!=Rectangle.Empty) {
						Vector2 drawPosition = DetermineDrawPosition();

						Rectangle printDrawRectangle = new Rectangle((int)drawPosition.X+_printingDrawBounds.X,(int)drawPosition.Y+_printingDrawBounds.Y,_printingDrawBounds.Width,_printingDrawBounds.Height);

						return printDrawRectangle;
					}
				}
				else {
					if (_localDrawBounds!=Rectangle.Empty) {
						Vector2 drawPosition = DetermineDrawPosition();

						Rectangle drawRectangle;
						// The local bounds are mirrored about the draw position. With draw X 100
						// and bounds X 10 and width 30, the rectangle covers 110–140 unflipped and
						// 60–90 flipped (100-10-30).
						if (Flipped) {
							drawRectangle=new Rectangle((int)drawPosition.X-_localDrawBounds.X-_localDrawBounds.Width,(int)drawPosition.Y+_localDrawBounds.Y,_localDrawBounds.Width,_localDrawBounds.Height);
						}
						else {
							drawRectangle=new Rectangle((int)drawPosition.X+_localDrawBounds.X,(int)drawPosition.Y+_localDrawBounds.Y,_localDrawBounds.Width,_localDrawBounds.Height);
						}

						return drawRectangle;
					}
				}
			}

			return base.GetGlobalFullDrawRect();
		}

		/// <summary>
		/// Forwards the text to the script's receivedMessage function, if the script defines one.
		/// </summary>
		public void SentMessage(string message) {
			if (Func_ReceivedMessage!=null) {
				Func_ReceivedMessage.Call(_luaTable,message);
			}
		}

		/// <summary>
		/// An index at or past the list's end is ignored. Tiles are rewritten through the
		/// parameterless SetTileData only when a layout was found and the prefab is on a map.
		/// </summary>
		public void SetTileData(int additionalIndex) {
			if (TileDataList.Count<=additionalIndex) {
				return;
			}

			_tileData=TileDataList[additionalIndex]; //We do not request to copy so the original structure's data is changed as well.
			if (_tileData!=null && Map!=null) {
				SetTileData();
			}
		}

		/// <summary>
		/// Spriter prefabs mirror through the sign of the animator's X scale. The scale is replaced
		/// only when its sign disagrees with Flipped, and it is then reset to exactly ±1 by 1.
		/// </summary>
		public override void Flip() {
			base.Flip();

			if (this.AnimationType == PrefabAnimationType.SPRITER) {
				if (this.Flipped) {
					if (this.SpriterAnimator.Scale.X>0) {
						this.SpriterAnimator.Scale=new Vector2(-1,1);
					}
				}
				else {
					if (this.SpriterAnimator.Scale.X<0) {
						this.SpriterAnimator.Scale=new Vector2(1,1);
					}
				}
			}
		}

		public void RegisterLight(string label,float locX,float locY,float range,bool simple) {
			RegisterLight(label,new Vector2(locX,locY),range,simple);
		}

		public void RegisterLight(string label,Vector2 location,float pixelRange,bool simple) {
			// Removing any existing entry first lets a label be registered again; a Dictionary Add
			// with a duplicate key would throw.
			UnRegisterLight(label);

			RegisteredLight light = new RegisteredLight(location,pixelRange,simple);
			_registeredLightBylabel.Add(label,light);
		}

		public void UnRegisterLight(string label) {
			if (_registeredLightBylabel.ContainsKey(label)) {
				_registeredLightBylabel.Remove(label);
			}
		}

		/// <summary>
		/// Runs every Update. The pixel range is divided by 32 to give a radius for the map's light
		/// functions, so 160 px becomes 5. Simple lights and dynamic lights go to different map
		/// routines.
		/// </summary>
		public void UpdateRegisteredLights() {
			foreach (RegisteredLight light in _registeredLightBylabel.Values) {
				if (light.IsSimple) {
					Map.LightRadiusSimple(light.CenterPosition,light.PixelRange/32f); //NOTE: We are assuming the map is tiled yet, will be the case, but to be safe, load this event after the map is loaded (but right after on load works well for a prefab, because then the prefab is the map..)
				}
				else {
					Map.NaiveLightRadiusDynamic(light.CenterPosition,light.PixelRange/32f); //NOTE: We are assuming the map is tiled yet, will be the case, but to be safe, load this event after the map is loaded (but right after on load works well for a prefab, because then the prefab is the map..)
				}
			}
		}

		/// <summary>
		/// Looks the map up by name among the entity's character maps and pushes it only when it is
		/// not already active. An unknown name changes nothing, and different maps can stack.
		/// </summary>
		public virtual void ApplyCharMap(string charMapName) {
			SpriterCharacterMap targetCharMap = null;
			foreach (SpriterCharacterMap charMap in this.SpriterAnimator.Entity.CharacterMaps) {
				if (charMap.Name==charMapName) {
					targetCharMap=charMap;
					break;
				}
			}

			if (targetCharMap!=null) {
				if (!this.SpriterAnimator.SpriteProvider.GetCurrentCharMaps().Contains(targetCharMap)) {
					this.SpriterAnimator.SpriteProvider.PushCharMap(targetCharMap);
				}
			}
		}

		/// <summary>
		/// The count is read once before the loop, so exactly the maps active at the start are
		/// popped.
		/// </summary>
		public void ClearCharmap() {
			int charMapCount = this.SpriterAnimator.SpriteProvider.GetCurrentCharMaps().Count;
			for (int i=0;i<charMapCount;i+=1) {
				this.SpriterAnimator.SpriteProvider.PopCharMap();
			}
		}

		/// <summary>
		/// If the effect file exists in the mod directory it is loaded through a memory stream and
		/// handed over. Otherwise pfx stays null and the handler gets only the relative path, the
		/// shared particle folder and the mod archive.
		/// </summary>
		public void PlayParticleEffectOnce(string particleEffectPath,Vector2 emitPosition) {
			ParticleEffect pfx = null;
			string physicalPFXPath = this.ModDirectoryPath+particleEffectPath;
			if (System.IO.File.Exists(physicalPFXPath)) {
				using (System.IO.Stream physicalPFX = System.IO.File.OpenRead(physicalPFXPath)) {
					System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
					
					physicalPFX.CopyTo(memoryStream);

					pfx=ContentHandler.GetParticleEffectRuntime(memoryStream);
				}
			}

			ParticleHandler.TriggerManagedOnce(particleEffectPath,emitPosition,ParticleDepth.OVER_LIGHTING,0f,pfx, this.ModDirectoryPath + "SharedAssets/ParticleFX/Particles/", this.ModZipArchive);
		}

		/// <summary>
		/// Nothing is played here. The effect is queued only when its file exists, and a missing
		/// file leaves nothing queued. Update then keeps it running at emitPosition until
		/// durationMS milliseconds of game time have passed. The physical path is stored, not the
		/// relative one.
		/// </summary>
		public void PlayParticleEffectDuration(string particleEffectPath,Vector2 emitPosition,float durationMS) {
			ParticleEffect pfx = null;
			string physicalPFXPath = this.ModDirectoryPath+particleEffectPath;
			if (System.IO.File.Exists(physicalPFXPath)) {
				using (System.IO.Stream physicalPFX = System.IO.File.OpenRead(physicalPFXPath)) {
					System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();

					physicalPFX.CopyTo(memoryStream);

					pfx=ContentHandler.GetParticleEffectRuntime(memoryStream);

					int managedID = ParticleHandler.GetNextParticleID();

					_activeParticleEffectIDs.Add(managedID);
					_activeParticleEffects.Add(pfx);
					_activeParticleEffectPaths.Add(physicalPFXPath);
					_activeParticleEffectDurations.Add(durationMS);
					_activeParticleEffectPositions.Add(emitPosition);
				}
			}
		}

		/// <summary>
		/// Works only on the Demina AnimationPlayer.
		/// </summary>
		public void AddBoneTextureOverride(string boneName,string spriteName) {
			this.AnimationPlayer.AddBoneTextureOverride(boneName,spriteName);
		}

		public void ClearBoneTextureOverrides() {
			this.AnimationPlayer.ClearBoneTextureOverrides();
		}


		/// <summary>
		/// For Demina the flag is set on the matching bone in every keyframe of every loaded
		/// animation, so the bone stays hidden through animation changes. Hidden bones are skipped
		/// by the Demina pixel and bone hit tests.
		/// </summary>
		public void HideBone(string boneName) {
			if (AnimationType == PrefabAnimationType.DEMINA) {
				HideBone(boneName,AnimationPlayer,AnimationPlayer.Animations.Values.ToList());
			}
			else if (AnimationType == PrefabAnimationType.SPRITER) {
				SpriterAnimator.HideBone(boneName);
			}
		}

		private void HideBone(string boneName,AnimationPlayer animationPlayer,List<Animation> animations) {
			// The bone's transform index is matched against each keyframe bone's SelfIndex.
			int boneId = animationPlayer.GetBoneTransformIndex(boneName);

			foreach (Animation anim in animations) {
				foreach (Keyframe kf in anim.Keyframes) {
					foreach (var bone in kf.Bones.Where((bone) => bone.SelfIndex==boneId)) {
						bone.Hidden=true;
					}
				}
			}
		}

		private void UnHideBone(string boneName) {
			if (this.AnimationType==PrefabAnimationType.DEMINA) {

			}
			else if (this.AnimationType==PrefabAnimationType.SPRITER) {
				this.SpriterAnimator.UnHideBone(boneName);
			}
		}

		/// <summary>
		/// The padding argument is not used. A point counts when it is inside the base tile bounds
		/// or inside GetGlobalFullDrawRect, which can reach past the tiles when the art does.
		/// </summary>
		public override bool IsWithinSimpleBounds(Vector2 globalPoint,int padding = 0) {
			if (base.IsWithinSimpleBounds(globalPoint,0)) {
				return true; //Leave our padding at 0..
			}

				Rectangle drawRectangle = this.GetGlobalFullDrawRect();
				if (GeomUtils.IsWithinBounds(globalPoint,drawRectangle,0)) {
					return true;
				}

			return false;
		}

		/// <summary>
		/// Whether or not a point is within this structure using pixel-perfect circle testing.
		/// </summary>
		/// <returns><c>true</c> if is at point the specified x y; otherwise, <c>false</c>.</returns>
		public bool IsAtPoint(Vector2 globalPoint) {
			// Goes straight to the C# pixel test and skips the script's isAtPoint override, unlike
			// IsAtPointPreciseSlow.
			return this.CalcIsAtPointPreciseSlow(globalPoint);
		}

		/// <summary>
		/// A cheap bounds check runs first. Then each animation type does its own pixel-accurate
		/// test, and any other type gives false.
		/// </summary>
		private bool CalcIsAtPointPreciseSlow(Vector2 globalPoint) {
			if (!IsWithinSimpleBounds(globalPoint)) {
				return false;
			}

			if (AnimationType == PrefabAnimationType.DEMINA) {

				// Passing true makes bones named in CollisionBoneIgnoreNames unhittable.
				Bone hitBone = GetBoneAtPoint(globalPoint,true);

				if (hitBone!=null) {
					//Rudimentary
					return true;
				}

				return false;
			}
			else if (AnimationType == PrefabAnimationType.SPRITER) {
				return GetSpriterBoneDataAtPoint(globalPoint)!=null;
			}
			else if (AnimationType == PrefabAnimationType.SPRITE) {

				//Wrap around for testing bounds.
				if (globalPoint.X < 0) {
					globalPoint.X = Map.GetWorldBounds().Width + globalPoint.X;

				}


				if (globalPoint.X > Map.GetWorldBounds().Width) {
					globalPoint.X = globalPoint.X - Map.GetWorldBounds().Width;
				}

				if (globalPoint.X > X && globalPoint.X < X + Width && globalPoint.Y > Y && globalPoint.Y < Y + Height) {
					Vector2 mousePositionOnScreen = globalPoint;
					// Unlike GetPixelColor, the sprite origin here is DetermineDrawPosition rather
					// than X plus _animationOffset.
					Vector2 temp = DetermineDrawPosition();
					Vector2 animationPositionOnScreen = temp;

					//Find the point on the source rectangle
					int mouseXSource = (int)Math.Floor(mousePositionOnScreen.X-animationPositionOnScreen.X);
					int mouseYSource = (int)Math.Floor(mousePositionOnScreen.Y-animationPositionOnScreen.Y);

					//Prevent flip glitching
					if (Flipped) {
						mouseXSource=Width-mouseXSource;
					}

					int finalX = SpriteBounds.X+mouseXSource;
					int finalY = SpriteBounds.Y+mouseYSource;

					// A hit needs an opaque pixel at the mapped sheet position, not just a point
					// inside the rectangle.
					if (!TextureUtils.IsPixelOnTextureTransparent(StructureSpriteSheet,finalX,finalY)) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// When the script defines isAtPoint it decides alone. Its first return value is cast to
		/// bool, so the function must return a boolean: no value or nil makes the cast or First()
		/// throw.
		/// </summary>
		public override bool IsAtPointPreciseSlow(Vector2 globalPoint) {
			if (this.Func_IsAtPoint!=null) {
				bool atPoint = (bool)this.Func_IsAtPoint.Call(this._luaTable,globalPoint).First();
				return atPoint;
			}
			else {
				return CalcIsAtPointPreciseSlow(globalPoint);
			}
		}

		/// <summary>
		/// Returns the first sprite in the current Spriter frame with an opaque pixel under the
		/// point, or null. SpriteData is walked from the end backwards, so a later entry wins over
		/// an earlier one that overlaps it.
		/// </summary>
		public SpriterBoneData GetSpriterBoneDataAtPoint(Vector2 globalPosition) {
			if (this.SpriterAnimator.FrameData==null) {
				return null;
			}

			for (int sI=this.SpriterAnimator.FrameData.SpriteData.Count-1;sI>=0;sI-=1) {
				SpriterObject spriteInfo = this.SpriterAnimator.FrameData.SpriteData[sI];

				if (this.CollisionBoneIgnoreNames.Contains(spriteInfo.BoneName)) {
					continue;
				}

				// Sprites that the active character maps leave unresolved, or that are not
				// TexturePacker sprites, cannot be hit and are skipped.
				TexturePackerSprite currentSprite = this.SpriterAnimator.SpriteProvider.Get(spriteInfo.FolderId,spriteInfo.FileId) as TexturePackerSprite;

				if (currentSprite == null) {
					//We failed to find a matching sprite character, are we using the right Char Map? No good, try next bone
					continue;
				}

				Vector2 texturePosition = this.ConvertGlobalPositionToTexturePosition(globalPosition,spriteInfo,currentSprite);

				// Bounds are strict, so the first row and column of the source rectangle never
				// register a hit.
				if (texturePosition.X>0 && texturePosition.Y>0 && texturePosition.X<currentSprite.sourceRectangle.Width && texturePosition.Y<currentSprite.sourceRectangle.Height) {
					//Position within the sprite sheet to test
					int positionInTextureX = (int)(currentSprite.sourceRectangle.X+texturePosition.X);
					int positionInTextureY = (int)(currentSprite.sourceRectangle.Y+texturePosition.Y);

					if (!TextureUtils.IsPixelOnTextureTransparent(currentSprite.texture,positionInTextureX,positionInTextureY)) {
						return new SpriterBoneData(spriteInfo.BoneName,spriteInfo,currentSprite);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Uses the first sprite whose bone name matches. Vector2.Zero comes back both when there
		/// is no frame yet and when nothing matches, so callers cannot tell those cases apart from
		/// a real origin position.
		/// </summary>
		public Vector2 GetSpriterGlobalBonePosition(string boneName) {
			if (this.SpriterAnimator.FrameData==null) {
				return Vector2.Zero;
			}

			foreach (SpriterObject spriteInfo in this.SpriterAnimator.FrameData.SpriteData) {
				if (spriteInfo.BoneName==boneName) {
					Vector2 boneScreenPosition = this.SpriterAnimator.GetPosition(spriteInfo);

					return boneScreenPosition;
				}
			}

			return Vector2.Zero;
		}

		/// <summary>
		/// Same lookup as GetSpriterGlobalBonePosition, giving 0 when there is no frame or no
		/// match.
		/// </summary>
		public float GetSpriterGlobalBoneRotation(string boneName) {
			if (this.SpriterAnimator.FrameData==null) {
				return 0;
			}

			foreach (SpriterObject spriteInfo in this.SpriterAnimator.FrameData.SpriteData) {
				if (spriteInfo.BoneName==boneName) {
					float boneRotation;
					float xInterp;
					float yInterp;
					this.SpriterAnimator.GetPositionAndRotation(spriteInfo,out xInterp,out yInterp,out boneRotation);

					return boneRotation;
				}
			}

			return 0;
		}

		//visualize http://blogs.leadwerks.com/wp-content/uploads/2013/03/getbones1.png
		/// <summary>
		/// http://blogs.leadwerks.com/wp-content/uploads/2013/03/getbones1.png
		/// </summary>
		/// <returns>The to texture position.</returns>
		/// <param name="globalTestPosition">Global test position.</param>
		/// <param name="info">Info.</param>
		private Vector2 ConvertGlobalPositionToTexturePosition(Vector2 globalTestPosition,SpriterObject info,TexturePackerSprite sprite) {
			//Developers of this library do not follow a routine standard:
			//https://github.com/trenki2/SpriterDotNet/issues/46#ref-issue-352990223
			bool spriteFlippedX = info.ScaleX<0;
			// Maps a world point to pixel coordinates inside the sprite's source rectangle on the
			// atlas. It accounts for pivot, trimming, atlas rotation, per-sprite scale and flips,
			// and the animator's mirroring. Results outside 0..source size mean the point misses
			// the sprite.
			bool spriteFlippedY = info.ScaleY<0;

			// When the whole animator is mirrored, the sense of the sprite's Y flag is inverted
			// before the pivot is chosen.
			if (this.SpriterAnimator.Scale.X<0) {
				spriteFlippedY=!spriteFlippedY;
			}

			//Relative (from origin).
			Vector2 relativeScaledPivot = new Vector2(info.PivotX,1-info.PivotY);

			// Pivot distance from the trimmed edge of the packed image. With Width 100, PivotX
			// 0.25 and trimLeft 5 it is 20 px; when flipped it is 0.75*100 minus trimRight. Y is
			// inverted first so the pivot is measured from the top.
			float unrotatedXPivot = relativeScaledPivot.X*sprite.Width-sprite.trimLeft;
			float unrotatedFlippedXPivot = (1-relativeScaledPivot.X)*sprite.Width-sprite.trimRight;
			float unrotatedYPivot = relativeScaledPivot.Y*sprite.Height-sprite.trimTop;
			float unrotatedFlippedYPivot = (1-relativeScaledPivot.Y)*sprite.Height-sprite.trimBottom;

			//http://gamedev.stackexchange.com/questions/52049/problem-in-getting-texture-packer-to-work-with-libgdx
			//From global origin.
			float textureXPivot;
			float textureYPivot;
			// Atlas-rotated sprites swap axes, so the X offset comes from the Y pivot and the Y
			// offset from the X pivot.
			if (sprite.rotated) {
				textureXPivot=spriteFlippedY? unrotatedYPivot:unrotatedFlippedYPivot;
				textureYPivot=spriteFlippedX? unrotatedFlippedXPivot:unrotatedXPivot;
			}
			else {
				textureXPivot=spriteFlippedX? unrotatedFlippedXPivot:unrotatedXPivot;
				textureYPivot=spriteFlippedY? unrotatedFlippedYPivot:unrotatedYPivot;
			}

			Vector2 textureOriginOffset = new Vector2(textureXPivot,textureYPivot);

			float screenXImplicationPosition;
			float screenYImplicationPosition;
			float rotation;
			// The sprite's world position and rotation for this frame, in the same space as
			// globalTestPosition.
			this.SpriterAnimator.GetPositionAndRotation(info,out screenXImplicationPosition,out screenYImplicationPosition,out rotation);

			if (sprite.rotated) {
				rotation+=LoadedPrefab.SpriteAtlasRotation;
			}

			//OK. IT APPEARS EVEN THOUGH WE'RE CHECKING THIS BEFORE FLIPPING, WE HAVE TO UNFLIP IT HERE. OTHERWISE, WE LOSE THE TOP AREA OF THE SPRITE AS CLICKABLE.

			//We're going to trace back to the "origin" the position of the origin point of the animator.
			Vector2 textureOrigin = globalTestPosition-new Vector2(screenXImplicationPosition-textureOriginOffset.X,screenYImplicationPosition-textureOriginOffset.Y);
			
			//Account for flips
			bool animatorFlipped = this.SpriterAnimator.Scale.X<0;

			// The point is now expressed relative to the texture origin. Next it is scaled back,
			// then rotated back around the pivot.
			Vector2 rotatedPoint;

			//First decorate against scaling -- fixes the vertical inversion bug.. woohoo!
			//https://trenki2.github.io/blog/2013/10/14/spriter-overview/
			float xOrigin = textureOrigin.X-textureOriginOffset.X;
			float yOrigin = textureOrigin.Y-textureOriginOffset.Y;
			xOrigin/=Math.Abs(info.ScaleX);
			yOrigin/=Math.Abs(info.ScaleY);
			xOrigin/=Math.Abs(this.SpriterAnimator.Scale.X);
			yOrigin/=Math.Abs(this.SpriterAnimator.Scale.Y);
			textureOrigin.X=textureOriginOffset.X+xOrigin;
			textureOrigin.Y=textureOriginOffset.Y+yOrigin;

			// A mirrored animator adds half a turn before the point is rotated back.
			if (animatorFlipped) {
				//https://trenki2.github.io/blog/2013/10/14/spriter-overview/
				//Honestly, sounds right, even though we do makes adjustments for Spriter scale.
				rotatedPoint=GeomUtils.rotatePoint(textureOrigin,new Vector2(textureOriginOffset.X,textureOriginOffset.Y),-(rotation+(float)Math.PI));
			}
			else {
				rotatedPoint=GeomUtils.rotatePoint(textureOrigin,new Vector2(textureOriginOffset.X,textureOriginOffset.Y),-rotation);
			}

			// Mirroring is then undone inside the source rectangle, along whichever axis the atlas
			// rotation left horizontal.
			if (animatorFlipped) {
				if (sprite.rotated) {
					rotatedPoint.X=sprite.sourceRectangle.Width-rotatedPoint.X;
				}
				else {
					rotatedPoint.Y=sprite.sourceRectangle.Height-rotatedPoint.Y;
				}
			}

			//Assure we're getting the pixel coordinates mapped into the sprite sheet
			if (spriteFlippedX) {
				if (sprite.rotated) {
					rotatedPoint.Y=sprite.sourceRectangle.Height-rotatedPoint.Y;
				}
				else {
					rotatedPoint.X=sprite.sourceRectangle.Width-rotatedPoint.X;
				}
			}

			return rotatedPoint;
		}

		/// <summary>
		/// Uses the prefab's own player and animation offset.
		/// </summary>
		public Bone GetBoneAtPoint(Vector2 globalPoint,bool ignoreBones = false) {
			return GetBoneAtPoint(this.AnimationPlayer,this._animationOffset,globalPoint,ignoreBones);
		}

		/// <summary>
		/// Returns the first visible bone, in first-keyframe order, with an opaque pixel under the
		/// point, or null. Positions come from the player's current bone transformations, and the
		/// point is un-rotated, un-flipped and moved into each bone's texture space in turn.
		/// </summary>
		public Bone GetBoneAtPoint(AnimationPlayer animationPlayer,Vector2 animationOffset,Vector2 globalPoint,bool ignoreBones = false) {
			Animation animation = animationPlayer.Animations[animationPlayer.CurrentAnimation];
			if (animation!=null) {
				Keyframe firstKeyFrame = animation.Keyframes[0];
				if (firstKeyFrame!=null) {
					foreach (Bone bone in firstKeyFrame.Bones) {
						// CollisionBoneIgnoreNames is applied only when the caller asks for it.
						if (ignoreBones && this.CollisionBoneIgnoreNames.Contains(bone.Name)) {
							continue;
						}

						//Only able to test colliision against visible bones.
						if (bone.Hidden) {
							continue;
						}

						int textureIndex = bone.TextureIndex;
						TextureEntry boneTextureEntry = animation.Textures[textureIndex];

						int animationTransformId = animationPlayer.GetBoneTransformIndex(bone.Name);
						BoneTransformation animationTransform = animationPlayer.BoneTransformations[animationTransformId];

						TextureBounds textureBounds = boneTextureEntry.TextureBounds;

						Vector2 drawPosition = DetermineDrawPosition();

						//Factor the animation rotation
						Vector2 rotatedPoint = GeomUtils.rotatePoint(globalPoint,drawPosition,-Rotation);
						Vector2 workingPoint = new Vector2(rotatedPoint.X-drawPosition.X,rotatedPoint.Y-drawPosition.Y);

						//Factor flipped
						if (Flipped) {
							workingPoint.X=-workingPoint.X;
						}

						//Factor the bone offset and rotation
						Vector2 offsetRotatedPoint = GeomUtils.rotatePoint(new Vector2(workingPoint.X-animationTransform.Position.X+textureBounds.Origin.X,workingPoint.Y-animationTransform.Position.Y+textureBounds.Origin.Y),textureBounds.Origin,-animationTransform.Rotation);

						if (offsetRotatedPoint.X>0 && offsetRotatedPoint.X<textureBounds.Location.Width) {
							if (offsetRotatedPoint.Y>0 && offsetRotatedPoint.Y<textureBounds.Location.Height) {
								int initialXP = (int)(textureBounds.Location.X+offsetRotatedPoint.X);
								int initialYP = (int)(textureBounds.Location.Y+offsetRotatedPoint.Y);

								if (!TextureUtils.IsPixelOnTextureTransparent(boneTextureEntry.Texture,initialXP,initialYP)) {
									return bone;
								}
							}
						}
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Only the string "USE" sets an override type. Other values are stored but leave the type
		/// and HasCursorOverride as they were, and a null value throws at ToUpper.
		/// </summary>
		private CursorType _cursorOverrideType = CursorType.DEFAULT;
		private string _cursorOverrideTypeString;

		public string CursorOverrideType {
			get { return _cursorOverrideTypeString; }
			set {
				_cursorOverrideTypeString=value;

				if (_cursorOverrideTypeString.ToUpper()=="USE") {
					_cursorOverrideType=CursorType.USE;
					HasCursorOverride=true;
				}
			}
		}

		/// <summary>
		/// A pinned power socket under the point wins when it reports a real cursor. Otherwise the
		/// prefab's own override applies where its pixels are hit, and NULL means no override.
		/// </summary>
		public override CursorType GetCursorOverrideAtPoint(Vector2 globalPoint) {
			if (_pinnedPowerSocket!=null && _pinnedPowerSocket.IsAtPoint(globalPoint)) {
				CursorType pinnedCursorType = _pinnedPowerSocket.GetCursorOverrideAtPoint(globalPoint);

				if (pinnedCursorType!=CursorType.DEFAULT && pinnedCursorType!=CursorType.NULL) {
					return pinnedCursorType;
				}
			}

			if (_cursorOverrideType!=CursorType.DEFAULT && IsAtPointPreciseSlow(globalPoint)) {
				return _cursorOverrideType;
			}

			return CursorType.NULL;
		}

		//Animator
		protected virtual void _animator_EventTriggered(string eventName) {
			if (Func_EventTriggered!=null) {
				Func_EventTriggered.Call(this._luaTable,eventName);
			}
		}

		protected virtual void _animator_AnimationFinished(string animationName) {
			if (Func_AnimationComplete!=null) {
				Func_AnimationComplete.Call(this._luaTable,animationName);
			}
		}


		/// <summary>
		/// Must run after Clone, because Clone builds animators that have no event subscriptions
		/// yet. Running it twice subscribes the handlers twice. AnimationPlayer is checked first,
		/// so only one kind of animator gets hooked.
		/// </summary>
		public virtual void PostClone() {
			if (AnimationPlayer != null) {
				AnimationPlayer.KeyframeTriggerEvent+=this.KeyframeTriggerEvent;
			}
			else if (SpriterAnimator != null) {
				SpriterAnimator.EventTriggered+=_animator_EventTriggered;
				SpriterAnimator.AnimationFinished+=_animator_AnimationFinished;

				// Same lookup as ApplyCharMap, done here so a freshly loaded Spriter animator
				// shows the configured CharMap.
				if (this.CharMap!=null) {
					SpriterCharacterMap targetCharMap = null;
					foreach (SpriterCharacterMap charMap in this.SpriterAnimator.Entity.CharacterMaps) {
						if (charMap.Name == this.CharMap) {
							targetCharMap=charMap;
							break;
						}
					}

					if (targetCharMap != null) {
						if (!this.SpriterAnimator.SpriteProvider.GetCurrentCharMaps().Contains(targetCharMap)) {
							this.SpriterAnimator.SpriteProvider.PushCharMap(targetCharMap);
						}
					}
				}
			}
		}

		/// <summary>
		/// A file inside the mod directory is read with this prefab's animation texture and
		/// dictionary. Otherwise the path goes to ContentHandler after Path.GetFullPath, which
		/// resolves it against the process's current directory.
		/// </summary>
		public void JSONAddAnimation(string animationName,string animationPath) {
			string physicalPath = ModDirectoryPath+animationPath;
			if (System.IO.File.Exists(physicalPath)) {
				using (System.IO.Stream animationStream = System.IO.File.OpenRead(physicalPath)) {
					Animation animation = AnimationReader.LoadAnimation(XDocument.Load(animationStream),this.AnimationTexture,this.AnimationTextureDictionary);

					AddAnimation(animationName,animation);
				}
			}
			else {
				//This is slower, but allows for a single file to be referenced.
				Animation animation = ContentHandler.GetAnimation(System.IO.Path.GetFullPath(animationPath));
				AddAnimation(animationName,animation);
			}
		}

		public void AddAnimation(string animationName,Animation animation) {
			this.AnimationPlayer.AddAnimation(animationName,animation);
		}

		/// <summary>
		/// transitionTime is in seconds. The Spriter animator takes milliseconds, so 0.25 becomes
		/// 250, while Demina gets the value unchanged.
		/// </summary>
		public void TransitionToAnimation(string animationName,float transitionTime) {
			if (AnimationType == PrefabAnimationType.DEMINA) {
				this.AnimationPlayer.TransitionToAnimation(animationName,transitionTime);
			}
			else if (AnimationType == PrefabAnimationType.SPRITER) {
				this.SpriterAnimator.Transition(animationName,transitionTime*1000);
			}
		}

		public void StartAnimation(string animationName) {
			if (AnimationType == PrefabAnimationType.DEMINA) {
				this.AnimationPlayer.StartAnimation(animationName);
			}
			else if (AnimationType == PrefabAnimationType.SPRITER) {
				SpriterAnimator.Play(animationName);
			}
		}

		/// <summary>
		/// Caches the optional callbacks; a name that is not a function in the table gives null.
		/// InWorldStructure is set before initialize runs so the script can already use it there.
		/// The script must define initialize, since it is called without a null check.
		/// </summary>
		public void SetLuaTable(LuaTable luaTable) {
			_luaTable=luaTable;

			Func_DamagedBone= _luaTable["damagedBone"] as LuaFunction;
			Func_AnimationComplete= _luaTable["animationComplete"] as LuaFunction;
			Func_EventTriggered= _luaTable["keyframeTriggerEvent"] as LuaFunction;
			Func_Use= _luaTable["use"] as LuaFunction;
			Func_SetState= _luaTable["setState"] as LuaFunction;
			Func_IsAtPoint=_luaTable["isAtPoint"] as LuaFunction;
			Func_ReceivedMessage=_luaTable["receivedMessage"] as LuaFunction;

			_luaTable["InWorldStructure"]=this;

			LuaFunction initializeFunc = _luaTable["initialize"] as LuaFunction;
			initializeFunc.Call(_luaTable);
		}

		/// <summary>
		/// Sets State directly. Only the host sends the change to clients.
		/// </summary>
		public void SetStateFromLua(string state) {
			this.State=state;

			if (NetworkUtils.IsHost) {
				//Let's make sure clients are informed.
				SteamNetworkClient.SendStaticPrefabStateChange(this.ID,state);
			}
		}

		/// <summary>
		/// On the host, setState runs only for local changes, where networkUpdate is false. On a
		/// client the second check runs setState whatever networkUpdate is. base.SetState runs only
		/// when networkUpdate is true.
		/// </summary>
		public override void SetState(string state,bool networkUpdate,int alternateID=0) {
			if (!networkUpdate) {
				//Set the state locally, but only if this client is not the target to avoid infinite signals.
				if (Func_SetState!=null) {
					Func_SetState.Call(_luaTable,state);
				}
			}
			
			if (!NetworkUtils.IsHost && Func_SetState!=null) {
				Func_SetState.Call(_luaTable,state);
			}

			if (networkUpdate) {
				base.SetState(state,networkUpdate,alternateID);
			}
		}

		/// <summary>
		/// Ignored while printing. The host runs the script's use function itself. A client sends a
		/// USE request instead, which the host handles in PlayerCausedBehavior.
		/// </summary>
		public override void RightClicked(float globalMouseX,float globalMouseY) {
			if (_printing) {
				return;
			}

			base.RightClicked(globalMouseX,globalMouseY);

			if (NetworkUtils.IsHost) {
				if (Func_Use!=null) {
					Func_Use.Call(_luaTable);
				}
			}
			else {
				SteamNetworkClient.SendPlayerCausedStaticPrefabBehavior(SpaceGame._playerEntity,this,StaticPrefabBehavior.USE);
			}
		}

		public override void PlayerCausedBehavior(PlayerEntity playerEntity,StaticPrefabBehavior behavior) {
			if (behavior==StaticPrefabBehavior.USE && NetworkUtils.IsHost) {
				if (Func_Use!=null) {
					Func_Use.Call(_luaTable);
				}
			}
		}

		/// <summary>
		/// Takes the texture offset as separate floats and hands it to GetGlobalBonePosition.
		/// </summary>
		public Vector2 GetBonePosition(string boneName,float textureOffsetX,float textureOffsetY) {
			return GetGlobalBonePosition(boneName,new Vector2(textureOffsetX,textureOffsetY));
		}

		/// <summary>
		/// Demina only. Finds the bone by name in the current animation's first keyframe; the last
		/// match wins because the loop does not stop. It returns the world position of the texture
		/// offset on that bone, or Vector2.Zero if no bone matches.
		/// </summary>
		public Vector2 GetGlobalBonePosition(string boneName,Vector2 textureOffsetPosition) {
			BoneCollection boneCol = AnimationPlayer.Animations[AnimationPlayer.CurrentAnimation].Keyframes[0].Bones;

			Bone primaryBone = null;
			foreach (Bone bone in boneCol) {
				if (bone.Name==boneName) {
					primaryBone=bone;
				}
			}
			if (primaryBone==null){
				return Vector2.Zero;
			}

			bool flipped = this.Flipped;
			Vector2 drawPosition = DetermineDrawPosition(); //VERY important to do this, otherwise we get the bone positions in the start of the animation frame set..
			// When flipped, the bone's X position and the X offset are mirrored and the bone
			// rotation is applied in the opposite direction.
			if (flipped) {
					BoneTransformation boneTransform = AnimationPlayer.BoneTransformations[primaryBone.SelfIndex];
					Vector2 boneWorldPosition = new Vector2(drawPosition.X-boneTransform.Position.X,drawPosition.Y+boneTransform.Position.Y);
					Vector2 rotatedBoneWorldPosition = GeomUtils.rotatePoint(new Vector2(boneWorldPosition.X-textureOffsetPosition.X,boneWorldPosition.Y+textureOffsetPosition.Y),boneWorldPosition,-boneTransform.Rotation);

					drawPosition=rotatedBoneWorldPosition;
			}
			else {
				BoneTransformation boneTransform = AnimationPlayer.BoneTransformations[primaryBone.SelfIndex];
				Vector2 boneWorldPosition = new Vector2(drawPosition.X+boneTransform.Position.X,drawPosition.Y+boneTransform.Position.Y);
				Vector2 rotatedBoneWorldPosition = GeomUtils.rotatePoint(new Vector2(boneWorldPosition.X+textureOffsetPosition.X,boneWorldPosition.Y+textureOffsetPosition.Y),boneWorldPosition,boneTransform.Rotation);

				drawPosition=rotatedBoneWorldPosition;
			}

			return drawPosition;
		}

		/// <summary>
		/// Passes the bone name, or nil for a null bone, plus the damage to the script's
		/// damagedBone function.
		/// </summary>
		public override void HitByMelee(MeleeWeapon meleeWeapon,Vector2 collisionPoint,Bone bone,SpriterBoneData spriterBoneData,int damageAmount) {
			if (this.Func_DamagedBone!=null) {
				if (bone==null) {
					this.Func_DamagedBone.Call(this._luaTable,null,damageAmount);
				}
				else {
					this.Func_DamagedBone.Call(this._luaTable,bone.Name,damageAmount);
				}
			}
		}

		/// <summary>
		/// The first successful load for a label is kept, and later calls with that label are
		/// ignored. A missing file leaves the label unregistered, so PlaySoundEffect stays silent
		/// for it.
		/// </summary>
		public void LoadSoundEffect(string label,string path) {
			if (this._soundEffectsByName.ContainsKey(label)) {
				//Label is already in use, but the path supplied in this case is assumed to be the same. Otherwise, the sound will never reload (but not worry about that for now).
				return;
			}

			string physicalPath = this.ModDirectoryPath+path;
			if (System.IO.File.Exists(physicalPath)) {
				using (System.IO.Stream soundEffectStream = System.IO.File.OpenRead(physicalPath)) {
					_soundEffectsByName.Add(label,ContentHandler.GetSoundEffectRuntime(this.ModDirectoryPath+path,soundEffectStream));
				}
			}
		}

		/// <summary>
		/// Shake falls off linearly with the player's distance: magnitude 10, falloff 1000 and
		/// distance 500 give 5. Beyond the falloff nothing happens.
		/// </summary>
		public void ShakeScreen(float magnitude,float duration,float distanceFalloff) {
			float distance = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter,this.GlobalCenter);

			if (distance>distanceFalloff) {
				return;
			}

			float shakeMagnitude = magnitude*(1-distance/distanceFalloff);
			float shakeDuration = duration*(1-distance/distanceFalloff);

			CameraHandler.ShakeScreen(shakeMagnitude,shakeDuration);
		}

		/// <summary>
		/// Volume falls off linearly and the sound is skipped at or beyond the falloff: volume 0.8
		/// at 375 px with falloff 1500 plays at 0.6. Volume is capped at 1 and pitch is clamped to
		/// -1..1. Nothing plays without a player or a loaded sound.
		/// </summary>
		public void PlaySoundEffect(string label,float volume = 1f,float pitch = 0f,float distanceFalloff = 1500f) {
			if (SpaceGame._playerEntity==null) {
				return;
			}

			float modifiedVolume = volume;

			float distance = GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter,this.GlobalCenter);
			if (distance<distanceFalloff) {
				modifiedVolume*=1-distance/distanceFalloff;
			}
			else {
				return;
			}

			if (modifiedVolume>1) {
				modifiedVolume=1;
			}
			if (modifiedVolume<0) {
				return;
			}
			if (pitch<-1) {
				pitch=-1;
			}
			if (pitch>1) {
				pitch=1;
			}

				SoundEffect sound;
				_soundEffectsByName.TryGetValue(label,out sound);

				if (sound!=null) {
					sound.Play(modifiedVolume,pitch,0f);
				}
		}

		/// <summary>
		/// Lets the recipe finish its own setup once JSON deserialization has filled it.
		/// </summary>
		public void PostJSONInitialization() {
			if (this.Recipe!=null) {
				this.Recipe.PostJSONInitialize();
			}
		}

		/// <summary>
		/// For Spriter, the flip is applied to the scale and the position is moved to the current
		/// draw origin before the update. The frame data read by hit tests and particles therefore
		/// matches where the prefab is drawn.
		/// </summary>
		public override void UpdateAnimations(GameTime gameTime) {
			if (AnimationType == PrefabAnimationType.SPRITER) {
				if (Flipped) {
					if (SpriterAnimator.Scale.X>0) {
						SpriterAnimator.Scale=new Vector2(-1,1);
					}
				}
				else {
					if (SpriterAnimator.Scale.X<0) {
						SpriterAnimator.Scale=new Vector2(1,1);
					}
				}

				Vector2 drawPosition = DetermineDrawPosition();
				SpriterAnimator.Position=new Vector2(drawPosition.X,drawPosition.Y);
				SpriterAnimator.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
			}
			else if (AnimationType == PrefabAnimationType.DEMINA) {
				AnimationPlayer.Update(gameTime);
			}
		}

		/// <summary>
		/// Order per frame: base update, lights, animation, continuous particle points, then timed
		/// effects.
		/// </summary>
		public override void Update(GameTime gameTime) {
			base.Update(gameTime);

			UpdateRegisteredLights();

			this.UpdateAnimations(gameTime);

			//Particles
			//NOTE: This could be really expensive, so we should only run this if the Map is on the screen and has a continuous particle effect.
			//WE SHOULD ALSO SET A FLAG ON THE MAP FOR THIS.
			this.HandleContinuousParticleEffects(this.Map);

			// The loop runs backwards so RemoveAt on all five lists does not skip the next entry.
			// A 1000 ms effect at 16 ms frames is refreshed for 63 frames and removed once the
			// counter reaches zero or below.
			for (int i=_activeParticleEffectIDs.Count()-1;i>=0;i-=1) {
				int managedID = _activeParticleEffectIDs[i];
				ParticleEffect pfx = _activeParticleEffects[i];
				string pfxPath = _activeParticleEffectPaths[i];
				float pfxDurationMS = _activeParticleEffectDurations[i];
				Vector2 emitPosition = _activeParticleEffectPositions[i];

				ParticleHandler.TriggerManagedPersistent(managedID,pfxPath,emitPosition,ParticleDepth.OVER_LIGHTING,0f,pfx, this.ModDirectoryPath + "SharedAssets/ParticleFX/Particles/", this.ModZipArchive);
				pfxDurationMS-=(float)gameTime.ElapsedGameTime.TotalMilliseconds;

				_activeParticleEffectDurations[i]=pfxDurationMS;

				if (pfxDurationMS<=0) {
					_activeParticleEffectIDs.RemoveAt(i);
					_activeParticleEffects.RemoveAt(i);
					_activeParticleEffectPaths.RemoveAt(i);
					_activeParticleEffectDurations.RemoveAt(i);
					_activeParticleEffectPositions.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Must be called before anchored Demina drawing or hit testing, since
		/// DetermineDrawPosition reads these bounds.
		/// </summary>
		public void SetBaseBone() {
			//Set the Animation Base Bone Texture Bounds
			this._animationBaseBoneTextureBounds=ContentHandler.GetTextureBounds(this.AnimationBaseBoneName,this.AnimationTextureDictionary);
		}

		/// <summary>
		/// Returns the world point where the art is drawn, based on the tile rectangle and anchors.
		/// X is set only for CENTER_ALIGNED and Y only for CENTER_ALIGNED or BOTTOM_ALIGNED;
		/// otherwise the coordinate stays 0.
		/// </summary>
		protected Vector2 DetermineDrawPosition() {
			Vector2 animationPosition = Vector2.Zero;

			if (AnimationType == PrefabAnimationType.SPRITE) {
				if (HorizontalAnchor!=DrawAnchor.NONE && VerticalAnchor!=DrawAnchor.NONE) {
					if (HorizontalAnchor==DrawAnchor.CENTER_ALIGNED) {
						// Centres the sprite in the tile width: Position.X 320, Width 64 and
						// sprite width 48 give 320+32-24 = 328.
						animationPosition.X=Position.X+Width/2-this.SpriteBounds.Width/2;
					}

					switch (VerticalAnchor) {
						case DrawAnchor.CENTER_ALIGNED:
							animationPosition.Y=Position.Y+Height/2-this.SpriteBounds.Height/2;
							break;
						case DrawAnchor.BOTTOM_ALIGNED:
							animationPosition.Y=Position.Y+Height-this.SpriteBounds.Height;
							break;
					}
				}
			}
			else if (this.AnimationType == PrefabAnimationType.DEMINA) {
				if (this.HorizontalAnchor!=DrawAnchor.NONE && this.VerticalAnchor!=DrawAnchor.NONE) {
					if (HorizontalAnchor==DrawAnchor.CENTER_ALIGNED) {
						// Demina draws relative to the base bone's texture origin, so that origin
						// is added back after centring the base bone's width.
						animationPosition.X=Position.X+Width/2-this._animationBaseBoneTextureBounds.Location.Width/2+this._animationBaseBoneTextureBounds.Origin.X;
					}

					switch (VerticalAnchor) {
						case DrawAnchor.CENTER_ALIGNED:
							animationPosition.Y=Position.Y+Height/2-this._animationBaseBoneTextureBounds.Location.Height/2;
							break;
						case DrawAnchor.BOTTOM_ALIGNED:
							animationPosition.Y=Position.Y+Height-this._animationBaseBoneTextureBounds.Location.Height+this._animationBaseBoneTextureBounds.Origin.Y;
							break;
					}
				}
			}
			else if (this.AnimationType == PrefabAnimationType.SPRITER) {
				if (this.HorizontalAnchor!=DrawAnchor.NONE && this.VerticalAnchor!=DrawAnchor.NONE) {
					if (HorizontalAnchor==DrawAnchor.CENTER_ALIGNED) {
						animationPosition.X=this.X+this.Width/2;
					}

					switch (VerticalAnchor) {
						case DrawAnchor.CENTER_ALIGNED:
							animationPosition.Y=this.Y+this.Height/2;
							break;
						case DrawAnchor.BOTTOM_ALIGNED:
							animationPosition.Y=this.Y+this.Height;
							break;
					}
				}
				else {
					// Without anchors a Spriter prefab is placed at its bottom-centre: X 100,
					// Width 64, Y 200 and Height 96 give (132, 296).
					animationPosition=new Vector2(this.X+this.Width/2,this.Y+this.Height);
				}
			}

			return animationPosition;
		}

		/// <summary>
		/// The plain tile rectangle, unlike GetGlobalFullDrawRect, which follows the art.
		/// </summary>
		public virtual Rectangle GetGlobalDrawRect() {
			Rectangle boundsRect = new Rectangle((int)X,(int)Y,Width,Height);

			return boundsRect;
		}


		/// <summary>
		/// Draws into a batch the caller has already begun. When clipping is on, the scissor
		/// rectangle is saved first and restored afterwards so it does not affect later draws. The
		/// Spriter branch draws at the position UpdateAnimations last set.
		/// </summary>
		public override void DrawInSpriteBatch(SpriteBatch spriteBatch,Matrix transformMatrix) {
			if (AnimationType == PrefabAnimationType.SPRITE) {
				if (this.HorizontalAnchor!=DrawAnchor.NONE && this.VerticalAnchor!=DrawAnchor.NONE) {
					Vector2 animationPosition = DetermineDrawPosition();

					Rectangle scRestore = spriteBatch.GraphicsDevice.ScissorRectangle;
					if (this._cutOutBounds) {
						HandleScissorRect(spriteBatch);
					}

					if (this.Flipped) {
						spriteBatch.Draw(this.StructureSpriteSheet,animationPosition,this.SpriteBounds,Color.White,0f,Vector2.Zero,Vector2.One,SpriteEffects.FlipHorizontally,0f);
					}
					else {
						spriteBatch.Draw(this.StructureSpriteSheet,animationPosition,this.SpriteBounds,Color.White,0f,Vector2.Zero,Vector2.One,SpriteEffects.None,0f);
					}

					if (this._cutOutBounds) {
						spriteBatch.GraphicsDevice.ScissorRectangle=scRestore;
					}
				}
			}
			else if (this.AnimationType == PrefabAnimationType.DEMINA) {
				if (this.HorizontalAnchor!=DrawAnchor.NONE && this.VerticalAnchor!=DrawAnchor.NONE) {
					Vector2 animationPosition = DetermineDrawPosition();

					Rectangle scRestore = spriteBatch.GraphicsDevice.ScissorRectangle;
					if (_cutOutBounds) {
						HandleScissorRect(spriteBatch);
					}

					this.AnimationPlayer.Draw(ref spriteBatch,Color.White,animationPosition);

					if (_cutOutBounds) {
						spriteBatch.GraphicsDevice.ScissorRectangle=scRestore;
					}
				}
			}
			else if (AnimationType == PrefabAnimationType.SPRITER) {
				Rectangle scRestore = spriteBatch.GraphicsDevice.ScissorRectangle;

				if (_cutOutBounds) {
					HandleScissorRect(spriteBatch);
				}

				this.SpriterAnimator.Draw(spriteBatch);

				if (_cutOutBounds) {
					spriteBatch.GraphicsDevice.ScissorRectangle=scRestore;
				}
			}
		}

		/// <summary>
		/// Runs its own Begin/End with the given transform. For Spriter it also moves the animator
		/// to the draw origin and advances it by the current frame's elapsed time before drawing.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch,Matrix transformMatrix) {
			if (this.AnimationType == PrefabAnimationType.SPRITE) {
				if (this.HorizontalAnchor!=DrawAnchor.NONE && this.VerticalAnchor!=DrawAnchor.NONE) {
					Vector2 animationPosition = DetermineDrawPosition();

					spriteBatch.Begin(SpriteSortMode.Deferred,BlendState.AlphaBlend,null,null,null,null,transformMatrix);

					if (this.Flipped) {
						spriteBatch.Draw(this.StructureSpriteSheet,new Vector2(animationPosition.X,animationPosition.Y),this.SpriteBounds,Color.White,0f,Vector2.Zero,1f,SpriteEffects.FlipHorizontally,0);
					}
					else {
						spriteBatch.Draw(this.StructureSpriteSheet,new Vector2(animationPosition.X,animationPosition.Y),this.SpriteBounds,Color.White);
					}

					spriteBatch.End();
				}
			}
			else if (AnimationType == PrefabAnimationType.DEMINA) {
				if (HorizontalAnchor!=DrawAnchor.NONE && VerticalAnchor!=DrawAnchor.NONE) {
					Vector2 animationPosition = DetermineDrawPosition();

					spriteBatch.Begin(SpriteSortMode.Deferred,BlendState.AlphaBlend,null,null,null,null,transformMatrix);

					this.AnimationPlayer.Draw(ref spriteBatch,Color.White,new Vector2(animationPosition.X,animationPosition.Y));

					spriteBatch.End();
				}
			}
			else if (AnimationType == PrefabAnimationType.SPRITER) {
				spriteBatch.Begin(SpriteSortMode.Deferred,BlendState.AlphaBlend,null,null,null,null,transformMatrix);

				Vector2 animationPosition = DetermineDrawPosition();
				this.SpriterAnimator.Position=new Vector2(animationPosition.X,animationPosition.Y);
				this.SpriterAnimator.Update((float)SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds);
				
				this.SpriterAnimator.Draw(spriteBatch);

				spriteBatch.End();
			}
		}

		/// <summary>
		/// Same as the other Draw, shifted by screenX and screenY. The Demina branch here draws
		/// even without anchors.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch,float screenX,float screenY,Color color,Matrix transformMatrix) {
			if (this.AnimationType == PrefabAnimationType.SPRITE) {
				if (this.HorizontalAnchor!=DrawAnchor.NONE && this.VerticalAnchor!=DrawAnchor.NONE) {
					Vector2 animationPosition = DetermineDrawPosition();

					spriteBatch.Begin(SpriteSortMode.Deferred,BlendState.AlphaBlend,null,null,null,null,transformMatrix);

					if (this.Flipped) {
						spriteBatch.Draw(this.StructureSpriteSheet,new Vector2(screenX+animationPosition.X,screenY+animationPosition.Y),this.SpriteBounds,Color.White,0f,Vector2.Zero,1f,SpriteEffects.FlipHorizontally,0f);
					}
					else {
						spriteBatch.Draw(this.StructureSpriteSheet,new Vector2(screenX+animationPosition.X,screenY+animationPosition.Y),this.SpriteBounds,Color.White);
					}

					spriteBatch.End();
				}
			}
			else if (AnimationType == PrefabAnimationType.DEMINA) {
				Vector2 animationPosition = DetermineDrawPosition();

				spriteBatch.Begin(SpriteSortMode.Deferred,BlendState.AlphaBlend,null,null,null,null,transformMatrix);

				this.AnimationPlayer.Draw(ref spriteBatch,Color.White,new Vector2(screenX+animationPosition.X,screenY+animationPosition.Y));

				spriteBatch.End();
			}
			else if (AnimationType == PrefabAnimationType.SPRITER) {
				spriteBatch.Begin(SpriteSortMode.Deferred,BlendState.AlphaBlend,null,null,null,null,transformMatrix);

				Vector2 animationPosition = DetermineDrawPosition();
				this.SpriterAnimator.Position=new Vector2(screenX+animationPosition.X,screenY+animationPosition.Y);
				this.SpriterAnimator.Update((float)SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds);

				this.SpriterAnimator.Draw(spriteBatch);

				spriteBatch.End();
			}
		}

		public void SetSpriteBounds(Rectangle spriteBounds) {
			this.SpriteBounds=spriteBounds;
		}

		public override void WriteXMLAttributes(XmlWriter xmlWriter) {
		}

		public override void ReadXMLAttributes(XElement itemXMLData) {
		}
	}
}
