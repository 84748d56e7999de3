/*
 * While a GameController exists and is not paused, adds speed/100 times the time scale to a value
 * each frame. It writes a Z rotation of twice that value, with Y mirrored, to the material's
 * _Rotation matrix.
 */
using UnityEngine;

public class SetRotation : MonoBehaviour
{
	public int angle;
	
	private Quaternion rot;
	
	private float startValue;
	
	private Matrix4x4 m;
	
	public float speed = 2f;
	
	void Start ()
	{
		
	}
	// Update is called once per frame
	void Update ()
	{	
		if(GameController.instance != null && GameController.instance.isPaused == false)
		{
    		startValue += (speed/100) * Time.timeScale;
		}
		
		rot = Quaternion.Euler (0,0,startValue*2);
		
		m = new Matrix4x4();
		m.SetTRS( Vector3.zero, rot, new Vector3 (1, -1, 1) );

		renderer.material.SetMatrix("_Rotation", m);
	}
}
