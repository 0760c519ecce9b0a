/*
 * Restores and advances timed map-level events. SetWorldEventState reads saved timers from XML
 * bytes. UpdateWorldEvents runs each frame and drives the space laser, ceiling rocks and rumble
 * while the device runs, companion dialogue triggers, alien deployment pod drops and the praying
 * xenoid timer. Both methods share fields such as _alienDropRefractoryTimeMS and
 * _prayXenoidTimeDelayRemainingMS, so a loaded state takes effect on the next update.
 * WorldEvents_ResetRefractoryTime zeroes the pod timer so the next qualifying update goes straight
 * to drop checks.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Vehicles;
using System.Xml.Linq;
using System.Globalization;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Tiles;
using SignsOfLife.Audio;
using SignsOfLife.Generators.Terrain;
using SignsOfLife.Utils;
using System.Runtime.CompilerServices;

namespace SignsOfLife.Maps
{
	partial class Map
	{
		public void SetWorldEventState(byte[] worldEventState)
		{
			// The first character of the decoded text is skipped before parsing, so the bytes must
			// hold one leading character before the XML document. If the root element is not named
			// xml, nothing is changed.
			XElement xml = System.Xml.Linq.XDocument.Parse(System.Text.Encoding.UTF8.GetString(worldEventState).Substring(1)).Element("xml");
			if (xml != null)
			{
				foreach (XElement weNode in xml.Elements("WorldEvent"))
				{
					// Every WorldEvent node needs a Name attribute. Nodes with any other name are
					// ignored.
					switch (weNode.Attribute("Name").Value)
					{
						case "AlienPodDrop":
							// RefractoryTime is required for AlienPodDrop. It is parsed with the
							// invariant culture so saves load the same under any locale.
							_alienDropRefractoryTimeMS = int.Parse(weNode.Attribute("RefractoryTime").Value, CultureInfo.InvariantCulture);
							break;
						case "PrayingXenoidSpawn":
							// Both praying xenoid attributes are optional. A missing one leaves
							// the current field value in place.
							if (weNode.Attribute("PrayXenoidTimeDelayRemainingMS") != null)
							{
								_prayXenoidTimeDelayRemainingMS = double.Parse(weNode.Attribute("PrayXenoidTimeDelayRemainingMS").Value, CultureInfo.InvariantCulture);
							}
							if (weNode.Attribute("CanSpawnPrayingXenoid") != null)
							{
								CanSpawnPrayingXenoid = bool.Parse(weNode.Attribute("CanSpawnPrayingXenoid").Value);
							}
							break;
					}
				}
			}
		}

		public void WorldEvents_ResetRefractoryTime()
		{
			this._alienDropRefractoryTimeMS = 0;
		}

		public void UpdateWorldEvents(GameTime gameTime)
		{
			if(_spaceLaser != null)
			{
				_spaceLaser.Update(this, gameTime);
			}

			//Have a possibility, every frame of a rock falling
			if(GetFlagValue("DEVICE_STARTED"))
			{
				// Gives a 25% chance per frame to try dropping a rock somewhere on screen.
				if(MathUtils.random.NextDouble() < 0.25)
				{
					Rectangle nativeRes = SpaceGame.GetCamera().GetCameraViewRect();
					// Half the view size in pixels, divided by the 32 px tile size, gives a tile
					// range around the player. For example, a 1280x720 view and a player at tile
					// (100,50) pick X in [80,120) and Y in [39,61), since Next excludes its upper
					// bound.
					int screenWidth = nativeRes.Width / 2;
					int screenHeight = nativeRes.Height / 2;

					int playerX = (int)(SpaceGame._playerEntity.CurGlobalCenter.X / 32f);
					int playerY = (int)(SpaceGame._playerEntity.CurGlobalCenter.Y / 32f);

					int screenMinX = playerX - (screenWidth / 32);
					int screenMaxX = playerX + (screenWidth / 32);

					int screenMinY = playerY - (screenHeight / 32);
					int screenMaxY = playerY + (screenHeight / 32);

					int tileX = MathUtils.random.Next(screenMinX, screenMaxX);
					int tileY = MathUtils.random.Next(screenMinY, screenMaxY);

					Tile tile = GetTileSafe(tileX, tileY);
					if(tile.IsAir())
					{
						// Scans up to 20 tiles upward from the chosen air tile. The first solid
						// tile ends the scan, and only a tile with ID 19 drops a rock, centred on
						// the column and 20 px below that tile's bottom edge.
						for(int ty = tileY; ty > tileY - 20; ty--)
						{
							Tile curTile = GetTileSafe(tileX, ty);
							if(!curTile.IsAir())
							{
								if(curTile.TileID == 19)
								{
									AsteroidCeilingHazardRock rock = new AsteroidCeilingHazardRock(tileX * 32 + 16, (ty * 32) + 32 + 20, 13, 20, 0, null, null);
									EntityHandler.AddBottomProjectile(this, rock);
								}

								break;
							}
						}
					}
				}

				// Gives the player's depth below the surface in pixels, because GetHighestBlock
				// returns a tile row.
				float distanceFromSurface = SpaceGame._playerEntity.CurGlobalCenter.Y - this.GetHighestBlock((int)(SpaceGame._playerEntity.CurGlobalCenter.X / 32)) * 32;
				float rumbleStrength = 1;
				if(distanceFromSurface > 0)
				{
					// Strength fades linearly to zero at 1000 px below the surface; 250 px gives
					// 0.75 and a shake of 2.25. At or above the surface, strength stays 1 and the
					// distance passed to the cue is clamped to 0.
					rumbleStrength = 1f - (distanceFromSurface / 1000f);
				}
				else
				{
					distanceFromSurface = 0;
				}
				if(rumbleStrength > 0)
				{
					CameraHandler.ShakeScreen(3f * rumbleStrength, 2000f);

					_rumbleCue = AudioHandler.UpdatePersistentCue(_rumbleCue, "rumble_loop", distanceFromSurface);
				}
				// The delay counts down only until the flag is set, so dialogue 411 is said once.
				if(!GetFlagValue("DEVICE_ACTIVATED_STEIN") && _deviceMessageDelay > 0)
				{
					_deviceMessageDelay -= gameTime.ElapsedGameTime.TotalMilliseconds;
					if(_deviceMessageDelay <= 0)
					{
						SpaceGame._playerEntity.AIEntity.SayDialogue(411);
						SetFlagValue("DEVICE_ACTIVATED_STEIN", true);
					}
				}
				// Only the in-memory _beenNearXenolith is set here, not a saved flag.
				if (!GetFlagValue("NEAR_XENOLITH_STEIN") && !_beenNearXenolith)
				{
					if(SpaceGame._playerEntity.CurChunk != null)
					{ 
						foreach (var sp in SpaceGame._playerEntity.CurChunk.NearbyStaticPrefabs)
						{
							if (sp.StaticPrefabType == StaticPrefabType.XENOLITH)
							{
								if (GeomUtils.isWithin(sp.GlobalCenter, SpaceGame._playerEntity.CurGlobalCenter, 300))
								{
									SpaceGame._playerEntity.AIEntity.SayDialogue(412);
									_beenNearXenolith = true;
								}
							}
						}
					}
				}
				if (!GetFlagValue("NEAR_POD_STEIN") && !_beenNearPod && !SpaceGame._playerEntity.CurrentlyRespawning)
				{
					//Note, we use the prefab here because if it's a dynamic prefab instantiation of the pod, we want
					//the escape pod placed by the device to be the first thing stein mentions
					if (SpaceGame._playerEntity.CurChunk != null)
					{
						foreach (var sp in SpaceGame._playerEntity.CurChunk.NearbyStaticPrefabs)
						{
							if (sp.StaticPrefabType == StaticPrefabType.ESCAPE_POD_NEW)
							{
								if (GeomUtils.isWithin(sp.GlobalCenter, SpaceGame._playerEntity.CurGlobalCenter, 300))
								{
									SpaceGame._playerEntity.AIEntity.SayDialogue(414);
									SetFlagValue("NEAR_POD_STEIN", true);
									_beenNearPod = true;
								}
							}
						}
					}
				}
			}
			// Pod drops need aliens alerted, drops not stopped, and the carrier xenolith present
			// and in state "active".
			if (GetFlagValue("ALIENS_ALERTED") && !GetFlagValue("STOP_POD_DROPS") && _carrierXenolith != null && _carrierXenolith.State == "active")
			{
				if(_alienDropRefractoryTimeMS > 0)
				{
					_alienDropRefractoryTimeMS -= gameTime.ElapsedGameTime.Milliseconds;
				}
				if(_alienDropRefractoryTimeMS <= 0)
				{
					_timeTillNextAlienPodCheck -= gameTime.ElapsedGameTime.Milliseconds;
					if (_timeTillNextAlienPodCheck <= 0)
					{
						// After the refractory time, a check runs every 1–3 seconds, and each
						// check succeeds with probability _alienPodSpawnChance.
						_timeTillNextAlienPodCheck = MathUtils.random.Next(1000, 3000);
						if (MathUtils.random.NextDouble() < _alienPodSpawnChance)
						{
							foreach (PlayerEntity p in Players)
							{
								IntPoint walkablePoint = GetTileLocAtPoint(p.CurGlobalCenter);
								// Players must be at or below the skip-lighting row and above the
								// ground surface of their column.
								if(walkablePoint.Y >= TG_Old.GetSkipTilesLighting(MapGenType)) //Only spawn on overworld
								{
									int groundY = GetHighestBlock(walkablePoint.X);
									if(walkablePoint.Y < groundY)
									{
										bool foundBlockInMap = true;
										// Gives the tile 16 px below the player's feet, where the
										// pod is expected to land.
										IntPoint dropCoord = GetTileLocAtPoint(new Vector2(p.CurGlobalCenter.X, p.Y + p.Height + 16));
										if(dropCoord.Y >= 0 && dropCoord.Y < GetNumRows())
										{
											// Checks three columns, X-2 to X, wrapped horizontally
											// by LoopInt. If any is walkable, there is no solid
											// ground and the drop is abandoned.
											for(int sdcx = dropCoord.X - 2; sdcx < (dropCoord.X + 1); sdcx++)
											{
												int tdcx = MathUtils.LoopInt(GetNumCols(), sdcx);
												if (IsTileWalkable(tdcx, dropCoord.Y))
												{
													foundBlockInMap = false;
													break;
												}
											}
											//make sure we aren't deploying them in caverns
											if(foundBlockInMap)
											{
												// The five rows above those columns must all be
												// walkable, so drops under a cavern ceiling are
												// rejected.
												for(int sdx = dropCoord.X - 2; sdx < (dropCoord.X + 1); sdx++)
												{
													int tdx = MathUtils.LoopInt(GetNumCols(), sdx);
													for(int ty = dropCoord.Y - 5; ty < dropCoord.Y; ty++)
													{
														if(ty >= 0 && ty < GetNumRows() && !IsTileWalkable(tdx, ty))
														{
															foundBlockInMap = false;
															break;
														}
													}
												}

												if(foundBlockInMap)
												{
													//Kinda copy pasta'd from the Deploy ability, which isn't great, but it works
													int dropPodX = dropCoord.X - 1;
													// The pod starts 20 tiles above the landing row, one
													// column to the left.
													int dropPodY = dropCoord.Y - 20;
													Vector2 playerDropPos = new Vector2(dropPodX * 32, dropPodY * 32);

													float minDeployPointDistance = float.MaxValue;
													float minEscapePodDistance = float.MaxValue;
													// If no deployment point or escape pod exists, its
													// minimum stays float.MaxValue and passes the
													// distance test.
													foreach (Chunk chnk in _chunks)
													{
														foreach (var sp in chnk.StaticPrefabs)
														{
															switch (sp.StaticPrefabType)
															{
																case StaticPrefabType.XENOID_DEPLOYMENT_POD:
																	{
																		float dist = GeomUtils.distance(sp.GlobalCenter, p.CurGlobalCenter);
																		if (dist < minDeployPointDistance)
																		{
																			minDeployPointDistance = dist;
																		}
																		break;
																	}
																case StaticPrefabType.ESCAPE_POD:
																{
																	float dist = GeomUtils.distance(sp.GlobalCenter, p.CurGlobalCenter);
																	if(dist < minEscapePodDistance)
																	{
																		minEscapePodDistance = dist;
																	}
																	break;
																}
															}
														}
													}

													bool podAlreadyDropped = false;
													// Only one XenoidDeploymentPod may be in _escapePods
													// at a time.
													foreach(Vehicle v in _escapePods)
													{
														if (v is XenoidDeploymentPod)
														{
															podAlreadyDropped = true;
															break;
														}
													}

													if(!podAlreadyDropped)
													{
														//deployment pod must be at least this many tiles away from an escape pod and a deploy point
														int safeDistTiles = 40;
														// 40 tiles is 1280 px from both the nearest
														// deployment point and the nearest escape pod.
														if (minDeployPointDistance >= (safeDistTiles * 32) && minEscapePodDistance >= (safeDistTiles * 32))
														{
															XenoidDeploymentPod deployPod = new XenoidDeploymentPod(this, Vector2.Zero);
															deployPod.Pos = playerDropPos;
															_escapePods.Add(deployPod);
															// Sets a 20–30 minute refractory period. The break
															// skips the remaining players for this check.
															_alienDropRefractoryTimeMS = MathUtils.random.Next(20 * 60 * 1000, 30 * 60 * 1000);
															break;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// The praying timer runs only while native xenoids exist. When it elapses, it is reset
			// to a random delay in [min, max) and spawning is enabled.
			if(NumXenoidNatives > 0)
			{
				if(_prayXenoidTimeDelayRemainingMS > 0)
				{
					_prayXenoidTimeDelayRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
				}
				if(_prayXenoidTimeDelayRemainingMS <= 0)
				{
					_prayXenoidTimeDelayRemainingMS = MathUtils.random.Next(_minPrayXenoidTimeDelayMS, _maxPrayXenoidTimeDelayMS);
					CanSpawnPrayingXenoid = true;
				}
			}
		}
	}

	/// <summary>
	/// Base event with an IsDead flag and an empty virtual Update for subclasses to override.
	/// </summary>
	public class WorldEvent
	{
		public bool IsDead;
		public WorldEvent()
		{

		}

		public virtual void Update(GameTime gameTime)
		{

		}
	}

	public class AlienPodDropEvent : WorldEvent
	{
		public AlienPodDropEvent()
		{

		}
	}
}
