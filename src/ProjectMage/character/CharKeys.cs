/*
 * Turns one player's mapped input into per-frame flags and vectors that the character reads.
 * Update ages its timers and saves last frame's run and sprint state; Clear then wipes the flags,
 * so most flags are true only on a frame whose input sets them. Taps are edges (pressed now, not
 * pressed at the previous poll), holds are the raw pressed state, and opposing analog directions
 * resolve to the stronger one. On top of these it builds double-tap sprint, a walk/run split with
 * a short hold delay, a short-lived queued action code and debug navigation. The debug navigation
 * compares the keyboard and gamepad against states it keeps between calls.
 */
using Common;
using ProjectMage.player;
using ProjectMage.gamestate;
using ProjectMage.config;
using ProjectMage.hud;

namespace ProjectMage.character
{
	public class CharKeys
	{
		private Character c;
		//keyLeftRun is set by the press/hold input of buttons
		public bool keyLeftRun;
		public bool keyRightRun;

		//keyLeftSprint is set when a user double taps or presses the sprint button
		public bool keyRightSprint;
		public bool keyLeftSprint;

		//keyLeftWalk is set by the direction inputs
		public bool keyLeftWalk;
		public bool keyRightWalk;

		public bool keyUp;
		public bool keyDown;
		public bool keyHoldX;

		public bool keyRelX;
		public bool keyRelY;
		public Vector2 keyMove;
		public Vector2 recentKeyMove;

		public bool keyLeftBackup;
		public bool keyRightBackup;

		public bool keyTapLeft;
		public bool keyTapRight;
		public bool keyTapUp;
		public bool keyTapDown;

		public bool keyUse;
		public bool keyReachAtk;

		public const int PENDING_KEY_NONE = 0;
		public const int PENDING_KEY_ROLL = 1;
		public const int PENDING_KEY_JUMP = 2;
		public const int PENDING_KEY_OFF = 3;
		public const int PENDING_KEY_BLOCK = 4;
		/// <summary>
		/// Holds one of the PENDING_KEY_* values. Neither Clear nor Update changes it.
		/// </summary>
		public int pendingKey;

		/// <summary>
		/// Update lowers this by frameTime each frame while it is above zero; nothing in this class
		/// sets it.
		/// </summary>
		public float recentAttackFrame;
		public bool keyAttack;
		public bool keyStrong;
		public bool keyJump;
		public bool keyJumpHold;
		public bool keyBlock;
		public bool keyParry;
		public bool keyRanged;
		public bool keyRangedTap;
		public bool keySpecial;
		public bool keySummon;

		public bool keyDpadUp;
		public bool keyDpadDown;
		public bool keyDpadLeft;
		public bool keyDpadRight;
		public bool keyGestures;
		public bool keyGesture3;
		public bool keySwitchWeapon;

		public bool keyDebugUp;
		public bool keyDebugDown;
		public bool keyDebugLeft;
		public bool keyDebugRight;
		/// <summary>
		/// Seconds a right-stick direction has been held past 0.3 during the debug chord; they
		/// drive auto-repeat in UpdateDebug.
		/// </summary>
		float debugUpWindow;
		float debugDownWindow;
		float debugLeftWindow;
		float debugRightWindow;
		public bool keyDebugClick;

		public bool keyHoldItem;

		public bool keyInv;
		public bool keyStart;

		/// <summary>
		/// Gamepad and keyboard states from the previous UpdateDebug call, compared with the
		/// current ones to detect new presses.
		/// </summary>
		GamePadState pgs;
		KeyboardState pks;

		float counterFrame;
		/// <summary>
		/// Seconds the use or use-item button has been held without a break; it returns to 0 on the
		/// first frame neither is pressed.
		/// </summary>
		public float resupplyFrame;
		const float COUNTER_MAX = 1.0f;
		const float COUNTER_WINDOW = .4f;

