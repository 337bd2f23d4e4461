/*
 * Defines the request and response messages that test code exchanges with the game as JSON through
 * SimpleJSON. Each class sets its MessageType in its constructor. Request fields are written by
 * ToJson and read by FromJson, and both call the base method before adding their own keys. Result
 * fields go through ToResponse and FromResponse. The key strings in each writer and reader pair
 * must match exactly, or the value read back is lost. CharacterData is a shared record that
 * GameGetCharacters nests in its response array.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace TestMancer
{
    //Protocol messages
    public class GameHostCoop : TestMessage
    {
        /// <summary>
        /// Defaults to null here, whereas GameFindFame defaults its password to an empty string.
        /// </summary>
        public String Password = null;

        public GameHostCoop() : base()
        {
            MessageType = TestMessageType.Game_HostCoop;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            // Relies on SimpleJSON's implicit conversion from a node to a string.
            Password = obj["password"];
        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();

            result["password"] = Password;

            return result;
        }
    }

    public class GameFindFame : TestMessage
    {
        /// <summary>
        /// Faction is sent as a plain int, and these are the values the class names for it.
        /// </summary>
        public const int FACTION_NONE = 0;
        public const int FACTION_DAWNLIGHT = 2;
        public const int FACTION_SHROUD = 3;
        public const int FACTION_BLUEHEART = 4;
        public const int FACTION_SHERIFF = 5;
        public const int FACTION_OATHBOUND = 6;
        public const int FACTION_CHAOS_EATER = 7;
        public const int FACTION_SHADOW = 8;

        public int Faction;
        public String Password = "";

        public GameFindFame() : base()
        {
            MessageType = TestMessageType.Game_FindGame;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            // Both fields are overwritten by FromJson, so the empty-string default for Password
            // only holds for messages built in code.
            Faction = obj["faction"];
            Password = obj["password"];
        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();

            result["faction"] = Faction;
            result["password"] = Password;

            return result;
        }
    }

    public class GameHostDawn: TestMessage
    {
        public GameHostDawn() : base()
        {
            MessageType = TestMessageType.Game_HostDawn;
        }
    }

    public class GameGetMageCount : TestMessage
    {
        public int MageCount;

        public GameGetMageCount() : base()
        {
            MessageType = TestMessageType.Game_GetMageCount;
        }

        /// <summary>
        /// Adds mageCount on top of whatever the base response contains. FromResponse reads only
        /// this key and does not call the base method.
        /// </summary>
        public override JSONObject ToResponse()
        {
            JSONObject result = base.ToResponse();

            result["mageCount"] = MageCount;

            return result;
        }

        public override void FromResponse(JSONObject obj)
        {
            // Uses SimpleJSON's implicit int conversion.
            MageCount = obj["mageCount"];
        }

    }

    public class GameWarpToNearestMage : TestMessage
    {
        public GameWarpToNearestMage() : base()
        {
            MessageType = TestMessageType.Game_WarpToNearestMage;
        }
    }

    public class GameWarpToNearestBoss : TestMessage
    {
        public GameWarpToNearestBoss() : base()
        {
            MessageType = TestMessageType.Game_WarpToNearestBoss;
        }
    }

    public class GameSetInstaKill : TestMessage
    {
        public bool IsInstaKill;

        public GameSetInstaKill() : base()
        {
            MessageType = TestMessageType.Game_SetInstaKill;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            // Uses SimpleJSON's implicit bool conversion.
            IsInstaKill = obj["isInstaKill"];

        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();

            result["isInstaKill"] = IsInstaKill;

            return result;
        }
    }

    public class GameAddItem : TestMessage
    {
        public String ItemName;
        /// <summary>
        /// The default of 1 applies only to messages built in code, because FromJson assigns
        /// itemCount unconditionally.
        /// </summary>
        public int ItemCount = 1;

        public GameAddItem() : base()
        {
            MessageType = TestMessageType.Game_AddItem;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            ItemName = obj["itemName"];
            ItemCount = obj["itemCount"];

        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();

            result["itemName"] = ItemName;
            result["itemCount"] = ItemCount;

            return result;
        }
    }

    public class GameSetNetworkSimulation : TestMessage
    {
        /// <summary>
        /// These name the integer values carried in NetworkSimulation.
        /// </summary>
        public const int NetworkSimulation_None = 0;
        public const int NetworkSimulation_Great = 1;
        public const int NetworkSimulation_Good = 2;
        public const int NetworkSimulation_Poor = 3;
        public const int NetworkSimulation_VeryPoor = 4;

        public int NetworkSimulation;

        public GameSetNetworkSimulation() : base()
        {
            MessageType = TestMessageType.Game_SetNetworkSimulation;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            NetworkSimulation = obj["networkSimulation"];
        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();

            result["networkSimulation"] = NetworkSimulation;

            return result;
        }
    }

    public class GameGetFlags : TestMessage
    {
        /// <summary>
        /// Holds the returned flag strings. It is filled on the game side before ToResponse and
        /// refilled by FromResponse.
        /// </summary>
        public List<String> Flags = new List<string>();

        public GameGetFlags() : base()
        {
            MessageType = TestMessageType.Game_GetFlags;
        }

        public override JSONObject ToResponse()
        {
            JSONObject result = base.ToResponse();

            JSONArray flags = new JSONArray();

            // Copies each string into a JSON array, so the response carries the flags in list
            // order.
            foreach (var item in Flags)
            {
                flags.Add(item);
            }

            result["flags"] = flags;

            return result;
        }

        public override void FromResponse(JSONObject obj)
        {
            // Clears first, so calling FromResponse again replaces the list rather than appending
            // to it.
            Flags.Clear();

            foreach (JSONNode item in obj["flags"])
            {
                Flags.Add(item);
            }
        }
    }

    public class GameGetBossCount : TestMessage
    {
        public int BossCount;

        public GameGetBossCount() : base()
        {
            MessageType = TestMessageType.Game_GetBossCount;
        }

        public override JSONObject ToResponse()
        {
            JSONObject result = base.ToResponse();

            result["bossCount"] = BossCount;

            return result;
        }

        public override void FromResponse(JSONObject obj)
        {
            // Reads only bossCount and does not call the base method.
            BossCount = obj["bossCount"];
        }
    }

    public class GameResetMatchmakingCooldowns : TestMessage
    { 
		public GameResetMatchmakingCooldowns() : base()
        {
            MessageType = TestMessageType.Game_ResetMatchmakingCooldowns;
        }
    }

    public class GameEquipItem : TestMessage
    {
        public String ItemName;

        public GameEquipItem() : base()
        {
            MessageType = TestMessageType.Game_EquipItem;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            ItemName = obj["itemName"];

        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();

            result["itemName"] = ItemName;

            return result;
        }
    }

    public class GameUseItem : TestMessage
    {
        public String ItemName;

        public GameUseItem() : base()
        {
            MessageType = TestMessageType.Game_UseItem;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            ItemName = obj["itemName"];

        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();

            result["itemName"] = ItemName;

            return result;
        }
    }

    public class GameClearAllMonsters : TestMessage
    {
        public GameClearAllMonsters() : base()
        {
            MessageType = TestMessageType.Game_ClearAllMonsters;
        }
    }

    public class GameWarpToCharacter : TestMessage
    {
        public int CharIdx;

        public GameWarpToCharacter() : base()
        {
            MessageType = TestMessageType.Game_WarpToCharacter;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            // Uses the same "charIdx" key that CharacterData writes.
            CharIdx = obj["charIdx"];

        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();

            result["charIdx"] = CharIdx;

            return result;
        }

    }

    public class GameActivateCharacter : TestMessage
    {
        public int CharIdx;

        public GameActivateCharacter() : base()
        {
            MessageType = TestMessageType.Game_ActivateCharacter;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            CharIdx = obj["charIdx"];

        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();

            result["charIdx"] = CharIdx;

            return result;
        }

    }

    /// <summary>
    /// A flat record of one character's id, type, position, role flags and animation name. ToJson
    /// and FromJson must use the same keys.
    /// </summary>
    public class CharacterData
    {
        public int CharIdx;
        public int MonsterType;
        public float PosX, PosY;
        public bool IsMage, IsBoss;
        public String AnimName;

        public JSONObject ToJson()
        {
            JSONObject result = new JSONObject();

            result["charIdx"] = CharIdx;
            result["monsterType"] = MonsterType;
            result["posX"] = PosX;
            result["posY"] = PosY;
            result["isMage"] = IsMage;
            result["isBoss"] = IsBoss;
            result["animName"] = AnimName;

            return result;
        }

        public static CharacterData FromJson(JSONObject obj)
        {
            CharacterData result = new CharacterData();

            // Reads through the explicit AsInt, AsFloat and AsBool accessors, unlike the message
            // classes, which rely on implicit conversions.
            result.CharIdx = obj["charIdx"].AsInt;
            result.MonsterType = obj["monsterType"].AsInt;
            result.PosX = obj["posX"].AsFloat;
            result.PosY = obj["posY"].AsFloat;
            result.IsMage = obj["isMage"].AsBool;
            result.IsBoss = obj["isBoss"].AsBool;
            result.AnimName = obj["animName"];

            return result;
        }
    }

    public class GameGetCharacters : TestMessage
    {
        /// <summary>
        /// The values are distinct powers of two, so they can be combined. For example, IsHostile |
        /// IsBoss is 1 + 8 = 9, and that number is what gets sent.
        /// </summary>
        [Flags]
        public enum Filters
        {
            None = 0,
            IsHostile = 1,
            NotHostile = 2,
            IsMonster = 4,
            IsBoss = 8,
            IsMage = 16,
            IsSwitch = 32,
            CanOpen = 64,
        }

        public Filters FilterMask;
        public List<CharacterData> Characters = new List<CharacterData>();

        public GameGetCharacters() : base()
        {
            MessageType = TestMessageType.Game_GetCharacters;
        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();

            // Sends the mask as its integer value. FromJson casts it back, so combined flags
            // survive the round trip unchanged.
            result["filterMask"] = (int)FilterMask;

            return result;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            FilterMask = (Filters)obj["filterMask"].AsInt;
        }

        public override JSONObject ToResponse()
        {
            JSONObject result = base.ToResponse();

            JSONArray chars = new JSONArray();

            // Serialises each CharacterData in list order into the "characters" array.
            for (int i = 0; i < Characters.Count; i++)
            {
                chars.Add(Characters[i].ToJson());
            }

            result["characters"] = chars;

            return result;
        }

        public override void FromResponse(JSONObject obj)
        {
            // Clears first, so a repeated FromResponse call leaves only the characters from the
            // latest response.
            Characters.Clear();

            // Each array element is read as a JSON object and rebuilt through
            // CharacterData.FromJson.
            foreach (JSONObject item in obj["characters"].AsArray)
            {
                Characters.Add(CharacterData.FromJson(item));
            }
        }
    }

    public class GameSetFlag : TestMessage
    {
        public string Flag;
        /// <summary>
        /// Expected to hold one of the TARGET_* values below, sent as a plain int.
        /// </summary>
        public int TargetPlayers;

        public const int TARGET_BOTH = 0;
        public const int TARGET_MAIN = 1;
        public const int TARGET_COOP = 2;

        public GameSetFlag() : base()
        {
            MessageType = TestMessageType.Game_SetFlag;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);
            Flag = obj["flag"];
            TargetPlayers = obj["targetPlayers"];
        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();

            result["flag"] = Flag;
            result["targetPlayers"] = TargetPlayers;

            return result;
        }
    }
}
