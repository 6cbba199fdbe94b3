/*
 * Adds uvAnimationRate per second to a texture offset on one of the renderer's materials, applying
 * it only while the renderer is enabled.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour
{
    public int materialIndex;
    public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
    public string textureName = "_MainTex";

    private Vector2 uvOffset = Vector2.zero;

    void LateUpdate()
    {
        uvOffset += ( uvAnimationRate * Time.deltaTime );
        if( GetComponent<Renderer>().enabled )
        {
            GetComponent<Renderer>().materials[materialIndex].SetTextureOffset( textureName, uvOffset );
        }
    }
}
