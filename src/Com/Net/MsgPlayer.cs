/*
 * Decodes a player record and adds it to the scene. It first copies the base look into
 * World.myself if the record is the local player's.
 */
using UnityEngine;
namespace Com.Net
{
    class MsgPlayer
    {
        public static void Get_MsgPlayer(INetData data)
        {
            PlayerInfoData playerInfoData = new PlayerInfoData();
            playerInfoData.MatchNetData(data);
            // The local base look is copied only while it is still 0, so later records never
            // overwrite it.
            if (playerInfoData.idOwner == World.myself.id && World.myself.baseLook == 0u)
            {
                World.myself.baseLook = playerInfoData.dwBaseLook;
            }
            SceneManager.Instance.EntityAdd(playerInfoData);
        }
    }
}
