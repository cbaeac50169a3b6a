/*
 * Initializes Crittercism on Android with appID at start, sets the OS user name, then removes
 * itself.
 */
using UnityEngine;

public class CrittercismInit : MonoBehaviour {

	public string appID = "YOUR_CRITTERCISM_APP_ID";

	// Use this for initialization
	void Start () {
		
		CrittercismAndroid.Init(appID);
        CrittercismAndroid.SetUsername(System.Environment.UserName);
        Debug.Log("CrittercismAndroid.Init");
        Destroy(this);
	
	}

}
