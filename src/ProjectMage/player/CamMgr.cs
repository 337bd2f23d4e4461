/*
 * Each frame, picks the character or characters the camera follows and tracks the map layer under
 * them to blend the indoor value. It then builds a goal position and zoom, overridden in turn by
 * co-op framing, grapple lead, look input, focus requests, big game messages, boss arenas and
 * checkpoint restock. Scroll and zoom ease toward that goal and are published with quake shake to
 * the static ScrollManager. Arena bounds are applied after publishing, and the visible corners are
 * cached in tL and bR. SetFocus arms an override that Update counts down, and ZoomBump nudges
 * zoom, which then eases back toward its goal.
 */
using System;

using Common;

using ProjectMage.config;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.map.arena;

namespace ProjectMage.player
{
	/// <summary>
	/// Manages where the camera faces each frame.
	/// </summary>
	public class CamMgr
	{
		Player player;
		public SalmonMaps.particles.env.DotsMgr dotsMgr;
		public Vector2 scroll;
		public float zoom;	// x = width of view from side to side in screenspace, positive = out of screen, negative = toward screen
		public int curLayer;
		/// <summary>
		/// prevLayer equal to curLayer means no layer blend is running; otherwise indoors is
		/// blending from prevLayer to curLayer.
		/// </summary>
		public int prevLayer;
		/// <summary>
		/// Blend progress from 0 to 1 between prevLayer and curLayer.
		/// </summary>
		public float layerTransitionFrame;
		public Vector2 tL;		// upper left of visible screen in gamespace
		public Vector2 bR;		// bottom right of visible screen in gamespace
		public float indoors;	// 0-1, 0 is outdoors, 1 is indoors
		public PlayerQuake quake;
		/// <summary>
		/// Seconds left of a SetFocus override; while positive, Update replaces the goal with
		/// focusVec and focusZoom.
		/// </summary>
		public float focusPoint;
		public Vector2 focusVec;
		public float focusZoom;

		public CamMgr(Player player)
		{
			this.player = player;
			dotsMgr = new SalmonMaps.particles.env.DotsMgr(player);
			quake = new PlayerQuake(player);
		}

