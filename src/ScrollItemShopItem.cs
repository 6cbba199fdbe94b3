/*
 * One shop scroll-list entry with active and inactive artwork, a padlock, a "new" or discount
 * badge and an invisible tap button. A list sets its textures once, updates its state as selection
 * changes and wires the tap to a named method that receives an int.
 */
using UnityEngine;

public class ScrollItemShopItem : MonoBehaviour
{
    #region Inspector members
    public GameObject sprInactive;
	public GameObject sprActive;
	public GameObject sprPadlock;
	public GameObject sprNew;
	public SpriteText txtNew;
	public UIButton btnTap;
	#endregion
	
	#region Public methods
	public void SetTextures(Texture2D TexInactive, Texture2D TexActive)
	{
	 	sprInactive.GetComponent<Renderer>().material.mainTexture = TexInactive;
        sprActive.GetComponent<Renderer>().material.mainTexture = TexActive;
        // Only the button's renderer is turned off, so the button stays on the item but draws
        // nothing over the artwork.
        btnTap.GetComponent<Renderer>().enabled = false;
	}
	
	public void SetActiveState(bool bActive, bool bLocked, bool bNew, int Discount)
	{
		sprInactive.SetActive(!bActive);
		sprActive.SetActive(bActive);
		sprPadlock.SetActive(bLocked);	
		
		// Example: locked, not new, 20 discount shows the badge with "-20%"; locked and new shows
		// it with its existing text; unlocked always hides it.
		if(bLocked)
		{
			sprNew.SetActive(bNew);
			if(Discount > 0 && !bNew)
			{
				sprNew.SetActive(true);
				txtNew.Text = "-" + Discount + "%";
			}
		}
		else
		{
			sprNew.SetActive(false);
		}
	}
	
	/// <summary>
	/// The button calls methodToInvoke by name on the given script and passes Param, so one handler
	/// can tell items apart.
	/// </summary>
	public void SetCallback(MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke, int Param)
	{						
		btnTap.scriptWithMethodToInvoke = scriptWithMethodToInvoke;
		btnTap.methodToInvoke = methodToInvoke;
		btnTap.invokeWithParameter = true;
		btnTap.invokationParameter1 = Param;
	}
	#endregion	

		
}
