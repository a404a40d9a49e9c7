using UnityEngine;

[System.Serializable]
public class FindthenParent : MonoBehaviour {

	public string objs;
	public GameObject obj;
	public Transform objt;

	public virtual void Start () {
		// for instantiates I want the instantiated object, to be found in the object I'm checking for and become a parent of the current transform
		obj = GameObject.Find (objs);
		objt = obj.transform;
		transform.parent = objt;
	}
	
	public virtual void Main () {}
}
