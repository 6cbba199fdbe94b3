/*
 * Power-up pickup: init marks its type as PowerUp, and a trigger entry from the Player layer calls
 * deactivate.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(PowerUpAppearanceRules))]
[RequireComponent(typeof(AppearanceProbability))]
public class PowerUpObject : CollidableObject
{
    public PowerUpTypes powerUpType;
    
    private int playerLayer;



    public override void init()
    {
        base.init();
        objectType = ObjectType.PowerUp;
    }



    public override void Awake()
    {
        base.Awake();
        // Layer index cached once so each trigger check skips the name lookup.
        this.playerLayer = LayerMask.NameToLayer("Player");
    }


    public void Start()
    {

    }


    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            deactivate();
        }
    }
}
