/*
 * Records keyboard, mouse and gamepad input into a 10,000,000-byte in-memory buffer as a
 * run-length stream, saves it to one of four slot files, and later plays a slot back by overriding
 * each frame's live input. UpdateKeys must run before UpdateGamePad and UpdateMouse in each frame:
 * it handles the F1 to F10 control keys, counts the recorded frame and, during playback, reads the
 * next record that the other two then hand back. While recording, any change in keys, pad or mouse
 * writes the run that came before it and marks which parts changed. A record holds only those
 * parts, and playback carries the rest over from the previous record. Recording and playback both
 * start from a fresh InputRecordState, so unflagged parts of the first record hold the same
 * defaults on both sides.
 */
using Common;
using Common.gamestate;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProjectMage.hud;
namespace ProjectMage.gamestate
{
    class GameInputRecorder
    {
        /// <summary>
        /// The record being built or just read: the flags of the parts that changed, how long the
        /// run lasted, and the full current key, mouse and pad state, which the unflagged parts of
        /// the next record inherit.
        /// </summary>
        private class InputRecordState
        {
            /// <summary>
            /// Bit set of the RECORD_DATA_ values; zero means no change is pending, and WriteState
            /// then writes nothing.
            /// </summary>
            public byte recordDataFlags;
            /// <summary>
            /// Counts the frames after the change that began the run; UpdateKeys increments it, and
            /// the change handlers take back the ending frame before writing.
            /// </summary>
            public UInt32 frames;
            /// <summary>
            /// Written as a single byte, so UpdateKeys caps the recorded list at 255 keys.
            /// </summary>
            public int keyCount;
            /// <summary>
            /// Replaced by a new list on each key change while recording; cleared and refilled when
            /// a record is read.
            /// </summary>
            public List<Keys> keys = new List<Keys>(128); //Allocating enough
            public MouseState mState;
            public GamePadState gps;
        }

        /// <summary>
        /// A single buffer serves recording and playback: 1000 * 100 * 100 = 10,000,000 bytes.
        /// Loading a slot overwrites whatever was recorded.
        /// </summary>
        private static byte[] stateByteArray = new byte[1000 * 100 * 100];
        /// <summary>
        /// Reader and writer sit on this one stream and share its Position, so StartRecording and
        /// LoadRecording each rewind it to 0 before use.
        /// </summary>
        private static MemoryStream stateStream = new MemoryStream(stateByteArray);
        private static BinaryReader br = new BinaryReader(stateStream);
        private static BinaryWriter bw = new BinaryWriter(stateStream);
        /// <summary>
        /// Number of valid bytes after a load; ReadNextState stops at it rather than at the end of
        /// the buffer.
        /// </summary>
        private static int stateSize = 0;

        /// <summary>
        /// One bit per part of the input. WriteState and ReadNextState handle the parts in this
        /// same order, which is the record layout after the flags byte and the UInt32 frame count.
        /// </summary>
        private const byte RECORD_DATA_KEYS = 1;
        private const byte RECORD_DATA_MOUSE_BUTTONS = 2;
        private const byte RECORD_DATA_MOUSE_POS = 4;
        private const byte RECORD_DATA_GAMEPAD_BUTTONS = 8;
        private const byte RECORD_DATA_GAMEPAD_LEFT_STICK = 16;
        private const byte RECORD_DATA_GAMEPAD_RIGHT_STICK = 32;
        private const byte RECORD_DATA_GAMEPAD_LEFT_TRIGGER = 64;
        private const byte RECORD_DATA_GAMEPAD_RIGHT_TRIGGER = 128;

        /// <summary>
        /// The index in these arrays is the slot number, so F1 and F5 both use slot 0, the file
        /// 0.rec.
        /// </summary>
        private static Keys[] startRecordButtons = { Keys.F1, Keys.F2, Keys.F3, Keys.F4 };
        private static Keys[] playButtons = { Keys.F5, Keys.F6, Keys.F7, Keys.F8 };
        private static Keys slowMoButton = Keys.F9;
        private static Keys fastForwardButton = Keys.F10;

