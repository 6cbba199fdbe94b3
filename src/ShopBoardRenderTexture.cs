/*
 * Draws the paperclip shop board once into a texture instead of every frame. Awake points a
 * dedicated camera at a 1024x1024 render texture shown by a material. Refresh fills the paperclip
 * count and store prices and resets a frame counter, and Update lets the camera draw for only a
 * few frames after that.
 */
using UnityEngine;
using System;

public class ShopBoardRenderTexture : MonoBehaviour 
{
	public Camera 				m_RenderCam;
	public RenderTexture		m_RenderTex;
	public Material				m_RenderMat;
	public SpriteText			m_txtHeader;
	public SpriteText			m_txtNumPaperclips;
	public SpriteText[]			m_txtPaperclipsPrices;
	public SpriteText[]			m_txtPaperclipsQuantities;
	
	private int					m_Frame;
	
	/// <summary>
	/// Set in Awake, so with several boards the last one to wake is held here.
	/// </summary>
	public static ShopBoardRenderTexture instance;
	
	private void Awake()
	{		
	    instance = this;
	    
		m_RenderTex = new RenderTexture(1024,1024,0,RenderTextureFormat.ARGB32); 
		m_RenderTex.useMipMap = true;
		m_RenderTex.Create();
		m_RenderCam.targetTexture = m_RenderTex;
		m_RenderCam.enabled = true;
		
		m_RenderMat.mainTexture = m_RenderTex;
	}
	
	public void Refresh()
	{
		String Language = PreHelpers.GetLanguageCode();
		
		if(Language == "en")
			m_txtHeader.SetCharacterSize(120.0f);
		else
			m_txtHeader.SetCharacterSize(90.0f);
		
		
		m_Frame = 0;
		m_txtNumPaperclips.Text = "" + PlayerManager.GetPaperclips();
		// With no store manager, the price and quantity texts are left unchanged.
		if(IAPManager.instance != null)
		{
			if(IAPManager.instance.WasIAPInfoRetrieved())
			{
				for(int i= 0;i<4;i++)
				{
					// Products are looked up as "paperclips0" to "paperclips3"; a missing product
					// leaves its slot's text unchanged.
					IAPItem Item = IAPManager.instance.GetIAPItem("paperclips" + i);			
					if(Item == null)
						continue;
					m_txtPaperclipsPrices[i].Text = "" + Item.ItemPrice;
					m_txtPaperclipsQuantities[i].Text = Item.Quantity.ToString ("#,##0");
				}
			}
			else
			{
				for(int i= 0;i<4;i++)
				{
					m_txtPaperclipsPrices[i].Text = "N/A";
					m_txtPaperclipsQuantities[i].Text = "N/A";
				}
			}
		}
	}
	
	private void Start()
	{
		Refresh();
	}

	/// <summary>
	/// The texture is created only in Awake, so it is released and destroyed with the object, not
	/// on a disable that an enable would follow.
	/// </summary>
	private void OnDestroy()
	{		
		m_RenderTex.Release();
		Destroy(m_RenderTex);
		m_RenderTex = null;
	}
	
	private void Update() 
	{
		m_Frame++;
		// After Refresh sets the counter to 0, the camera is on while it counts 1, 2 and 3 and off
		// from 4 onward, so the texture keeps its last image.
		if(m_Frame > 3)
		{
			m_RenderCam.enabled = false;
		}
		else
		{
			m_RenderCam.enabled = true;
		}
	}
}
