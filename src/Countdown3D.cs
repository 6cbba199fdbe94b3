using UnityEngine;

public class Countdown3D : MonoBehaviour
{
	private Animation thisAnimation;
	private float timer;
	public float lifetime = 7f;


	void Awake()
	{
		thisAnimation = gameObject.GetComponent<Animation>();
	}

	// Use this for initialization
	void Start()
	{
		// Lifetime is independent of the clip length; the object is destroyed after 7 seconds by
		// default, even if the animation is still playing.
		thisAnimation.Play();
		timer = lifetime;
	}
	
	// Update is called once per frame
	void Update()
	{
		timer -= Time.deltaTime;
		if (timer < 0){
			Destroy(gameObject);
		}
	}
}