        /// <summary>
        /// StartRecording and StartPlayback each create a fresh one; it is null until one of them
        /// runs.
        /// </summary>
        private static InputRecordState inputRecording;

        private static bool isRecordng;

        public static bool isPlayingBack;

        private static int recordSlot;

        /// <summary>
        /// Frames left to hold the record being played back.
        /// </summary>
        private static uint playbackFrames;

        /// <summary>
        /// Each control's held state from the last frame, so an action fires only on the frame its
        /// key goes down.
        /// </summary>
        private static bool isStartRecordPressed;
        private static bool isPlayPressed;
        private static bool isSlowMoPressed;
        private static bool isFastForwardPressed;

        public enum PlaybackSpeeds
        {
            Normal = 0,
            Slow,
            Fast
        }

        /// <summary>
        /// Changed only during playback by F9 and F10, and reset to Normal when playback starts or
        /// stops.
        /// </summary>
        public static PlaybackSpeeds PlaybackSpeed;

        /// <summary>
        /// With every flag set and 255 keys, a record takes 1 + 4 + 1 + 255*4 + 2 + 8 + 15 + 8 + 8
        /// + 4 + 4 = 1075 bytes, so the 5000-byte margin leaves room for any record. Once the
        /// margin is reached, nothing is written and the pending flags and frames stay as they are.
        /// </summary>
        private static void WriteState()
        {
            if (inputRecording.recordDataFlags != 0 && bw.BaseStream.Position < stateByteArray.Length - 5000)
            {
                try
                {
                    bw.Write(inputRecording.recordDataFlags);
                    bw.Write(inputRecording.frames);

                    if ((inputRecording.recordDataFlags & RECORD_DATA_KEYS) != 0)
                    {
                        // The count is cast to a byte; the 255-key cap in UpdateKeys keeps it from
                        // wrapping.
                        bw.Write((byte)inputRecording.keyCount);
                        for (int i = 0; i < inputRecording.keyCount; i++)
                        {
                            bw.Write((int)inputRecording.keys[i]);
                        }
                    }

                    if ((inputRecording.recordDataFlags & RECORD_DATA_MOUSE_BUTTONS) != 0)
                    {
                        // Only the left and right buttons are stored; ReadNextState rebuilds the
                        // other mouse buttons as released.
                        bw.Write(inputRecording.mState.LeftButton == ButtonState.Pressed);
                        bw.Write(inputRecording.mState.RightButton == ButtonState.Pressed);
                    }

                    if ((inputRecording.recordDataFlags & RECORD_DATA_MOUSE_POS) != 0)
                    {
                        bw.Write(inputRecording.mState.Position.X);
                        bw.Write(inputRecording.mState.Position.Y);
                    }



                    if ((inputRecording.recordDataFlags & RECORD_DATA_GAMEPAD_BUTTONS) != 0)
                    {
                        // Fifteen booleans of one byte each, in a fixed order that ReadNextState
                        // reads back the same way.
                        bw.Write(inputRecording.gps.DPad.Up == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.DPad.Down == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.DPad.Left == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.DPad.Right == ButtonState.Pressed);

                        bw.Write(inputRecording.gps.Buttons.A == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.Buttons.B == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.Buttons.Back == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.Buttons.BigButton == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.Buttons.LeftShoulder == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.Buttons.LeftStick == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.Buttons.RightShoulder == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.Buttons.RightStick == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.Buttons.Start == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.Buttons.X == ButtonState.Pressed);
                        bw.Write(inputRecording.gps.Buttons.Y == ButtonState.Pressed);
                    }

                    if ((inputRecording.recordDataFlags & RECORD_DATA_GAMEPAD_LEFT_STICK) != 0)
                    {
                        bw.Write(inputRecording.gps.ThumbSticks.Left.X);
                        bw.Write(inputRecording.gps.ThumbSticks.Left.Y);
                    }

                    if ((inputRecording.recordDataFlags & RECORD_DATA_GAMEPAD_RIGHT_STICK) != 0)
                    {
                        bw.Write(inputRecording.gps.ThumbSticks.Right.X);
                        bw.Write(inputRecording.gps.ThumbSticks.Right.Y);
                    }

                    if ((inputRecording.recordDataFlags & RECORD_DATA_GAMEPAD_LEFT_TRIGGER) != 0)
                    {
                        bw.Write(inputRecording.gps.Triggers.Left);
                    }

                    if ((inputRecording.recordDataFlags & RECORD_DATA_GAMEPAD_RIGHT_TRIGGER) != 0)
                    {
                        bw.Write(inputRecording.gps.Triggers.Right);
                    }

                    // Cleared so the next change starts a new record that holds only its own
                    // parts.
                    inputRecording.recordDataFlags = 0;
                    inputRecording.frames = 0;
                }
                catch (Exception e)
                {
                    // A write failure ends recording without saving it; the bytes written so far
                    // stay in the buffer.
                    GameConsole.WriteLine(e.Message, true);
                    GameConsole.WriteLine("Stopping input recording becaue of error.", true);
                    isRecordng = false;
                }
            }
            else if (inputRecording.recordDataFlags == 0)
            {
                // The first change of a recording writes no record: the frames before it are
                // dropped, not added to the run that change begins.
                inputRecording.frames = 0;
            }
        }

