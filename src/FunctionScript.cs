/*
 * Each frame, copies the game-over, level-completed, time and health values from the object tagged
 * GameMaster, then shows the time in a label and sizes the health bar. It then picks one screen
 * state (playing, failed, completed or paused), setting Time.timeScale and which panels are
 * visible. The button handlers either flip isPause or load scenes. Pause stays set until Resume
 * clears it.
 */
using UnityEngine;

public class FunctionScript : MonoBehaviour {
	public bool isPause;
	public GameObject gamePanel, pausePanel, completePanel, failPanel;
	public bool isGameOver;
	public bool isLevelCompleted;
	public int totalTime;
	public GameObject TimeLabel;
	public int healthPower;
	public GameObject healthBar;
	public GameObject controls;
	public GameObject next;
	public int abAds,abAds1;
	
	// Use this for initialization
	void Start () {
		abAds1 = 1;
		abAds = 1;
		GSSdk.Instance.LogScreen("Level Name: "+Application.loadedLevelName);
		isPause = false;
	}
	
	// Update is called once per frame
	void Update () {
		// The scene needs an active object tagged GameMaster that has a GameMaster component.
		isGameOver = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>().isGameOver;
		isLevelCompleted = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>().isLevelCompleted;
		totalTime = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>().totalTimeInt;
		TimeLabel.GetComponent<UILabel>().text = string.Empty + totalTime;
		healthPower = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>().healthPower;
		// Health is used directly as the sprite width, so a healthPower of 80 gives a width of 80.
		healthBar.GetComponent<UISprite>().width = healthPower;
		
		if(Input.GetKeyDown(KeyCode.Escape)){
			GSSdk.Instance.ShowSequence(4);
			isPause = true;
		}

		// Game over takes priority over completion, and completion over pause, so pausing after a
		// failure still shows the fail panel.
		if(!isPause && !isGameOver && !isLevelCompleted){
			if(abAds1 == 1){
				abAds1 = 2;
			}
			Time.timeScale = 1f;
			pausePanel.SetActive(false);
			gamePanel.SetActive(true);
			controls.SetActive(true);
		}
		else if(isGameOver){
			Time.timeScale = 0f;
			gamePanel.SetActive(false);
			failPanel.SetActive(true);
			controls.SetActive(false);
			// abAds starts at 1 and becomes 2 here. The fail and completion branches share this
			// flag, so only the first of them to run makes these calls.
			if(abAds == 1){
				abAds = 2;
				GSSdk.Instance.ShowBanner();
				GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>().PlayerDeathSound();
				GSSdk.Instance.ShowSequence(3);
			}
		}
		else if(isLevelCompleted){
			Time.timeScale = 0f;
			// Level indices 1 to 4 write the keys L1 to L4 on every frame while the level is
			// completed. Any other index writes nothing.
			if(Application.loadedLevel == 1){
				PlayerPrefs.SetInt("L1", 1);
			}else if(Application.loadedLevel == 2){
				PlayerPrefs.SetInt("L2", 1);
			}else if(Application.loadedLevel == 3){
				PlayerPrefs.SetInt("L3", 1);
			}else if(Application.loadedLevel == 4){
				PlayerPrefs.SetInt("L4", 1);
			}
			gamePanel.SetActive(false);
			completePanel.SetActive(true);
			controls.SetActive(false);
			if(abAds == 1){
				abAds = 2;
				GSSdk.Instance.ShowBanner();
				GSSdk.Instance.ShowSequence(3);
			}
		}
		else if(isPause){
			Time.timeScale = 0f;
			pausePanel.SetActive(true);
			gamePanel.SetActive(false);
			controls.SetActive(false);
		}

		// Scenes 1 to 3 are the only indices that Next() handles.
		if(Application.loadedLevel == 1 || Application.loadedLevel == 2 || Application.loadedLevel == 3){
			next.SetActive(true);
		}else{
			next.SetActive(false);
		}

	}
	
	//buttons functions
	public void Pause(){
		isPause = true;
		GSSdk.Instance.ShowBanner();
		GSSdk.Instance.ShowSequence(2);
	}
	public void Resume(){
		isPause = false;
		GSSdk.Instance.HideBanner();
	}
	public void Restart(){
		// Update may have left Time.timeScale at 0, and that value carries over into the loaded
		// scene.
		Time.timeScale=1f;
		Application.LoadLevel(Application.loadedLevel);
	}
	public void Menu(){
		Time.timeScale=1f;
		Application.LoadLevel("MainMenu");
	}
	public void Next(){
		Time.timeScale=1f;
		if(Application.loadedLevel == 1){
			// Stores the current index plus one, so scene 1 stores 2.
			PlayerPrefs.SetInt("Level", 2);
			Application.LoadLevel("LevelDescription");
		}else if(Application.loadedLevel == 2){
			PlayerPrefs.SetInt("Level", 3);
			Application.LoadLevel("LevelDescription");
		}else if(Application.loadedLevel == 3){
			PlayerPrefs.SetInt("Level", 4);
			Application.LoadLevel("LevelDescription");
		}
	}
	public void Yes(){
		Application.Quit();
	}
	public void No(){
	}
	public void TweenEnd(){
		GameObject.FindGameObjectWithTag("Blood").SetActive(false);
	}

}
