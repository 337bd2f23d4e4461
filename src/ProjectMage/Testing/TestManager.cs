/*
 * Exposes one shared instance, created by a static initializer, whose LogMessage passes text to
 * the HUD game console with the showInHud flag handed through unchanged.
 */
using Microsoft.Xna.Framework;
using SimpleJSON;

namespace ProjectMage.Testing
{
  class TestManager
  {
    public static TestManager Instance = new TestManager();

    public void LogMessage(string message, bool showInHud)
    {
      ProjectMage.hud.GameConsole.WriteLine(message, showInHud);
    }

    public async void Init()
    {
    }

    public async void Update()
    {
    }
    
    public void OnInPacket<T>(T packet)
    {

    }
    
    public void OnOutPacket<T>(T packet)
    {
    }
    
    public void OnMatchmakingTicket(JSONObject data)
    {
    }
    
    public void OnMatchStatus(string status, JSONObject data)
    {
    }

    public void OnMatchFound()
    {
    }
  }
}
