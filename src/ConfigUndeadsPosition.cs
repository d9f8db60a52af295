/*
 * Defines a tab-delimited record for undead start/stop positions. The header line, lines starting
 * with // and blank lines are skipped. It also defines a parsed wrapper and an ID-indexed table
 * that returns one.
 */
using System.Collections.Generic;
using FileHelpers;

///<summary>
///配置表数据类
///</summary>
[DelimitedRecord("\t")]
[IgnoreFirst(1)]
[IgnoreCommentedLines("//")]
[IgnoreEmptyLines]
public class ConfigUndeadsPositionItem
{
public int ID;
public string Name;
public string StartPos;
public string StopPos;
public string ContinueMove;
}

public class ConfigUndeadsPositionItem_Parse : ConfigUndeadsPositionItem
{
	public bool ContinueMove_P;
	public List<int> StartPosList;
	public ConfigUndeadsPositionItem_Parse(ConfigUndeadsPositionItem data)
	{
		ID = data.ID;
		Name = data.Name;
		StartPos = data.StartPos;
		// A StartPos of "3,7,x" gives a StartPosList of [3,7]. Entries that aren't integers are
		// dropped silently.
		var arraystring = StartPos.Split(',');
		StartPosList = new List<int>();
		foreach(var item in arraystring)
		{
			int position = -1;
			if(int.TryParse(item,out position))
			{
				StartPosList.Add(position);
			}
		}
		// StopPos is copied as a raw string and isn't split.
		StopPos = data.StopPos;
		// Only "yes" in any letter case sets ContinueMove_P to true. Anything else, such as "y",
		// gives false.
		if(data.ContinueMove.ToLower().Equals("yes"))
		{
			ContinueMove_P = true;
		}
		else
		{
			ContinueMove_P = false;
		}
	}
}

public class ConfigUndeadsPosition : GConfigDataTable<ConfigUndeadsPositionItem>
{
    public ConfigUndeadsPosition() : base("ConfigUndeadsPosition")
    {
    }

	protected override void OnDataLoaded()
	{
		this.RebuildIndexField<int>("ID");
	}
	
	/// <summary>
	/// Returns a freshly parsed copy, or null if the ID isn't in the index.
	/// </summary>
	public ConfigUndeadsPositionItem_Parse GetItem(int ID)
	{
		ConfigUndeadsPositionItem record = this.FindRecordByIndex("ID", ID);
		if(record!=null)
		{
			return new ConfigUndeadsPositionItem_Parse(record);
		}		
		return null;
	}
}
