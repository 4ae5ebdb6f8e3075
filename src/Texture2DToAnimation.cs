using UnityEngine;


public class Texture2DToAnimation : MonoBehaviour {

    public Animation refAnim;
    public Texture2D texture;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void CreateAnim()
    {
    }


}
