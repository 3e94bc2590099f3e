/*
 * Moves network events from the socket threads to the main thread. The Receive methods wrap a
 * status change or a packet in an Item and add it to one locked queue. HandleSocket drains that
 * queue each frame: status changes become NetEvents, and packets go to the handler registered for
 * their message number. TCP and UDP use separate handler tables. SendHeartbeat is the periodic
 * call that keeps the game connection alive.
 */
using System;
using System.Collections.Generic;

namespace Com.Net
{
    /// <summary>
    /// 网络分发: NetSocket 的线程把状态和包交给 ReceiveXxx 排队, 主线程每帧 HandleSocket 取出,
    /// 状态变化发 NetEvent, 包按消息号交给 AddCmd / AddCmdUDP 登记的处理函数.
    /// </summary>
    public class NetManager : Singleton<NetManager>
    {
        /// <summary>
        /// An Item with null data is a status change. Otherwise it carries a packet, and isUDP
        /// picks the handler table.
        /// </summary>
        private class Item
        {
            public NetStatus status;
            public bool isReconnect;
            public NetData data;
            public bool isUDP;
        }

        public NetStatus status = NetStatus.None;

        /// <summary>
        /// TCP and UDP handlers are kept apart, so the same message number can be registered on
        /// each.
        /// </summary>
        private readonly Dictionary<int, Action<INetData>> cmds = new Dictionary<int, Action<INetData>>();
        private readonly Dictionary<int, Action<INetData>> cmdsUDP = new Dictionary<int, Action<INetData>>();
        private readonly Queue<Item> queue = new Queue<Item>();

        public void AddCmd(int id, Action<INetData> handler)
        {
            // Registering a number again replaces its handler.
            cmds[id] = handler;
        }

        public void AddCmdUDP(int id, Action<INetData> handler)
        {
            cmdsUDP[id] = handler;
        }

        // 以下三个可在任意线程调用
        public void ReceiveNetStatus(NetStatus status, bool isReconnect)
        {
            Item item = new Item();
            item.status = status;
            item.isReconnect = isReconnect;
            Enqueue(item);
        }

        public void ReceiveNetData(NetData data)
        {
            Item item = new Item();
            item.data = data;
            Enqueue(item);
        }

        public void ReceiveNetDataUDP(NetData data)
        {
            Item item = new Item();
            item.data = data;
            item.isUDP = true;
            Enqueue(item);
        }

        private void Enqueue(Item item)
        {
            // The lock is needed because socket threads enqueue while the main thread dequeues.
            lock (queue)
            {
                queue.Enqueue(item);
            }
        }

        /// <summary>
        /// 每帧在主线程调用: 按到达顺序处理状态和包. 未登记的消息号记日志后跳过, 处理函数抛出的异常记日志后继续.
        /// </summary>
        public void HandleSocket()
        {
            // Counts the UDP packets handled in this one call.
            int udpCount = 0;
            while (true)
            {
                Item item;
                // The lock is held only to dequeue, and handlers run outside it, so threads can
                // keep adding items. Items added meanwhile are handled in this same call, because
                // the loop runs until the queue is empty.
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        break;
                    }
                    item = queue.Dequeue();
                }
                if (item.data == null)
                {
                    try
                    {
                        ChangeStatus(item.status, item.isReconnect);
                    }
                    catch (Exception e)
                    {
                        OutLog.Error(this, "NetStatus " + item.status + ": " + e);
                    }
                    continue;
                }
                if (item.isUDP)
                {
                    // Every UDP packet is counted, including packets with no handler.
                    udpCount++;
                }
                Action<INetData> handler;
                if (!(item.isUDP ? cmdsUDP : cmds).TryGetValue(item.data.cmd, out handler))
                {
                    OutLog.Info(this, (item.isUDP ? "unknown UDP cmd " : "unknown cmd ") + item.data.cmd);
                    continue;
                }
                try
                {
                    handler(item.data);
                }
                catch (Exception e)
                {
                    OutLog.Error(this, "cmd " + item.data.cmd + ": " + e);
                }
            }
            // Overwritten each call, so it holds the UDP packets received in the latest frame.
            if (World.socket != null)
            {
                World.socket.msgReceCountUDPPF = udpCount;
            }
        }

        /// <summary>
        /// LinkOk -> NetLinkOk(isReconnect); LinkFail, LinkTimeout -> NetLinkFail(isReconnect), 但比赛中与游戏服
        /// 的连接断开 -> NetTryReconnect; None, Linking 不发事件.
        /// </summary>
        private void ChangeStatus(NetStatus newStatus, bool isReconnect)
        {
            // status is updated before the switch for every value, so the LinkFail check below
            // must use oldStatus.
            NetStatus oldStatus = status;
            status = newStatus;
            OutLog.Info(this, "NetStatus " + oldStatus + " -> " + newStatus + (isReconnect ? " (reconnect)" : ""));
            switch (newStatus)
            {
                case NetStatus.LinkOk:
                    EventDispatcher.TriggerEvent(NetEvent.NetLinkOk, isReconnect);
                    break;
                case NetStatus.LinkFail:
                    // A failure reported while the old status was still Linking gives NetLinkFail,
                    // because oldStatus is not LinkOk.
                    if (oldStatus == NetStatus.LinkOk && World.AccountLoginState == 2 && SceneManager.Instance.IsSceneLoaded)
                    {
                        EventDispatcher.TriggerEvent(NetEvent.NetTryReconnect);
                    }
                    else
                    {
                        EventDispatcher.TriggerEvent(NetEvent.NetLinkFail, isReconnect);
                    }
                    break;
                case NetStatus.LinkTimeout:
                    EventDispatcher.TriggerEvent(NetEvent.NetLinkFail, isReconnect);
                    break;
            }
        }

        /// <summary>
        /// Main 每 2 秒调用: 与游戏服连上后才发心跳, 同时发 UDP 回显测延迟 (MainView 显示)
        /// </summary>
        public void SendHeartbeat()
        {
            // All three checks must hold; before login state 2, or without a connected socket, the
            // call does nothing.
            if (World.AccountLoginState == 2 && World.socket != null && World.socket.IsConnected())
            {
                Singleton<LoginModel>.Instance.SendHeartbeat();
                MsgEcho.Send_MsgEcho_UDP();
            }
        }
    }
}
