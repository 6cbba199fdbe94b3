/*
 * Knocks a leaf off when the player touches it. The animation sends the leaf to the side away from
 * the player, the collider is switched off so the leaf scores one point once per enable, and one
 * of ten hit sounds is picked at random.
 */
using UnityEngine;

public class TriggerLeafOnTree : MonoBehaviour
{
    public Animation parentAnimation;
    private Transform thisTransform;
    private BoxCollider thisBoxCollider;
    private int playerLayer;

    #region Public Methods
    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            // A player to the right sends the leaf flying left. Equal or smaller x sends it right.
            if (other.transform.position.x > thisTransform.position.x)
            {
                parentAnimation.Play("FlyOffLeft");
            }
            else
            {
                parentAnimation.Play("FlyOffRight");
            }
            thisBoxCollider.enabled = false;
            GameManager.instance.OnUpdateScore(1);
            if (SoundFXManager.instance != null)
            {
                // Random.Range(1, 11) yields 1 to 10, and the "00" format pads it, giving
                // LeafHit01 to LeafHit10.
                string index = Random.Range(1, 11).ToString("00");
                SoundFXManager.instance.PlaySound("LeafHit" + index);
            }
        }
    }
    #endregion

    #region Private Methods
    private void Awake()
    {
        thisTransform = transform;
        thisBoxCollider = transform.GetComponent<BoxCollider>();
        playerLayer = LayerMask.NameToLayer("Player");

        if (null == thisBoxCollider)
        {
            Debug.Log("thisBoxCollider not found!");
        }
    }

    private void OnEnable()
    {
        // Re-arms the collider that a previous hit disabled.
        if (null != thisBoxCollider)
        {
            thisBoxCollider.enabled = true;
        }
    }
    #endregion
}
