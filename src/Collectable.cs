/*
 * The scene object of a collectable lying in the world. WorldController instantiates the prefab,
 * sets the sprites, hands it its CollectableData with SetupCollectable and keeps it in its list;
 * the player's trigger reads the data back with GetCollectableData. When the local player picks it
 * up, DestroyCollectable lets the picture fly up and fade (DestroyCollectableAnimation) before the
 * controller destroys the collectable's own object.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
    /// <summary>
    /// The picture: the sprite and the stack number below one parent object.
    /// </summary>
    public GameObject collectableGameObject;
    /// <summary>
    /// The trigger collider the player touches (this object's own transform in the prefab);
    /// WorldController moves it under the collectable layer.
    /// </summary>
    public Transform colliderTransform;
    public SpriteRenderer spriteRenderer;
    public SpriteRenderer stackNumberSpriteRenderer;

    private CollectableData collectableData;

    public void SetupCollectable(CollectableData collectableData)
    {
        this.collectableData = collectableData;
    }

    public CollectableData GetCollectableData()
    {
        return collectableData;
    }

    public void DestroyCollectable()
    {
        if (collectableGameObject != null)
        {
            // Detached now, so destroying this object leaves the picture to its animation.
            collectableGameObject.transform.SetParent(null);
            if (collectableGameObject.GetComponent<DestroyCollectableAnimation>() == null)
            {
                collectableGameObject.AddComponent<DestroyCollectableAnimation>();
            }
        }
    }
}
