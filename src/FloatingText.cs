/*
 * Moves a text upward at speed units per second. It fades all child renderers over the second half
 * of timeLife and destroys its object once timeLife has passed.
 */
using UnityEngine;

public class FloatingText : MonoBehaviour {

	public float speed;	
	public float timeLife;
	public TextMesh textMesh;
	
	private float timeLeft;
	private Renderer[] renderers;
	private Color color;
	private Transform tr;
	
	void Start () {
		timeLeft = timeLife;
		// Child renderers are cached once, so the fade loop can reach every one each frame.
		renderers = GetComponentsInChildren<Renderer>();
		tr = transform;
	}
	
	void OnDestroy() {
		Destroy (gameObject.rigidbody);
		Destroy (gameObject.collider);
		Destroy (gameObject);
		Destroy (this);
	}
	
	void Update () {
		tr.position = new Vector3(tr.position.x, tr.position.y + speed * Time.deltaTime, tr.position.z);
		
		timeLeft -= Time.deltaTime;
		
		if(timeLeft <= 0.0f) {
			Destroy (gameObject);
		}
		
		// Fading starts only once half of timeLife has passed.
		if(timeLeft <= (timeLife/2.0f)) {
			for(int i=0; i<renderers.Length; i++) {			
				color = renderers[i].material.color;
				// Alpha falls from 1 at half of timeLife to 0 at the end. For example, timeLife 2
				// and timeLeft 0.5 give 0.5.
				color.a = (timeLeft / timeLife) * 2;
				renderers[i].material.color = color;
			}
		}
	}
}
