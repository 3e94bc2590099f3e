/*
 * Registers no network listeners; NetListener is left empty.
 */
using Com.Net;
using Com.Data;
using UnityEngine;

public class MapControl : BaseControl<MapControl>
{
	protected override void NetListener()
	{
	}
}
