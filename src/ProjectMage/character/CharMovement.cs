/*
 * Moves one character by a per-frame displacement against the tile collision map, keeps it inside
 * or outside arenas and on screen with a local co-op partner, and handles landing. Move is the
 * entry point. It splits horizontal and vertical displacement into substeps of at most 16 units.
 * Each horizontal substep runs MoveGrounded to follow the ground, then MoveCoopPlayers, then
 * MoveIntoWall, which can revert the step and request a wall stick. Airborne vertical substeps try
 * ledge grabs, ladders, ceilings and floors, and reaching the floor calls Land. Land sets the
 * grounded state, applies fall damage from the height dropped, and picks the landing animation.
 * All methods read and write the same Character's loc, traj, state and anim, and pLoc is the
 * position before the frame, used to undo blocked motion.
 */
using System;
using Common;
using Bestiary;
using Bestiary.monsters;
using Bestiary.monsters.types;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.hit;
using ProjectMage.director;
using ProjectMage.particles;
using ProjectMage.sfx;
using SalmonMaps;
using ProjectMage.character.ai;

namespace ProjectMage.character
{
/// <summary>
/// Holds one Character and applies its movement. A larger Y is lower on screen, as the ledge climbs
/// below subtract from Y and fall height is the current Y minus the last grounded Y.
/// </summary>
public class CharMovement
{
	/// <summary>
	/// The character is kept for the lifetime of this object; every method reads and mutates it
	/// directly.
	/// </summary>
	public CharMovement(Character character)
	{
		c = character;
	}

