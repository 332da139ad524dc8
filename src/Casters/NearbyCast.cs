/*
 * Sends a routed RPC to the local peer if includeSelf is set, and to each peer whose player
 * character is within range plus 20 m of a position. Distances are compared squared; range 10
 * gives a reach of 900, which is 30 m squared. The peer comes from the owner of that player's
 * character network object. The local peer is skipped in the loop, so it is never sent the call
 * twice.
 */
using UnityEngine;

namespace EliteEquipment.Casters
{
  public static class NearbyCast
  {
    private const float Margin = 20f;

    public static void Send(Vector3 position, float range, bool includeSelf, string method, params object[] parameters)
    {
      ZRoutedRpc rpc = ZRoutedRpc.instance;
      if (rpc == null)
        return;
      long uid = ZNet.GetUID();
      if (includeSelf)
        rpc.InvokeRoutedRPC(uid, method, parameters);
      if (ZNet.instance == null || ZDOMan.instance == null)
        return;
      float reach = (range + Margin) * (range + Margin);
      foreach (ZNet.PlayerInfo player in ZNet.instance.GetPlayerList())
      {
        long peer = PeerNear(player.m_characterID, position, reach);
        // Zero means no character, no network object, or too far away.
        if (peer != 0L && peer != uid)
          rpc.InvokeRoutedRPC(peer, method, parameters);
      }
    }

    private static long PeerNear(ZDOID character, Vector3 position, float reach)
    {
      ZDO zdo = character.IsNone() ? null : ZDOMan.instance.GetZDO(character);
      // Returns the owner of the character's network object, or 0 when there is none or it is out
      // of reach.
      return zdo == null || !((zdo.GetPosition() - position).sqrMagnitude <= reach) ? 0L : zdo.GetOwner();
    }
  }
}
