/*
 * Runs one game scene. Start routes Unity log output to an on-screen text, shows a banner if the
 * ad object is active, scales the background tiling, loads the game through floor and starts
 * music. Each frame, Update refreshes the banner once 60 seconds have passed, schedules ambient
 * sounds, advances floor, and on Escape saves before quitting. The sound and music switches are
 * read from Floor.instance.
 */
using UnityEngine;
using System;

public class MainGame : MonoBehaviour 
{
	public Floor floor;
	public GoogleMobileAdsScript adMob;
	public GameObject soundOff;
	public GameObject musicOff;
	public TextMesh scoreText;
	public TextMesh recordText;
	public Renderer barRenderer;
	public GameObject door;
	public AudioClip[] blopAmbientSounds;
	public AudioSource musicSound;
	private AudioSource ambientSound;

	private bool timeIsLoaded = false;
	private System.DateTime currentDate = new DateTime();
	/// <summary>
	/// Returns true on the first read, and afterwards only once at least five minutes have passed
	/// since the last true. A true result restarts the five-minute wait.
	/// </summary>
	public bool timeForInterstitial
	{
		get
		{
			if(!timeIsLoaded){
				currentDate = System.DateTime.Now;
				timeIsLoaded = true;
				return true;
			}
			else{
				System.DateTime newDate = System.DateTime.Now;
				TimeSpan differentTime = newDate.Subtract(currentDate);
				if(differentTime.TotalMinutes >= 5){
					currentDate = newDate;
					timeIsLoaded = true;
					return true;
				}
				return false;
			}
		}
	}

	public GUIText debug_text;

	/// <summary>
	/// Appends every log line to debug_text. The first error or exception also adds its stack
	/// trace, unregisters this callback, sets timeScale to 0 and removes this component, so the
	/// game stops with the trace on screen.
	/// </summary>
	void HandleLog(string logString, string stackTrace, LogType type) {
		debug_text.gameObject.SetActive(true);
		debug_text.text += logString + "\n";
		
		if(type == LogType.Exception || type == LogType.Error) {
			debug_text.text += stackTrace + "\n";
			Application.RegisterLogCallback(null);
			Time.timeScale = 0;
			Destroy(this);
		}
	}

	void HandleOneLog(string logString, string stackTrace, LogType type) {
		debug_text.gameObject.SetActive(true);
		debug_text.text = logString + "\n";
	}

	void AndroidDebugLog(string _message) {
		Debug.Log(_message);
	}

	void Start() {
		Application.RegisterLogCallback(HandleLog);
		if(adMob.gameObject.activeInHierarchy) {
			adMob.CreateBanner();
			adMob.UpdateBanner(true);
		}

		Transform bg = GameObject.Find("BgGround").transform;
		// The background's world scale sets its texture tiling, so the texture keeps a fixed size
		// on screen; a 20 by 10 scale gives 3.25 by 1.625 repeats.
		Vector2 tiling = new Vector2(bg.lossyScale.x, bg.lossyScale.y) * 0.1625f;
		bg.renderer.material.SetTextureScale("_MainTex",tiling);
		floor.LoadGame(this);
		musicSound= this.GetComponent<AudioSource>();
		if(Floor.instance.MusicOn)
			musicSound.Play();
		ambientSound = gameObject.AddComponent<AudioSource>();
	}

	private float nextAmbientSound;
	private void PlayAmbientSound() {
		if(nextAmbientSound > Time.time) {
			return;
		}
		
		// Rounding gives each end clip half the share of the others; with 3 clips, values below
		// 0.25 pick 0 and 0.25 to 0.75 pick 1.
		ambientSound.clip = blopAmbientSounds[Mathf.RoundToInt(UnityEngine.Random.value * (blopAmbientSounds.Length - 1))];
		
		if(Floor.instance.SoundOn) {
			ambientSound.Play();
		}
		// A new clip is chosen even when sound is off, so the timing stays the same: the clip's
		// length plus up to 10 seconds.
		nextAmbientSound = Time.time + ambientSound.clip.length + UnityEngine.Random.value * 10;
	}
	private float admob_timer;

	void Update()
	{
		if(adMob.gameObject.activeInHierarchy){
			// Time adds up only while the ad object is active, so hidden time doesn't count toward
			// the 60-second refresh.
			admob_timer += Time.deltaTime;
			if(admob_timer > 60){
				admob_timer = 0;
				adMob.UpdateBanner(true);
			}
		}
		PlayAmbientSound();
		floor.UpdateGame();

		if(Input.GetKeyDown(KeyCode.Escape)){
			// Saving comes first because Quit ends the app.
			floor.SaveGame();
			Application.Quit();
		}
	}


}
