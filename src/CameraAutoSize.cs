using UnityEngine;

public class CameraAutoSize : MonoBehaviour {

	[SerializeField] int m_width = 1080;
	[SerializeField] int m_height = 1920;
	void Awake () {
		Camera cam = GetComponent<Camera> ();
		// Compares screen shape to the design shape m_width by m_height; e.g. a 1080x2400 screen
		// gives 1080*2400 / (1080*1920) = 1.25, widening the view. Only ratios above 1 (narrower screens)
		// change the size.
		float aspectRatio = (float)(this.m_width * Screen.height) / (float)(Screen.width * this.m_height);
		if(aspectRatio > 1f){
			cam.orthographicSize *= aspectRatio;
		}
	}
}