	/// <summary>
	/// pLoc must be the location before this frame's displacement, since every blocked case
	/// restores X or Y from it rather than from the previous substep. move is the full displacement
	/// for the frame and is rescaled in place per substep.
	/// </summary>
	public void Move(Vector2 pLoc, Vector2 move)
	{
		// The definition is looked up by monsterIdx, so monsterIdx must be a valid catalog index
		// before any movement runs.
		MonsterDef m = MonsterCatalog.monsterDef[c.monsterIdx];

		// Switch-type monsters never move; the only work for them is resetting the animation, and
		// every other block of Move lives in the else branch.
		if (m.type == MonsterCategory.TYPE_SWITCH)
		{
			bool activated = m.flags != null && m.flags.Contains(MonsterSwitch.FLAG_STONE_CIRCLE) &&
				GameSessionMgr.gameSession.lunaFrame <= 0;

			// Returns a stone-circle switch from "activated" to "switch" once lunaFrame is zero or
			// below.
			if (activated && c.anim.animName == "activated")
				c.anim.SetAnim("switch",false,true);
		}
		else
		{


		// Layer is sampled 10 units above the start position and handed to MoveCoopPlayers, which
		// compares it with the layer at the new position.
		int layer = CharCols.GetLayer(pLoc + new Vector2(0,-10));

		// Horizontal half-width of the character's collision probes, used on both sides.
		float x = 20;
		// Head height: upward motion checks for ceilings 80 units above the feet.
		float yFac = 80;
		// Largest displacement per substep on either axis.
		float moveMax = 16;

		// Set by MoveIntoWall when the wall-stick conditions hold, and applied once after all
		// motion is done.
		bool wallStick = false;
		// Copy of the start position, used to snap X against the wall when sticking.
		Vector2 tLoc = pLoc;


		// Full ledge height 144 units up; yVal2 is 24 above it and must be empty for a grab to
		// succeed.
		float yVal = -144;
		float yVal2 = yVal - 24;
		// Mid ledge height 72 units up, with its own clearance probe 24 above.
		float yMax = -72;
		float yMax2 = yMax - 24;

		// Extra reach beyond the half-width when probing for ledges to grab.
		float wLedgeJump = 10;

		// Multiplier passed to MoveIntoWall as its yFac, scaling its probe heights; at 1 they stay
		// unchanged.
		float wallFac = 1;

		// Wall push-out at 20 units above the feet. A wall on the right cancels rightward
		// trajectory or, if already stopped or moving left, pushes left at 300. The left side
		// mirrors this, so a character touching walls on both sides ends with the left test's
		// result.
		float wallY = -20;
        if (CharCols.TestCol(c.loc + new Vector2(x, wallY * wallFac)))
        {
            if (c.traj.X > 0)
                c.traj.X = 0;
			else
				c.traj.X = -300;
        }
        if (CharCols.TestCol(c.loc + new Vector2(-x, wallY * wallFac)))
        {
            if (c.traj.X < 0)
                c.traj.X = 0;
			else
				c.traj.X = 300;
        }
		// During a grapple past frame 1.1, horizontal input is dropped entirely.
		if (c.update.grappleFrame > 1.1f)
			move.X = 0;

			if (move.X != 0)
			{
		        // The co-op step only runs for player characters while local co-op mode is on.
		        bool playerRemoteCoop = (c.playerIdx > -1 && PlayerMgr.IsLocalCoopMode());
				int parts = 1;
				//break the movement up into smaller steps because there's a bug in the wall death detection
				//when too much movement happens per step
				//not a great fix, but whatever...
				float moveX = move.X;
				if (moveX < 0)
					moveX = -moveX;

				if (moveX > moveMax)
				{
					// Example: move.X = -40 gives moveX 40, parts = 1 + 2 = 3, and each substep
					// moves -13.33. A move of exactly 16 stays in one part, and 17 becomes two
					// parts of 8.5.
					parts = 1 + (int) (moveX/moveMax);
				}
				move.X = move.X/parts;

				for (int i = 0; i < parts; i++)
				{
					// The ground code is read before the substep moves X, so MoveGrounded and
					// MoveIntoWall see the tile under the substep's start. MoveIntoWall runs last
					// in each substep, and when it reports a wall, the remaining substeps are
					// skipped.
					int colX = CharCols.GetGroundCol(c);

					c.loc.X += move.X;
					if (c.state == Character.STATE_GROUNDED)
					{
						MoveGrounded(colX, pLoc,move);
					}
					
					if (playerRemoteCoop)
					{
						// Runs after MoveGrounded, so the co-op checks see the ground-adjusted
						// position of this substep.
						MoveCoopPlayers(layer, pLoc);
					}

					//walls
					if (MoveIntoWall(colX,move,x,wallFac,pLoc,tLoc,ref wallStick,yVal,yVal2))
						break;
				}
		    }
        // A boss outside its own arena horizontally gets its trajectory set to 100 back toward the
        // inside. Its position is not clamped here.
        if (c.boss)
        {
            int arena = GameSessionMgr.gameSession.mapMgr.arenas.GetArenaIdx(c);
            if (arena > -1)
            {
                Rectangle arBox = GameSessionMgr.gameSession.mapMgr.arenas.arena[arena].rect;
                if (c.loc.X > arBox.Right)
                    c.traj.X = -100;
                if (c.loc.X < arBox.Left)
                    c.traj.X = 100;
            }
        }

        // Only the currently active arena is used. A boss with no active arena gets arena -1, and
        // nothing happens.
        if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1 || c.boss)
        {
            int arena = GameSessionMgr.gameSession.mapMgr.arenas.active;
            if (m.type != MonsterCategory.TYPE_SWITCH &&
                arena > -1)
            {
                Rectangle arBox = GameSessionMgr.gameSession.mapMgr.arenas.arena[arena].rect;
                // Crossing an arena side from inside is undone by restoring the start X. A
                // character that starts outside the arena can still move further out.
                if (pLoc.X >= arBox.X && c.loc.X < arBox.X)
                {
                    c.loc.X = pLoc.X;
                }
                if (pLoc.X <= arBox.Right && c.loc.X > arBox.Right)
                {
                    c.loc.X = pLoc.X;
                }
            }
        }
        // Local players who are not allowed into an arena are held back 360 units from the sides
        // of the nearest active arena, within its vertical span. Example: with arBox.X = 1000 the
        // barrier is at 640, so moving from 630 to 645 is reverted to 630.
        if (c.playerIdx > -1 &&
                GameSessionMgr.gameSession.mapMgr.arenas.active < 0 &&
                c.GetPlayer().isLocal &&
                !NetworkMgr.Instance.CanEnterArena())
        {
            int arena = GameSessionMgr.gameSession.mageMgr.GetNearestActiveArenaIdx();
            if (arena > -1)
            {
                Rectangle arBox = GameSessionMgr.gameSession.mapMgr.arenas.arena[arena].rect;
                float extraX = 360; //more than 5 tiles means they can maybe theorectically stand off to the side a little bit while still getting the quest alert froma wall spell
                if (c.loc.Y > arBox.Top && c.loc.Y < arBox.Bottom)
                {
                    if (pLoc.X < arBox.X - extraX && c.loc.X >= arBox.X - extraX)
                    {
                        c.loc.X = pLoc.X;
                    }
                    if (pLoc.X > arBox.Right+extraX && c.loc.X <= arBox.Right+extraX)
                    {
                        c.loc.X = pLoc.X;
                    }
                }
            }
        }






		// Vertical motion is only resolved while airborne; grounded Y comes from MoveGrounded
		// instead.
		if (c.state == Character.STATE_AIRBORNE)
		{
			if (move.Y != 0)
			{
				int parts = 1;
				float moveY = move.Y;
				if (moveY < 0)
					moveY = -moveY;
				if (moveY > moveMax)
				{
					parts = 1 + (int) (moveY/moveMax);
				}
				move.Y = move.Y/parts;

				// Fixed once per frame from the trajectory direction, so every substep's collision
				// tests use the same downward or upward flag even after state changes.
				bool tCloudTest = c.traj.Y > 0;

				for (int i = 0; i < parts; i++)
				{			
					// A landing or ledge grab in an earlier substep ends the vertical loop.
					if (c.state == Character.STATE_GROUNDED)
						break;

					// A player in the full-restock animation has its trajectory cleared and drops
					// the remaining vertical motion.
					if (c.playerIdx >= 0 && 
						c.anim.animName == CharAnim.ANIM_FULLRESTOCK)
					{
						c.traj = new Vector2();
						break;
					}

					c.loc.Y += move.Y;
					//vert test for hitting the ground
					MonsterDef mCatDef = MonsterCatalog.monsterDef[c.monsterIdx];
					// Ledge grabs, straight-up climbs and ladder mounts only apply to monsters of
					// the NPC category. Every grab that succeeds sets the grounded state and
					// breaks out of the substep loop.
					if (mCatDef.type == MonsterCategory.TYPE_NPC)
					{
                        // Left grabs need no rightward motion, a left-facing character, and left
                        // or up held.
                        if (move.X <= 0 && c.face == Character.FACE_LEFT)
						{
                            if (c.keys.keyLeftRun || c.keys.keyLeftWalk || c.keys.keyUp)
                            {
							// Full ledge: solid at the reach point 144 up, empty 24 above that,
							// and empty straight above the character at 144.
							if (CharCols.TestCol(c.loc + new Vector2(-x-wLedgeJump, yVal), false) &&
								!CharCols.TestCol(c.loc + new Vector2(-x - wLedgeJump,yVal2),false) &&
								!CharCols.TestCol(c.loc + new Vector2(0,yVal), false))
							{
								// Centres X in the tile column of the reach point. Example: loc.X
								// 500 gives 470/64 = 7.34, truncated to 7, then 7.5 * 64 = 480.
								c.loc.X = ((int)((c.loc.X + -x - wLedgeJump)/64.0f) + 0.5f) * 64;
								c.loc.Y += yVal;
								// Lifts by the ledge height, then GetMinY settles the feet onto
								// the surface found there.
								c.loc.Y = CharCols.GetMinY(c.loc);
								if (c.traj.Y < 0)
									c.anim.SetAnim("ledgeup",false,true);
								else
                                	c.anim.SetAnim("ledge",false,true);
                                QuakeManager.SetQuake(0.2f,c.loc);
								c.traj.X = 0;
								c.state = Character.STATE_GROUNDED;
								c.update.grappleMomentum = CharUpdate.GRAPPLEMOMENTUM_NONE;
								break;
							}
							// Same test at the mid ledge height; both trajectory directions pick
							// the same animation.
							if (CharCols.TestCol(c.loc + new Vector2(-x - wLedgeJump, yMax), false) &&
								!CharCols.TestCol(c.loc + new Vector2(-x - wLedgeJump,yMax2),false) &&
								!CharCols.TestCol(c.loc + new Vector2(0,yMax), false))
							{
								c.loc.X = ((int)((c.loc.X + -x - wLedgeJump)/64.0f) + 0.5f) * 64;
								c.loc.Y += yMax;
								c.loc.Y = CharCols.GetMinY(c.loc);
								if (c.traj.Y < 0)
									c.anim.SetAnim("midledge",false,true);
								else
                                	c.anim.SetAnim("midledge",false,true);
                                QuakeManager.SetQuake(0.2f,c.loc);
								c.traj.X = 0;
								c.state = Character.STATE_GROUNDED;
								c.update.grappleMomentum = CharUpdate.GRAPPLEMOMENTUM_NONE;
								break;
							}

							// Platform ledges are tried at 40, 88 and 136 units up, lowest first,
							// and never while dropFrame is above zero.
							bool hit = false;
							for (int switchOff = 0; switchOff < 3; switchOff++)
							{
								float offF = switchOff*48;
								if (c.update.dropFrame <= 0)
								{
									//platform ledges
									int colObj = CharCols.GetCol(c.loc + new Vector2(-x - wLedgeJump, -40 - offF));
									// Codes 100 to 1099 refer to rotWood entity colObj - 100. One
									// whose phase is below 2 is treated as code 5.
									if (colObj >= 100 && colObj < 1100 &&
										GameSessionMgr.gameSession.mapMgr.entityMgr.rotWood[colObj-100].phase < 2)
									{
										colObj = 5;
									}

									if (colObj == 5 ||
										colObj == 6 ||
										colObj == 7 ||
										(colObj == 21 && GameSessionMgr.gameSession.lunaFrame > 0))
									{
										// Checks the column one tile back from the reach point,
										// which is 34 units to the character's right, at 48 below,
										// at and above the platform height. Anything solid there,
										// or code 6 or 7, refuses the grab.
										bool mhit = false;
										for (int mld =-1; mld < 2; mld++)
										{
											if (CharCols.TestCol(c.loc + new Vector2(-x - wLedgeJump+64, -40 - offF+mld*48),true))
												mhit=true;
											else
											{
											int mInt = CharCols.GetCol(c.loc + new Vector2(-x - wLedgeJump+64, -40 - offF+mld*48));
											if (mInt == 6 || mInt == 7)
												mhit=true;
											}
											if (mhit)
												break;
										}
										if (!mhit)
										{
                                            c.loc.X = ((int)((c.loc.X + -x - wLedgeJump)/64.0f) + 0.5f) * 64;
											// The platform grab lifts by its probe height rather
											// than a fixed ledge height before GetMinY settles it.
											c.loc.Y = c.loc.Y - 40 - offF;
											c.loc.Y = CharCols.GetMinY(c.loc);
											if (c.traj.Y < 0)
												c.anim.SetAnim("lledgeup",false,true);
											else
												c.anim.SetAnim("lledge",false,true);
                                            QuakeManager.SetQuake(0.2f,c.loc);
											c.traj.X = 0;
											c.state = Character.STATE_GROUNDED;
											c.update.grappleMomentum = CharUpdate.GRAPPLEMOMENTUM_NONE;
											hit = true;
										}
									}
								}
								if (hit)
									break;
							}
							// Leaves the vertical substep loop once a platform grab has succeeded.
							if (hit)
								break;
                            }
						}
                        // Mirror of the left case with positive reach offsets; the refusal column
                        // is 34 units to the left.
                        if (move.X >= 0 && c.face == Character.FACE_RIGHT)
						{
                            if (c.keys.keyRightRun || c.keys.keyRightWalk || c.keys.keyUp)
                            {
							if (CharCols.TestCol(c.loc + new Vector2(x + wLedgeJump, yVal), false) &&
								!CharCols.TestCol(c.loc + new Vector2(x + wLedgeJump,yVal2),false)&&
								!CharCols.TestCol(c.loc + new Vector2(0,yVal), false))
							{
								c.loc.X = ((int)((c.loc.X + x + wLedgeJump)/64.0f) + 0.5f) * 64;
								c.loc.Y += yVal;
								c.loc.Y = CharCols.GetMinY(c.loc);
								if (c.traj.Y < 0)
									c.anim.SetAnim("ledgeup",false,true);
								else
                                	c.anim.SetAnim("ledge",false,true);
                                QuakeManager.SetQuake(0.2f,c.loc);
								c.traj.X = 0;
								c.state = Character.STATE_GROUNDED;
								c.update.grappleMomentum = CharUpdate.GRAPPLEMOMENTUM_NONE;
								break;
							}
							if (CharCols.TestCol(c.loc + new Vector2(x + wLedgeJump, yMax), false) &&
								!CharCols.TestCol(c.loc + new Vector2(x + wLedgeJump,yMax2),false) &&
								!CharCols.TestCol(c.loc + new Vector2(0,yMax), false))
							{
								c.loc.X = ((int)((c.loc.X + x + wLedgeJump)/64.0f) + 0.5f) * 64;
								c.loc.Y += yMax;
								c.loc.Y = CharCols.GetMinY(c.loc);
								if (c.traj.Y < 0)
									c.anim.SetAnim("midledge",false,true);
								else
                                	c.anim.SetAnim("midledge",false,true);
                                QuakeManager.SetQuake(0.2f,c.loc);
								c.traj.X = 0;
								c.state = Character.STATE_GROUNDED;
								c.update.grappleMomentum = CharUpdate.GRAPPLEMOMENTUM_NONE;
								break;
							}

							bool hit = false;
							for (int switchOff = 0; switchOff < 3; switchOff++)
							{
								float offF = switchOff*48;
								//platform ledges
								if (c.update.dropFrame <= 0)
								{
									int colObj = CharCols.GetCol(c.loc + new Vector2(x + wLedgeJump, -40 - offF));
									if (colObj >= 100 && colObj < 1100 &&
										GameSessionMgr.gameSession.mapMgr.entityMgr.rotWood[colObj-100].phase < 2)
									{
										colObj = 5;
									}
									
									
									if (colObj == 5 ||
										colObj == 6 ||
                                        colObj == 7 ||
                                        (colObj == 21 && GameSessionMgr.gameSession.lunaFrame > 0))
									{
										bool mhit = false;
										for (int mld =-1; mld < 2; mld++)
										{
											if (CharCols.TestCol(c.loc + new Vector2(x + wLedgeJump-64, -40 - offF+mld*48),true))
												mhit=true;
											else
											{
											int mInt = CharCols.GetCol(c.loc + new Vector2(x + wLedgeJump-64, -40 - offF+mld*48));
											if (mInt == 6 || mInt == 7)
												mhit=true;
											}
											if (mhit)
												break;
										}
										if (!mhit)
										{
                                            c.loc.X = ((int)((c.loc.X + x + wLedgeJump)/64.0f) + 0.5f) * 64;
											c.loc.Y = c.loc.Y - 40 - offF;
											c.loc.Y = CharCols.GetMinY(c.loc);
											if (c.traj.Y < 0)
												c.anim.SetAnim("lledgeup",false,true);
											else
												c.anim.SetAnim("lledge",false,true);
                                            QuakeManager.SetQuake(0.2f,c.loc);
											c.traj.X = 0;
											c.state = Character.STATE_GROUNDED;
											c.update.grappleMomentum = CharUpdate.GRAPPLEMOMENTUM_NONE;
											hit = true;
										}
									}
								}
								if (hit)
									break;
							}
							if (hit)
								break;
                            }
						}

                        // Straight-up climb: the point 144 up is solid when tested with true but
                        // not with false, and 168 up is clear. Codes 2 or 3 there leave the whole
                        // vertical loop, discarding the rest of this frame's vertical motion.
                        if (c.keys.keyUp)
						{
								if (CharCols.TestCol(c.loc + new Vector2(0, yVal), true)
								&& !CharCols.TestCol(c.loc + new Vector2(0, yVal), false)&&
								!CharCols.TestCol(c.loc + new Vector2(0,yVal2), true))
								{
									int colX = CharCols.GetCol(c.loc + new Vector2(0,yVal));
									if (colX == 2 || 
										colX == 3)
										break;

									c.loc.Y += yVal;
									c.loc.Y = CharCols.GetMinY(c.loc);
									if (c.traj.Y < 0)
										c.anim.SetAnim("mledgeup",false,true);
									else
										c.anim.SetAnim("mledge",false,true);
                                	QuakeManager.SetQuake(0.2f,c.loc);
									c.traj.X = 0;
									c.state = Character.STATE_GROUNDED;
									c.update.grappleMomentum = CharUpdate.GRAPPLEMOMENTUM_NONE;
									break;
								}
						}

						//ladder jump on
						if (c.keys.keyUp &&
							c.update.noladderFrame <= 0 && c.grabAnchor < 0)
						{
							// Ladder codes 10 and 11 at the feet start a ladder grab when keyUp is
							// held, ladders are not blocked, and there is no grab anchor. Success
							// ends the vertical loop.
							int col = CharCols.GetCol(c.loc);
							if (col == 10 || col == 11)
							{
								if (c.ladder.JumpOnLadder(col))
								{
									move.X = 0;
									break;
								}
							}
						}
					}
					// Falling. A floor hit lands with snapping, then codes 2, 3, 6 and 7 under the
					// character replace Y with GetLedgeY; codes 0 and 1 keep the snapped Y.
					if (move.Y > 0)
					{
						if (CharCols.TestCol(c.loc, tCloudTest, c.update.dropFrame))
						{
							Land(true);
							int colX = CharCols.GetGroundCol(c);
							switch (colX)
							{
							case 0:
								break;
							case 1:
								break;
							case 2:
							case 3:
							case 6:
							case 7:
								c.loc.Y = CharCols.GetLedgeY(c.loc,c.loc);
								break;
							}
							break;
						}
						else
						{
							//trajectory up case for those tricky top-left and top-right ledge cliffs
							int ledgeCase = CharCols.GetCol(c.loc + new Vector2(0, -24));
							// Codes 2 and 3 found 24 units up always lift and land. Codes 6 and 7
							// do so only when dropFrame is zero or below, so a drop-through is not
							// undone.
							if (ledgeCase == 2 || ledgeCase == 3)
							{
								c.loc.Y -= 24;
								Land(true);
								c.loc.Y = CharCols.GetLedgeY(c.loc,c.loc);
							}
							else if(ledgeCase == 6 || 
									ledgeCase == 7)
							{
								if (c.update.dropFrame <= 0)
								{
									c.loc.Y -= 24;
									Land(true);
									c.loc.Y = CharCols.GetLedgeY(c.loc,c.loc);
								}
							}
						}

						// TestLedge compares the start and current positions. On a hit, Land keeps
						// the current Y because setLoc is false.
						if (CharCols.TestLedge(pLoc,c.loc,c))
						{
							Land(false);
							break;
						}
                    }
					else if (move.Y < 0)
					{
						// Rising through the top of the active arena from inside restores the
						// start Y.
						if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1 &&
							m.type != MonsterCategory.TYPE_SWITCH)
						{
							Rectangle arBox = GameSessionMgr.gameSession.mapMgr.arenas.arena[
								GameSessionMgr.gameSession.mapMgr.arenas.active].rect;
							if (pLoc.Y >= arBox.Y && c.loc.Y < arBox.Y)
							{
								c.loc.Y = pLoc.Y;
							}
						}
						// A ceiling at head height on either probe side restores the start Y and
						// stops vertical motion. traj.Y is left as is.
						if (CharCols.TestCol(c.loc + new Vector2(-x,-yFac),tCloudTest)
						|| CharCols.TestCol(c.loc + new Vector2(x,-yFac),tCloudTest)
						)
						{
							c.loc.Y = pLoc.Y;
							break;
						}
					}
				}
			}
		}
        // A wall stick is skipped on tile codes 16 to 19 and only happens in the jump and fly
        // family of animations.
        if (wallStick)
        {
			int theCol = CharCols.GetCol(c.loc + new Vector2(0,-10));
			if (theCol < 16 || theCol > 19)
			{
				string anim = c.anim.animName;
				if (anim == CharAnim.ANIM_JUMP ||
					anim == CharAnim.ANIM_DBLJUMP ||
					anim == CharAnim.ANIM_FLY ||
					anim == CharAnim.ANIM_DFLY ||
					anim == CharAnim.ANIM_HFLY ||
					anim == CharAnim.ANIM_DART
					)
				{
					if (c.face == Character.FACE_RIGHT)
					{
						// Snaps against the wall edge inside the start tile. Example: with tLoc.X
						// 500, the tile starts at 448, so facing right gives 448 + 43 = 491 and
						// facing left gives 448 + 20 = 468.
						c.loc.X = (int) (tLoc.X/64)*64 + (64 - x-1);
					}
					else
						c.loc.X = (int) (tLoc.X/64)*64 + x;
					c.anim.SetAnim(CharAnim.ANIM_WALL,false,true);
					// Raising lastGroundedY to the wall height means a later fall is measured from
					// the wall, not from the last floor.
					if (c.loc.Y < c.update.lastGroundedY)
						c.update.lastGroundedY = c.loc.Y;
				}
			}
        }
		}
	}

	/// <summary>
	/// Keeps the two local co-op characters together: it limits screen-edge motion and resolves
	/// layer changes by moving one character to the other or reverting.
	/// </summary>
	void MoveCoopPlayers(int pLayer, Vector2 pLoc)
	{
		int layer = CharCols.GetLayer(c.loc + new Vector2(0,-10));

		Player myP = PlayerMgr.GetMainPlayer();
		Player othP = PlayerMgr.GetLocalCoopPlayer();
		// pr and pl say whether the main player's or the co-op player's menu has a modal open;
		// either one blocks the layer teleport on the corresponding side.
		bool pr = myP.menu.IsModalActive();
		bool pl = othP.menu.IsModalActive();

		//screen tracking
		Vector2 sloc = ScrollManager.GetScreenLoc(c.loc,0);
		// Moving further into the outer 5% of the screen on either side is undone. Grounded
		// characters get their whole position reverted, airborne ones only X.
		if ((sloc.X > ScrollManager.screenSize.X*0.95f && c.loc.X > pLoc.X) ||
			(sloc.X < ScrollManager.screenSize.X*0.05f && c.loc.X < pLoc.X))
		{
			if (c.state == Character.STATE_GROUNDED)
			{
				c.loc = pLoc;
			}
			else
				c.loc.X = pLoc.X;
		}
        if (layer != pLayer && PlayerMgr.IsLocalCoopMode())
        {
			// In pvp mode a layer change is always reverted.
			if (GameSessionMgr.gameSession.pvpMode)
			{
				c.loc = pLoc;
				return;
			}
            // When the main player's character changes layer, the co-op character is moved onto
            // it, dropped to the ground, and set grounded with a landing animation. If the co-op
            // player's menu has a modal open, the main character is reverted instead. A dying
            // co-op character is left alone.
            if (PlayerMgr.GetMainPlayer().ID == c.playerIdx)
            {
				//activate character 1
				Player locP = PlayerMgr.GetLocalCoopPlayer();
                Character tempObj = CharMgr.character[locP.charIdx];
                if (tempObj.dyingFrame <= 0)
				{
					if (pl)
					{
						c.loc = pLoc;
						return;
					}
					tempObj.loc = c.loc;
					tempObj.loc.Y = CharCols.GetGround(tempObj.loc);
					if (tempObj.state != Character.STATE_GROUNDED)
					{
						tempObj.state = Character.STATE_GROUNDED;
	                    tempObj.anim.SetAnim(CharAnim.ANIM_LAND,false,true);
						return;
					}
				}
				
            }
            else if (othP.ID == c.playerIdx)
            {
				//activate character 2
				Player mainP = PlayerMgr.GetMainPlayer();
				Character otherChar = CharMgr.character[mainP.charIdx];
                if (otherChar.dyingFrame <= 0 && !pr)
				{
					c.loc = pLoc;
				}
            }
        }
	}

	/// <summary>
	/// Returns true when the substep hit a wall. In that case X is restored to the frame's start
	/// position, discarding earlier substeps too. yMax here receives the caller's yVal2, so the
	/// wall-stick check probes 144 and 168 up.
	/// </summary>
	bool MoveIntoWall(int groundCol, Vector2 move, float x, float yFac, Vector2 pLoc, Vector2 tLoc, ref bool wallStick, float yVal, float yMax)
	{
		bool doWalljumpDropTest = false;
		// Grounded characters stepping toward a code 2 or 6 on the right, or 3 or 7 on the left,
		// skip the lowest wall probe so the tile at foot height does not stop them.
		if (c.state == Character.STATE_GROUNDED)
		{
			if (groundCol == 2 || 
				groundCol == 6)
			{
				if (move.X > 0)
				{
					doWalljumpDropTest = true;
				}
			}
			else if (groundCol == 3 || 
					 groundCol == 7)
			{
				if (move.X < 0)
				{
					doWalljumpDropTest = true;
				}
			}
		}
		// Always false, so every wall probe in this method passes the same false flag to TestCol.
		bool grounded = false;

		//platform code
		Bestiary.monsters.MonsterDef def = MonsterCatalog.monsterDef[c.monsterIdx];

		bool giant = false;
        // Giant monsters use a large-body collision test instead of only the three probes. A hit
        // marks their mage as hitting a wall.
        if (def.gameMonster.giant)
        {
            giant = CharCols.CheckLargeCollision(c.loc,c,def, move.X > 0, move.X < 0);
			if (giant && c.mageIdx > -1) GameSessionMgr.gameSession.mageMgr.mage[c.mageIdx].hittingWall = true;
    	}

        if (move.X > 0)
        {
            // Probes at 10, 42 and 74 units up on the leading side; any one of them blocks.
            if ((!doWalljumpDropTest && CharCols.TestCol(c.loc + new Vector2(x, -10 * yFac), grounded)||
                CharCols.TestCol(c.loc + new Vector2(x, -42 * yFac), grounded)||
                CharCols.TestCol(c.loc + new Vector2(x, -74 * yFac), grounded))||giant)
			{
				//legacy grapple test
				bool actuallyNoTrajLimit = false;
				// An airborne character whose lowest probe lands on code 2, 6 or 8 (rightward)
				// keeps its horizontal trajectory after being stopped.
				if (c.state == Character.STATE_AIRBORNE)
				{
					int grappCol = CharCols.GetCol(c.loc + new Vector2(x,-10*yFac));
					if (grappCol == 2 ||
						grappCol == 6 ||
						grappCol == 8)
					{
						actuallyNoTrajLimit = true;
					}
				}

                c.loc.X = pLoc.X;
				if (!actuallyNoTrajLimit)
					c.traj.X = 0;

				if (c.playerIdx > -1 && c.GetPlayer() != null &&
					c.face == Character.FACE_RIGHT)
				{
					// Wall stick needs a player facing the wall in a jump or fly animation and
					// falling. The wall must also still be present one full move past the start at
					// all five heights.
					string anim = c.anim.animName;
					if (anim == CharAnim.ANIM_JUMP ||
						anim == CharAnim.ANIM_DBLJUMP ||
						anim == CharAnim.ANIM_FLY ||
						anim == CharAnim.ANIM_DFLY ||
						anim == CharAnim.ANIM_HFLY ||
						anim == CharAnim.ANIM_DART
						)
					{
						//walljump
						Vector2 newNewLoc = pLoc + new Vector2(move.X,0);
						if (
							CharCols.TestCol(newNewLoc + new Vector2(x, -10 * yFac), grounded) && 
							CharCols.TestCol(newNewLoc + new Vector2(x, -42 * yFac), grounded) && 
							CharCols.TestCol(newNewLoc + new Vector2(x, -74 * yFac), grounded) && 
							c.traj.Y > 0 &&
							CharCols.TestCol(newNewLoc + new Vector2(x, yMax * yFac)) &&
							CharCols.TestCol(newNewLoc + new Vector2(x, yVal * yFac))
							)
						{	
							wallStick = true;
						}
					}
				}
				
				// A blocked step ends the substep loop in Move, so no further horizontal substeps
				// run this frame.
				return true;
			}
        }
        else if (move.X < 0)
        {
            // Mirror of the rightward case; the trajectory-keeping codes are 3, 7 and 9.
            if ((!doWalljumpDropTest && CharCols.TestCol(c.loc + new Vector2(-x, -10 * yFac), grounded)||
                CharCols.TestCol(c.loc + new Vector2(-x, -42 * yFac), grounded)||
                CharCols.TestCol(c.loc + new Vector2(-x, -74 * yFac), grounded))||giant)
            {
				//legacy grapple tiles test
				bool actuallyNoTrajLimit = false;
				if (c.state == Character.STATE_AIRBORNE)
				{
					int grappCol = CharCols.GetCol(c.loc + new Vector2(-x,-10*yFac));
					if (grappCol == 3 ||
						grappCol == 7 ||
						grappCol == 9)
					{
						actuallyNoTrajLimit = true;
					}
				}

                c.loc.X = pLoc.X;
				if (!actuallyNoTrajLimit)
               		c.traj.X = 0;

				if (c.playerIdx > -1 && c.GetPlayer() != null &&
					c.face == Character.FACE_LEFT)
				{
					string anim = c.anim.animName;
					if (anim == CharAnim.ANIM_JUMP ||
						anim == CharAnim.ANIM_DBLJUMP ||
						anim == CharAnim.ANIM_FLY ||
						anim == CharAnim.ANIM_DFLY ||
						anim == CharAnim.ANIM_HFLY ||
						anim == CharAnim.ANIM_DART
						)
					{
						//walljump
						Vector2 newNewLoc = pLoc + new Vector2(move.X,0);
						if (
							CharCols.TestCol(newNewLoc + new Vector2(-x, -10 * yFac), grounded) && 
							CharCols.TestCol(newNewLoc + new Vector2(-x, -42 * yFac), grounded) && 
							CharCols.TestCol(newNewLoc + new Vector2(-x, -74 * yFac), grounded) && 
							c.traj.Y > 0 &&
							CharCols.TestCol(newNewLoc + new Vector2(-x, yMax * yFac)) &&
							CharCols.TestCol(newNewLoc + new Vector2(-x, yVal * yFac))
							)
						{
							wallStick = true;
						}
					}
				}
				
				return true;
            }
        }
		return false;
	}

	/// <summary>
	/// Adjusts Y after a grounded horizontal substep so the feet follow the ground code taken
	/// before the step; pLoc is the frame start used by GetLedgeY and the tile-crossing checks.
	/// </summary>
	void MoveGrounded(int groundCol, Vector2 pLoc, Vector2 move)
	{
		//cleanup for jiggling
		if (CharCols.GetCol(c.loc + new Vector2(0,4)) == 1)
		{
			bool changed = false;

			int gupCol = CharCols.GetCol(c.loc + new Vector2(0, -4));
			if (gupCol == 2 || 
				gupCol == 3)
			{
				c.loc.Y = CharCols.GetGround(new Vector2(c.loc.X, c.loc.Y - 48));
				changed = true;
			}

			if (!changed)
			{
				gupCol = CharCols.GetCol(c.loc + new Vector2(0, -48));
				if (gupCol == 2 || 
					gupCol == 3)
				{
					c.loc.Y = CharCols.GetGround(new Vector2(c.loc.X, c.loc.Y - 48));
					changed = true;
				}
			}
		}

		switch (groundCol)
		{
		case 2:
		case 3:
		case 6:
		case 7:
			// X is kept off exact multiples of 64 by nudging 0.01 before GetLedgeY.
			if (c.loc.X % 64 == 0)
				c.loc.X += 0.01f;
			c.loc.Y = CharCols.GetLedgeY(pLoc,c.loc);
			break;
		case 8:
		case 9:
			// Holding down drops Y by 2 near the downhill end of a code 8 or 9 tile. Example:
			// loc.X 700 gives 10.9375 tiles, fraction 0.9375 > 0.75, which counts when moving left
			// on code 8.
			if (c.keys.keyDown)
			{
				float fac = c.loc.X/64.0f;
				fac = fac - (int) fac;
				if (move.X < 0 && groundCol == 8)
				{
					if (fac > 0.75)
					{
						c.loc.Y += 2;
					}
				}
				else if (move.X > 0 && groundCol == 9)
				{
					if (fac < 0.25)
					{
						c.loc.Y += 2;
					}
				}
			}
			if (c.loc.X % 64 == 0)
				c.loc.X += 0.01f;
			c.loc.Y = CharCols.GetLedgeY(pLoc,c.loc);
			break;
		}

		//a little jiggling
		if (groundCol == 2 || 
			groundCol == 3 ||
			groundCol == 6 ||
			groundCol == 7 ||
			groundCol == 8 ||
			groundCol == 9)
		{
			// Only when the substep crosses into a new 64-unit column: code 1 or 5 just below
			// re-settles the feet with GetMinY.
			if ((int) (c.loc.X/64) != (int) (pLoc.X/64))
			{
				int totest2 = CharCols.GetCol(c.loc + new Vector2(0,1));

				if (totest2 == 1 || totest2 == 5)
					c.loc.Y = CharCols.GetMinY(c.loc);
			}
		}
		if (groundCol == 0 ||
			groundCol == 5 ||
			groundCol == 8 ||
			groundCol == 9)
		{
			// On crossing a column from these codes, a rise just above the feet is stepped onto.
			// Moving right, code 2 always steps up, and code 6 only with up held or empty ground
			// below; moving left uses 3 and 7. Codes 6 and 7 also advance the animation sequence
			// count, only for the local player or for host-owned non-players.
			if ((int) (c.loc.X/64) != (int) (pLoc.X/64))
			{
				int totest = CharCols.GetCol(c.loc + new Vector2(0,-1));
				int totest2 = CharCols.GetCol(c.loc + new Vector2(0,1));

				bool change = c.keys.keyUp || totest2 == 0;
				if (c.loc.X > pLoc.X)
				{
					switch (totest)
					{
					case 2:
						c.loc.Y = CharCols.GetMinY(c.loc + new Vector2(0,-1));
						break;
					case 6:
						if (change)
							c.loc.Y = CharCols.GetMinY(c.loc + new Vector2(0,-1));
						//animation visuals for the wiggly gnomebee sequence
						if (c.IsLocalPlayer() || (!c.IsPlayer() && NetworkMgr.Instance.IsHost()))
						{
							c.anim.TickSequenceCount();
						}
						break;
					}
				}
				else
				{
					switch (totest)
					{
					case 3:
						c.loc.Y = CharCols.GetMinY(c.loc + new Vector2(0,-1));
						break;
					case 7:
						if (change)
							c.loc.Y = CharCols.GetMinY(c.loc + new Vector2(0,-1));
						//animation visuals for the wiggly gnomebee sequence
						if (c.IsLocalPlayer() || (!c.IsPlayer() && NetworkMgr.Instance.IsHost()))
						{
							c.anim.TickSequenceCount();
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns an airborne character into a grounded one. setLoc snaps Y to the surface with GetMinY;
	/// false keeps the Y the caller already chose.
	/// </summary>
	public void Land(bool setLoc)
	{
		// Grapple momentum is cleared before any early return, so even a refused landing ends it.
		if (c.update.grappleMomentum != CharUpdate.GRAPPLEMOMENTUM_NONE)
		{
			c.update.grappleMomentum = CharUpdate.GRAPPLEMOMENTUM_NONE;
		}

		// Refused while already grounded, during a grapple, or while anchored to a character that
		// is airborne or hovering.
		if (c.state == Character.STATE_GROUNDED)
			return;
		if (c.update.grappleFrame > 0)
			return;

        if (c.grabAnchor > -1)
        {
            Character dudeObj = CharMgr.character[c.grabAnchor];
            if (dudeObj.state == Character.STATE_AIRBORNE || dudeObj.state == Character.STATE_HOVER)
                return;
        }
		MonsterDef mCatDef = MonsterCatalog.monsterDef[c.monsterIdx];
		// The step sound is played twice, then a water splash is tried at the landing point.
		mCatDef.gameMonster.PlayStep(c.loc, c);
		mCatDef.gameMonster.PlayStep(c.loc, c);
        SalmonMaps.director.Water.TrySplash(c, c.loc, 2);

		if (setLoc)
			c.loc.Y = CharCols.GetMinY(c.loc);

		c.state = Character.STATE_GROUNDED;

		//fall damage
		float height = c.loc.Y - c.update.lastGroundedY;

		// Fall damage is computed only by the local owner of a player, or by the host for
		// non-players, so each landing is charged once. Bosses and mage-bound characters take
		// none.
		if (c.IsLocalPlayer() || (!c.IsPlayer() && NetworkMgr.Instance.IsHost()))
		{
			if (height > 800 && !c.boss && c.mageIdx <= -1)
			{
				// Fraction of max HP lost for each unit beyond 800. Example: a drop of 2300 gives
				// (2300 - 800) / 3000 = 0.5, half of max HP.
				float damf = ((height-800)/3000);
				//this player's!
				c.lastLocalHit = DateTime.Now;

				c.hp -= c.stats.GetMaxHP()*damf;

				Sound.PlaySnd(Sound.sfxIdx,"hurtland",c.loc, false);
					
				//onlin potential death!
				if (c.hp <= 0 && c.dyingFrame <= 0)
				{
					HitManager.DoDeath(c, null, true, -1, true, false);
				}
			}
		}

		//affect favor on players
		if (c.playerIdx > -1 && c.dyingFrame <= 0)
		{
			Player pPlayer = PlayerMgr.player[c.playerIdx];
			if (pPlayer.equipment.anim.IsFStrong(c.anim.animName))
			{
				int huge = c.update.hitSwipeCount;
				bool also = c.update.burnedStamina;
				pPlayer.equipment.anim.SetFStrongLand(c);
				c.update.hitSwipeCount = huge;
				c.update.burnedStamina = also;
				return;
			}
		}
		// Pending ranged cooldown is switched to active on landing.
		if (c.update.rangedCooldown > 0)
		{
			c.update.useRangedCooldown = true;
		}
		switch (c.anim.animName)
		{
        case CharAnim.ANIM_FSTRONG:
            c.anim.SetAnim(CharAnim.ANIM_FSTRONGLAND,false,true);
            break;
        case CharAnim.ANIM_FSTRONG2:
            c.anim.SetAnim(CharAnim.ANIM_FSTRONGLAND2,false,true);
            break;

		case CharAnim.ANIM_RIDERPITCH:
			c.anim.SetAnim(CharAnim.ANIM_PITCHLAND,false,true);
			// Pitch landings mirror facing with 1 - face.
			c.face = 1 - c.face;
			break;
		case CharAnim.ANIM_BOUNDPITCH:
			c.anim.SetAnim(CharAnim.ANIM_BOUNDPITCHLAND,false,true);
			break;
		case CharAnim.ANIM_JHIT:
		case CharAnim.ANIM_JMID:
		case CharAnim.ANIM_JFALL:
		case CharAnim.ANIM_JLIFT:
		case CharAnim.ANIM_BOUNCE:
			c.anim.SetAnim(CharAnim.ANIM_HITLAND,false,true);
			Sound.PlaySnd(Sound.sfxIdx,"body",c.loc, false);
			// A hard hit landing with traj.Y above 1800 slams, then a living character bounces
			// back up at -1200 and resets its grounded markers, so the next landing measures its
			// fall from here.
			if (c.traj.Y > 1800)
			{
				HitManager.hitGore.MakeSlam(c.loc,c.ID);
				Sound.PlaySnd(Sound.sfxIdx,"slam",c.loc, false);
				if (c.dyingFrame <= 0)
				{
					c.anim.SetAnim(CharAnim.ANIM_BOUNCE,false,true);
					c.traj.Y = -1200;
					c.state = Character.STATE_AIRBORNE;
					c.update.lastGroundedLoc = c.loc;
					c.update.lastGroundedY = c.loc.Y;
				}
			}
			c.traj.X *= 0.4f;
			break;
		case CharAnim.ANIM_FGRAB:
			break;
		default:
			// The plain landing is overridden in order. Overburdened gives the hurt landing;
			// running gives the run landing unless already hurt. Falls over 1600 or 800 then win,
			// when the character has that animation (CheckAnim returns -1 otherwise).
			if (c.anim.animName != CharAnim.ANIM_HITLAND)
			{
				c.anim.SetAnim(CharAnim.ANIM_LAND,false,true);
                if (c.playerIdx > -1)
                {
                    if (c.GetPlayer().equipment.GetOverburdened())
                    {
                        c.anim.SetAnim(CharAnim.ANIM_LANDHURT, false, true);
                    }
                }

                if (c.keys.keyLeftRun || c.keys.keyRightRun)
                {
                    if(c.anim.animName != CharAnim.ANIM_LANDHURT)
                        c.anim.SetAnim(CharAnim.ANIM_LANDRUN, false, true);
                }
				if (height > 1600 && c.anim.CheckAnim(CharAnim.ANIM_LANDBIGHURT) > -1)
					c.anim.SetAnim(CharAnim.ANIM_LANDBIGHURT,false,true);
				else if (height > 800 && c.anim.CheckAnim(CharAnim.ANIM_LANDHURT) > -1)
					c.anim.SetAnim(CharAnim.ANIM_LANDHURT,false,true);
			}
			break;
		}

		// Dying characters become ethereal on landing.
		if (c.dyingFrame > 0)
		{
			//don't notice the dropdown and whatnot
			//just go through
			c.ethereal = true;
		}

		// Five dust particles are spread within 50 units horizontally of the feet.
		for (int i = 0; i < 5; i++)
		{
			ParticleManager.AddNormalParticle(ParticleCatalog.SMASH_DUST,c.loc + Rand.GetRandomVec2(-50,50,0,0), Rand.GetRandomVec2(-50,50,-50,0), Rand.GetRandomFloat(0.5f,1), 0, 0, 0, c.ID);
		}
	}

	/// <summary>
	/// The character this instance moves, set once by the constructor.
	/// </summary>
	Character c;

	/// <summary>
	/// One shared random source for all instances, used for the landing dust spread and speed.
	/// </summary>
	static Rand Rand = new Rand();
}
}
