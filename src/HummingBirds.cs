using UnityEngine;

/// <summary>
/// Humming bird type manager thing.
/// Play the animation, have it fly off, have it hide, etc.
/// </summary>
[RequireComponent( typeof( Animation ) )]
public class HummingBirds : MonoBehaviour
{
	private Animation thisAnimation;
	private float timer = 0.0f;
	private bool isHidden = false;

	public static HummingBirds instance = null;

	public void Show()
	{
		// Only an idle, hidden flock starts. Calls during the delay do not restart it.
		if( timer == 0.0f && isHidden == true )
		{
			// delay a tenth of a second before starting the birds.
			timer = 0.1f;
		}
	}

	public void Hide()
	{
		if( isHidden == false )
		{
			thisAnimation.Play( "Hidden" );
			isHidden = true;
			timer = 0.0f;
		}
	}

	public void Update()
	{
		// wait for a while and we can start	
		if( timer > 0.0f )
		{
			timer -= Time.deltaTime;
			if( timer <= 0.0f )
			{
				thisAnimation.Play( "FlyAnim" );
				isHidden = false;
				timer = 0.0f;
			}
		}
		else
		{
			// check the bird anim
			if( isHidden == false && thisAnimation.isPlaying == false )
			{
				Hide();
			}
		}
	}

	// Use this for initialization
	void Awake ()
	{
		// The last instance to wake becomes the shared one.
		instance = this;
		thisAnimation = this.transform.GetComponent<Animation>();
	}
	
	void Start()
	{
		Hide();
	}
}
