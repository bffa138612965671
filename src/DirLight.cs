using UnityEngine;

/// <summary>
/// Has no behaviour; the component only marks its object.
/// </summary>
public class DirLight : MonoBehaviour {



	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
