/*
 * Registers the fight-phase network readers once the base class has registered its own. Each
 * AddCmd pairs a TCP message id with the function that reads that message, and AddCmdUDP does the
 * same for UDP.
 */
using UnityEngine;
using Com.Net;

public class FightControl: BaseControl<FightControl> {

	protected override void NetListener() {
		base.NetListener ();
		NetManager.Instance.AddCmd(1321, MsgMapInfo.Get_MsgMapInfo);							//地图基础信息
		NetManager.Instance.AddCmd(1333, MsgRoleAtrrib.Get_MsgRoleAttri);					//玩家参战信息
		NetManager.Instance.AddCmd(1331, MsgPlayer.Get_MsgPlayer);								//游戏中建立的玩家数据
		NetManager.Instance.AddCmd(1302, MsgMoveEx.Get_MsgMoveEx);								//游戏中移动数据
		NetManager.Instance.AddCmd(1332, MsgMonster.Get_MsgMonster);							//所有角色移动数据
		// Id 1312 is registered with a handler that does nothing, so the message is accepted but
		// ignored.
		NetManager.Instance.AddCmd(1312, (INetData data)=>{});
		NetManager.Instance.AddCmd(1322, MsgDataArray.Get_MsgDataArray);						//属性变化
		NetManager.Instance.AddCmd(1334, MsgLdList.Get_MsgIdList);								//亮点的id存储列表
		NetManager.Instance.AddCmd(1335, MsgLightPoint.Get_MsgLightList);					//亮点的id存储列表
		NetManager.Instance.AddCmd(1341, MsgGameOrder.Get_MsgGameOrder);  					//指令
		NetManager.Instance.AddCmd(1313, MsgNotify.Get_MsgNotify);								//广播
		NetManager.Instance.AddCmd(1342, MsgGameResult.Get_MsgGameResult);					//结算
		NetManager.Instance.AddCmd(1343, MsgGameResultOrder.Get_MsgGameResultOrder);	//结算协议

		NetManager.Instance.AddCmdUDP(11, MsgSocket.Get_MsgSocket_UDP);
		// Id 1302 is bound to the same movement reader on both TCP and UDP, so movement data is
		// read the same way whichever channel carries it.
		NetManager.Instance.AddCmdUDP(1302, MsgMoveEx.Get_MsgMoveEx);
		NetManager.Instance.AddCmdUDP(MsgIDs.MSG_ECHO, MsgEcho.Get_MsgEcho_UDP);
	}
}
