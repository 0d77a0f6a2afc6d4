/*
 * Tracks achievement progress and monkey death counts in one shared instance, persisting both
 * through PlayerPrefs. The instance is built in a static field, and its constructor calls
 * LoadAchievements. When the social user is authenticated, that method asynchronously pushes
 * locally saved progress to the platform and copies the platform's percentages back into
 * PlayerPrefs, then restores the death counts. UnlockAchievementByKey marks a key as 100 locally,
 * reporting it to the platform or showing a popup when offline. AddMonkeyDeath changes only
 * in-memory counters, which reach storage only when SaveAchievements is called.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

public sealed class AchievementManager {
    /// <summary>
    /// Completion value in percent; stored progress at or above it counts as unlocked and is never
    /// reported again.
    /// </summary>
    public static readonly double maxAchievementProgress = 100.0d;

    /// <summary>
    /// Deaths per monkey type, keyed by the runtime class name.
    /// </summary>
    public Dictionary<string, int> monkeyDeaths = new Dictionary<string, int>();

    /// <summary>
    /// Runs once when the static instance is created, so saved counts are restored before the
    /// instance is first used.
    /// </summary>
    private AchievementManager() {
		LoadAchievements();
    }

    // Assigned at initialization to reduce over-head
    private static readonly AchievementManager instance = new AchievementManager();
    public static AchievementManager Instance {
        get {
            return instance;
        }
    }

    public void UnlockAchievementByKey(string achievementKey)
    {
		bool userNotLoggedOn = !Social.localUser.authenticated;

        // Progress is stored as a float per key; a key never stored reads as 0.
        double achievementProgress = PlayerPrefs.GetFloat("AchievementManager.achievementID." + achievementKey, 0.0f);

        // After a key reaches 100 locally, later calls do nothing, so a repeated unlock neither
        // reports nor shows a popup again.
        if (achievementProgress < maxAchievementProgress)
        {
			if(userNotLoggedOn)
			{
				// Only a PopupHelper already present in the loaded scene is used. With none
				// present, no popup shows and the progress is still saved.
				PopupHelper popupHelper = Object.FindObjectOfType<PopupHelper>();
				if (popupHelper != null)
					popupHelper.Show(popupHelper.achievementPopup, GetAchievementNameByKey(achievementKey));
			}
			else
			{
			
				Debug.Log("Test: About to unlock achievement");
				if (Social.localUser.authenticated)
				{
					Debug.Log ("Test: Unlocking achievement");
					// The null callback means the outcome of the report is not observed.
					Social.Active.ReportProgress(achievementKey, maxAchievementProgress, null);
				}
			}

            // Fake these numbers to ensure it shows as complete.
            PlayerPrefs.SetFloat("AchievementManager.achievementID." + achievementKey, (float)maxAchievementProgress);
        }
    }
	
	/// <summary>
	/// Maps an achievement ID to the title shown in the offline popup; an unknown key yields the
	/// literal text "null", not a null reference.
	/// </summary>
	public string GetAchievementNameByKey(string achievementKey)
    {
	  switch (achievementKey)
		{
			case "YOUR_ACHIEVEMENT_ID_COCONUT_POWER":
				return "COCONUT POWER!";
			case "YOUR_ACHIEVEMENT_ID_KUNG_FU":
				return "EVERYBODY'S KUNG-FU FIGHTING!";
			case "YOUR_ACHIEVEMENT_ID_HEAVYWEIGHT":
				return "HEAVYWEIGHT CHAMPION!";
			case "YOUR_ACHIEVEMENT_ID_KEEP_SMASHING":
				return "KEEP ON SMASHING!";
			case "YOUR_ACHIEVEMENT_ID_LOCO":
				return "LOCO IN DA COCONUT!";
			case "YOUR_ACHIEVEMENT_ID_NO_STOPPING":
				return "THERE'S NO STOPPING YOU!";
			case "YOUR_ACHIEVEMENT_ID_WELL_DONE":
				return "WELL DONE!";
			default:
				return "null";
		}
    }

    /// <summary>
    /// Sum over all types, restored from and saved to PlayerPrefs alongside the per-type counts.
    /// </summary>
    public int totalMonkeyDeathCount {
        get;
        protected set;
    }

    /**
    *   Adds a monkey death to the AchievementManager.
    *   Internally keeps track of the amount of state.
    *   
    *   Usage:
    *   AchievementManager.Instance.AddMonkeyDeath(yourMonkeyReference);
    **/
    public void AddMonkeyDeath(Monkey monkey) {
        // Counts go under the concrete type's name, so different subclasses of Monkey keep
        // separate tallies.
        string monkeyClassName = monkey.GetType().Name;
        int monkeyDeathCount = GetMonkeyDeathCount(monkeyClassName);

        // A missing name reads as 0, so the first death stores 1, and the total rises by one with
        // it.
        monkeyDeaths[monkeyClassName] = ++monkeyDeathCount;
        ++totalMonkeyDeathCount;
    }


    /**
    *   Gets the total number of deaths for a given type of monkey.
    *   
    *   Usage:
    *   int monkeyDeathCount = AchievementManager.Instance.GetMonkeyDeathCount(yourMonkeyReference);
    **/
    public int GetMonkeyDeathCount(Monkey monkey) {
        return GetMonkeyDeathCount(monkey.GetType().Name);
    }

    /// <summary>
    /// Returns 0 for a type never recorded instead of failing on the missing key.
    /// </summary>
    public int GetMonkeyDeathCount(string monkeyClassName) {
        int monkeyDeathCount = 0;

        if(monkeyDeaths.ContainsKey(monkeyClassName)) {
            monkeyDeathCount = monkeyDeaths[monkeyClassName];
        }

        return monkeyDeathCount;
    }

    /// <summary>
    /// Writes each count under its own key, plus a '|'-joined list of names that LoadAchievements
    /// uses to find those keys again; counts for A and B give "A|B|", trimmed to "A|B".
    /// </summary>
    public void SaveAchievements() {
        PlayerPrefs.SetInt("AchievementManager.totalMonkeyDeathCount", totalMonkeyDeathCount);

        string keyString = string.Empty; // Final key string will be seen as: "Key1|Key2|Key3" and prelude with a delimeter of "|"
        foreach(KeyValuePair<string, int> pair in monkeyDeaths) {
            PlayerPrefs.SetInt("AchievementManager.monkeyDeaths." + pair.Key, pair.Value);
            keyString += pair.Key + "|";
        }

        // Gets rid of last instance of delimeter '|'
        PlayerPrefs.SetString("AchievementManager.monkeyDeaths:keys", keyString.Substring(0, keyString.Length-1));
    }

    /// <summary>
    /// The platform callback may run later, so the death counts below are read without waiting for
    /// it.
    /// </summary>
    public void LoadAchievements() {
		if (Social.localUser.authenticated)
		{
			Social.LoadAchievements(achievements => {
	            if (achievements.Length > 0) {
	                Debug.Log("Got " + achievements.Length + " achievement instances");
	                string myAchievements = "My achievements:\n";
	                foreach (IAchievement achievement in achievements)
					{
	                    myAchievements += "\t" + achievement.id + " " + achievement.percentCompleted + " " + achievement.completed + " " + achievement.lastReportedDate + "\n";

	                    // Pushes the locally saved progress first, then overwrites the local value
	                    // with the percent the platform returned.
	                    double progress = PlayerPrefs.GetFloat("AchievementManager.achievementID." + achievement.id, 0.0f);
	                    Social.ReportProgress(achievement.id, progress, null);

	                    PlayerPrefs.SetFloat("AchievementManager.achievementID." + achievement.id, (float)achievement.percentCompleted);

	                }
	                Debug.Log(myAchievements);
	            }

	            else
	                Debug.Log("No achievements returned");
	        });
		}

        // GetInt returns 0 when nothing has been saved yet.
        totalMonkeyDeathCount = PlayerPrefs.GetInt("AchievementManager.totalMonkeyDeathCount");
        
        // Cleared first so that only names from the stored list remain in memory.
        monkeyDeaths.Clear();
        string[] keys = PlayerPrefs.GetString("AchievementManager.monkeyDeaths:keys").Split('|');
        for(int i = 0; i < keys.Length; ++i) {
            int monkeyDeathPerKeyType = PlayerPrefs.GetInt("AchievementManager.monkeyDeaths." + keys[i]);
            monkeyDeaths[keys[i]] = monkeyDeathPerKeyType;
        }
    }
}
