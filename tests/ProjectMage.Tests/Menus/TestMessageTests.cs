/*
 * Round-trips test-harness messages through JSON text to check that each ToJson/FromJson and
 * ToResponse/FromResponse pair keeps its fields. Send serializes the message to a string and
 * parses it again, so only what survives as JSON text reaches the reading side. The tests cover a
 * GameTrace carrying a packet, the new-game, character and flag messages, and the client-list
 * response whose IDs and platforms must pair up.
 */
using System;
using ProjectMage.Networking;
using SimpleJSON;
using TestMancer;
using Xunit;

namespace ProjectMage.Tests.Menus
{
	public class TestMessageTests
	{
		/// <summary>
		/// What the other end does with a message: its JSON text parsed back into an object.
		/// </summary>
		private static JSONObject Send(JSONObject json)
		{
			return JSONNode.Parse(json.ToString()).AsObject;
		}

		[Fact]
		public void TraceCarriesAPacketByName()
		{
			// Byte fields only: reading a float at an odd offset of a Pack=1 packet through
			// reflection kills the process on arm64.
			KickPlayerPacket packet = new KickPlayerPacket();
			packet.packetType = (byte)PacketType.KickPlayer;
			packet.reason = KickPlayerPacket.KICK_REASON_ITEMUSE;
			GameTrace trace = new GameTrace();
			trace.TraceType = GameTrace.TraceTypeEnum.OutPacket;
			// SetData records the packet's type name and fields by name, which the Data asserts
			// below read.
			trace.SetData(packet);

			JSONObject json = Send(trace.ToJson());
			Assert.Equal((int)TestMessageType.Game_Trace, json["type"].AsInt);
			GameTrace back = new GameTrace();
			back.FromJson(json);
			Assert.Equal(GameTrace.TraceTypeEnum.OutPacket, back.TraceType);
			Assert.Equal("KickPlayer", back.Data["name"].Value);
			// The byte field comes back as its decimal text.
			Assert.Equal("3", back.Data["reason"].Value);
		}

		[Fact]
		public void RequestsAndResponsesReadBack()
		{
			// name2 goes only with local co-op.
			GameStartNewGameMessage start = new GameStartNewGameMessage();
			start.Name = "Ash";
			start.Name2 = "Birch";
			JSONObject json = Send(start.ToJson());
			// With IsLocalCoop false the key is absent, so the cast gives null.
			Assert.Null((string)json["name2"]);
			// The flag is set after the first send to show that the same object now writes name2.
			start.IsLocalCoop = true;
			GameStartNewGameMessage back = new GameStartNewGameMessage();
			back.FromJson(Send(start.ToJson()));
			Assert.Equal("Ash", back.Name);
			Assert.True(back.IsLocalCoop);
			Assert.Equal("Birch", back.Name2);

			GameGetCharacters chars = new GameGetCharacters();
			chars.FilterMask = GameGetCharacters.Filters.IsMonster | GameGetCharacters.Filters.IsBoss;
			CharacterData boss = new CharacterData();
			boss.CharIdx = 7;
			boss.IsBoss = true;
			boss.AnimName = "idle";
			chars.Characters.Add(boss);
			GameGetCharacters got = new GameGetCharacters();
			got.FromJson(Send(chars.ToJson()));
			Assert.Equal(chars.FilterMask, got.FilterMask);
			// The request carries the filter mask, and the character list travels in the response.
			got.FromResponse(Send(chars.ToResponse()));
			CharacterData c = Assert.Single(got.Characters);
			Assert.Equal(7, c.CharIdx);
			Assert.True(c.IsBoss);
			Assert.Equal("idle", c.AnimName);

			GameGetFlags flags = new GameGetFlags();
			flags.Flags.Add("door_open");
			GameGetFlags gotFlags = new GameGetFlags();
			// A stale entry shows that FromResponse replaces the list rather than appending to it.
			gotFlags.Flags.Add("stale");
			gotFlags.FromResponse(Send(flags.ToResponse()));
			Assert.Equal(new[] { "door_open" }, gotFlags.Flags);
		}

		[Fact]
		public void ClientListsMustPairUp()
		{
			ServerGetClientsMessage msg = new ServerGetClientsMessage();
			msg.FromResponse(JSONNode.Parse("{\"clientIds\":[4,9],\"platforms\":[\"pc\",\"xbl\"]}").AsObject);
			Assert.Equal(2, msg.TestClients.Count);
			Assert.Equal(9, msg.TestClients[1].ClientId);
			Assert.Equal("xbl", msg.TestClients[1].Platform);
			// Two IDs but one platform: the lengths differ, so FromResponse throws.
			Assert.Throws<Exception>(() => msg.FromResponse(JSONNode.Parse("{\"clientIds\":[4,9],\"platforms\":[\"pc\"]}").AsObject));
		}
	}
}
