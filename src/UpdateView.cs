using UnityEngine;

/// <summary>
/// 资源更新界面组件, 启动时由Main移除
/// </summary>
public class UpdateView : MonoBehaviour
{
}
