using UnityEngine;

namespace EliteEquipment.Casters
{
  /// <summary>
  /// Sends a routed RPC to each peer whose character is within range plus 20 m of the position.
  /// </summary>
  public static class NearbyCast
  {
    private const float Margin = 20f;

    public static void Send(Vector3 position, float range, bool includeSelf, string method, params object[] parameters)
    {
      ZRoutedRpc instance1 = ZRoutedRpc.instance;
      if (instance1 == null)
        return;
      long uid = ZNet.GetUID();
      if (includeSelf)
        instance1.InvokeRoutedRPC(uid, method, parameters);
      if ((Object) ZNet.instance == (Object) null || ZDOMan.instance == null)
        return;
      float num = (range + 20f) * (range + 20f);
      foreach (ZNet.PlayerInfo player in ZNet.instance.GetPlayerList())
      {
        long long1 = NearbyCast.PeerNear(player.m_characterID, position, num);
        // Skips an owner of zero and the local peer, so includeSelf alone decides whether the
        // sender gets the call.
        if (long1 != 0L && long1 != uid)
          instance1.InvokeRoutedRPC(long1, method, parameters);
      }
    }

    private static long PeerNear(ZDOID character, Vector3 position, float reach)
    {
      ZDO zdo = character.IsNone() ? (ZDO) null : ZDOMan.instance.GetZDO(character);
      // Uses the character ZDO's owner as the peer to send to. A missing ZDO yields 0.
      return zdo == null || !((zdo.GetPosition() - position).sqrMagnitude <= reach) ? 0L : zdo.GetOwner();
    }
  }
}
