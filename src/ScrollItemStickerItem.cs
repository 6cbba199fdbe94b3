/*
 * Animates and wires up to five sticker slots in one scroll row, each addressed by a column index.
 * SetTextures and SetActiveState set a column's art, owned state and quantity badge, and
 * SetCallback sets what its tap button calls. SetActiveState also creates that column's bounce
 * state, which Update advances every frame by moving the column's button along its local z axis.
 */
using UnityEngine;
using System;

public class ScrollItemStickerItem : MonoBehaviour
{
	public UIButton[]       	btnTap;
	public GameObject[]       	sprInactive;
	public GameObject[]       	sprActive;
	public GameObject[]      	sprQuantity;
	public SpriteText[]         txtQuantity;
    public StickerBounceFX[]    bounceFX = new StickerBounceFX[5];
    
    //-----------------------------------------------------------ScrollItemStickerItem----

    public void SetTextures(int Column, Texture2D TexInactive, Texture2D TexActive)
    {
        sprInactive[Column].GetComponent<Renderer>().material.mainTexture = TexInactive;
        sprActive[Column].GetComponent<Renderer>().material.mainTexture = TexActive;

        // The button's own renderer is switched off, so only the inactive or active sprite is
        // drawn for the column.
        btnTap[Column].GetComponent<Renderer>().enabled = false;
    }

    public void SetActiveState(int Column, bool bActive, int Quantity, bool bIsNew)
    {
        sprInactive[Column].SetActive(!bActive);
        sprActive[Column].SetActive(bActive);

        // The badge shows only for two or more copies; a quantity of 0 or 1 hides it.
        if (Quantity > 1)
        {
            sprQuantity[Column].SetActive(true);
            txtQuantity[Column].Text = Quantity.ToString();
        }
        else
        {
            sprQuantity[Column].SetActive(false);
        }

        // Each call replaces the column's bounce state, so any bounce already running there starts
        // over.
        bounceFX[Column] = new StickerBounceFX();
        
        if (bIsNew)
        {
            bounceFX[Column].bounceActive = true;
            // The random delay of up to two seconds keeps several new stickers from bouncing in
            // step.
            bounceFX[Column].bounceCountdown = UnityEngine.Random.Range(0.0f, 2.0f);

        }
        else
        {
            bounceFX[Column].bounceActive = false;
        }
    }

    public void Update()
    {
        for (int i = 0; i < bounceFX.Length; ++i)
        {
            var myBounce = bounceFX[i];
            // The loop walks every bounceFX entry and uses the same index into btnTap.
            if (!myBounce.bounceActive)
                continue;

            if (myBounce.bounceCountdown > 0.0f)
            {
                myBounce.bounceCountdown -= Time.deltaTime;
                if (myBounce.bounceCountdown < 0.0f)
                {
                    myBounce.bounceCountdown = 0.0f;
                    myBounce.bounceVel = 2.0f;
                }
            } 
            else
            {
                myBounce.bounceHeight += (myBounce.bounceVel * Time.deltaTime);
                if (myBounce.bounceHeight < 0.0f)
                {
                    myBounce.bounceHeight = 0.0f;
                    // A landing keeps 83% of the speed and reverses it; a rebound under 0.15
                    // starts a one-second wait, after which the countdown branch launches it
                    // again.
                    myBounce.bounceVel = -myBounce.bounceVel * 0.83f;
                    if (Mathf.Abs(myBounce.bounceVel) < 0.15f)
                    {
                        myBounce.bounceCountdown = 1.0f;
                    }
                }
                myBounce.bounceVel -= 0.1f;
                // Gravity, then drag: a launch velocity of 2 is (2 - 0.1) * 0.94 = 1.786 after one
                // frame.
                myBounce.bounceVel *= 0.94f;
            }

            var position = btnTap[i].transform.localPosition;
            position.z = 0.0f + -myBounce.bounceHeight * 1.1f;
            btnTap[i].transform.localPosition = position;
        }
    }

    public void SetCallback(int Column, MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke, int Param)
    {
        btnTap[Column].scriptWithMethodToInvoke = scriptWithMethodToInvoke;
        btnTap[Column].methodToInvoke = methodToInvoke;
        // A tap then calls methodToInvoke on the given script, passing Param.
        btnTap[Column].invokeWithParameter = true;
        btnTap[Column].invokationParameter1 = Param;
    }
}