        public static bool IsEnabled()
        {
            return isPlayingBack || isRecordng;
        }

        /// <summary>
        /// Builds a slot file's path in a recordings folder under the platform save path, creating
        /// the folder when it is absent; slot 2 gives 2.rec.
        /// </summary>
        private static String GetPath(int slot)
        {
            String path = Path.Combine(PlatformMgr.Instance.GetSavePath(), "recordings");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return Path.Combine(path, slot.ToString() + ".rec");
        }

        /// <summary>
        /// Writes the buffer from its start up to the writer's position, replacing any earlier file
        /// for that slot. The local writer shadows the static one, so the length is read from
        /// GameInputRecorder.bw explicitly.
        /// </summary>
        private static void SaveRecording(int slot)
        {
            try
            {
                using (BinaryWriter bw = new BinaryWriter(File.Open(GetPath(slot), FileMode.Create)))
                {
                    bw.Write(stateByteArray, 0, (int)(GameInputRecorder.bw.BaseStream.Position));
                }
            }
            catch (Exception e)
            {
                GameConsole.WriteLine(e.Message, true);
            }
        }

        /// <summary>
        /// Fills the buffer from the slot file with a single Read call and rewinds the shared
        /// stream. On failure stateSize keeps the 0 that StartPlayback set, so the first
        /// ReadNextState returns false and playback stops at once.
        /// </summary>
        private static void LoadRecording(int slot)
        {
            try
            {
                using (FileStream fs = File.Open(GetPath(slot), FileMode.Open))
                {
                    stateSize = fs.Read(stateByteArray, 0, stateByteArray.Length);
                    br.BaseStream.Position = 0;
                }
            }
            catch (Exception e)
            {
                GameConsole.WriteLine(e.Message, true);
            }
        }