		public void Update(float frameTime, float realTime)
		{
			dotsMgr.Update(frameTime, curLayer);

			Character mainChar = this.player.GetCharacter();
			Character altChar = null;
			float dif = 0.0f;

			if (GameState.state == GameState.StatePlay)
			{
				if (PlayerMgr.IsLocalCoopMode())
				{
					Player alt = PlayerMgr.GetLocalCoopPlayer();
					altChar = alt.GetCharacter();
					// In local co-op, a character with dyingFrame at 5 or more is dropped as a
					// target; if the main one is dropped, the alt becomes the only target.
					if (altChar.dyingFrame >= 5.0f)
					{
						altChar = null;
					}
					else if (mainChar.dyingFrame >= 5.0f)
					{
						mainChar = altChar;
						altChar = null;
					}

					// Menu state biases framing only when both characters are alive. If exactly
					// one player has a modal menu open, dif becomes 300 or -300 and shifts the
					// goal sideways; e.g. only the alt's menu is open, so dif = 1 * 300 = +300 X.
					if (mainChar != null && altChar != null && mainChar.dyingFrame <= 0.0f && altChar.dyingFrame <= 0.0f)
					{
						bool camTargetIsAlt = alt.menu.IsModalNonGesturesActive();
						bool camTargetIsMain = this.player.menu.IsModalNonGesturesActive();

						if (camTargetIsAlt && !camTargetIsMain)
						{
							dif = 1.0f;
						}
						else if (camTargetIsMain && !camTargetIsAlt)
						{
							dif = -1.0f;
						}
						dif *= 300.0f;
					}
				}
				else if (NetworkMgr.Instance.IsRemoteCoopMode())
				{
					// In remote co-op, once the followed character's dyingFrame passes 10, the
					// camera switches to the character from GetLocalOrRemoteCoopPlayer if it still
					// has hp.
					if (mainChar.dyingFrame > 10.0f)
					{
						Character localChar = PlayerMgr.GetLocalOrRemoteCoopPlayer().GetCharacter();
						if (localChar.hp > 0.0f)
						{
							mainChar = localChar;
						}
					}
				}
			}

			if (mainChar != null)
			{
				// Layer is sampled 10 units above loc; while grappling, the grapple point's layer
				// is used instead.
				int curLayer = CharCols.GetLayer(mainChar.loc + new Vector2(0.0f, -10.0f));
				if (mainChar.update.grappleFrame > 0.0f)
				{
					curLayer = CharCols.GetLayer(mainChar.update.grapplePoint);
				}
				// With no blend running, a new layer starts a blend at 0. If a blend is running
				// and the character returns to the layer being left, the endpoints swap and
				// progress becomes 1 - progress so indoors does not jump; e.g. 0.3 into A to B,
				// returning to A gives B to A at 0.7. A third layer is ignored until the blend
				// ends.
				if (curLayer != this.curLayer)
				{
					if (this.curLayer == this.prevLayer)
					{
						this.curLayer = curLayer;
						this.layerTransitionFrame = 0.0f;
					}
					else if (curLayer == prevLayer)
					{
						prevLayer = this.curLayer;
						this.curLayer = curLayer;
						this.layerTransitionFrame = 1.0f - layerTransitionFrame;
					}
				}
				if (prevLayer != this.curLayer)
				{
					// Progress grows 4 per second, so a full blend takes 0.25 s; on reaching 1 the
					// blend ends by setting prevLayer to curLayer.
					indoors = SalmonMaps.map.LayerTintCatalog.layerTintData[prevLayer].indoorf
						+ (SalmonMaps.map.LayerTintCatalog.layerTintData[this.curLayer].indoorf - SalmonMaps.map.LayerTintCatalog.layerTintData[prevLayer].indoorf) * this.layerTransitionFrame;
					this.layerTransitionFrame += frameTime * 4.0f;
					if (this.layerTransitionFrame >= 1.0f)
					{
						this.layerTransitionFrame = 1.0f;
						prevLayer = this.curLayer;
					}
				}
				else
				{
					indoors = SalmonMaps.map.LayerTintCatalog.layerTintData[this.curLayer].indoorf;
				}
			}
			else
			{
				indoors = SalmonMaps.map.LayerTintCatalog.layerTintData[this.curLayer].indoorf;
			}

			Vector2 goal = mainChar.loc + new Vector2(dif, -100.0f);
			float goalZoom = ConfigMgr.CamZoom;
			if (altChar != null)
			{
				// Two targets: aim at their midpoint, and zoom out when they are over 800 screen
				// units apart, by 0.01 per extra unit capped at 500. E.g. 1100 apart gives
				// goalZoom -= 3.
				goal = (mainChar.loc + altChar.loc) / 2.0f + new Vector2(dif, -100.0f);

				Vector2 ssMain = ScrollManager.GetScreenLoc(mainChar.loc);
				Vector2 ssAlt = ScrollManager.GetScreenLoc(altChar.loc);
				float difX = Math.Abs(ssMain.X - ssAlt.X);
				if (difX > 800.0f)
				{
					float zoomOut = difX - 800.0f;
					if (zoomOut > 500.0f)
					{
						zoomOut = 500.0f;
					}
					goalZoom -= zoomOut * 0.01f;
				}
			}
			else
			{
				float regScrollAdjust = GameSessionMgr.gameSession.mapMgr.regions.GetScrollAdjust();
				goal.Y -= regScrollAdjust * 100.0f;
				
				if (mainChar.update.grappleFrame > 0.0f)
				{
					// Grapple lead factor rises with grappleFrame from 0 to 1, holds at 1 until
					// 1.5, then falls as (2 - g) * 2, e.g. g = 1.75 gives 0.5. The X offset is
					// frac * (face - 0.5) * 800.
					float frac = 0.0f;
					if (mainChar.update.grappleFrame < 1.0f)
					{
						frac = mainChar.update.grappleFrame;
					}
					else if (mainChar.update.grappleFrame < 1.5f)
					{
						frac = 1.0f;
					}
					else
					{
						frac = (2f - mainChar.update.grappleFrame) * 2.0f;
					}
					goal.X += frac * (mainChar.face - 0.5f) * 800.0f;
				}
			}

			// A ±0.1 deadzone is written back into the character's own lookVec before the vector
			// is scaled by 500 into the goal.
			if (mainChar.keys.lookVec.X > -0.1f && mainChar.keys.lookVec.X < 0.1f)
			{
				mainChar.keys.lookVec.X = 0.0f;
			}
			if (mainChar.keys.lookVec.Y > -0.1f && mainChar.keys.lookVec.Y < 0.1f)
			{
				mainChar.keys.lookVec.Y = 0.0f;
			}

			goal += mainChar.keys.lookVec * 500f;

			float seeker = 2.0f;

			// Scroll closes frameTime * 2 of the gap per frame, clamped to 1 so a long frame lands
			// on the goal rather than past it; zoom uses frameTime alone.
			float frameSeeker = frameTime * seeker;
			if (frameSeeker > 1.0f)
			{
				frameSeeker = 1.0f;
			}	

			if (focusPoint > 0.0f)
			{
				goal = focusVec;
				goalZoom = focusZoom;
				focusPoint -= frameTime;
			}

			// During a big game message other than None or Matchmade, or when obliterated, framing
			// is fixed 260 units above the character at zoom -12. A pending or showing partial
			// unlock raises this to 400.
			if (GameSessionMgr.gameSession.bigGameMessage.messageState.messageType != BigGameMessage.MessageType.None
				&& GameSessionMgr.gameSession.bigGameMessage.messageState.messageType != BigGameMessage.MessageType.Matchmade
				|| GameSessionMgr.gameSession.obliteratedState != GameSessionMgr.OBLITERATED_NO)
			{
				goal = mainChar.loc + new Vector2(0.0f, -260.0f);
				goalZoom = -12.0f;
				if (GameSessionMgr.gameSession.bigGameMessage.queuedPartialUnlock != null
					&& GameSessionMgr.gameSession.bigGameMessage.queuedPartialUnlock.Count > 0
					|| GameSessionMgr.gameSession.bigGameMessage.messageState.messageType == BigGameMessage.MessageType.PartialUnlock)
				{
					goal = mainChar.loc + new Vector2(0.0f, -400.0f);
					goalZoom = -12.0f;
				}
			}

			quake.Update(frameTime);

			// Scroll from before this frame's easing, handed to the arena's UpdateBounds.
			Vector2 srch = scroll;
			if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1
				&& GameSessionMgr.gameSession.worldWarpFrame <= 0.0f
				&& GameSessionMgr.gameSession.worldWarpOutFrame <= 0.0f
				&& GameSessionMgr.gameSession.obliteratedState == GameSessionMgr.OBLITERATED_NO
				&& GameSessionMgr.gameSession.mapMgr.arenas != null
				&& GameSessionMgr.gameSession.mapMgr.arenas.active < GameSessionMgr.gameSession.mapMgr.arenas.arena.Count)
			{
				MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];
				// An active focus takes priority over the boss arena's framing, which otherwise
				// supplies goal X, Y and zoom Z.
				if (arena.HasBoss() && !(focusPoint > 0.0f))
				{
					Vector3 arenaZoom = arena.GetGZoom(this);
					goal.X = arenaZoom.X;
					goal.Y = arenaZoom.Y;
					goalZoom = arenaZoom.Z;
				}
			}

