/*
 * Holds one shop item's catalogue entry as plain serializable fields. The constructor gives every
 * field a defined starting value, Copy builds a separate instance with the same values, and
 * WriteToConsole logs each field for debugging.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ShopItemData
{
	public string       	id ;
	public string       	defaultItem;
	public string			category;
	public string       	texture2D;
	public string       	guiTexture2D;
	public string			additionalMesh;
	public string			pairedItem;
	public eCharacter		character;
	public int				costInGame;
	public int          	orderPriority;
    public eItemState   	state;
    public int				discount;
	public bool				newItem;

    /// <summary>
    /// Strings start empty, not null, and both enums start at NULL, so an entry that has not been
    /// filled in can be recognised.
    /// </summary>
    public ShopItemData()
    {
        id = string.Empty;
        defaultItem = string.Empty;
        category = string.Empty;
        texture2D = string.Empty;
        guiTexture2D = string.Empty;
		additionalMesh = string.Empty;
		pairedItem = string.Empty;
        character = eCharacter.NULL;
        costInGame = 0;
        orderPriority = 0;
        state = eItemState.NULL;
        discount = 0;
		newItem = false;
    }

    public ShopItemData Copy()
    {
		// This is a field-by-field copy, so later changes to the copy's numbers, enums or flag do
		// not reach the source. The strings are shared, but they cannot be changed in place.
		ShopItemData ItemData = new ShopItemData();

		ItemData.id = id;
        ItemData.defaultItem = defaultItem;
        ItemData.category = category;
        ItemData.texture2D = texture2D;
        ItemData.guiTexture2D = guiTexture2D;
		ItemData.additionalMesh = additionalMesh;
		ItemData.pairedItem = pairedItem;
        ItemData.character = character;
        ItemData.costInGame = costInGame;
        ItemData.orderPriority = orderPriority;
        ItemData.state = state;
        ItemData.discount = discount;
        ItemData.newItem = newItem;

        return ItemData;
    }
    
    /// <summary>
    /// Writes one Debug.Log line for each of the thirteen fields.
    /// </summary>
    public void WriteToConsole()
    {
        Debug.Log("id: " + id);
        Debug.Log("defaultItem: " + defaultItem);
        Debug.Log("category: " + category);
        Debug.Log("texture2D: " + texture2D);
        Debug.Log("guiTexture2D: " + guiTexture2D);
		Debug.Log("additionalMesh: " + additionalMesh);
		Debug.Log("pairedItem: " + pairedItem);
        Debug.Log("character: " + character);
        Debug.Log("costInGame: " + costInGame);
        Debug.Log("orderPriority: " + orderPriority);
        Debug.Log("state" + state);
        Debug.Log("discount" + discount);
        Debug.Log("newItem" + newItem);
    }

    /// <summary>
    /// Returns the stored orderPriority as it is, with no change for discount or state.
    /// </summary>
    public int GetOrderPriority()
    {
        return orderPriority;
    }
}
