/*
 * Measures UDP round-trip time. Send_MsgEcho_UDP stamps a packet with the current UTC millisecond
 * clock cut to 28 bits. When the echo comes back, Get_MsgEcho_UDP subtracts that stamp from the
 * clock, stores the result in lastPing and appends it to a short history. Get_Ping averages that
 * history under the same lock that guards the appends.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace Com.Net
{
    class MsgEcho
    {
        public static int lastPing = 0;
        public static List<int> pingList = new List<int>();
        private static readonly object _syncPingObj = new object();
        static DateTime JanFirst1970 = new DateTime(1970, 1, 1);

        public static void Get_MsgEcho_UDP(INetData data)
        {
            MemoryStream ms = data.GetMemoryStream();
            int nSendTime = NetUtils.ReadInt(ms);
            long nowTime = (long)((DateTime.Now.ToUniversalTime() - JanFirst1970).TotalMilliseconds + 0.5);
            // Uses the same 28-bit mask as the send side, so the difference is the milliseconds
            // elapsed since the stamp was taken.
            lastPing = (int)(nowTime & 0xfffffff) - nSendTime;
         
            lock (_syncPingObj) {	//锁防止访问的时候处理进来
                //更新队列和平均值
                if (pingList.Count > 5)
                {
                    // Runs only when more than five samples are held, so the history keeps at most
                    // six.
                    pingList.RemoveAt(0);
                }
                pingList.Add(lastPing);
            }
        }

        public static int Get_LastPing()
        {
            return lastPing;
        }

        public static int Get_Ping()
        {
            int nCount = 0;
            int nSum = 0;

            lock (_syncPingObj) {	//锁防止访问的时候处理进来
                if (pingList.Count > 0)
                {
                    pingList.ForEach(delegate(int ping)
                    {
                        nSum += ping;
                        nCount++;
                    });
                    // Rounds the mean up: samples 10 and 11 give 21 / 2 = 10.5, reported as 11; an
                    // empty history reports 0.
                    nSum = (int)Math.Ceiling((double)(nSum) / nCount);//获取平均值   
                }else{
                    nSum = 0;
                }
            }
   
            return nSum;
        }

        public static void Send_MsgEcho_UDP() 
        {
            long nowTime = (long)((DateTime.Now.ToUniversalTime() - JanFirst1970).TotalMilliseconds + 0.5);	//UTC,以毫秒为单位
            int nSendTime = (int)(nowTime & 0xfffffff);
      
            MemoryStream ms = new MemoryStream();
            NetUtils.WriteInt(ms, nSendTime);

            NetUtils.SendUDP(ms, (Int16)MsgIDs.MSG_ECHO);	//发送UDP包
        }
    }
}
