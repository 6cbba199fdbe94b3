/*
 * Shows a group of character models and two particle systems in stages as this object's z position
 * falls. OnEnable hides all seven models and stops both particle systems. Once z drops below 65,
 * Init shows every model except the one matching the selected character. Once z then drops below
 * 15, both particle systems start. The two flags make each stage run once per enable.
 */
using UnityEngine;

public class TTCharacterCheckpointManager : MonoBehaviour {

	public GameObject boy;
	public GameObject girl;
	public GameObject dog;
	public GameObject snowman;
	public GameObject rocket;
	public GameObject pengz;
	public GameObject shopKeeper;
	
	public ParticleSystem particle01;
	public ParticleSystem particle02;
	
	private Transform thisTransform;
	
	private bool isInitialised = false;
	private bool isParticleOn = false;
	private int viewDistance = 65;
	private int particleDistance = 15;

	void Awake(){
		thisTransform = gameObject.transform;
	}
	
	void OnEnable(){
		isInitialised = false;
		isParticleOn = false;
		boy.SetActive(false);
		girl.SetActive(false);
		dog.SetActive(false);
		snowman.SetActive(false);
		rocket.SetActive(false);
		pengz.SetActive(false);
		shopKeeper.SetActive(false);
		
		particle01.Stop();
		particle02.Stop();
	}
	
	void OnDisable(){
		particle01.Stop();
		particle02.Stop();
	}	

	
	void Update(){
		// Init and the particle check never run in the same frame. If z is already below 15 when
		// enabled, the models appear on one frame and the particles start on the next.
		if(!isInitialised){
			if(thisTransform.position.z < viewDistance){
				Init();
			}
		}else if(!isParticleOn){
			if(thisTransform.position.z < particleDistance){
				isParticleOn = true;
				particle01.Play();
				particle02.Play();
			}
		}
	}
	
	void Init(){
		isInitialised = true;
		boy.SetActive(true);
		girl.SetActive(true);
		dog.SetActive(true);
		snowman.SetActive(true);
		rocket.SetActive(true);
		pengz.SetActive(true);
		shopKeeper.SetActive(true);
		
		// Without a CharacterManager instance, all seven models stay visible.
		if(CharacterManager.instance != null){
			switch(CharacterManager.instance.GetCharacterSelectedID()){
				case eCharacter.BOY:	 boy			.SetActive(false); break;
				case eCharacter.GIRL:	 girl			.SetActive(false); break;
				case eCharacter.DOG:	 dog			.SetActive(false); break;
				case eCharacter.SNOWMAN: snowman		.SetActive(false); break;
				case eCharacter.ROCKET:	 rocket			.SetActive(false); break;
				case eCharacter.PENGZ:	 pengz			.SetActive(false); break;
				case eCharacter.SHOPKEEPER: shopKeeper	.SetActive(false); break;
			}
		}
	}
}
