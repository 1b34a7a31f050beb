/*
 * Enums for day, dusk and hideout objectives and for time of day, plus a campaign objective
 * struct. The struct holds ExcelElement text and note entries, a string-to-string formatter
 * delegate and a None, InProgress or Completed state.
 */
using System;

public enum DayObjective
{
	Invalid = -1,
	OBJ_DAY_SEARCH_WHITE = 0,
	SEARCH_CAVES = 2, 
	SEARCH_BEACH = 3,
	SEARCH_DOME = 4,
	SEARCH_BASEMENT = 5,
	SEARCH_LOOP = 6,
	OBJ_DAY_GO_BACK = 7,
}

public enum DuskObjectives
{
	TakeKey,
	GoToTheBasement
}

public enum HideoutObjective
{
	TakeDiary,
	TakeKey
}

public enum TimeOfDay
{
	Day,
	Dusk,
	Night
}

public struct CampaignObjective
{
	public ExcelElement text;
	public ExcelElement note;
	public Func<string, string> formatFunc;
	public State state;
	public enum State
	{
		None,
		InProgress,
		Completed
	}
}
