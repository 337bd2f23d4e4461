/*
 * Animates and tracks the runes the player places into numbered mission slots, and builds a
 * cooperative matchmaking word from coop rune slots. AssignRune is the entry point. On the host it
 * updates this player and, in local coop, the other player, and it always raises a network event.
 * AssignRuneInternal keeps runeSlot in step with the RuneTravel entries, which fly a rune between
 * its box and a slot. SetCoopState turns the coop slots into letters and starts or cancels lobby
 * hosting or searching through NetworkMgr.
 */
using System;

using Common;

using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hud;

using Seltenix.UIFormat;
using NetworkingCommon;

namespace ProjectMage.player
{
	public class PlayerRunes
	{
		static Rand Rand = new Rand();

		/*Mission runes*/

		public struct RuneTravel
		{
			public int img; //idx in UIRender.itemsTex runes
			public int slot; //mission slot idx

			public Vector2 boxLoc;
			public float boxSize;

			public Vector2 origin;
			public Vector2 destination;

			public float originSize;
			public float destinationSize;

			public bool alphabet;

			public bool active;
			public float frame;

			/// <summary>
			/// frame counts down from 1 at 3 per second, so a flight lasts about a third of a
			/// second before the entry goes inactive.
			/// </summary>
			public void Update(float frameTime)
			{
                frame -= frameTime*3;
                if (frame <= 0)
                {
                    active = false;
                }
            }

			public void Draw()
			{
				// progress runs from 0 to 1.5. The last third holds the rune at its destination
				// while a shake offset and rotation shrink to zero at 1.5.
				float progress = (1-frame)*1.5f;
				Vector2 off = new Vector2();
				float phaseR = 0;

				if (progress>1)
				{
					off = ((1.5f-progress)*Rand.GetRandomVec2(-1f,1f,-1f,1f))*(destinationSize)*20f;

					phaseR = ((1.5f-progress)*Rand.GetRandomFloat(-1f,1f));
					progress=1;
				}

				// Cosine easing maps progress 0..1 to 0..1 with slow start and end. The sin term
				// lifts the rune into an arc that peaks halfway.
				float l = (float)(Math.Cos(progress*Math.PI)*-.5f+.5f);
				Vector2 shadowVec = origin + (destination-origin)*l + off + (new Vector2(-1,-1)*(float)Math.Sin(progress*Math.PI)*-(destinationSize+originSize)*20f);

				// Alphabet runes and mission runes come from different rows of the same items
				// texture, 128 pixels per cell, indexed by img.
				Rectangle rec = alphabet ? new Rectangle(128+img*128,1024,128,128) : new Rectangle(1024+img*128,0,128,128);

				SpriteTools.sprite.Draw(UIRender.itemsTex,
					shadowVec,
					rec,
					new Color(0f,0f,0f,0.5f),
					phaseR,
					new Vector2(64f,64f),
					((originSize+(destinationSize-originSize)*(progress)))*(new Vector2(1f,1f))*.9f,
					SpriteEffects.None,
					1f);

				// The shadow drifts diagonally while the rune rises straight up 2.5 times as far,
				// which separates them mid-flight.
				Vector2 runeVec = origin + (destination-origin)*l + off + new Vector2(0, (float)Math.Sin(progress*Math.PI)*-(destinationSize+originSize)*50f);
				SpriteTools.sprite.Draw(UIRender.itemsTex,
					runeVec,
					rec,
					new Color(1f,1f,1f,1f),
					phaseR,
					new Vector2(64f,64f),
					((originSize+(destinationSize-originSize)*(progress)))*(new Vector2(1f,1)),
					SpriteEffects.None,
					1f);
            }
		}

		/// <summary>
		/// Indexed by rune idx. runeSlot's values point into this array.
		/// </summary>
		public RuneTravel[] runeTravel;

		public int[] runeSlot;//maps slot idx to rune idx, -1 is no rune
		public Vector2[] runeSlotVec;
		public float[] runeSlotSize;

		/*Coop runes*/

		public RuneTravel[] coopRuneTravel;

		public int[] coopRuneSlot;//holds alphabet representation
		public Vector2[] coopRuneSlotVec;
		public float[] coopRuneSlotSize;

		public string coopWord;
		public int coopState;

		public const int COOP_STATE_NONE = 0;
		public const int COOP_STATE_HOSTING = 1;
		public const int COOP_STATE_JOINING = 2;

		Player p;

		public PlayerRunes(Player p)
		{
			this.p = p;
		}

		/// <summary>
		/// Clients do not change slots locally here. They rely on the network event, which is sent
		/// on every call.
		/// </summary>
		public void AssignRune(int slotIdx, int runeIdx)
		{
            if (NetworkMgr.Instance.IsHost())
            {
                AssignRuneInternal(slotIdx, runeIdx);

                if (PlayerMgr.IsLocalCoopMode())
                {
                    Player p2 = PlayerMgr.GetOtherPlayer(p);
                    p2.runes.AssignRuneInternal(slotIdx, runeIdx);
                }
            }

            NetworkEvents.OnAssignRune(slotIdx, runeIdx);
        }

