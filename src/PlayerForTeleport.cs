/*
 * Copies a Player's current appearance onto this object's own renderers, eyelids, arm rotation and
 * facing scale, then shows the object; Deactivate hides it again. Both public methods run Init on
 * first use to cache the GameObject.
 */
using UnityEngine;
public class PlayerForTeleport:MonoBehaviour
{
    GameObject myGameObject;
    Transform myTransform;

    public SpriteRenderer[] spriteRenderers;

    public GameObject eyeLashes;
    public GameObject eyeLids;

    public Transform topArmRotationTransform;
    public Transform directionalWrapper;

    bool isInited = false;

    void Init ()
    {
        myGameObject = gameObject;
        myTransform = transform;

        isInited = true;
    }

    public void Activate (Player playerScript)
    {
        if (!isInited) {
            Init ();
        }

        // Renderer i mirrors spriteRenderersForPlayerCopy[i], so the source array must be at least
        // as long and in the same order.
        for (int i = 0; i < spriteRenderers.Length; i++) {
            if (playerScript.spriteRenderersForPlayerCopy [i].enabled) {
                spriteRenderers [i].sprite = playerScript.spriteRenderersForPlayerCopy [i].sprite;
                spriteRenderers [i].color = playerScript.spriteRenderersForPlayerCopy [i].color;
                spriteRenderers [i].sortingLayerName = playerScript.spriteRenderersForPlayerCopy [i].sortingLayerName;
                spriteRenderers [i].sortingOrder = playerScript.spriteRenderersForPlayerCopy [i].sortingOrder;
                spriteRenderers [i].enabled = true;
            } else {
                // A disabled source renderer disables the copy, but its position is still copied
                // below.
                spriteRenderers [i].enabled = false;
            }
            spriteRenderers [i].transform.localPosition = playerScript.spriteRenderersForPlayerCopy [i].transform.localPosition;
            // These copies sit inside the loop, so with an empty spriteRenderers array they are
            // not applied.
            topArmRotationTransform.eulerAngles = playerScript.rotatingTopArm.eulerAngles;

            eyeLashes.SetActive (playerScript.eyeLashes.activeSelf);
            eyeLids.SetActive (playerScript.eyeLids.activeSelf);

            directionalWrapper.localScale = playerScript.directionTransformForPlayerCopy.localScale;
        }

        // Shown only after copying, so it appears already matching the player.
        myGameObject.SetActive (true);
    }

    public void Deactivate ()
    {
        if (!isInited) {
            Init ();
        }
        myGameObject.SetActive (false);
    }
}
