/*
 * Turns one frame of a player's CharKeys input into menu-facing flags: Update clears every flag,
 * copies menu directions and buttons, adds auto-repeat for held directions, and folds look and
 * up/down input into a scroll value. The hold timers persist between calls, so Update should run
 * once per frame with that frame's real elapsed time. While a transition, dialog or modal menu is
 * active, Update also empties the source CharKeys.
 */
using Common;
using ProjectMage.character;
using ProjectMage.config;
using ProjectMage.gamestate;

namespace ProjectMage.player
{
	public class PlayerKeys
	{
		public PlayerKeys(Player p)
		{
			this.p = p;
		}

		public void Clear()
		{
			keyUp = false;
			keyDown = false;
			keyLeft = false;
			keyRight = false;
			keyCatLeft = false;
			keyCatRight = false;
			keyAccept = false;
			keyCancel = false;
			keyYOption = false;
			keyXOption = false;
			keyInv = false;
			keyStart = false;
			keyPageLeft = false;
			keyPageRight = false;
			keyScroll = 0.0f;
		}

		internal void Update(CharKeys keys, float realTime)
		{
			Clear();
            KeyboardState ks = GlobalInputMgr.GetKeyboardState();
            // A gamepad index of -1 or lower means no pad is assigned, so a default state stands
            // in for it.
            GamePadState gs = (p.inputProfile.gamepadIdx <= -1)
                ? new GamePadState()
                : GlobalInputMgr.GetGamePadState(p.inputProfile.gamepadIdx);
            keyUp    = keys.keyMenuUp;
            keyDown  = keys.keyMenuDown;
            keyLeft  = keys.keyMenuLeft;
            keyRight = keys.keyMenuRight;
            keyInv   = keys.keyInv;
            keyStart = keys.keyStart;
            UpdateHeldKeys(keys.keyMenuHoldUp, 
                           keys.keyMenuHoldDown, 
                           keys.keyMenuHoldLeft, 
                           keys.keyMenuHoldRight, 
                           realTime);
            keyLAnalog.X = keys.keyMove.X;
            keyLAnalog.Y = keys.keyMove.Y;

            // A button config of 1 swaps accept and cancel, mapping the source cancel to keyAccept
            // and the source accept to keyCancel.
            keyAccept      = (ConfigMgr.buttonConfig == 1) ? keys.keyCancel : keys.keyAccept;
            keyCancel      = (ConfigMgr.buttonConfig == 1) ? keys.keyAccept : keys.keyCancel;
            keyYOption     = keys.keyYOption;
            keyXOption     = keys.keyXOption;
            keyCatRight    = keys.keyCatRight;
            keyCatLeft     = keys.keyCatLeft;
            keyScroll      = keys.lookVec.Y;
			// Look Y is nudged by one step for up or down input; up wins when both are pressed.
			if (keys.keyUp) keyScroll -= 1;
			else if (keys.keyDown) keyScroll += 1;

			keyPageLeft = keys.keyPageLeft;
			keyPageRight = keys.keyPageRight;
			pks = ks;
			pgs = gs;
			// Check for Transition or Dialog and do not send along any keys if we have one
			if (GameSessionMgr.gameSession.IsTransitionInProgress() || p.dialog.active || p.menu.IsModalActive())
			{
			    // Only the CharKeys source is cleared here; this object's own menu flags stay set
			    // for the frame.
			    keys.queuedKey = -1;
			    keys.Clear();
			    keys.resupplyFrame = -0.5f;
			}
		}

		/// <summary>
		/// After a 0.5 s hold delay, a held direction fires each time its timer crosses a 1/20 s
		/// boundary. For example, with 0.05 s frames, 0.48 to 0.53 gives int 9 to 10, so it fires,
		/// and it fires again at 0.58.
		/// </summary>
		private void UpdateHeldKeys(bool keyHoldUp, bool keyHoldDown, bool keyHoldLeft, bool keyHoldRight, float realTime)
		{
			const float holdDelay = 0.5f;
			const float framesPerSec = 20.0f;
			float f1 = 0.0F; float f2 = 0.0F; float f3 = 0.0F; float f4 = 0.0F;
			if (keyHoldUp)
			{
				f1 = keyUpFrame;
				keyUpFrame += realTime;
				if ((keyUpFrame > holdDelay) && ((int) (keyUpFrame*framesPerSec) != (int) (f1*framesPerSec)))
					keyUp = true;
			}
			else keyUpFrame = 0.0f;
			if (keyHoldDown)
			{
				f2 = keyDownFrame;
				keyDownFrame += realTime;
				if ((keyDownFrame > holdDelay) && ((int) (keyDownFrame*framesPerSec) != (int) (f2*framesPerSec)))
					keyDown = true;
			}
			else keyDownFrame = 0.0f;
			if (keyHoldRight)
			{
				f3 = keyRightFrame;
				keyRightFrame += realTime;
				if ((keyRightFrame > holdDelay) && ((int) (keyRightFrame*framesPerSec) != (int) (f3*framesPerSec)))
					keyRight = true;
			}
			else keyRightFrame = 0.0f;
			if (keyHoldLeft)
			{
				f4 = keyLeftFrame;
				keyLeftFrame += realTime;
				if ((keyLeftFrame > holdDelay) && ((int) (keyLeftFrame*framesPerSec) != (int) (f4*framesPerSec)))
					keyLeft = true;
			}
			else keyLeftFrame = 0.0f;
		}

		private Player p;

		public bool keyUp;
		public bool keyDown;
		public bool keyLeft;
		public bool keyRight;
		public bool keyCatLeft;
		public bool keyCatRight;
		public bool keyAccept;
		public bool keyCancel;
		public bool keyYOption;
		public bool keyXOption;
		public bool keyInv;
		public bool keyStart;
		public bool keyPageLeft;
		public bool keyPageRight;
		public Vector2 keyLAnalog;
		public float keyScroll;

		/// <summary>
		/// Accumulated seconds each direction has been held; they persist across Update calls.
		/// </summary>
		float keyUpFrame;
		float keyDownFrame;
		float keyLeftFrame;
		float keyRightFrame;

		GamePadState pgs;
		KeyboardState pks;
	}
}
