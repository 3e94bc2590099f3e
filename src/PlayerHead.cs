/*
 * Wraps one cloned billboard object. It finds the object's Head child and its Head/LblName label,
 * remembers the label's starting local position, and sets the label's text and colour.
 * BillboardManager moves it each frame through UpdatePos and shows or hides it through SetActive
 * and SetHeadActive.
 */
using UnityEngine;
using Com.Core;

public class PlayerHead
{
	public uint entityId;
	
	public GameObject gameObject;
	public GameObject slotHead;
	public Transform slotLblName;
	public Vector3 lblNameBornPos;

	private Relationship headType;

	public UILabel lblName;

	private bool isHide=false;

    private string nameStr = string.Empty;
    private int nameFontSize = 20;

	public PlayerHead(uint id,string name,Camp camp, GameObject go)
	{
		entityId = id;
		
		gameObject = go;
		// The clone is expected to contain the children Head and Head/LblName.
		slotHead = go.transform.FindChild("Head").gameObject;
		slotLblName=go.transform.FindChild("Head/LblName");
		
		lblNameBornPos = slotLblName.localPosition;
		
		lblName = slotLblName.GetComponent<UILabel>();
		
        UpdateName(name);
        UpdateCamp(camp);
    }
	
	public void UpdatePos(Vector3 posHead, Vector3 posName, int fontSize)
	{
        gameObject.transform.position = posHead;
		gameObject.transform.localPosition=new Vector3(gameObject.transform.localPosition.x,gameObject.transform.localPosition.y,gameObject.transform.localPosition.z);
		slotLblName.position = posName;
		// A font size of 0 or less hides the name. The label object turns back on as soon as a
		// positive size arrives.
		lblName.gameObject.SetActive(fontSize > 0);
		lblName.fontSize = fontSize;

        nameFontSize = fontSize;

        // In debug mode the font size is appended to the name; for example, size 20 shows the
        // coloured name followed by "-20".
        if (World.isDebug)
        {
            lblName.text = nameStr + "-" + nameFontSize;
        }
	}
	
	public void SetActive(bool active)
	{
		if(gameObject)
		{
			gameObject.SetActive(active);
		}
	}

    public void SetHeadActive(bool active)
    {
        if (slotHead)
        {
            slotHead.SetActive(active);
        }

        // Showing the head also calls SetHeadAlpha(false), which restores full label alpha if it
        // had been hidden.
        if (active)
        {
            SetHeadAlpha(false);
        }
    }
	
	/// <summary>
	/// This always turns the head on. The label alpha changes only when hide differs from the
	/// stored isHide, so repeated calls with the same value do nothing more.
	/// </summary>
	public void SetHeadAlpha(bool hide)
	{
        slotHead.SetActive(true);

		if(hide!=isHide)
		{
			isHide=hide;
			float  alpha=isHide?0:1;
			
			if (lblName)
			{
				lblName.alpha=alpha;
			}
		}
	}
	
	public void UpdateName(string name)
	{
		//判断关系
		headType = Relationship.Myself;
		
		if (lblName)
		{
			switch (headType)
			{
			case Relationship.Myself:
                {
                    // nameStr keeps the coloured name without the debug suffix, so UpdatePos can
                    // rebuild the debug text on every call.
                    nameStr = ColorUtils.GetColorStr(name,"[ffffff]");
                    break;
                }
			case Relationship.Friend:
                {
                    nameStr = ColorUtils.GetColorStr(name, "[89f64f]");
                    break;
                }
			case Relationship.Enemy:
                {
                    nameStr = ColorUtils.GetColorStr(name, "[f6776d]");
                    break;
                }
			}

            if (World.isDebug)
            {
                lblName.text = nameStr + "-" + nameFontSize;
            }
            else
            {
                lblName.text = nameStr;
            }
		}
	}
	
	public void UpdateCamp(Camp camp)
	{
		// World.myself must be set before this runs. The local player counts as Myself, and an
		// entity in the same camp counts as Friend. An entity with no camp or a different camp
		// counts as Enemy.
		if(World.myself.IsMyself(entityId))
		{
			headType=Relationship.Myself;
		}
		else if (camp==Camp.None)
		{
			headType=Relationship.Enemy;
		}
		else if (camp==World.myself.camp)
		{
			headType=Relationship.Friend;
		}
		else
		{
			headType=Relationship.Enemy;
		}

        headType = Relationship.Myself;
		
		switch (headType)
		{
		case Relationship.Myself:
				lblName.color = Color.white;
            break;
		case Relationship.Friend:
				lblName.color = Color.white;
            break;
		case Relationship.Enemy:
				lblName.color = Color.white;
            break;
		}
	}
}
