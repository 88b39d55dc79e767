/*
 * Runs one race on the host. When a SocketIO object exists and at least one client is listed,
 * Start spawns a car for each client and fills with AI cars until there are three; without that
 * object it enables the single pre-placed local car. StartGame starts the 120-second clock and
 * gives control to every car. FixedUpdate advances the clock, shows the remaining time, triggers
 * the final countdown once and, online, broadcasts scores every 3 seconds. ShowResult stops the
 * clock and ranks scores into carScore, which ShowUIResult then displays before fading and
 * returning to the HostLockerRoom scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HostGamePlayController : Singleton<HostGamePlayController>
{
	/// <summary>
	/// Each prefab's name is also its key in idToCarPFDic, matched against a client's carId;
	/// Dictionary.Add in Start throws if two prefabs share a name.
	/// </summary>
	public List<GameObject> carPFList = new List<GameObject>();
	Dictionary<string, GameObject> idToCarPFDic = new Dictionary<string, GameObject> ();
	public List<Transform> startCarPosList = new List<Transform>();
	/// <summary>
	/// Holds the connected drivers' cars, or only localCar offline; score broadcasts and score
	/// submission use this list, not aiList.
	/// </summary>
	private List<CarScript> carList = new List<CarScript>();
	/// <summary>
	/// Holds the filler cars spawned in Start; ShowResult ranks them but never submits their
	/// scores.
	/// </summary>
	private List<CarScript> aiList = new List<CarScript>();
	public CarScript localCar;
	public List<Color> listColor = new List<Color>();
	/// <summary>
	/// Start adds AI cars until this count is reached, so startCarPosList and listColor need at
	/// least this many entries; e.g. one client leaves slots 1 and 2 for AI.
	/// </summary>
	int minimumPlayer = 3;

	//GamePlay Element
	public bool timeStarted = false;
	/// <summary>
	/// Counts seconds since StartGame; FixedUpdate measures the race against a hard-coded 120.
	/// </summary>
	public float timer = 0.0f;
	public string minutes,seconds;
	public string timeToString;
	float countTime=0.0f;
	float countDown;
	bool isLocal=false;
	public bool IsLocal{get { return isLocal; }}
	float maxTimeSendScore = 3.0f;
	private float lastTimeAtTheFinishLine ;

	/// <summary>
	/// Works as a once-only guard for ChackFinishLine, which moves it from 0 to 1 on its first
	/// call.
	/// </summary>
	int countCarOnFinish = 0;
    public bool isEndGame = false;
    List<CarScript> carScore = new List<CarScript>();

	public List<MeshRenderer> meshAdsList = new List<MeshRenderer>();
	public Texture2D aiPicture;
    #region Debug
    /// <summary>
    /// Besides drawing, this rewrites the positions from index 2 on with the same rule Start uses,
    /// so the editor shows the spawn grid.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f,0.5f,0f, 0.8F);
		for (int i = 0; i < startCarPosList.Count; i++) {
			if(i >= 2){
			startCarPosList[i].position = new Vector3 (startCarPosList [i - 2].position.x - 7f, 3.5f, startCarPosList [i - 2].position.z - 7f);
			}
			Gizmos.DrawSphere (startCarPosList [i].position, 1f);
		}
    }
    #endregion

	float cntTime ;
	public int trackNumber = 0;
	void Start () {
		if(trackNumber == 0){
			trackNumber = 1;
		}
		int indexMeshAds = 0;
		foreach (MeshRenderer meshAdsTrack in meshAdsList) {
			// Needs dicAdsTrack already filled for this track, and no more renderers than that
			// track has textures (four per track).
			meshAdsTrack.material.mainTexture = HostParseController.Instance.dicAdsTrack[trackNumber][indexMeshAds];
			indexMeshAds ++;
		}
		// Each slot sits 7 units back in x and z from the slot two before it, at height 3.5, which
		// makes two columns; e.g. slot 0 at (10, 2, 20) puts slot 2 at (3, 3.5, 13) and slot 4 at
		// (-4, 3.5, 6).
		for (int i = 2; i < startCarPosList.Count; i++) {
			startCarPosList[i].position = new Vector3(startCarPosList[i-2].position.x - 7f,3.5f,startCarPosList[i-2].position.z - 7f);

		}
		// A SocketIO object in the scene selects networked mode; without it the race runs offline
		// with localCar.
		GameObject SocketIO = GameObject.Find("SocketIO");
		if(SocketIO!=null){
			foreach(GameObject carPF in carPFList){
				idToCarPFDic.Add(carPF.name,carPF);
			}
			if(HostController.Instance.ClientDataList.Count > 0){
				int count = 0;
			
				foreach(ClientData clientData in HostController.Instance.ClientDataList){
					// Clients beyond the available start slots or colours get no car.
					if(count >= startCarPosList.Count || count >= listColor.Count){
						break;
					}

					GameObject carPF;
					// A missing or unknown car id falls back to a random prefab; Random.Range with
					// ints excludes its upper bound, so the index is always valid.
					if(clientData.carId == null || !idToCarPFDic.TryGetValue(clientData.carId, out carPF)){
						carPF = carPFList[Random.Range(0,carPFList.Count)];
					}

					GameObject pickPlayerGameObject = Instantiate(carPF, startCarPosList[count].position, startCarPosList[count].rotation) as GameObject;
					
					MovementCarControl moveCarCtrl = pickPlayerGameObject.GetComponent<MovementCarControl>();
					CarScript carScript = pickPlayerGameObject.GetComponent<CarScript>();
					
					carScript.SetDriver(clientData,listColor[count]);
					carList.Add(carScript);
					
					// Links this client to the spawned car's movement component through
					// HostCarController.
					HostCarController.Instance.ConnectCar(clientData,moveCarCtrl);
					count++;
				}
				// Fills the remaining slots with AI cars. Nothing is spawned when ClientDataList
				// is empty, because this loop sits inside the count check.
				for(int i = count;i<minimumPlayer;i++){
					
					GameObject pickPlayerGameObject = Instantiate(carPFList[Random.Range(0,carPFList.Count)], startCarPosList[i].position, startCarPosList[i].rotation) as GameObject;
					
					CarScript carScript = pickPlayerGameObject.GetComponent<CarScript>();
					
					carScript.SetDriver(null,listColor[i]);
					aiList.Add(carScript);
					carScript.AIControl();
				} 
				
			}

		}
		else{
			carList.Add(localCar);
			localCar.gameObject.SetActive(true);
			localCar.SetDriver(null,listColor[0]);
			isLocal = true;
		}
	}

	void FixedUpdate(){
		if(timeStarted && !isEndGame){
			timer += Time.deltaTime;
			// e.g. a timer of 75.4 gives minutes "01" and seconds "15".
			minutes = Mathf.Floor(timer/60).ToString("00");
			seconds = Mathf.Floor(timer%60).ToString("00");
			// Remaining whole seconds equal 11 while the timer is in [109, 110). ChackFinishLine
			// is called on every step in that window, but it acts only once.
			if(120 - Mathf.Floor(timer) == 11)
			{
			 	ChackFinishLine ();

			}
			// Below 12 seconds left the clock text is blanked; otherwise the remaining time is
			// formatted, e.g. a timer of 45.3 leaves 74.7, which gives "01:14".
			if(120 - Mathf.Floor(timer) < 12)
			{
				timeToString = string.Empty;
			}else{
				timeToString = FloatToTime(120-timer,"#00:00");
			}
			
			if(!IsLocal){
				cntTime += Time.deltaTime;
				if(cntTime >= maxTimeSendScore){
					// Subtracting keeps the overshoot, so sends stay on a 3-second rhythm instead
					// of drifting with the step size.
					cntTime -= maxTimeSendScore;
					HostController.Instance.SendShowScore(carList);
				}
			}
		}
		// These keys work even before the race starts or after it ends. GetKey is true on every
		// step the key is held, so holding K adds 10 seconds per step.
		if (Input.GetKey (KeyCode.K)) {
			timer +=10;
				
		}
		if (Input.GetKey (KeyCode.L)) {
			timer -=10;
			
		}
	}

	/// <summary>
	/// Ranks the scores into carScore; ShowUIResult reads that list, so it must come after this
	/// call.
	/// </summary>
	public void ShowResult(){
        isEndGame = true;
		if(!IsLocal){
			HostController.Instance.SendGameOver();
		}
        Notes.Instance.ShowTimeOut();
        foreach (CarScript carScript in carList)
        {
            carScore.Add(carScript);
			// Only online human drivers are submitted; AI filler cars are not in carList.
			if(!IsLocal && !carScript.isAIControl){
            	ParseSubmit.Instance.SubmmitScore(carScript.driverData, carScript.score.currentScore);
			}
        }
        if(aiList.Count > 0){
            foreach (CarScript carScript in aiList){
                carScore.Add(carScript);
            }
        }
        // Bubble sort with the highest score first. The strict < keeps equal scores in their
        // order, so on a tie a player's car ranks ahead of an AI car.
        for (int i = 0; i <carScore.Count ; i++)
        {
            for (int j = 0; j < carScore.Count - 1; j++)
            {
                if (carScore[j].score.currentScore < carScore[j + 1].score.currentScore)
                {
                    CarScript temp = carScore[j + 1];
                    carScore[j + 1] = carScore[j];
                    carScore[j] = temp;
                }
            }

        }
		// Every player car is handed to AI control once the race is over.
		foreach (CarScript carScript in carList)
		{
			carScript.AIControl();
		}
		if(!IsLocal){
			HostController.Instance.SendShowScore(carList);
		}
		
	}

	public void ShowUIResult(){
		GamePlayUICtrl.Instance.rankPanel.gameObject.SetActive(true);
		GamePlayUICtrl.Instance.BalloonPanel.gameObject.SetActive(false);
		GamePlayUICtrl.Instance.interfacePanel.gameObject.SetActive(false);
		int index = 0;
		foreach(SubRank subRank in GamePlayUICtrl.Instance.rankPanel.listSubRank){
			subRank.gameObject.SetActive(true);
			if(index < carScore.Count){
				subRank.SetUI(carScore[index].driverData, carScore[index].score.currentScore);
			}else{
				subRank.ResetUI();
				// The first three rows stay visible even when empty, and later unused rows are
				// hidden; e.g. with 2 results and 5 rows, row 2 is reset but shown, and rows 3 and
				// 4 are hidden.
				if (index >= 3)
				{
					subRank.gameObject.SetActive(false);
				}
			}
			
			index++;
		}

        CameraController.Instance.CameraResult();
        // The fade starts at 10 s and the scene loads at 12 s, so the screen is dark for two
        // seconds before leaving.
        StartCoroutine (LoadLobby (12.0f));
        StartCoroutine(Fade(10.0f));
	}

    IEnumerator Fade(float p)
    {
        yield return new WaitForSeconds(p);
        if(FadeBlack.Instance!=null)
        {
            FadeBlack.Instance.ShowFadeBlack();
        }
    }
    IEnumerator LoadLobby(float p){
		yield return new WaitForSeconds (p);
		// Clients are forced out before the host returns to HostLockerRoom.
		HostController.Instance.ForceClientLeave();
		Application.LoadLevel("HostLockerRoom");
    }

	public void StartGame(){
		// FixedUpdate counts nothing until this flag is set, so the clock and car control start
		// together.
		timeStarted = true;
		foreach(CarScript carScript in carList){
			carScript.ActiveControl();
		}

		if(aiList.Count > 0){
			foreach (CarScript carScript in aiList){
				carScript.ActiveControl();
				
			}
		}
	}

	/// <summary>
	/// An unknown format key returns "error". Seconds come from floor(x) % 60 and fractions from
	/// floor((x * 10^n) % 10^n); e.g. "0:00.0" with 74.25 gives "1:14.2". The five keys with no
	/// minutes part print a colon between the seconds and the fraction.
	/// </summary>
	public string FloatToTime(float toConvert, string format)
	{
		switch(format)
		{
		case "00.0":
			return string.Format("{0:00}:{1:0}", Mathf.Floor(toConvert) % 60, Mathf.Floor((toConvert * 10) % 10));
		case "#0.0":
			return string.Format("{0:#0}:{1:0}", Mathf.Floor(toConvert) % 60, Mathf.Floor((toConvert * 10) % 10));
		case "00.00":
			return string.Format("{0:00}:{1:00}", Mathf.Floor(toConvert) % 60, Mathf.Floor((toConvert * 100) % 100));
		case "00.000":
			return string.Format("{0:00}:{1:000}", Mathf.Floor(toConvert) % 60, Mathf.Floor((toConvert * 1000) % 1000));
		case "#00.000":
			return string.Format("{0:#00}:{1:000}", Mathf.Floor(toConvert) % 60, Mathf.Floor((toConvert * 1000) % 1000));
		case "#0:00":
			return string.Format("{0:#0}:{1:00}", Mathf.Floor(toConvert/60), Mathf.Floor(toConvert) % 60);
		case "#00:00":
			return string.Format("{0:#00}:{1:00}", Mathf.Floor(toConvert/60), Mathf.Floor(toConvert) % 60);
		case "0:00.0":
			return string.Format("{0:0}:{1:00}.{2:0}", Mathf.Floor(toConvert/60), Mathf.Floor(toConvert) % 60, Mathf.Floor((toConvert * 10) % 10));
		case "#0:00.0":
			return string.Format("{0:#0}:{1:00}.{2:0}", Mathf.Floor(toConvert/60), Mathf.Floor(toConvert) % 60, Mathf.Floor((toConvert * 10) % 10));
		case "0:00.00":
			return string.Format("{0:0}:{1:00}.{2:00}", Mathf.Floor(toConvert/60), Mathf.Floor(toConvert) % 60, Mathf.Floor((toConvert * 100) % 100));
		case "#0:00.00":
			return string.Format("{0:#0}:{1:00}.{2:00}", Mathf.Floor(toConvert/60), Mathf.Floor(toConvert) % 60, Mathf.Floor((toConvert * 100) % 100));
		case "0:00.000":
			return string.Format("{0:0}:{1:00}.{2:000}", Mathf.Floor(toConvert/60), Mathf.Floor(toConvert) % 60, Mathf.Floor((toConvert * 1000) % 1000));
		case "#0:00.000":
			return string.Format("{0:#0}:{1:00}.{2:000}", Mathf.Floor(toConvert/60), Mathf.Floor(toConvert) % 60, Mathf.Floor((toConvert * 1000) % 1000));	
		}
		
		return "error";
	}
	

	public void ChackFinishLine()
	{
		// This guard makes the notice and the countdown panel start only once per race.
		if(countCarOnFinish >= 1)
		{
			return;
		}
		Debug.Log ("WaitForSeconds(10)");
		countCarOnFinish ++;
		Notes.Instance.ShowCountdownTenMin ();
		GamePlayUICtrl.Instance.countDownPanel.CountDownWaitPlayer ();
	}

	public void CheatShowResult()
	{
		Debug.Log("CheatShowResult");
		ShowResult ();
	}
	/// <summary>
	/// Switches each car whose driver uid matches to AI control; if no uid matches, nothing
	/// changes.
	/// </summary>
	public void FindUIDCar(string _uid){
		foreach (CarScript carScript in carList)
		{
			if(_uid == carScript.driverData.uid)
			{
				carScript.AIControl();
			}
		}
	}
}
