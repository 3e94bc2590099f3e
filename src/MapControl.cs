using Com.Net;
using Com.Net.NetParam;
using Com.Data;
using Entity;
using UnityEngine;

public class MapControl : BaseControl<MapControl>
{
	/// <summary>
	/// Registers no network handlers.
	/// </summary>
	protected override void NetListener()
	{
	}
}
