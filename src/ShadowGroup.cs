using UnityEngine;

/// <summary>
/// 启动场景上的阴影组件, 没有调用者
/// </summary>
public class ShadowGroup : MonoBehaviour
{
}