			if (GameSessionMgr.gameSession.checkpointRestockFrame > 0.0f)
			{
				// Restock zoom runs from -12 upward by 3 times the restock progress.
				goalZoom = -12.0f + GameSessionMgr.gameSession.GetRestockProgress() * 3.0f;
			}

			// While loading, scroll and zoom stay frozen.
			if (GameState.state != GameState.StateLoad)
			{
				scroll += (goal - scroll) * frameSeeker;
				zoom += (goalZoom - zoom) * frameTime;
			}

			if (IntroManager.active)
			{
				IntroManager.UpdateScroll(frameTime);
			}

			if (gamestate.arenastate.ArenaStateMgr.active)
			{
				gamestate.arenastate.ArenaStateMgr.UpdateScroll(frameTime);
			}

			if (GameSessionMgr.gameSession.bossSplash.active)
			{
				GameSessionMgr.gameSession.bossSplash.Update(realTime);
			}

			// Published scroll adds quake shake scaled by half the screenShake setting.
			ScrollManager.scroll = scroll + quake.quakeVec * (0.5f * config.ConfigMgr.screenShake);
			ScrollManager.zoom = zoom;
			ScrollManager.UpdateCannedValues();

			if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1
				&& GameSessionMgr.gameSession.worldWarpFrame <= 0.0f
				&& GameSessionMgr.gameSession.worldWarpOutFrame <= 0.0f
				&& GameSessionMgr.gameSession.obliteratedState == GameSessionMgr.OBLITERATED_NO
				&& GameSessionMgr.gameSession.mapMgr.arenas != null
				&& GameSessionMgr.gameSession.mapMgr.arenas.active < GameSessionMgr.gameSession.mapMgr.arenas.arena.Count)
			{
				// After the arena adjusts bounds, a NaN scroll.X is reset to the player's
				// character X.
				GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active].UpdateBounds(srch, this);
				if (float.IsNaN(this.scroll.X))
				{
					this.scroll.X = this.player.GetCharacter().loc.X;
				}
			}

			// Visible corners are computed from screen origin and screenSize once scroll, zoom and
			// bounds are settled.
			ScrollManager.tL = ScrollManager.GetRealLoc(new Vector2(0, 0));
			ScrollManager.bR = ScrollManager.GetRealLoc(ScrollManager.screenSize);
			tL = ScrollManager.tL;
			bR = ScrollManager.bR;
		}

		/// <summary>
		/// Adds straight to zoom; later Updates ease it back toward goalZoom.
		/// </summary>
		internal void ZoomBump(float zoom)
		{
			this.zoom += zoom;
		}

		/// <summary>
		/// Duration is in the same time units as frameTime, since Update subtracts frameTime from
		/// it.
		/// </summary>
		internal void SetFocus(Vector2 loc, float zoom, float duration)
		{
			focusPoint = duration;
			focusVec = loc;
			focusZoom = zoom;
		}
	}
}
