/*
 * Handles scene action messages and sends action requests, all on message type 1306. Incoming
 * actions are decoded by ActionData and routed by code: some remove or push back an entity, one
 * resets the scene and updates the player's rank, and the rest only play a sound. Split, spit,
 * reborn and quit send twelve zero bytes and then the action code. Enter and leave map send the
 * local player's id and then the code.
 */
using System.IO;
using UnityEngine;
namespace Com.Net
{
    class MsgAction
    {
        public static void Get_MsgAction(INetData data)
        {
            ActionData actionData = new ActionData();
            actionData.MatchNetData(data);
            // Codes 13 and 14 here are the same values Send_ActionSplit and Send_ActionSpit put on
            // the wire. Codes 2 and 4 both remove the entity named by idUser.
            switch (actionData.usAction)
            {
                case 1:
                    break;
                case 2:
                    SceneManager.Instance.EntityLeave(actionData.idUser);
                    break;
                case 3:
                    // Positions arrive in hundredths, and the direction byte is doubled. For
                    // example, usPosX 1250 and usPosY 300 give (12.5, 3.0), and ucDir 45 passes
                    // 90.
                    SceneManager.Instance.EntityKickBack(actionData.idUser, new Vector3((float)actionData.usPosX / 100f, (float)actionData.usPosY / 100f, 0f), (int)(actionData.ucDir * 2));
                    break;
                case 4:
                    SceneManager.Instance.EntityLeave(actionData.idUser);
                    break;
                case 20:
                    // The scene is reset before the rank is stored. The rank value comes from the
                    // action's dwData field, and the rank view is then refreshed from RankModel.
                    SceneManager.Instance.Reset();
                    Singleton<RankModel>.Instance.myRankVo.rank = actionData.dwData;
                    Singleton<RankView>.Instance.UpdateMyRank();
                    break;
                case 12:
                {
                    SoundManager.PlaySound(240000);
                    return;
                }
                case 11:
                {
                    // The same action code plays a different sound when the acting user is also
                    // the target.
                    if (actionData.idUser == actionData.idTarget)
                    {
                        SoundManager.PlaySound(240013);
                        return;
                    }
                    SoundManager.PlaySound(240001);
                    return;
                }
                case 13:
                {
                    SoundManager.PlaySound(240002);
                    return;
                }
                case 14:
                {
                    SoundManager.PlaySound(240003);
                    return;
                }
                case 15:
                {
                    SoundManager.PlaySound(240001);
                    return;
                }
            }
        }
        /// <summary>
        /// Layout for these four requests: three 32-bit zeros, a 16-bit action code, and a 16-bit
        /// zero.
        /// </summary>
        public static void Send_ActionSplit()
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUShort(message, 13);
            NetUtils.WriteUShort(message, 0);
            NetUtils.Send(message, 1306);
        }
        public static void Send_ActionSpit()
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUShort(message, 14);
            NetUtils.WriteUShort(message, 0);
            NetUtils.Send(message, 1306);
        }
        public static void Send_Reborn()
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUShort(message, 21);
            NetUtils.WriteUShort(message, 0);
            NetUtils.Send(message, 1306);
        }
        public static void Send_QuitGame()
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUShort(message, 22);
            NetUtils.WriteUShort(message, 0);
            NetUtils.Send(message, 1306);
        }
        /// <summary>
        /// Unlike the requests above, this writes World.myself.id as a single 32-bit value before
        /// the code, so World.myself must be set before calling.
        /// </summary>
        public static void Send_EnterMap()
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUInt(message, World.myself.id);
            NetUtils.WriteUShort(message, 1);
            NetUtils.WriteUShort(message, 0);
            NetUtils.Send(message, 1306);
        }
        public static void Send_LeaveMap()
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUInt(message, World.myself.id);
            NetUtils.WriteUShort(message, 2);
            NetUtils.WriteUShort(message, 0);
            NetUtils.Send(message, 1306);
        }
    }
}
