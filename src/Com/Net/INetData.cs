using System.IO;

namespace Com.Net
{
    /// <summary>
    /// 收到的一个网络包: 消息体的流, 读位置在消息体开头
    /// </summary>
    public interface INetData
    {
        MemoryStream GetMemoryStream();
    }
}