        /// <summary>
        /// Reads one record in the order WriteState wrote it and rebuilds the current state. Each
        /// part without a flag keeps its value from the previous record, which is why every local
        /// starts from inputRecording. Returns false once the stream reaches stateSize.
        /// </summary>
        private static bool ReadNextState()
        {
            if (br.BaseStream.Position < stateSize)
            {
                inputRecording.recordDataFlags = br.ReadByte();
                inputRecording.frames = br.ReadUInt32();

                if ((inputRecording.recordDataFlags & RECORD_DATA_KEYS) != 0)
                {
                    inputRecording.keyCount = br.ReadByte();
                    // A keys part holds the full list, so the old list is replaced rather than
                    // merged; when the keys flag is absent, the previous list stays.
                    inputRecording.keys.Clear();
                    for (int i = 0; i < inputRecording.keyCount; i++)
                    {
                        inputRecording.keys.Add((Keys)br.ReadInt32());
                    }
                }


                bool leftMouseDown = inputRecording.mState.LeftButton == ButtonState.Pressed;
                bool rightMouseDown = inputRecording.mState.RightButton == ButtonState.Pressed;

                if ((inputRecording.recordDataFlags & RECORD_DATA_MOUSE_BUTTONS) != 0)
                {
                    leftMouseDown = br.ReadBoolean();
                    rightMouseDown = br.ReadBoolean();
                }

                Point mousePos = inputRecording.mState.Position;

                if ((inputRecording.recordDataFlags & RECORD_DATA_MOUSE_POS) != 0)
                {
                    mousePos = new Point(br.ReadInt32(), br.ReadInt32());
                }

                // The scroll value is 0 and the middle and extra buttons are released, since
                // records hold neither.
                inputRecording.mState = new MouseState(mousePos.X, mousePos.Y, 0, leftMouseDown ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, rightMouseDown ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released);


                bool up = inputRecording.gps.DPad.Up == ButtonState.Pressed;
                bool down = inputRecording.gps.DPad.Down == ButtonState.Pressed;
                bool left = inputRecording.gps.DPad.Left == ButtonState.Pressed;
                bool right = inputRecording.gps.DPad.Right == ButtonState.Pressed;

                bool a = inputRecording.gps.Buttons.A == ButtonState.Pressed;
                bool b = inputRecording.gps.Buttons.B == ButtonState.Pressed;
                bool back = inputRecording.gps.Buttons.Back == ButtonState.Pressed;
                bool bigButton = inputRecording.gps.Buttons.BigButton == ButtonState.Pressed;
                bool leftShoulder = inputRecording.gps.Buttons.LeftShoulder == ButtonState.Pressed;
                bool leftStick = inputRecording.gps.Buttons.LeftStick == ButtonState.Pressed;
                bool rightShoulder = inputRecording.gps.Buttons.RightShoulder == ButtonState.Pressed;
                bool rightStick = inputRecording.gps.Buttons.RightStick == ButtonState.Pressed;
                bool start = inputRecording.gps.Buttons.Start == ButtonState.Pressed;
                bool x = inputRecording.gps.Buttons.X == ButtonState.Pressed;
                bool y = inputRecording.gps.Buttons.Y == ButtonState.Pressed;

                if ((inputRecording.recordDataFlags & RECORD_DATA_GAMEPAD_BUTTONS) != 0)
                {
                    up = br.ReadBoolean();
                    down = br.ReadBoolean();
                    left = br.ReadBoolean();
                    right = br.ReadBoolean();

                    a = br.ReadBoolean();
                    b = br.ReadBoolean();
                    back = br.ReadBoolean();
                    bigButton = br.ReadBoolean();
                    leftShoulder = br.ReadBoolean();
                    leftStick = br.ReadBoolean();
                    rightShoulder = br.ReadBoolean();
                    rightStick = br.ReadBoolean();
                    start = br.ReadBoolean();
                    x = br.ReadBoolean();
                    y = br.ReadBoolean();
                }

                float leftX = inputRecording.gps.ThumbSticks.Left.X;
                float leftY = inputRecording.gps.ThumbSticks.Left.Y;
                if ((inputRecording.recordDataFlags & RECORD_DATA_GAMEPAD_LEFT_STICK) != 0)
                {
                    leftX = br.ReadSingle();
                    leftY = br.ReadSingle();
                }

                float rightX = inputRecording.gps.ThumbSticks.Right.X;
                float rightY = inputRecording.gps.ThumbSticks.Right.Y;
                if ((inputRecording.recordDataFlags & RECORD_DATA_GAMEPAD_RIGHT_STICK) != 0)
                {
                    rightX = br.ReadSingle();
                    rightY = br.ReadSingle();
                }

                float leftTrigger = inputRecording.gps.Triggers.Left;
                if ((inputRecording.recordDataFlags & RECORD_DATA_GAMEPAD_LEFT_TRIGGER) != 0)
                {
                    leftTrigger = br.ReadSingle();
                }
                float rightTrigger = inputRecording.gps.Triggers.Right;
                if ((inputRecording.recordDataFlags & RECORD_DATA_GAMEPAD_RIGHT_TRIGGER) != 0)
                {
                    rightTrigger = br.ReadSingle();
                }

                // The fifteen button booleans are folded back into one Buttons bit set, where a
                // false button adds 0 to the OR.
                inputRecording.gps = new GamePadState(new GamePadThumbSticks(new Vector2(leftX, leftY), new Vector2(rightX, rightY)),
                    new GamePadTriggers(leftTrigger, rightTrigger),
                    new GamePadButtons((a ? Buttons.A : 0) | (b ? Buttons.B : 0) | (back ? Buttons.Back : 0) | (bigButton ? Buttons.BigButton : 0) |
                                            (leftShoulder ? Buttons.LeftShoulder : 0) | (leftStick ? Buttons.LeftStick : 0) | (rightShoulder ? Buttons.RightShoulder : 0) | (rightStick ? Buttons.RightStick : 0) | (start ? Buttons.Start : 0) | (x ? Buttons.X : 0) | (y ? Buttons.Y : 0)),
                    new GamePadDPad(up ? ButtonState.Pressed : ButtonState.Released, down ? ButtonState.Pressed : ButtonState.Released, left ? ButtonState.Pressed : ButtonState.Released, right ? ButtonState.Pressed : ButtonState.Released)
                    );

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs first in each frame's input. The control keys act on their press: F1 to F4 start
        /// recording into their slot (any of them again stops and saves it), F5 to F8 play their
        /// slot back (again stops it), F9 and F10 switch playback to slow or fast and back. While
        /// recording, the frame is counted and the held keys other than the control keys are
        /// recorded; while playing back, a record is read whenever the previous one has been held
        /// for its frames, and the replayed keys replace the live ones.
        /// </summary>
        public static void UpdateKeys(ref KeyboardState ks)
        {
            // A ref parameter cannot be captured by a lambda, so the live state is copied for the
            // FindIndex predicates.
            KeyboardState live = ks;
            // FindIndex returns the first held key in array order, so holding F1 and F3 picks slot
            // 0; -1 means none is held.
            int recordPressed = Array.FindIndex(startRecordButtons, k => live.IsKeyDown(k));
            if (recordPressed > -1 && !isStartRecordPressed)
            {
                // While recording, any of F1 to F4 stops it, whatever slot that key names.
                if (isRecordng)
                {
                    StopRecording();
                }
                else
                {
                    StartRecording(recordPressed);
                }
            }
            isStartRecordPressed = recordPressed > -1;

            int playPressed = Array.FindIndex(playButtons, k => live.IsKeyDown(k));
            if (playPressed > -1 && !isPlayPressed)
            {
                if (isPlayingBack)
                {
                    StopPlayback();
                }
                else
                {
                    StartPlayback(playPressed);
                }
            }
            isPlayPressed = playPressed > -1;

            // The toggle acts only during playback, but the held state is tracked at all times, so
            // a key already held when playback starts toggles nothing until it is pressed again.
            if (ks.IsKeyDown(slowMoButton) && !isSlowMoPressed && isPlayingBack)
            {
                // Slow and Fast replace each other; pressing the active one again returns to
                // Normal.
                PlaybackSpeed = PlaybackSpeed == PlaybackSpeeds.Slow ? PlaybackSpeeds.Normal : PlaybackSpeeds.Slow;
            }
            isSlowMoPressed = ks.IsKeyDown(slowMoButton);

            if (ks.IsKeyDown(fastForwardButton) && !isFastForwardPressed && isPlayingBack)
            {
                PlaybackSpeed = PlaybackSpeed == PlaybackSpeeds.Fast ? PlaybackSpeeds.Normal : PlaybackSpeeds.Fast;
            }
            isFastForwardPressed = ks.IsKeyDown(fastForwardButton);

            if (isRecordng)
            {
                // Frames are counted only here, so when UpdateGamePad and UpdateMouse take back
                // the current frame, they rely on this having run first.
                inputRecording.frames++;

                List<Keys> keys = new List<Keys>();
                foreach (Keys k in ks.GetPressedKeys())
                {
                    // Control keys are left out, so the recording holds only game input; the 255
                    // cap matches the byte count that WriteState writes.
                    if (!IsControlKey(k) && keys.Count < 255)
                    {
                        keys.Add(k);
                    }
                }
                // The comparison is order-sensitive.
                if (!keys.SequenceEqual(inputRecording.keys))
                {
                    // As for the pad and mouse, a change ends the previous run.
                    if (inputRecording.frames != 0)
                    {
                        // Example: a key goes down on frame 1 and up on frame 3. Frame 1 writes
                        // nothing, because WriteState only zeroes frames. Frame 2 makes frames 1.
                        // Frame 3 makes it 2, takes it back to 1 and writes the key record with
                        // frames 1, which playback holds for 2 frames.
                        inputRecording.frames--;
                        WriteState();
                    }
                    // The write cleared the flags, so the new record starts with only the keys
                    // part set.
                    inputRecording.recordDataFlags |= RECORD_DATA_KEYS;
                    inputRecording.keys = keys;
                    inputRecording.keyCount = keys.Count;
                }
            }

            if (isPlayingBack)
            {
                // A record holds its state for the frames it counted plus the frame that ended it.
                if (playbackFrames == 0)
                {
                    if (ReadNextState())
                    {
                        playbackFrames = inputRecording.frames + 1;
                    }
                    else
                    {
                        // At the end of the data, playback stops and this frame keeps the live
                        // keys.
                        StopPlayback();
                        return;
                    }
                }
                playbackFrames--;
                // The game sees only the recorded keys; live control keys were already acted on
                // above.
                ks = new KeyboardState(inputRecording.keys.ToArray());
            }
        }

        private static bool IsControlKey(Keys k)
        {
            return Array.IndexOf(startRecordButtons, k) > -1 || Array.IndexOf(playButtons, k) > -1 || k == slowMoButton || k == fastForwardButton;
        }

        /// <summary>
        /// Starting a recording ends any playback and rewinds the writer, so the new recording
        /// overwrites the buffer from its start.
        /// </summary>
        private static void StartRecording(int slot)
        {
            if (isPlayingBack)
            {
                StopPlayback();
            }
            inputRecording = new InputRecordState();
            bw.BaseStream.Position = 0;
            recordSlot = slot;
            isRecordng = true;
            GameConsole.WriteLine("Recording input into slot " + slot, true);
        }

        /// <summary>
        /// The run still pending is written before the buffer is saved to the slot.
        /// </summary>
        private static void StopRecording()
        {
            WriteState();
            isRecordng = false;
            SaveRecording(recordSlot);
            GameConsole.WriteLine("Input recording saved to slot " + recordSlot, true);
        }

        /// <summary>
        /// An active recording is stopped and saved first, so switching straight to playback keeps
        /// it.
        /// </summary>
        private static void StartPlayback(int slot)
        {
            if (isRecordng)
            {
                StopRecording();
            }
            // Cleared so that a failed load leaves nothing to read.
            stateSize = 0;
            LoadRecording(slot);
            inputRecording = new InputRecordState();
            playbackFrames = 0;
            PlaybackSpeed = PlaybackSpeeds.Normal;
            isPlayingBack = true;
            GameConsole.WriteLine("Playing input from slot " + slot, true);
        }

        /// <summary>
        /// The loaded data stays in the buffer; starting playback again reloads it from the file.
        /// </summary>
        private static void StopPlayback()
        {
            isPlayingBack = false;
            PlaybackSpeed = PlaybackSpeeds.Normal;
            GameConsole.WriteLine("Input playback stopped", true);
        }

        /// <summary>
        /// Records pad changes. During playback it replaces the live pad state with the one
        /// UpdateKeys read this frame.
        /// </summary>
        public static void UpdateGamePad(ref GamePadState gps)
        {
            if (isRecordng)
            {
                // A fresh InputRecordState holds a default pad state, so the first live state that
                // differs from it is recorded with every part that differs flagged.
                if (inputRecording.gps != gps)
                {
                    // frames is 0 here when UpdateKeys already wrote a record this frame, so no
                    // second record is written and the pad flags join the new keys record.
                    if (inputRecording.frames != 0)
                    {
                        inputRecording.frames--;
                        WriteState();
                    }

                    // Buttons and D-pad share one flag and are always written together.
                    if ((inputRecording.gps.Buttons != gps.Buttons || inputRecording.gps.DPad != gps.DPad))
                    {
                        inputRecording.recordDataFlags |= RECORD_DATA_GAMEPAD_BUTTONS;
                    }

                    if (inputRecording.gps.ThumbSticks.Left != gps.ThumbSticks.Left)
                    {
                        inputRecording.recordDataFlags |= RECORD_DATA_GAMEPAD_LEFT_STICK;
                    }

                    if (inputRecording.gps.ThumbSticks.Right != gps.ThumbSticks.Right)
                    {
                        inputRecording.recordDataFlags |= RECORD_DATA_GAMEPAD_RIGHT_STICK;
                    }

                    if (inputRecording.gps.Triggers.Left != gps.Triggers.Left)
                    {
                        inputRecording.recordDataFlags |= RECORD_DATA_GAMEPAD_LEFT_TRIGGER;
                    }

                    if (inputRecording.gps.Triggers.Right != gps.Triggers.Right)
                    {
                        inputRecording.recordDataFlags |= RECORD_DATA_GAMEPAD_RIGHT_TRIGGER;
                    }
                    // Stored whole, so the parts that did not change still hold the latest values
                    // for the next comparison.
                    inputRecording.gps = gps;
                }
            }

            if (isPlayingBack)
            {
                gps = inputRecording.gps;
            }
        }

        /// <summary>
        /// Follows the same scheme as UpdateGamePad, with flags only for the left and right buttons
        /// and for the position.
        /// </summary>
        public static void UpdateMouse(ref MouseState mState)
        {
            if (isRecordng)
            {
                if (inputRecording.mState != mState)
                {
                    // A nonzero count means no record was written yet this frame, so the run that
                    // just ended is written before this change's flags are set.
                    if (inputRecording.frames != 0)
                    {
                        inputRecording.frames--;
                        WriteState();
                    }

                    if ((inputRecording.mState.LeftButton != mState.LeftButton || inputRecording.mState.RightButton != mState.RightButton))
                    {
                        inputRecording.recordDataFlags |= RECORD_DATA_MOUSE_BUTTONS;
                    }

                    if (inputRecording.mState.Position != mState.Position)
                    {
                        inputRecording.recordDataFlags |= RECORD_DATA_MOUSE_POS;
                    }

                    inputRecording.mState = mState;
                }
            }

            if (isPlayingBack)
            {
                // Replays the mouse state that ReadNextState rebuilt, with the cursor at the
                // recorded position.
                mState = inputRecording.mState;
            }
        }
    }
}