		public bool keyTest;
		public bool keyRoll;
		public bool keyItem;

		public Vector2 lookVec;
		
		/// <summary>
		/// walk*Frame counts how long a stick has stayed in the 0.3 to 0.5 band; sprint*Frame is
		/// the time left to complete a double tap.
		/// </summary>
		float walkLeftFrame, walkRightFrame, sprintRightFrame, sprintLeftFrame;

		public CharKeys(Character c)
		{
			this.c = c;
		}

		/// <summary>
		/// Code of the last buffered action, or -1 when none; SetQueuedKey gives it 0.15 seconds of
		/// game time before Update drops it.
		/// </summary>
		public float queuedKeyFrame;
		public int queuedKey = -1;

		public bool keyHoldB;
		public bool keyHoldY;
		public bool keyLeap;
		public bool keyWarp;
		public bool keyCatLeft;
		public bool keyCatRight;

		public bool keyAccept;
		public bool keyCancel;
		public bool keyYOption;
		public bool keyXOption;

		public bool keyMenuLeft;
		public bool keyMenuUp;
		public bool keyMenuRight;
		public bool keyMenuDown;

		public bool keyMenuHoldLeft;
		public bool keyMenuHoldUp;
		public bool keyMenuHoldRight;
		public bool keyMenuHoldDown;

		public bool keyPageLeft;
		public bool keyPageRight;

		/// <summary>
		/// Resets the per-frame flags and vectors. Timers, queuedKey, resupplyFrame, pendingKey and
		/// the saved input states are not touched.
		/// </summary>
		public void Clear()
		{
			keyCatLeft = false;
			keyCatRight = false;

			keyMenuLeft = false;
			keyMenuUp = false;
			keyMenuRight = false;
			keyMenuDown = false;

			keyMenuHoldLeft = false;
			keyMenuHoldUp = false;
			keyMenuHoldRight = false;
			keyMenuHoldDown = false;

			keyTapLeft = false;
			keyTapRight = false;
			keyTapUp = false;
			keyTapDown = false;
			keyLeftRun = false;
			keyRightRun = false;
			keyLeftWalk = false;
			keyRightWalk = false;
			keyItem = false;
			keyParry = false;
			keyUse = false;
			keyLeap = false;
			keyWarp = false;
			keySummon = false;
			keyHoldY = false;
			keyHoldB = false;
			keyUp = false;
			keyDown = false;
			keyRanged = false;
			keyRangedTap = false;
			keyHoldItem = false;
			keyJumpHold = false;
			keyMove.X = 0;

			// keyMove.Y is cleared only for a character with no player or with a local player; a
			// non-local player's vertical value survives the reset.
			if(c.playerIdx < 0 || PlayerMgr.player[c.playerIdx].isLocal)
				keyMove.Y = 0;

			keyAttack = false;
			keyJump = false;
			keyBlock = false;

			keyStrong = false;
			
			lookVec.X = lookVec.Y = 0;
			
			keyLeftSprint = false;
			keyRightSprint = false;
			
			keyInv = false;
			
			keyTest = false;
			keyHoldX = false;
			keyRoll = false;
			
			keySpecial = false;
			keyReachAtk = false;

			keyLeftBackup = false;
			keyRightBackup = false;

			keyDebugLeft = false;
			keyDebugRight = false;
			keyDebugUp = false;
			keyDebugDown = false;
			keyDebugClick = false;

			keyDpadUp = false;
			keyDpadDown = false;
			keyDpadLeft = false;
			keyDpadRight = false;

			keyGesture3 = false;
			keyGestures = false;
			keySwitchWeapon = false;

			keyAccept = false;
			keyCancel = false;
			keyXOption = false;
			keyYOption = false;
		
			keyPageLeft = false;
			keyPageRight = false;

			keyStart = false;
		}

