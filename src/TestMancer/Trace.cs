/*
 * Defines the JSON messages passed between the game, a test server and test tools, built on
 * SimpleJSON. Each message derives from TestMessage and adds its own fields on top of the base
 * ToJson/FromJson for requests and ToResponse/FromResponse for replies. Most subclasses set their
 * MessageType in the constructor and call the base method first, so the type and sender handling
 * stays in one place. GameTrace also flattens any packet object into string fields by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NetworkingPlayFab;
using ProjectMage.Networking;
using SimpleJSON;
namespace TestMancer
{
    /// <summary>
    /// A part of the testing logic that is shared between Project Mancer and the Test Project, in addition
    /// to the test packets.
    /// </summary>
    public class TestClient
    {
        /// <summary>
        /// Id and platform pair for one connected client, as rebuilt from a ServerGetClientsMessage
        /// reply.
        /// </summary>
        public int ClientId;
        public string Platform;
        public TestClient(int clientId, string platform)
        {
            this.ClientId = clientId;
            this.Platform = platform;
        }
    }

    /// <summary>
    /// A common format between both clients and the server.
    /// </summary>
    public abstract class TestMessage
    {
        /// <summary>
        /// The type of message being sent.
        /// </summary>
        public TestMessageType MessageType;

        /// <summary>
        /// The sender of the message.
        /// </summary>
        public int ClientId;
       

        /// <summary>
        /// Serializes this message into json to send over the network.
        /// </summary>
        /// <returns></returns>
        public virtual JSONObject ToJson()
        {
            var json = new JSONObject();
            // The type is written as its integer enum value; FromJson does not read it back and
            // only takes the sender from "clientId".
            json["type"] = (int)MessageType;
            return json;
        }

        public virtual void FromJson(JSONObject obj)
        {
            this.ClientId = obj["clientId"];
        }

        /// <summary>
        /// Serializes this object into json when the game sends a response message back to the client.
        /// </summary>
        /// <returns></returns>
        public virtual JSONObject ToResponse()
        {
            var json = new JSONObject();
            json["type"] = (int)MessageType;
            return json;
        }

        /// <summary>
        /// Base replies carry nothing beyond the type, so by default nothing is read.
        /// </summary>
        public virtual void FromResponse(JSONObject obj)
        {
        }
    }

    /// <summary>
    /// Sent from either clients to the server to initialize and designate their name.
    /// </summary>
    public class ServerConnectMessage : TestMessage
    {
        /// <summary>
        /// The type of client connecting, since multiple tools need to connect to the test server.
        /// </summary>
        public int ClientType;

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            this.ClientType = obj["clientType"].AsInt;
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json["clientType"] = this.ClientType;
            return json;
        }
    }

    /// <summary>
    /// Sent exclusively by the AIController to get a list of all games currently connected. This includes the Unity instance
    /// though, which isnt really needed by the AI.
    /// </summary>
    public class ServerGetClientsMessage : TestMessage
    {
        public int ClientCount;
        public List<TestClient> TestClients;

        public ServerGetClientsMessage()
        {
            this.MessageType = TestMessageType.Server_GetClients;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            this.ClientCount = obj["clientCount"];
        }

        /// <summary>
        /// The reply carries two parallel arrays, and entry i of "clientIds" pairs with entry i of
        /// "platforms": ids [3, 7] with platforms ["a", "b"] give (3, "a") and (7, "b"). Arrays of
        /// different lengths throw before the list is replaced, leaving TestClients as it was.
        /// </summary>
        public override void FromResponse(JSONObject obj)
        {
            JSONArray clientIds = obj["clientIds"].AsArray;
            JSONArray platforms = obj["platforms"].AsArray;

            if (clientIds.Count != platforms.Count)
            {
                throw new Exception("Client and platform arrays were not the same length!");
            }

            this.TestClients = new List<TestClient>(clientIds.Count);

            for (int i = 0; i < clientIds.Count; ++i)
            {
                this.TestClients.Add(new TestClient(clientIds[i], platforms[i].Value));
            }
        }
        /// <summary>
        /// Only the count goes into the request; the client list is rebuilt from the reply.
        /// </summary>
        public override JSONObject ToJson()
        {
            var response = base.ToJson();
            response["clientCount"] = this.ClientCount;
            return response;
        }
    }

    /// <summary>
    /// This response is always recieved after the server gives a ServerGetClientsMessage.
    /// </summary>
    public class ServerReturnClientsMessage : TestMessage
    {
        public ServerReturnClientsMessage()
        {
            this.MessageType = TestMessageType.Server_ReturnClients;
        }
    }

    /// <summary>
    /// Carries one trace event from the game, its kind in TraceType and its details in Data.
    /// </summary>
    public class GameTrace : TestMessage
    {
        public enum TraceTypeEnum
        {
            InPacket,
            OutPacket,
            MatchmakingTicketCreated,
            MatchStatus,
            MatchFound
        }

        public TraceTypeEnum TraceType;
        /// <summary>
        /// Payload object; for packets SetData fills it.
        /// </summary>
        public JSONObject Data;

        public GameTrace()
        {
            this.MessageType = TestMessageType.Game_Trace;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            this.TraceType = (TraceTypeEnum)obj["traceType"].AsInt;
            this.Data = obj["data"].AsObject;
        }

        public override JSONObject ToJson()
        {
            var response = base.ToJson();
            response["traceType"] = (int)this.TraceType;
            response["data"] = this.Data;
            return response;
        }

        /// <summary>
        /// Rebuilds Data from every instance field of T, public or not. A field named "packetType"
        /// is unboxed as a byte, so it must hold one, and is stored under "name" as its PacketType
        /// name. Every other field goes in as its ToString text under its own name, and a null
        /// field value makes that call throw. Fields come from typeof(T), so when T is a base type,
        /// fields declared only on the runtime type are skipped.
        /// </summary>
        public void SetData<T>(T packet)
        {
            this.Data = new JSONObject();
            var fieldInfos = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            foreach (var t in fieldInfos)
            {
                if (t.Name == "packetType")
                {
                    var type = (PacketType)((byte)t.GetValue(packet));
                    Data["name"] = type.ToString();
                } else
                {
                    Data[t.Name] = t.GetValue(packet).ToString();
                }
            }
        }
    }
    public class GameGotoMenuMessage : TestMessage
    {
        public GameGotoMenuMessage()
        {
            this.MessageType = TestMessageType.Game_GotoMenu;
        }
    }
    public class GameEnableDebugger : TestMessage
    {
        public GameEnableDebugger()
        {
            this.MessageType = TestMessageType.Game_EnableDebugger;
        }
    }
    public class GameStartNewGameMessage : TestMessage
    {
        public string Name;
        public bool IsLocalCoop;
        /// <summary>
        /// Second player's name; it is written and read only when IsLocalCoop is true, so otherwise
        /// it stays unset on the reading side.
        /// </summary>
        public string Name2;
        public GameStartNewGameMessage()
        {
            this.MessageType = TestMessageType.Game_StartNewGame;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);
            this.Name = obj["name"];
            this.IsLocalCoop = obj["isLocalCoop"];

            // Read only for local coop, matching ToJson, which writes "name2" only in that case.
            if (this.IsLocalCoop)
            {
                this.Name2 = obj["name2"];
            }
        }
        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json["name"] = this.Name;
            json["isLocalCoop"] = this.IsLocalCoop;
            if (this.IsLocalCoop)
            {
                json["name2"] = this.Name2;
            }
            return json;
        }
    }

    public class GameGetGameStateMessage : TestMessage
    {
        public int GameState;
        public GameGetGameStateMessage()
        {
            this.MessageType = TestMessageType.Game_GetGameState;
        }

        /// <summary>
        /// The game state travels only in the reply; the request carries just the type.
        /// </summary>
        public override JSONObject ToResponse()
        {
            var json = base.ToResponse();
            json["state"] = this.GameState;
            return json;
        }

        public override void FromResponse(JSONObject obj)
        {
            this.GameState = obj["state"];
        }
    }

    public class GameGotoMission : TestMessage
    {
        public int MissionIdx;

        public GameGotoMission()
        {
            this.MessageType = TestMessageType.Game_GotoMission;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);

            this.MissionIdx = obj["missionIdx"];
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json["missionIdx"] = this.MissionIdx;
            return json;
        }
    }

    public class GameGetCurrentMission : TestMessage
    {
        public int MissionIdx;

        public GameGetCurrentMission()
        {
            this.MessageType = TestMessageType.Game_GetCurrentMission;
        }

        /// <summary>
        /// As with the game state query, the mission index travels only in the reply.
        /// </summary>
        public override JSONObject ToResponse()
        {
            var json = base.ToResponse();
            json["missionIdx"] = this.MissionIdx;
            return json;
        }

        public override void FromResponse(JSONObject obj)
        {
            this.MissionIdx = obj["missionIdx"];
        }
    }

    public class GameSetSpellmarked : TestMessage
    {
        public bool IsSpellmarked;
        /// <summary>
        /// Plain int on the wire; the TARGET_ constants below name the values 0, 1 and 2.
        /// </summary>
        public int TargetPlayers;

        public const int TARGET_BOTH = 0;
        public const int TARGET_MAIN = 1;
        public const int TARGET_COOP = 2;

        public GameSetSpellmarked()
        {
            MessageType = TestMessageType.Game_SetSpellmarked;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);
            IsSpellmarked = obj["isSpellmarked"];
            TargetPlayers = obj["targetPlayers"];
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json["isSpellmarked"] = IsSpellmarked;
            json["targetPlayers"] = TargetPlayers;
            return json;
        }
    }

    public class GameSetGodMode : TestMessage
    {
        public bool IsGodMode;
        public GameSetGodMode()
        {
            MessageType = TestMessageType.Game_SetGodMode;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);
            IsGodMode = obj["isGodMode"];
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json["isGodMode"] = IsGodMode;
            return json;
        }
    }

    public class GameSetPlayerAI : TestMessage
    {
        public bool IsPlayerAIEnabled;

        public GameSetPlayerAI()
        {
            MessageType = TestMessageType.Game_SetPlayerAI;
        }

        public override void FromJson(JSONObject obj)
        {
            base.FromJson(obj);
            IsPlayerAIEnabled = obj["isPlayerAIEnabled"];
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json["isPlayerAIEnabled"] = IsPlayerAIEnabled;
            return json;
        }
    }

    /// <summary>
    /// Carries no fields of its own; the type alone makes the request.
    /// </summary>
    public class GameWarpToHost : TestMessage
    {
        public GameWarpToHost()
        {
            MessageType = TestMessageType.Game_WarpToHost;
        }
    }

    public class GameGetCurrentLobbyId : TestMessage
    {
        public string LobbyId;
        public GameGetCurrentLobbyId()
        {
            this.MessageType = TestMessageType.Game_GetCurrentLobbyId;
        }

        public override JSONObject ToResponse()
        {
            var json = base.ToResponse();
            json["lobbyId"] = this.LobbyId;
            return json;
        }

        public override void FromResponse(JSONObject obj)
        {
            // The lobby id comes back as a string in the reply, and the request carries only the
            // type.
            this.LobbyId = obj["lobbyId"];
        }
    }
}
