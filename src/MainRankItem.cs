/*
 * Draws one leaderboard row from a MainRankData. Ranks of 3 or less show a rank sprite, and higher
 * ranks show the number. Name and rank text are coloured one way when the row is the user's own
 * entry, and another way for first place.
 */
using UnityEngine;

public class MainRankData
{
    public uint id;
    public int rank;
    public int lastRank;
    public string name;
    public uint score;
}

public class MainRankItem : ItemView
{
	UILabel lblIndex;
    UILabel lblName;
	UISprite lblImg;

	Color defaultColor;

	bool bUser = false;

    /// <summary>
    /// The constructor clears all three widgets, so a row shows nothing until SetData is called
    /// with non-null data.
    /// </summary>
    public MainRankItem(Transform parent, GameObject go, bool bUserInfoItem)
	{
		transform = go.transform;
		transform.parent = parent;

        FillNameData(transform);

		lblIndex = FindComponent<UILabel>("lblIndex");
		lblIndex.text = string.Empty;
        lblName = FindComponent<UILabel>("lblName");
        lblName.text = string.Empty;
		lblImg = FindComponent<UISprite>("lblImg");
		lblImg.spriteName = string.Empty;

		defaultColor = lblIndex.color;

		bUser = bUserInfoItem;
	}

	public void SetData(MainRankData data)
    {
       
        if (data == null)
            return;
		
		// Rank 4 and up show the number. A lower rank such as 2 hides the number and shows sprite
		// "rank2".
		if (data.rank > 3)
		{
			lblIndex.SetActive(true);
			lblImg.SetActive(false);
		}
		else
		{
			lblIndex.SetActive(false);
			lblImg.SetActive(true);
			lblImg.spriteName = "rank" + data.rank;
		}

		// The user's own row gets its own colour and returns early, so first-place colouring never
		// overrides it.
		if (bUser)
		{
            lblName.text = ColorUtils.GetColorStr(data.name.ToString(), "[1fcd5c]");
			lblIndex.text = ColorUtils.GetColorStr(data.rank.ToString(), "[1fcd5c]");
            return;
		}
		if (data.rank == 1)
		{
            lblName.text = ColorUtils.GetColorStr(data.name.ToString(), "[eb0546]");
            lblIndex.text = ColorUtils.GetColorStr(data.rank.ToString(), "[eb0546]");
			return;
		}
        lblName.text = data.name.ToString();
        lblIndex.text = data.rank.ToString();
	}
}
