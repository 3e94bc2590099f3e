/*
 * Holds the current fight's mode, both team scores and end time, and sends the request to quit a
 * fight.
 */
using Com.Net;

public class FightModel: BaseModel<FightModel> {

	public FightMode mode { get; set; }
	public int blueScore { get; set; }
	public int redScore { get; set; }
	public uint endTime { get; set; }
	public bool isLeaveFight { get; set; }

	public void ReqLeaveFight() {
		isLeaveFight = true;
		MsgAction.Send_QuitGame ();
	}

	public void ReqStartFight(string name, int modelId, int type = 1) {
	}
}
