/*
 * A refinery window that turns three sockets of one refinable material into the next material
 * tier. Each frame, Update runs the timers, light fades and pixel particles, and on the host it
 * evens out the socket stacks. RefineButtonPressed checks the contents, then turns the socket
 * items into flying pixels, removes them and closes the iris. When the close animation finishes,
 * KeyframeTriggerEvent starts a 2000 ms countdown. When that runs out, Update reopens the iris and
 * the host places the output and any leftover raw items in the result slot, using the count and
 * type saved at the press.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Network;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.UI {
	/// <summary>
	/// Gump with three material sockets and one result slot, all placed in gump-local coordinates
	/// by the rectangles below.
	/// </summary>
	class GUMP_XenoidRefinery : PrefabGump {

		protected GraphicalButton _refineButton;

		protected SubContainer _material0SC = new SubContainer(new Rectangle(22, 76, 98, 98));
		protected SubContainer _material1SC = new SubContainer(new Rectangle(143, 23, 98, 98));
		protected SubContainer _material2SC = new SubContainer(new Rectangle(264, 76, 98, 98));
		protected SubContainer _resultSC = new SubContainer(new Rectangle(145, 205, 94, 94));
		/// <summary>
		/// Order matters: index 0 is _material0SC, which RefineButtonPressed uses as the fallback
		/// spot for misplaced items, and HandleItemAddedToSubContainer snaps to the first match in
		/// this order.
		/// </summary>
		protected List<SubContainer> _itemSubContainers = new List<SubContainer>();

		/// <summary>
		/// Milliseconds between host rebalance passes; _timeToCheck builds up frame time until it
		/// goes past this.
		/// </summary>
		private int _maxTimeToCheck = 250;
		private int _timeToCheck;
		private Texture2D _itemTexture;
		/// <summary>
		/// Saved when the refine button is pressed and read when the iris reopens, so later changes
		/// to the sockets do not change the output.
		/// </summary>
		private int _lastTotalRefinableItems = 0;
		private InventoryItemType _lastRawType = InventoryItemType.NULL;

		private AnimationPlayer _irisAnimationPlayer = new AnimationPlayer();

		private static Texture2D _uiTexture;
		private static string _uiSpriteSheetPath = "SpriteSheets/Gumps/xenoidRefineryCompiled";
		private static string _uiSpriteSheetMapPath = "SpriteSheets/Gumps/xenoidRefineryMap";
		private static string _gumpTexturePath = "Sprites/Gumps/xenite_refinery_gumpWIP";

		/// <summary>
		/// Particles made from item sprites; when this list goes from non-empty to empty, the
		/// output light turns on.
		/// </summary>
		private List<SpellBindPixel> _looseSpellBindPixels = new List<SpellBindPixel>();
		private Rectangle _outputOverlayBounds;
		private Rectangle _activeOverlayBounds;
		private Rectangle _socketOverlayBounds;
		private bool _lightSocket;
		private bool _lightActive;
		private bool _lightOutput;
		/// <summary>
		/// Light intensities, kept between 0 and 1 by Update and used as colour multipliers in
		/// Draw.
		/// </summary>
		private float _outputAlpha = 0;
		private float _activeAlpha = 0;
		private float _socketAlpha = 0;
		/// <summary>
		/// Countdowns in milliseconds, run down in Update; each acts only on the frame where it
		/// crosses zero.
		/// </summary>
		private int _timeTillStopLightSockets = 0;
		private int _timeTillOpenIris = 0;

		/// <summary>
		/// This bone is drawn with the "transparent" texture override set in the constructor.
		/// </summary>
		private string _backBoneName = "xenite_refinery_gump_irisOutput_back";

		/// <summary>
		/// Maps each refinable input type to its output type; holding a key is the only test
		/// IsValidItemType uses. Dictionary.Add throws if two entries resolve to the same key.
		/// </summary>
		private Dictionary<InventoryItemType, InventoryItemType> _materialToResultDict = new Dictionary<InventoryItemType, InventoryItemType>();

		public GUMP_XenoidRefinery()
		 : base(0, 0, ContentHandler.GetTexture(_gumpTexturePath)) {
			_itemTexture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");

			// Item bounds cover the whole gump sprite, starting at its origin.
			_itemBounds = new Rectangle(0, 0, _spriteBounds.Width, _spriteBounds.Height);

			_uiTexture = ContentHandler.GetTexture(_uiSpriteSheetPath);

			_itemSubContainers.Add(_material0SC);
			_itemSubContainers.Add(_material1SC);
			_itemSubContainers.Add(_material2SC);
			_itemSubContainers.Add(_resultSC);

			_minimizeButton = new GraphicalButton(new Vector2(348, 44), _uiSpriteSheetPath, _uiSpriteSheetMapPath, null, "menu_min_xenoid_press", "menu_min_xenoid_hover", null, "menu_min_xenoid_press", "menu_min_xenoid_hover");
			_minimizeButton.Pressed += MinimizeButtonPressed;

			_tooltipRegions.Add(new TooltipRegion(new Rectangle((int)_minimizeButton.X, (int)_minimizeButton.Y, _minimizeButton.Width, _minimizeButton.Height), TooltipRegionType.MENU_CLOSE));

			_irisAnimationPlayer.AddAnimation("open", ContentHandler.GetAnimation("Animations/UI/XenoidRefineryIrisDoor/xenite_refinery_irisDoor_open"));
			_irisAnimationPlayer.AddAnimation("opened", ContentHandler.GetAnimation("Animations/UI/XenoidRefineryIrisDoor/xenite_refinery_irisDoor_opened"));
			_irisAnimationPlayer.AddAnimation("close", ContentHandler.GetAnimation("Animations/UI/XenoidRefineryIrisDoor/xenite_refinery_irisDoor_close"));
			_irisAnimationPlayer.AddAnimation("closed", ContentHandler.GetAnimation("Animations/UI/XenoidRefineryIrisDoor/xenite_refinery_irisDoor_closed"));
			// The iris starts open, so the result slot can be seen before any refine.
			_irisAnimationPlayer.StartAnimation("opened", false);

			_refineButton = new GraphicalButton(new Vector2(168, 140), _uiSpriteSheetPath, _uiSpriteSheetMapPath, "xenite_refinery_bindButton", "xenite_refinery_bindButton_press", "xenite_refinery_bindButton_hover", "xenite_refinery_bindButton", "xenite_refinery_bindButton_press", "xenite_refinery_bindButton_hover");
			_refineButton.Pressed += RefineButtonPressed;

			// Keyframe triggers drive the close, reopen and opened chain described in
			// KeyframeTriggerEvent.
			_irisAnimationPlayer.KeyframeTriggerEvent += KeyframeTriggerEvent;
			_irisAnimationPlayer.AddBoneTextureOverride(_backBoneName, "transparent");

			_outputOverlayBounds = ContentHandler.GetCompiledRectangle(_uiSpriteSheetMapPath, "xenite_refinery_activeOutputOverlay");
			_activeOverlayBounds = ContentHandler.GetCompiledRectangle(_uiSpriteSheetMapPath, "xenite_refinery_activeOverlay");
			_socketOverlayBounds = ContentHandler.GetCompiledRectangle(_uiSpriteSheetMapPath, "xenite_refinery_activeSocketOverlay");

			// Chained tiers: granular to course, course to raw, raw to refined, so each step needs
			// its own refine pass.
			_materialToResultDict.Add(InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.granular_strange_material"), InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.course_strange_material"));
			_materialToResultDict.Add(InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.course_strange_material"), InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.raw_strange_material"));
			_materialToResultDict.Add(InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.raw_strange_material"), InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.refined_strange_material"));

			_materialToResultDict.Add(InventoryItemType.XENOID_ALLOY_BROKEN, InventoryItemType.XENOID_ALLOY);
			_materialToResultDict.Add(InventoryItemType.XENOID_DYNAMO_BROKEN, InventoryItemType.XENOID_DYNAMO);
		}


		private bool IsValidItemType(InventoryItemType itemType) {
			if (_materialToResultDict.ContainsKey(itemType)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// On "animationComplete": a finished close starts the 2000 ms countdown that Update turns
		/// into the reopen and the output; a finished open blends into the looping "opened" state.
		/// </summary>
		protected virtual void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e) {
			if (e.TriggerString == "animationComplete") {
				if (_irisAnimationPlayer.CurrentAnimation == "close") {
					_timeTillOpenIris = 2000;
				}

				if (_irisAnimationPlayer.CurrentAnimation == "open") {
					_irisAnimationPlayer.TransitionToAnimation("opened", 0.25f);
				}
			}
		}

		public override void Update(GameTime gameTime, Hud hud) {
			base.Update(gameTime, hud);
			// Reopen step: lights off, then on the host only, one output per three inputs, and the
			// remainder goes back as raw material. Example: 10 saved items gives 3 outputs and 1
			// raw.
			if (_timeTillOpenIris > 0) {
				_timeTillOpenIris -= gameTime.ElapsedGameTime.Milliseconds;

				if (_timeTillOpenIris <= 0) {
					_irisAnimationPlayer.TransitionToAnimation("open", 0.25f);
					_lightActive = false;
					_lightOutput = false;

					if (NetworkUtils.IsHost) {
						int refineResult3Count = _lastTotalRefinableItems / 3;
						int changeCount = _lastTotalRefinableItems % 3;

						// If the saved type has no mapping, outputType stays NULL and neither
						// output nor leftover is created.
						InventoryItemType outputType = InventoryItemType.NULL;
						if (_materialToResultDict.ContainsKey(_lastRawType)) {
							outputType = _materialToResultDict[_lastRawType];
						}

						if (outputType != InventoryItemType.NULL) {
							if (refineResult3Count > 0) {
								InventoryItem refineResult3 = InventoryItemHandler.GetNewItemByItemType(outputType);

								refineResult3.Amount = refineResult3Count;
								// Random position with the upper bound reduced by the item size,
								// so the stack lies within the result slot; Random.Next excludes
								// its upper bound.
								refineResult3.LocalX = MathUtils.random.Next(_resultSC.Bounds.X, _resultSC.Bounds.X + _resultSC.Bounds.Width - refineResult3.Width);
								refineResult3.LocalY = MathUtils.random.Next(_resultSC.Bounds.Y, _resultSC.Bounds.Y + _resultSC.Bounds.Height - refineResult3.Height);

								AddItem(refineResult3);
							}

							if (changeCount > 0) {
								InventoryItem lastRawItem = InventoryItemHandler.GetNewItemByItemType(_lastRawType);

								lastRawItem.Amount = changeCount;
								lastRawItem.LocalX = MathUtils.random.Next(_resultSC.Bounds.X, _resultSC.Bounds.X + _resultSC.Bounds.Width - lastRawItem.Width);
								lastRawItem.LocalY = MathUtils.random.Next(_resultSC.Bounds.Y, _resultSC.Bounds.Y + _resultSC.Bounds.Height - lastRawItem.Height);

								AddItem(lastRawItem);
							}
						}
					}
				}
			}

			// The socket light stays on until 500 ms after the last particle is gone, a countdown
			// set further down this method.
			if (_timeTillStopLightSockets > 0) {
				_timeTillStopLightSockets -= gameTime.ElapsedGameTime.Milliseconds;
				if (_timeTillStopLightSockets <= 0) {
					_lightSocket = false;
				}
			}

			//fading stuffs
			if (_lightSocket) {
				if (_socketAlpha < 1) {
					_socketAlpha += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000;
					if (_socketAlpha > 1) {
						_socketAlpha = 1;
					}
				}
			} else {
				if (_socketAlpha > 0) {
					_socketAlpha -= (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000;
					if (_socketAlpha < 0) {
						_socketAlpha = 0;
					}
				}
			}

			if (_lightActive) {
				if (_activeAlpha < 1) {
					_activeAlpha += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000;
					if (_activeAlpha > 1) {
						_activeAlpha = 1;
					}
				}
			} else {
				if (_activeAlpha > 0) {
					_activeAlpha -= (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000 / 2f;
					if (_activeAlpha < 0) {
						_activeAlpha = 0;
					}
				}
			}

			if (_lightOutput) {
				if (_outputAlpha < 1) {
					_outputAlpha += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000;
					if (_outputAlpha > 1) {
						_outputAlpha = 1;
					}
				}
			} else {
				if (_outputAlpha > 0) {
					_outputAlpha -= (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000 / 4f;
					if (_outputAlpha < 0) {
						_outputAlpha = 0;
					}
				}
			}

			_irisAnimationPlayer.Update(gameTime);
			_refineButton.UpdateNew(gameTime, X, Y);

			// Taken before the loop, so the output light turns on only on the frame the last
			// particle dies.
			bool hadItems = _looseSpellBindPixels.Count > 0;
			float scale = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000;
			// Loop runs backwards so RemoveAt does not skip the next element.
			for (int i = _looseSpellBindPixels.Count - 1; i >= 0; i--) {
				SpellBindPixel spellBindPixel = _looseSpellBindPixels[i];

				// Both arguments scale with frame time, 40 per second.
				spellBindPixel.Update(gameTime, scale * 40, scale * 40);
				if (spellBindPixel.IsDead) {
					_looseSpellBindPixels.RemoveAt(i);
				}
			}
			if (hadItems && _looseSpellBindPixels.Count == 0) {
				_lightOutput = true;
				_timeTillStopLightSockets = 500;
			}
			// Host-only rebalance: every 250 ms, if every item in Contents is one valid type, the
			// three socket stacks are rebuilt as floor(n/3) in sockets 0 and 2, with the remainder
			// added to socket 1. Example: 8 items become 2, 4, 2.
			if (NetworkUtils.IsHost) {
				bool allSameType = true;
				InventoryItemType itemType = InventoryItemType.NULL;
				if (Contents.Count > 0) {
					itemType = Contents[0].NewInventoryItemType;
					foreach (InventoryItem item in Contents) {
						if (item.NewInventoryItemType != itemType) {
							allSameType = false;
						}
					}
				}
				if (IsValidItemType(itemType) && allSameType) {
					//only refine these types if they are all of that type.
					_timeToCheck += gameTime.ElapsedGameTime.Milliseconds;

					// The timer resets to zero rather than subtracting, so any overshoot is
					// dropped.
					if (_timeToCheck > _maxTimeToCheck) {
						_timeToCheck = 0;

						// Dead items are skipped, so stacks already used up by a refine press are
						// not counted.
						int amount = 0;
						int totalInSlot0 = 0;
						foreach (InventoryItem item in _material0SC.Contents) {
							if (!item.IsDead) {
								amount += item.Amount;
								totalInSlot0 += item.Amount;
							}
						}
						int totalInSlot1 = 0;
						foreach (InventoryItem item in _material1SC.Contents) {
							if (!item.IsDead) {
								amount += item.Amount;
								totalInSlot1 += item.Amount;
							}
						}
						int totalInSlot2 = 0;
						foreach (InventoryItem item in _material2SC.Contents) {
							if (!item.IsDead) {
								amount += item.Amount;
								totalInSlot2 += item.Amount;
							}
						}

						int amountToMake = amount / 3;
						int leftOver = amount % 3;


						// Sockets that already match the target split are left alone, which stops
						// remove-and-add traffic on every pass. Fewer than three items
						// (amountToMake 0) also leaves them as they are.
						if (totalInSlot0 != amountToMake || totalInSlot2 != amountToMake || totalInSlot1 != amountToMake + leftOver) {
							if (amountToMake > 0) {

								for (int x = _material0SC.Contents.Count - 1; x >= 0; x--) {
									InventoryItem item = _material0SC.Contents[x];
									RemoveItem(item, true, -1, false);
								}

								for (int x = _material1SC.Contents.Count - 1; x >= 0; x--) {
									InventoryItem item = _material1SC.Contents[x];
									RemoveItem(item, true, -1, false);
								}

								for (int x = _material2SC.Contents.Count - 1; x >= 0; x--) {
									InventoryItem item = _material2SC.Contents[x];
									RemoveItem(item, true, -1, false);
								}

								InventoryItem newItem0 = InventoryItemHandler.GetNewItemByItemType(itemType);
								// Centres the new stack in its socket: slot origin plus half the
								// slot size, minus half the item size.
								newItem0.LocalX = (_material0SC.Bounds.X + (_material0SC.Bounds.Width / 2)) - newItem0.Width / 2;
								newItem0.LocalY = (_material0SC.Bounds.Y + (_material0SC.Bounds.Height / 2)) - newItem0.Height / 2;
								newItem0.Amount = amountToMake;

								AddItem(newItem0);

								InventoryItem newItem1 = InventoryItemHandler.GetNewItemByItemType(itemType);
								newItem1.LocalX = (_material1SC.Bounds.X + (_material1SC.Bounds.Width / 2)) - newItem1.Width / 2;
								newItem1.LocalY = (_material1SC.Bounds.Y + (_material1SC.Bounds.Height / 2)) - newItem1.Height / 2;
								newItem1.Amount = (amountToMake) + leftOver;

								AddItem(newItem1);

								InventoryItem newItem2 = InventoryItemHandler.GetNewItemByItemType(itemType);
								newItem2.LocalX = (_material2SC.Bounds.X + (_material2SC.Bounds.Width / 2)) - newItem2.Width / 2;
								newItem2.LocalY = (_material2SC.Bounds.Y + (_material2SC.Bounds.Height / 2)) - newItem2.Height / 2;
								newItem2.Amount = amountToMake;

								AddItem(newItem2);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// After the base removal, the same item reference is also taken out of every sub container
		/// list, so the socket sums and CountTotalRefinableItems stop counting it.
		/// </summary>
		public override void RemoveItem(InventoryItem item, bool transmitOverNetwork = true, int itemIndex = -1, bool removingMany = false) {
			base.RemoveItem(item, transmitOverNetwork, itemIndex, removingMany);
			for (int i = _material0SC.Contents.Count - 1; i >= 0; i--) {
				if (_material0SC.Contents[i] == item) {
					_material0SC.Contents.RemoveAt(i);
				}
			}
			for (int i = _material1SC.Contents.Count - 1; i >= 0; i--) {
				if (_material1SC.Contents[i] == item) {
					_material1SC.Contents.RemoveAt(i);
				}
			}
			for (int i = _material2SC.Contents.Count - 1; i >= 0; i--) {
				if (_material2SC.Contents[i] == item) {
					_material2SC.Contents.RemoveAt(i);
				}
			}
			for (int i = _resultSC.Contents.Count - 1; i >= 0; i--) {
				if (_resultSC.Contents[i] == item) {
					_resultSC.Contents.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Draw order: base gump, additive output overlay, then an immediate-mode pass with the
		/// iris clipped to the result slot, then additive particles and the socket and active
		/// overlays on top.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected) {
			base.Draw(spriteBatch, item, selected);

			if (_outputAlpha > 0) {
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null);
				spriteBatch.Draw(_uiTexture, new Vector2(X, Y), _outputOverlayBounds, Color.White * _outputAlpha);
				spriteBatch.End();
			}

			// Immediate sort mode sends each draw at once, so changing ScissorRectangle between
			// draws within this Begin/End takes effect.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, null, Matrix.Identity);

			if (_minimizeButton != null) {
				_minimizeButton.Draw(spriteBatch, X, Y, 1f);
			}

			//need to scissor the output
			Rectangle screenBounds = new Rectangle(0, 0, SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT);
			Rectangle subContainerScreenBounds = new Rectangle((int)(X + _resultSC.Bounds.X), (int)(Y + _resultSC.Bounds.Y), _resultSC.Bounds.Width, _resultSC.Bounds.Height);
			// Intersecting with the screen keeps the scissor rectangle inside the viewport when
			// the gump is partly off-screen.
			Rectangle scissorRectangle = Rectangle.Intersect(screenBounds, subContainerScreenBounds);
			Rectangle originalScissorRect = spriteBatch.GraphicsDevice.ScissorRectangle;
			spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;


			// Iris anchor at local (100,136), moved by half the animation player's size.
			Vector2 drawPosition = new Vector2(100 + X, 136 + Y) + new Vector2((int)_irisAnimationPlayer.Width / 2, (int)_irisAnimationPlayer.Height / 2);

			_irisAnimationPlayer.Draw(ref spriteBatch, Color.White, drawPosition);
			// The scissor is restored before the refine button is drawn, so the button is not
			// clipped to the result slot.
			spriteBatch.GraphicsDevice.ScissorRectangle = originalScissorRect;

			_refineButton.Draw(spriteBatch, X, Y, 1f);
			spriteBatch.End();

			if (_looseSpellBindPixels.Count > 0 || _socketAlpha > 0 || _activeAlpha > 0) {
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null);

				if (_looseSpellBindPixels.Count > 0) {
					foreach (SpellBindPixel spellBindPixel in _looseSpellBindPixels) {
						spellBindPixel.Draw(spriteBatch, X, Y);
					}
				}

				//have to draw the output lights last because they need to go on top
				if (_socketAlpha > 0) {
					spriteBatch.Draw(_uiTexture, new Vector2(X, Y), _socketOverlayBounds, Color.White * _socketAlpha);
				}

				if (_activeAlpha > 0) {
					spriteBatch.Draw(_uiTexture, new Vector2(X, Y), _activeOverlayBounds, Color.White * _activeAlpha);
				}

				spriteBatch.End();
			}
		}

		/// <summary>
		/// Sums the amounts of live items in the three material sockets; the result slot is not
		/// counted.
		/// </summary>
		private int CountTotalRefinableItems() {
			int returnAmount = 0;
			foreach (InventoryItem item in _material0SC.Contents) {
				if (!item.IsDead) {
					returnAmount += item.Amount;
				}
			}
			foreach (InventoryItem item in _material1SC.Contents) {
				if (!item.IsDead) {
					returnAmount += item.Amount;
				}
			}
			foreach (InventoryItem item in _material2SC.Contents) {
				if (!item.IsDead) {
					returnAmount += item.Amount;
				}
			}

			return returnAmount;
		}

		/// <summary>
		/// Starts a refine only when every item is one valid type and at least three are present
		/// across the sockets; otherwise it returns with no visible change.
		/// </summary>
		protected void RefineButtonPressed(object sender, EventArgs e) {
			if (Contents.Count > 0) {
				//rearange items, you are not allowed to put items in the refiner anywhere else but the 3 slots
				List<InventoryItem> results = new List<InventoryItem>();
				foreach (InventoryItem item in Contents) {
					results.Add(item);
				}
				foreach (InventoryItem item in results) {
					bool canDropAtAnySubContainer = false;
					foreach (SubContainer subContainer in _itemSubContainers) {
						if (subContainer.CanDropAt(item)) {
							canDropAtAnySubContainer = true;
						}
					}
					// An item outside every sub container is logged and moved to the centre of the
					// first sub container in _itemSubContainers.
					if (!canDropAtAnySubContainer) {
						Logger.WriteLine("Found item in invalid location on xenite refiner, item: " + item.Name);
						item.LocalX = _itemSubContainers[0].X + _itemSubContainers[0].Width / 2 - item.Width / 2;
						item.LocalY = _itemSubContainers[0].Y + _itemSubContainers[0].Height / 2 - item.Height / 2;
						moveItem(item, (int)item.LocalX, (int)item.LocalY, true, -1);
					}
				}


				// The type comes from the first item and is saved in _lastRawType before the
				// validity and same-type checks.
				InventoryItemType itemType = Contents[0].NewInventoryItemType;
				_lastRawType = itemType;

				if (!IsValidItemType(itemType)) {
					return;
				}
				foreach (InventoryItem item in Contents) {
					if (item.NewInventoryItemType != itemType) {
						return;
					}
				}
			} else {
				return;
			}
			_lastTotalRefinableItems = CountTotalRefinableItems();
			// Example: two items in total pass the type checks but do nothing here.
			if (_lastTotalRefinableItems >= 3) {
				_lightSocket = true;
				_lightActive = true;
				_irisAnimationPlayer.TransitionToAnimation("close", 0.25f);

				// Each live socket item becomes pixel particles aimed at its own socket point and
				// is marked dead before removal, so any later count skips it.
				_looseSpellBindPixels.Clear();
				foreach (InventoryItem item in _material0SC.Contents) {
					if (!item.IsDead) {
						DoItemPixels(item, new Vector2(113, 167));
						item.IsDead = true;
					}
				}
				for (int x = _material0SC.Contents.Count - 1; x >= 0; x--) {
					InventoryItem item = _material0SC.Contents[x];
					RemoveItem(item, true, -1, false);
				}
				foreach (InventoryItem item in _material1SC.Contents) {
					if (!item.IsDead) {
						DoItemPixels(item, new Vector2(192, 119));
						item.IsDead = true;
					}
				}
				for (int x = _material1SC.Contents.Count - 1; x >= 0; x--) {
					InventoryItem item = _material1SC.Contents[x];
					RemoveItem(item, true, -1, false);
				}
				foreach (InventoryItem item in _material2SC.Contents) {
					if (!item.IsDead) {
						DoItemPixels(item, new Vector2(269, 167));
						item.IsDead = true;
					}
				}
				for (int x = _material2SC.Contents.Count - 1; x >= 0; x--) {
					InventoryItem item = _material2SC.Contents[x];
					RemoveItem(item, true, -1, false);
				}

				// When connected to a remote server the press is also sent out;
				// ReceivedPressedButton handles a received press through TakeButtonActions.
				if (NetworkUtils.IsConnectedToRemoteServer) {
					SteamNetworkClient.SendPlayerPressedGUMPButton(SpaceGame._playerEntity, this, true);
				}
			}
		}

		/// <summary>
		/// Makes one particle for each opaque pixel in the item's sprite rectangle, starting at the
		/// item's local position plus the pixel offset; initialDestination is passed as the
		/// particle's velocity argument. The whole sheet's colour array is read on every call.
		/// </summary>
		private void DoItemPixels(InventoryItem item, Vector2 initialDestination) {
			Rectangle spriteSheetBounds = item.SpriteBounds;

			Vector2 position = new Vector2(item.LocalX, item.LocalY);

			Vector2 desiredInitialVelocity = initialDestination;

			Color[] spriteColors = TextureUtils.GetTextureColorArray(_itemTexture);
			int spriteSheetWidth = _itemTexture.Width;

			for (int x = 0; x < spriteSheetBounds.Width; x++) {
				for (int y = 0; y < spriteSheetBounds.Height; y++) {
					Color pixelColor = TextureUtils.GetPixelColor(spriteColors, spriteSheetWidth, spriteSheetBounds, x, y);
					if (pixelColor.A > 0) {
						SpellBindPixel spellBindPixel = new SpellBindPixel(pixelColor, new Vector2(position.X + x, position.Y + y), desiredInitialVelocity, 50, 0);

						spellBindPixel.EndsImmediately = true;
						_looseSpellBindPixels.Add(spellBindPixel);
					}
				}
			}
		}

		/// <summary>
		/// A received button press only closes the iris; the lights and particles are not started
		/// here.
		/// </summary>
		public override void ReceivedPressedButton(bool on) {
			TakeButtonActions();
		}

		/// <summary>
		/// The iris closes only when the physical refinery is in the world; otherwise the AI
		/// companion speaks a quiet line if it can be interrupted.
		/// </summary>
		public void TakeButtonActions() {
			//close iris
			IAnchored iAnchorable = GetPhysicalItem();

			if (iAnchorable.IsInWorld) {
				_irisAnimationPlayer.TransitionToAnimation("close", 0.25f);
			} else {
				if (SpaceGame._playerEntity.AIEntity.CanInterrupt()) {
					SpaceGame._playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_PUFFY, "Ummm you need to use that when its in the world, probably not a good idea to use a smelter while its inside your backpack...", 1f);
				}
			}
		}

		/// <summary>
		/// Takes the first sub container whose widened rectangle holds the item's centre and clamps
		/// the item into it. The left and top edges reach out by half the item size while the right
		/// and bottom stay put: a 32-wide item in socket 0 is accepted for centre x from 6 to 120.
		/// With no match the item stays where it was dropped.
		/// </summary>
		public override void HandleItemAddedToSubContainer(InventoryItem item, int localX, int localY) {
			item.LocalX = localX;
			item.LocalY = localY;
			foreach (SubContainer sc in _itemSubContainers) {
				if (IsWithinBounds(item.LocalX + item.Width / 2, item.LocalY + item.Height / 2, new Rectangle(sc.Bounds.X - item.Width / 2, sc.Bounds.Y - item.Height / 2, sc.Bounds.Width + item.Width / 2, +sc.Bounds.Height + item.Height / 2))) {
					MoveWithinBounds(item, sc.Bounds, sc);
					return;
				}
			}
		}

		/// <summary>
		/// The mouse position is converted to gump-local coordinates; dropping is allowed only
		/// strictly inside one of the four sub container rectangles.
		/// </summary>
		public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY) {
			float localMouseX = mouseX - X;
			float localMouseY = mouseY - Y;
			//this is not a subcontainer but it does check if you can drop it at any part of the gump that is a subcontainer.
			foreach (SubContainer sc in _itemSubContainers) {
				if (IsWithinBounds(localMouseX, localMouseY, sc.Bounds)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True only strictly inside the rectangle from X,Y of size Width by Height; the arguments
		/// are compared in the same space as X and Y.
		/// </summary>
		public bool IsAtPoint(float localMouseX, float localMouseY) {
			if (localMouseX > X && localMouseY > Y && localMouseX < X + Width && localMouseY < Y + Height) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Takes the grabbed item out of every sub container so it stops counting toward the socket
		/// sums.
		/// </summary>
		public override void GrabbedItem(InventoryItem item) {
			foreach (SubContainer sc in _itemSubContainers) {
				sc.RemoveItem(item);
			}
		}

		/// <summary>
		/// Strict comparisons: a point exactly on an edge counts as outside.
		/// </summary>
		private bool IsWithinBounds(float mouseX, float mouseY, Rectangle bounds) {
			if (mouseX > bounds.X && mouseX < bounds.X + bounds.Width && mouseY > bounds.Y && mouseY < bounds.Y + bounds.Height) {
				return true;
			}
			return false;
		}
	}
}
