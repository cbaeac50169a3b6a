/*
 * Destroys this component as soon as it awakes; nothing else runs.
 */
using UnityEngine;

public class CrittercismInitIOS : MonoBehaviour
{
    /// <summary>
    /// CrittercismAppID.
    /// </summary>
	public string CrittercismAppID = "YOUR APP ID GOES HERE";

	void Awake ()
    {
		Destroy(this);
	}
}