        /// <summary>
        /// A negative slotIdx is ignored. A runeIdx of -1 just empties the slot.
        /// </summary>
        public void AssignRuneInternal(int slotIdx, int runeIdx)
        {
            if (slotIdx < 0)
            {
                return;
            }

            // Any rune already in the slot is sent flying back to its box from the slot's
            // position.
            if (runeSlot[slotIdx] > -1)
            {
                int runeToClear = runeSlot[slotIdx];
                runeTravel[runeToClear].destination = runeTravel[runeToClear].boxLoc;
                runeTravel[runeToClear].destinationSize = runeTravel[runeToClear].boxSize;
                runeTravel[runeToClear].origin = runeSlotVec[slotIdx];
                runeTravel[runeToClear].originSize = runeSlotSize[slotIdx];
                runeTravel[runeToClear].frame = 1.0f;
                runeTravel[runeToClear].alphabet = false;
                runeTravel[runeToClear].active = true;
            }

            if (runeIdx > -1)
            {
                // A rune still mid-flight keeps its current origin instead of restarting from the
                // box.
                if (!runeTravel[runeIdx].active)
                {
                    runeTravel[runeIdx].origin = runeTravel[runeIdx].boxLoc;
                    runeTravel[runeIdx].originSize = runeTravel[runeIdx].boxSize;
                }

                runeTravel[runeIdx].destination = runeSlotVec[slotIdx];
                runeTravel[runeIdx].destinationSize = runeSlotSize[slotIdx];
                runeTravel[runeIdx].slot = slotIdx;
                runeTravel[runeIdx].frame = 1.0f;
                runeTravel[runeIdx].alphabet = false;
                runeTravel[runeIdx].active = true;
            }

            runeSlot[slotIdx] = runeIdx;
        }

		/// <summary>
		/// Only the slot mapping is cleared. RuneTravel entries keep animating to completion.
		/// </summary>
		public void KillMissionRunes()
		{
			if (runeSlot != null)
			{
				for (int i=0; i<runeSlot.Length; i++)
				{
					runeSlot[i]=-1;
				}
			}
		}

		public void KillCoopRunes()
		{
			if (coopRuneSlot != null)
			{
				for (int i=0; i<coopRuneSlot.Length; i++)
				{
					coopRuneSlot[i]=-1;
				}
			}

			SetCoopState(COOP_STATE_NONE);
		}

		/// <summary>
		/// Returns false only when a non-NONE state is asked for and the slots spell no word. In
		/// that case coopState is left unchanged.
		/// </summary>
		public bool SetCoopState(int state)
		{
			if (state == COOP_STATE_NONE)
			{
				// Lobby teardown runs only on a local host outside remote coop. Otherwise just the
				// state is cleared.
				if (NetworkMgr.Instance.IsHost() && !NetworkMgr.Instance.IsRemoteCoopMode())
				{
					if (coopState == COOP_STATE_HOSTING)
					{
						GameConsole.WriteLine("Cooperative hosting has been cancelled.", true);
						NetworkMgr.Instance.LeaveLobby(false);
					}
					else if (coopState == COOP_STATE_JOINING)
					{
						GameConsole.WriteLine("Cooperative joining has been cancelled.", true);
						NetworkMgr.Instance.CancelFindLobbyOrPlayer();
					}
				}

				coopState = COOP_STATE_NONE;

				return true;
			}

			string s = "";
			for (int i=0; i<coopRuneSlot.Length; i++)
			{
				// Values 0..25 map to 'A'..'Z'. Anything else becomes a space, and Trim removes
				// only the outer spaces. For example, slots [-1,7,8,-1] give " HI ", which becomes
				// "HI".
				if (coopRuneSlot[i] > -1 && coopRuneSlot[i] < 26)
				{
					char c = Convert.ToChar((byte)coopRuneSlot[i] + 65);
					s += c;
				}
				else
				{
					s += " ";
				}
			}

			s = s.Trim();
			if (s.Length <= 0)
			{
				GameConsole.WriteLine("No word!", true);
				return false;
			}

			GameConsole.WriteLine("Coop word: ["+s+"]", true);
			coopWord=s;
			coopState = state;

			if (coopState == COOP_STATE_HOSTING)
			{
				// The word itself is passed as the lobby key, so host and joiner must spell the
				// same letters.
				NetworkMgr.Instance.CreateLobby(7, LobbyJoinability.Invisible, s);
			}
			else if (coopState == COOP_STATE_JOINING)
			{
				NetworkMgr.Instance.FindLobby(PlayerFactions.None, s, false);
			}

			return true;
		}
	}
}