		/// <summary>
		/// True while counterFrame is above 0.6 (COUNTER_MAX minus COUNTER_WINDOW), that is, during
		/// the first 0.4 of a countdown from COUNTER_MAX.
		/// </summary>
		public bool KeyCounter()
		{
			return counterFrame > (COUNTER_MAX - COUNTER_WINDOW);
		}

		public void Update(Player player, float frameTime, float realTime)
		{
			// Copied before Clear wipes them; the walk/run delay and sprint carry-over below
			// depend on last frame's values.
			bool prevLeftRun = this.keyLeftRun;
			bool prevRightRun = this.keyRightRun;
			bool prevLeftSprint = this.keyLeftSprint;
			bool prevRightSprint = this.keyRightSprint;

			// Gameplay timers use frameTime, while the tap and walk windows further down use
			// realTime.
			if(counterFrame > 0)
			{
				counterFrame -= frameTime;
			}

			if(recentAttackFrame > 0f)
			{
				recentAttackFrame -= frameTime;
			}

			// A queued action lapses once its 0.15 seconds run out, so a buffered press only
			// counts if it is consumed soon after.
			if(queuedKey > -1)
			{
				queuedKeyFrame -= frameTime;
				if(queuedKeyFrame < 0f)
					queuedKey = -1;
			}

			
			// Clearing before the focus check means all flags read as released whenever the game
			// lacks focus.
			Clear();

			if(!GameStateManager.activeFocus)
				return;

			int gp = player.inputProfile.gamepadIdx;
			InputProfile p = player.inputProfile;
			// The profile is polled before any mapping is read, so pressed and prevPressed
			// describe this frame and the previous poll.
			p.Update(player.inputProfile.gamepadIdx);

			// pressed && !prevPressed is true only on the frame a button goes down; the *Hold* and
			// plain-pressed fields stay true while it is held.
			keyAttack = p.inputMapping[InputProfile.KEY_ATTACK].pressed && !p.inputMapping[InputProfile.KEY_ATTACK].prevPressed;
			keyStrong = p.inputMapping[InputProfile.KEY_STRONG].pressed && !p.inputMapping[InputProfile.KEY_STRONG].prevPressed;
			keyJump = p.inputMapping[InputProfile.KEY_JUMP].pressed && !p.inputMapping[InputProfile.KEY_JUMP].prevPressed;
			keyJumpHold = p.inputMapping[InputProfile.KEY_JUMP].pressed;
			keyHoldY = p.inputMapping[InputProfile.KEY_STRONG].pressed;
			keyHoldX = p.inputMapping[InputProfile.KEY_ATTACK].pressed;
			// Either the use button or the use-item button counts as holding B, and holding B also
			// feeds resupplyFrame.
			keyHoldB = p.inputMapping[InputProfile.KEY_USE].pressed || p.inputMapping[InputProfile.KEY_USE_ITEM].pressed;

			keyDpadUp = p.inputMapping[InputProfile.KEY_GESTURE_QUICK_1].pressed && !p.inputMapping[InputProfile.KEY_GESTURE_QUICK_1].prevPressed;
			keyDpadDown = p.inputMapping[InputProfile.KEY_GESTURE_QUICK_2].pressed && !p.inputMapping[InputProfile.KEY_GESTURE_QUICK_2].prevPressed;
			keyGesture3 = p.inputMapping[InputProfile.KEY_GESTURE_QUICK_3].pressed && !p.inputMapping[InputProfile.KEY_GESTURE_QUICK_3].prevPressed;
			keyGestures = p.inputMapping[InputProfile.KEY_GESTURES].pressed && !p.inputMapping[InputProfile.KEY_GESTURES].prevPressed;
			keySwitchWeapon = p.inputMapping[InputProfile.KEY_SWITCH_WEAPON].pressed && !p.inputMapping[InputProfile.KEY_SWITCH_WEAPON].prevPressed;

			keyDpadLeft = p.inputMapping[InputProfile.KEY_ITEM_LEFT].pressed && !p.inputMapping[InputProfile.KEY_ITEM_LEFT].prevPressed;
			keyDpadRight = p.inputMapping[InputProfile.KEY_ITEM_RIGHT].pressed && !p.inputMapping[InputProfile.KEY_ITEM_RIGHT].prevPressed;

			keyInv = p.inputMapping[InputProfile.KEY_INVENTORY].pressed && !p.inputMapping[InputProfile.KEY_INVENTORY].prevPressed;
			keyStart = p.inputMapping[InputProfile.KEY_START].pressed && !p.inputMapping[InputProfile.KEY_START].prevPressed;

			keyItem = p.inputMapping[InputProfile.KEY_USE_ITEM].pressed && !p.inputMapping[InputProfile.KEY_USE_ITEM].prevPressed;
			keyHoldItem = p.inputMapping[InputProfile.KEY_USE_ITEM].pressed;
			keyPageLeft = p.inputMapping[InputProfile.KEY_PAGE_LEFT].pressed && !p.inputMapping[InputProfile.KEY_PAGE_LEFT].prevPressed;
			keyPageRight = p.inputMapping[InputProfile.KEY_PAGE_RIGHT].pressed && !p.inputMapping[InputProfile.KEY_PAGE_RIGHT].prevPressed;

			keyUse = p.inputMapping[InputProfile.KEY_USE].pressed && !p.inputMapping[InputProfile.KEY_USE].prevPressed;

			keyRanged = p.inputMapping[InputProfile.KEY_RANGED].pressed;
			keyRangedTap = p.inputMapping[InputProfile.KEY_RANGED].pressed && !p.inputMapping[InputProfile.KEY_RANGED].prevPressed;

			keyRoll = p.inputMapping[InputProfile.KEY_DODGE].pressed && !p.inputMapping[InputProfile.KEY_DODGE].prevPressed;

			// Holding the offhand button blocks on every frame, while parry fires only on the
			// frame it is first pressed.
			keyBlock = p.inputMapping[InputProfile.KEY_OFFHAND].pressed;
			keyParry = p.inputMapping[InputProfile.KEY_OFFHAND].pressed && !p.inputMapping[InputProfile.KEY_OFFHAND].prevPressed;

			keyCatLeft = p.inputMapping[InputProfile.KEY_CAT_LEFT].pressed && !p.inputMapping[InputProfile.KEY_CAT_LEFT].prevPressed;
			keyCatRight = p.inputMapping[InputProfile.KEY_CAT_RIGHT].pressed && !p.inputMapping[InputProfile.KEY_CAT_RIGHT].prevPressed;

			keyUp = p.inputMapping[InputProfile.KEY_UP].pressed;
			keyDown = p.inputMapping[InputProfile.KEY_DOWN].pressed;
			keyTapLeft = p.inputMapping[InputProfile.KEY_LEFT].pressed && !p.inputMapping[InputProfile.KEY_LEFT].prevPressed;
			keyTapRight = p.inputMapping[InputProfile.KEY_RIGHT].pressed && !p.inputMapping[InputProfile.KEY_RIGHT].prevPressed;
			keyTapUp = p.inputMapping[InputProfile.KEY_UP].pressed && !p.inputMapping[InputProfile.KEY_UP].prevPressed;
			keyTapDown = p.inputMapping[InputProfile.KEY_DOWN].pressed && !p.inputMapping[InputProfile.KEY_DOWN].prevPressed;

			keyMenuLeft = p.inputMapping[InputProfile.KEY_MENU_LEFT].pressed && !p.inputMapping[InputProfile.KEY_MENU_LEFT].prevPressed;
			keyMenuRight = p.inputMapping[InputProfile.KEY_MENU_RIGHT].pressed && !p.inputMapping[InputProfile.KEY_MENU_RIGHT].prevPressed;
			keyMenuUp = p.inputMapping[InputProfile.KEY_MENU_UP].pressed && !p.inputMapping[InputProfile.KEY_MENU_UP].prevPressed;
			keyMenuDown = p.inputMapping[InputProfile.KEY_MENU_DOWN].pressed && !p.inputMapping[InputProfile.KEY_MENU_DOWN].prevPressed;

			keyMenuHoldLeft = p.inputMapping[InputProfile.KEY_MENU_LEFT].pressed;
			keyMenuHoldRight = p.inputMapping[InputProfile.KEY_MENU_RIGHT].pressed;
			keyMenuHoldUp = p.inputMapping[InputProfile.KEY_MENU_UP].pressed;
			keyMenuHoldDown = p.inputMapping[InputProfile.KEY_MENU_DOWN].pressed;
			
			// Each axis takes the stronger of its two opposing inputs, with sign. For example,
			// left 0.6 and right 0.2 give X = -0.6. Equal values satisfy neither test, so the axis
			// stays 0.
			keyMove.X = 0;
            keyMove.Y = 0;

			lookVec.X = 0;
			lookVec.Y = 0;

			if(p.inputMapping[InputProfile.KEY_LEFT].pressedVal > 0 && p.inputMapping[InputProfile.KEY_LEFT].pressedVal > p.inputMapping[InputProfile.KEY_RIGHT].pressedVal)
			{
				keyMove.X = -p.inputMapping[InputProfile.KEY_LEFT].pressedVal;
			}
			if(p.inputMapping[InputProfile.KEY_RIGHT].pressedVal > 0 && p.inputMapping[InputProfile.KEY_RIGHT].pressedVal > p.inputMapping[InputProfile.KEY_LEFT].pressedVal)
			{
				keyMove.X = p.inputMapping[InputProfile.KEY_RIGHT].pressedVal;
			}
			if(p.inputMapping[InputProfile.KEY_UP].pressedVal > 0 && p.inputMapping[InputProfile.KEY_UP].pressedVal > p.inputMapping[InputProfile.KEY_DOWN].pressedVal)
			{
				keyMove.Y = -p.inputMapping[InputProfile.KEY_UP].pressedVal;
			}
			if(p.inputMapping[InputProfile.KEY_DOWN].pressedVal > 0 && p.inputMapping[InputProfile.KEY_DOWN].pressedVal > p.inputMapping[InputProfile.KEY_UP].pressedVal)
			{
				keyMove.Y = p.inputMapping[InputProfile.KEY_DOWN].pressedVal;
			}


			
			// The look axes follow the same stronger-direction rule as keyMove.
			if(p.inputMapping[InputProfile.KEY_LOOK_LEFT].pressedVal > 0 && p.inputMapping[InputProfile.KEY_LOOK_LEFT].pressedVal > p.inputMapping[InputProfile.KEY_LOOK_RIGHT].pressedVal)
			{
				lookVec.X = -p.inputMapping[InputProfile.KEY_LOOK_LEFT].pressedVal;
			}
			if(p.inputMapping[InputProfile.KEY_LOOK_RIGHT].pressedVal > 0 && p.inputMapping[InputProfile.KEY_LOOK_RIGHT].pressedVal > p.inputMapping[InputProfile.KEY_LOOK_LEFT].pressedVal)
			{
				lookVec.X = p.inputMapping[InputProfile.KEY_LOOK_RIGHT].pressedVal;
			}
			if(p.inputMapping[InputProfile.KEY_LOOK_UP].pressedVal > 0 && p.inputMapping[InputProfile.KEY_LOOK_UP].pressedVal > p.inputMapping[InputProfile.KEY_LOOK_DOWN].pressedVal)
			{
				lookVec.Y = -p.inputMapping[InputProfile.KEY_LOOK_UP].pressedVal;
			}
			if(p.inputMapping[InputProfile.KEY_LOOK_DOWN].pressedVal > 0 && p.inputMapping[InputProfile.KEY_LOOK_DOWN].pressedVal > p.inputMapping[InputProfile.KEY_LOOK_UP].pressedVal)
			{
				lookVec.Y = p.inputMapping[InputProfile.KEY_LOOK_DOWN].pressedVal;
			}
			
			keyAccept = p.inputMapping[InputProfile.KEY_ACCEPT].pressed && !p.inputMapping[InputProfile.KEY_ACCEPT].prevPressed;
			keyCancel = p.inputMapping[InputProfile.KEY_CANCEL].pressed && !p.inputMapping[InputProfile.KEY_CANCEL].prevPressed;
			keyYOption = p.inputMapping[InputProfile.KEY_Y_OPTION].pressed && !p.inputMapping[InputProfile.KEY_Y_OPTION].prevPressed;
			keyXOption = p.inputMapping[InputProfile.KEY_X_OPTION].pressed && !p.inputMapping[InputProfile.KEY_X_OPTION].prevPressed;

			// Any vertical input turns mouse aiming off, unless the player is a local co-op
			// player.
			if(keyMove.Y > 0 || keyMove.Y < 0)
			{
				if(!player.IsLocalCoopPlayer())
					MouseMgr.mouseAim = false;
			}

			// Double tap: a first tap opens a 0.25-second window of real time, and a second tap
			// inside it sets sprint for that frame. A tap that lands while the window is still
			// open does not reopen it.
			float TAP_WINDOW = .25f;

			if(sprintLeftFrame > 0)
			{
				sprintLeftFrame -= realTime;
				if(keyTapLeft)
					keyLeftSprint = true;
			}
			else if(keyTapLeft)
				sprintLeftFrame = TAP_WINDOW;

			if(sprintRightFrame > 0)
			{
				sprintRightFrame -= realTime;
				if(keyTapRight)
					keyRightSprint = true;
			}
			else if(keyTapRight)
				sprintRightFrame = TAP_WINDOW;

			if(keyHoldB)
			{
				resupplyFrame += frameTime;
			}
			else
			{
				resupplyFrame = 0;
			}


			// Stick values above 0.5 run. Values in the 0.3 to 0.5 band walk only after being held
			// there for WALK_LIMIT seconds. At or below 0.3 the timer resets. Left is checked
			// first, so right is read only when left is 0.
			float WALK_LIMIT = .15f;


			if(p.inputMapping[InputProfile.KEY_LEFT].pressedVal > 0)
			{
				if(p.inputMapping[InputProfile.KEY_LEFT].pressedVal > .5f)
				{
					keyLeftRun = true;
					walkLeftFrame = 0;
				}
				else if(p.inputMapping[InputProfile.KEY_LEFT].pressedVal > .3f)
				{
					walkLeftFrame += realTime;

					
					// Coming from a run, the character keeps running for the first 0.15 seconds in
					// the band, so easing the stick briefly does not drop to a walk at once.
					if(prevLeftRun)
					{
						if(walkLeftFrame < WALK_LIMIT)
						{
							keyLeftRun = true;
						}
						else
						{
							keyLeftWalk = true;
						}
					}
					else
					{
						if(walkLeftFrame >= WALK_LIMIT)
							keyLeftWalk = true;
					}
				}
				else
					walkLeftFrame = 0;
			}
			else if(p.inputMapping[InputProfile.KEY_RIGHT].pressedVal > 0)
			{
				// Mirrors the left-hand branch with the right timer.
				if(p.inputMapping[InputProfile.KEY_RIGHT].pressedVal > .5f)
				{
					keyRightRun = true;
					walkRightFrame = 0;
				}
				else if(p.inputMapping[InputProfile.KEY_RIGHT].pressedVal > .3f)
				{
					walkRightFrame += realTime;

					
					if(prevRightRun)
					{
						if(walkRightFrame < WALK_LIMIT)
						{
							keyRightRun = true;
						}
						else
						{
							keyRightWalk = true;
						}
					}
					else
					{
						if(walkRightFrame >= WALK_LIMIT)
							keyRightWalk = true;
					}
				}
				else
					walkRightFrame = 0;
			}


			// A fresh press of the sprint button upgrades whichever run is active this frame.
			if(p.inputMapping[InputProfile.KEY_SPRINT].pressed && !p.inputMapping[InputProfile.KEY_SPRINT].prevPressed)
			{
				if(keyLeftRun)
					keyLeftSprint = true;
				if(keyRightRun)
					keyRightSprint = true;
			}

			// Sprint carries over from the previous frame for as long as the same run direction
			// holds.
			if(keyLeftRun && prevLeftSprint)
				keyLeftSprint = true;
			if(keyRightRun && prevRightSprint)
				keyRightSprint = true;
			


			// With mouse control on and the mouse enabled in the profile, aiming replaces keyMove
			// with a unit vector from the character's screen center to the cursor, and clears up
			// and down.
			if(ConfigMgr.mouseControl == 1)
			{
				if(p.keyMouseEnable)
				{
					Vector2 mCenter = ScrollManager.GetScreenLoc(c.draw.drawCenter, 0);
					
					if(c.draw.aiming)
					{
						if(MouseMgr.mouseAim)
						{
							// Skipping the case where the cursor sits on the center avoids
							// normalizing a zero-length vector.
							if(MouseMgr.mLoc != mCenter)
							{
								keyMove = MouseMgr.mLoc - mCenter;
								keyMove.Normalize();

								keyUp = false;
								keyDown = false;
							}
						}
					}
				}
			}

			// pgs is refreshed only when a gamepad is assigned, so edge checks in UpdateDebug
			// always compare against the last assigned pad's state.
			if(gp > -1)
			{
				GamePadState gs = GlobalInputMgr.GetGamePadState((int)gp);
				UpdateDebug(gs, realTime);
				pgs = gs;
			}

			// Later calls overwrite earlier ones, so on a frame with several presses jump wins
			// over dodge, dodge over item, item over strong, and strong over attack.
			if(keyAttack)
				SetQueuedKey(InputProfile.KEY_ATTACK);
			if(keyStrong)
				SetQueuedKey(InputProfile.KEY_STRONG);
			if(keyItem)
				SetQueuedKey(InputProfile.KEY_USE_ITEM);
			if(keyRoll)
				SetQueuedKey(InputProfile.KEY_DODGE);
			if(keyJump)
				SetQueuedKey(InputProfile.KEY_JUMP);

			// The combined codes 100 to 103, for block with attack, strong or use and for ranged
			// with attack, overwrite any single-button code queued above.
			if(keyBlock)
			{
				if(keyAttack)
					SetQueuedKey(100);
				if(keyStrong)
					SetQueuedKey(101);
				if(keyUse)
					SetQueuedKey(102);
			}
			else if(keyRanged && keyAttack)
				SetQueuedKey(103);

			UpdateDebugCoopFollow();
		}

