/*
 * Keeps the registered quest templates in two static lists, regular and tutorial, and hands out
 * clones of them. Regular quests are kept with a weight, and each one's list index goes into a
 * weighted bag. Tutorial quests form an ordered chain: their registration order decides which
 * quest follows which, matched by ID. The lookups lock around their reads, while AddQuest takes no
 * lock, so registration is expected to finish before lookups start.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyQuestGiver
{
	public static List<DailyQuest> questList;
	public static List<DailyQuest> tutorialQuestList;
	private static readonly object getQuestLock = new object();
	private static readonly object getTutorialQuestListLock = new object();

	/// <summary>
	/// Receives each regular quest's list index with its weight; shuffleBagLength is the running
	/// sum of those weights, e.g. weights 3 and 5 give 8.
	/// </summary>
	private static ShuffleBagInt shuffleBag = new ShuffleBagInt();
	private static int shuffleBagLength = 0;

	public static void AddQuest(DailyQuest q, int weight)
	{
		if(questList == null )
		{
			questList = new List<DailyQuest>();
		}

		if(tutorialQuestList == null )
		{
			tutorialQuestList = new List<DailyQuest>();
		}

		if(q.isTutorialQuest)
		{
			tutorialQuestList.Add(q);
		}
		else
		{
			questList.Add(q);
			shuffleBag.Add(questList.Count - 1, weight);
			shuffleBagLength += weight;
		}
	}

	/// <summary>
	/// Returns a clone of the regular quest at that index, or null when the index is at or past the
	/// end. The list must already exist, since AddQuest is what creates it.
	/// </summary>
	public static DailyQuest GetGuest(int index)
	{
		lock (getQuestLock)
		{
			if(index < questList.Count)
			{
				return (DailyQuest) questList[index].Clone();
			}
		}

		return null;
	}

	public static DailyQuest GetTutorialQuest(string id)
	{
		lock(getTutorialQuestListLock)
		{
			if(tutorialQuestList != null)
			{
				for (int i = 0; i < tutorialQuestList.Count; i++)
				{
					if(tutorialQuestList[i].GetID().CompareTo(id) == 0)
					{
						return (DailyQuest)tutorialQuestList[i].Clone();
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// With null, the chain starts at the first tutorial quest. A completed quest leads to a clone
	/// of the next quest by list position. The last quest, an incomplete quest or an unknown ID
	/// gives null.
	/// </summary>
	public static DailyQuest StartNextTutorialQuest(DailyQuest q)
	{
		lock(getTutorialQuestListLock)
		{
			if (q != null && q.IsQuestCompleted())
			{
				// find the Id
				for (int i = 0; i < tutorialQuestList.Count; i++)
				{
					if (tutorialQuestList[i].GetID().CompareTo(q.GetID()) == 0)
					{
						int next = i + 1;
						if (next < tutorialQuestList.Count)
						{
							return (DailyQuest)tutorialQuestList[next].Clone();
						}
					}
				}
			}
			else if (q == null)
			{
				return (DailyQuest)tutorialQuestList[0].Clone();
			}

			return null;
		}
	}

	public static List<DailyQuest> GetTutorialQuests()
	{
		lock(getTutorialQuestListLock)
		{
			List<DailyQuest> returnList = new List<DailyQuest>();
			for (int i = 0; i < tutorialQuestList.Count; i++)
			{
				returnList.Add((DailyQuest)tutorialQuestList[i].Clone());
			}

			return returnList;
		}
	}

	/// <summary>
	/// True only when q has the same ID as the final tutorial quest and IsQuestCompleted holds for
	/// it; assumes at least one tutorial quest is registered.
	/// </summary>
	public static bool IsLastTutorialQuestCompleted(DailyQuest q)
	{
		lock (getTutorialQuestListLock)
		{
            if (q != null)
			{
				DailyQuest lastQuest = tutorialQuestList[tutorialQuestList.Count - 1];
				if (lastQuest.GetID().CompareTo(q.GetID()) == 0)
				{
					return q.IsQuestCompleted();
				}
			}
		}

		return false;
	}

	public static int GetIndexOfTutorialQuest(DailyQuest q)
	{
		lock (getTutorialQuestListLock)
		{
			if (q != null)
			{
				for (int i = 0; i < tutorialQuestList.Count; i++)
				{
					if (tutorialQuestList[i].GetID().CompareTo(q.GetID()) == 0)
					{
						return i;
					}
				}
			}
		}

		return -1;

	}

    /// <summary>
    /// An empty ID returns null without searching; otherwise the first quest with a matching ID is
    /// cloned.
    /// </summary>
    public static DailyQuest FindQuest(string ID)
    {
        lock (getQuestLock)
        {
            if (ID != string.Empty)
            {
                for (int i = 0; i < questList.Count; i++)
                {
                    if (questList[i].GetID().CompareTo(ID) == 0)
                    {
                        // found it
                        return (DailyQuest)questList[i].Clone();
                    }
                }
            }

            return null;        
        }
    }
}
