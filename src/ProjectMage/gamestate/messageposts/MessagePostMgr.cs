/*
 * Keeps a fixed pool of 32 message posts for the current map, filled from network-fetched messages
 * after each map load and from direct calls to AddMessage. OnMapLoad clears the pool and starts a
 * request, and Update polls for its result until it arrives, then ticks every live post. A shared
 * fade value, messageFrame, falls toward 0 while an arena is active and rises toward 3 otherwise.
 * Draw passes it to each post scaled by a third, and GetMessagePickup refuses pickups until it
 * reaches 2.
 */
using System.Collections.Generic;
using Common;
using ProjectMage.character;
using ProjectMage.spell;
using NetworkingCommon;

namespace ProjectMage.gamestate.messageposts
{
    public class MessagePostMgr
    {
        public MessagePost[] messagePost;
        public const int TOTAL_POSTS = 32;
        private Rand Rand;
        private bool isGettingMessages;
        private int map;
        private float messageFrame = 1.0f;

        public MessagePostMgr()
        {
            Rand = new Rand();

            messagePost = new MessagePost[TOTAL_POSTS];
            for (int a = 0; a < messagePost.Length; a++)
                messagePost[a] = new MessagePost();
        }

        /// <summary>
        /// Returns false if any of the first wordCount words is one of the two listed words; a null
        /// buffer passes.
        /// </summary>
        public static bool AllowMessage(int wordCount, short[] wordBuffer)
        {
            if (wordBuffer != null)
                for (int a = 0; a < wordCount; a++)
                    if (wordBuffer[a] == (short)Word.GabilBilahSenGibilLeblahPlah ||
                        wordBuffer[a] == (short)Word.KablooeyTurgleKzaankKollBleeple)
                        return false;
            return true;
        }

        public void AddMessage(Vector2 loc, int wordCount, int face, int type, short[] wordBuffer)
        {
            if (messagePost == null)
                return;

            if (type == 0 && !AllowMessage(wordCount, wordBuffer))
                return;

            // Slots are scanned in order. The first free slot takes the message, but an existing
            // post within 1000 units met earlier is replaced on a coin toss, and otherwise the
            // message is dropped. With all slots full and none near, nothing is added.
            for (int a = 0; a < messagePost.Length; a++)
                if (!messagePost[a].exists)
                {
                    messagePost[a].Init(loc, wordCount, face, type, wordBuffer);
                    return;
                }
                else if (Vector2.Distance(messagePost[a].loc, loc) < 1000)
                {
                    if (Rand.CoinToss(0.5f))
                        messagePost[a].Init(loc, wordCount, face, type, wordBuffer);
                    return;
                }
        }

        public void OnMapLoad(int newMap)
        {
            map = newMap;
            isGettingMessages = true;
            // Asks for one fewer than the pool size, 31 of 32.
            NetworkMgr.Instance.RequestTemporaryMessages(this.map, TOTAL_POSTS - 1);
            for (int a = 0; a < messagePost.Length; a++)
                messagePost[a].exists = false;
        }

        public void Update(float frameTime)
        {
            if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1)
            {
                if (messageFrame > 0) messageFrame -= frameTime; else messageFrame = 0;
            }
            else
            {
                if (messageFrame < 3) messageFrame += frameTime; else messageFrame = 3;
            }

            if (messagePost == null)
                return;

            List<TemporaryMessageEntry> messages;
            // The flag is cleared on the first successful fetch, so one response is used per map
            // load. Fetched messages are added as type 0, so AllowMessage filters them, and each
            // gets a random facing.
            if (isGettingMessages && NetworkMgr.Instance.GetTemporaryMessage(map, out messages))
            {
                isGettingMessages = false;
                for (int a = 0; a < messages.Count; a++)
                    AddMessage(messages[a].loc, messages[a].messageLength, Rand.CoinToss(0.5f) ? 1 : 0, 0, messages[a].message);
            }

            for (int a = 0; a < messagePost.Length; a++)
                if (messagePost[a].exists)
                    messagePost[a].Update(frameTime, Rand);
        }

        public void Draw()
        {
            if (messagePost == null)
                return;

            for (int a = 0; a < messagePost.Length; a++)
                if (messagePost[a].exists)
                    messagePost[a].Draw(messageFrame / 3.0f);
        }

        internal int GetMessagePickup(ProjectMage.character.Character c)
        {
            // Pickups wait until the fade is at least two thirds in.
            if (messageFrame < 2) return -1;
            float MESSAGE_RADIUS = 64.0f;
            Vector2 p = c.loc;
            // A character at X=100 facing 1 probes X=132, which lies inside a post at X=190 whose
            // box spans 126 to 254.
            if (c.face == 1) p.X += 32f; else p.X -= 32f;// Check the side the character is facing
            for (int a = 0; a < messagePost.Length; a++)
                if (messagePost[a].exists && messagePost[a].type == 0 && messagePost[a].frame > 1 &&
                    p.X > messagePost[a].loc.X - MESSAGE_RADIUS && p.X < messagePost[a].loc.X + MESSAGE_RADIUS &&
                    p.Y > messagePost[a].loc.Y - MESSAGE_RADIUS && p.Y < messagePost[a].loc.Y + MESSAGE_RADIUS)
                    return a;
            return -1;
        }
    }
}