		/// <summary>
		/// Each call replaces any pending action and restarts its 0.15-second lifetime.
		/// </summary>
		void SetQueuedKey(int key)
		{
			queuedKey = key;
			queuedKeyFrame = .15f;
		}

		void UpdateDebugCoopFollow()
		{
		}

		/// <summary>
		/// Sets the debug direction and click flags from two sources. On the keyboard, Alt plus a
		/// newly pressed arrow or Enter sets them. On the gamepad, the left trigger held past 0.3
		/// with the left stick pressed enables the right stick to set them.
		/// </summary>
		void UpdateDebug(GamePadState gs, float realTime)
		{
			KeyboardState ks = GlobalInputMgr.GetKeyboardState();
			
			bool alt = false;
			bool dLeft = false;
			bool dRight = false;
			bool dUp = false;
			bool dDown = false;
			bool dClick = false;

			// A key counts only if it was not already down at the previous call, so holding an
			// arrow fires once.
			foreach(Keys k in ks.GetPressedKeys())
			{
				bool update = true;
				foreach(Keys j in pks.GetPressedKeys())
				{
					// Alt keys skip the previous-state comparison, so a held Alt counts on every
					// frame and can pair with any newly pressed arrow.
					if(k != Keys.LeftAlt && k != Keys.RightAlt)
					{
						if(k == j)
							update = false;
					}
				}
				if(update)
				{
					switch(k)
					{
						case Keys.Left:
							dLeft = true;
							break;
						case Keys.Right:
							dRight = true;
							break;
						case Keys.Up:
							dUp = true;
							break;
						case Keys.Down:
							dDown = true;
							break;
						case Keys.Enter:
							dClick = true;
							break;
					}
					if(k == Keys.LeftAlt || k == Keys.RightAlt)
						alt = true;
				}
			}
			
			keyDebugLeft = dLeft && alt;
			keyDebugRight = dRight && alt;
			keyDebugUp = dUp && alt;
			keyDebugDown = dDown && alt;
			keyDebugClick = dClick && alt;

			pks = ks;


			
			// Inside the chord, a right-stick crossing of 0.3 gives one immediate step. Holding it
			// longer than 0.5 seconds auto-repeats: 0.05 seconds is taken back after each vertical
			// step and 0.15 after each horizontal one. For example, vertical time reaching 0.51
			// fires and drops to 0.46, so the next vertical step comes about 0.05 seconds later.
			if(gs.Triggers.Left > .3)
			{
				if(gs.Buttons.LeftStick == ButtonState.Pressed)
				{
					if(gs.ThumbSticks.Right.Y > .3f)
					{
						if(pgs.ThumbSticks.Right.Y <= .3f)
						{
							keyDebugUp = true;
						}
					}
					if(gs.ThumbSticks.Right.Y < -.3f)
					{
						if(pgs.ThumbSticks.Right.Y >= -.3f)
						{
							keyDebugDown = true;
						}
					}
					if(gs.ThumbSticks.Right.Y > .3f)
					{
						debugUpWindow += realTime;
						if(debugUpWindow > .5f)
						{
							keyDebugUp = true;
							debugUpWindow -= .05f;
						}
					}
					else
						debugUpWindow = 0;
					if(gs.ThumbSticks.Right.Y < -.3f)
					{
						debugDownWindow += realTime;
						if(debugDownWindow > .5f)
						{
							keyDebugDown = true;
							debugDownWindow -= .05f;
						}
					}
					else
						debugDownWindow = 0;
					if(gs.ThumbSticks.Right.X > .3f)
					{
						if(pgs.ThumbSticks.Right.X <= .3f)
						{
							keyDebugRight = true;
						}
					}
					if(gs.ThumbSticks.Right.X < -.3f)
					{
						if(pgs.ThumbSticks.Right.X >= -.3f)
						{
							keyDebugLeft = true;
						}
					}
					// The right-stick click fires only on the frame it changes from released to
					// pressed.
					if(gs.Buttons.RightStick == ButtonState.Pressed)
					{
						if(pgs.Buttons.RightStick == ButtonState.Released)
						{
							keyDebugClick = true;
						}
					}
					if(gs.ThumbSticks.Right.X > .3f)
					{
						debugRightWindow += realTime;
						if(debugRightWindow > .5f)
						{
							keyDebugRight = true;
							debugRightWindow -= .15f;
						}
					}
					else
						debugRightWindow = 0;
					if(gs.ThumbSticks.Right.X < -.3f)
					{
						debugLeftWindow += realTime;
						if(debugLeftWindow > .5f)
						{
							keyDebugLeft = true;
							debugLeftWindow -= .15f;
						}
					}
					else
						debugLeftWindow = 0;
					
				}
			}
		}
	}
}
