/*
 * Single shared object that configures Google Play Games with saved games enabled and makes it the
 * active social platform; Setup should run before other code uses Social.
 */
using UnityEngine;

public sealed class GooglePlayController {
    private GooglePlayController() {
    	
    }
    // Singleton
    private static readonly GooglePlayController instance = new GooglePlayController();
    public static GooglePlayController Instance {
        get {
            return instance;
        }
    }
    
	public void Setup(){
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();


		// The configuration is set before Activate so the platform is created with it.
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		GooglePlayGames.PlayGamesPlatform.Activate();

		// recommended for debugging:
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
	}
    
}
