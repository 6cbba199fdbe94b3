/*
 * Applies skin textures and toggles costume meshes on a character, both driven by arrays filled in
 * the inspector. SetSkin puts one texture on every material of each component that matches both a
 * type and a texture slot. SetAdditionalMesh hides every costume part, then turns on the ones
 * named in a comma-separated list.
 */
using UnityEngine;
using System;

public class CharacterSkinInfo : MonoBehaviour
{

	[Serializable]
	public sealed class CharacterSkinComponent
	{
		public eCharacterSkinComponentType type;
		public string id;
		public int textureIndex;
		public MeshRenderer renderMesh;
		public SkinnedMeshRenderer skinnedRenderMesh;
	}

	[Serializable]
	public sealed class CharacterCostumePart
	{
		public GameObject mesh;
	}


	public CharacterSkinComponent[] skinComponents;
	public CharacterCostumePart[] costumeParts;


	public void SetSkin(eCharacterSkinComponentType Type, Texture2D Tex, int TexIdx)
	{
		foreach(CharacterSkinComponent itr in skinComponents)
		{
			if(itr.type != Type)
				continue;	

			// A component on another slot is skipped, so one call can change a single slot of a
			// type that has several.
			if(itr.textureIndex != TexIdx)
				continue;

			if(itr.renderMesh != null)
			{
				// Reading materials gives this renderer its own material instances, so the change
				// does not alter the shared material asset.
				Material[] mats = itr.renderMesh.materials;
				foreach(Material m in mats)
				{
					m.mainTexture = Tex;
				}
			}

			if(itr.skinnedRenderMesh != null)
			{
				Material[] mats = itr.skinnedRenderMesh.materials;
				foreach(Material m in mats)
				{
					m.mainTexture = Tex;
				}
			}		
		}
	}

	public void SetAdditionalMesh(string AdditionalMesh)
	{
		foreach(CharacterCostumePart itr in costumeParts)
		{
			if(itr.mesh != null)
				itr.mesh.SetActive(false);
		}

		if(string.IsNullOrEmpty(AdditionalMesh))
			return;

		// Names must match exactly, so "hat, scarf" leaves " scarf", with its leading space,
		// unmatched; a name shared by several parts turns on all of them.
		string[] meshNames = AdditionalMesh.Split(',');
		foreach(string mesh in meshNames)
		{
			foreach(CharacterCostumePart itr in costumeParts)
			{
				if(itr.mesh != null && itr.mesh.name == mesh)
					itr.mesh.SetActive(true);
			}		
		}

	}


}
