/*
 * Fills this object with randomly placed star images on Start: ten rounds each add one small and
 * one extra-large star, then 35 medium and 20 large follow, 75 in all. Positions are random within
 * the width and height of recttransformContentArea, and every star except the small ones fades its
 * alpha back and forth with a random target and duration.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;


public class CharacterCreationStars : MonoBehaviour
{
    public RectTransform recttransformContentArea;
    public GameObject starSM;
    public GameObject starXL;
    public GameObject starMD;
    public GameObject starLG;

    void Start()
    {
        // Without a content area no stars are made, since its rect sets the random range.
        if (recttransformContentArea != null)
        {
            GameObject instantiatedStar = null;
            for (int tinyStarCounter = 0; tinyStarCounter < 10; tinyStarCounter++)
            {
                instantiatedStar = Instantiate(starSM);
                if (instantiatedStar != null)
                {
                    instantiatedStar.transform.SetParent(this.transform);
                    // SetParent keeps the prefab's world transform, so scale and position are
                    // reset after sizing the image to its sprite.
                    instantiatedStar.GetComponent<Image>().SetNativeSize();
                    instantiatedStar.transform.localScale = Vector3.one;
                    instantiatedStar.transform.localPosition = Vector3.zero;
                    // With an 800 by 600 area, x is drawn from 0 to 800 and y from 0 to 600; small
                    // stars set localPosition, relative to the parent's pivot, while the others
                    // set anchoredPosition, relative to their anchors.
                    instantiatedStar.GetComponent<RectTransform>().localPosition = new Vector2(UnityEngine.Random.Range(0.0f, recttransformContentArea.rect.width), UnityEngine.Random.Range(0.0f, recttransformContentArea.rect.height));
                }



                instantiatedStar = Instantiate(starXL);
                if (instantiatedStar != null)
                {
                    instantiatedStar.transform.SetParent(this.transform);
                    instantiatedStar.GetComponent<Image>().SetNativeSize();
                    instantiatedStar.transform.localScale = Vector3.one;
                    instantiatedStar.transform.localPosition = Vector3.zero;
                    instantiatedStar.GetComponent<RectTransform>().anchoredPosition = new Vector2(UnityEngine.Random.Range(0.0f, recttransformContentArea.rect.width), UnityEngine.Random.Range(0.0f, recttransformContentArea.rect.height));
                    // Fades toward a random alpha of 0.1 to 0.5 over 2 to 5 seconds and back,
                    // 10,000,000 times with no delay, so the twinkle runs for the scene's life in
                    // practice.
                    instantiatedStar.GetComponent<Image>().ZKalphaTo(UnityEngine.Random.Range(0.1f, 0.5f), UnityEngine.Random.Range(2.0f, 5.0f)).setLoops(LoopType.PingPong, 10000000, 0f).start();
                }

            }

            for (int mediumStarCounter = 0; mediumStarCounter < 35; mediumStarCounter++)
            {
                instantiatedStar = Instantiate(starMD);
                if (instantiatedStar != null)
                {
                    instantiatedStar.transform.SetParent(this.transform);
                    instantiatedStar.GetComponent<Image>().SetNativeSize();
                    instantiatedStar.transform.localScale = Vector3.one;
                    instantiatedStar.transform.localPosition = Vector3.zero;
                    instantiatedStar.GetComponent<RectTransform>().anchoredPosition = new Vector2(UnityEngine.Random.Range(0.0f, recttransformContentArea.rect.width), UnityEngine.Random.Range(0.0f, recttransformContentArea.rect.height));
                    // Medium stars can fade fully out, to an alpha from 0 to 0.5, over 2 to 3
                    // seconds.
                    instantiatedStar.GetComponent<Image>().ZKalphaTo(UnityEngine.Random.Range(0.0f, 0.5f), UnityEngine.Random.Range(2.0f, 3.0f)).setLoops(LoopType.PingPong, 10000000, 0f).start();
                }

            }


            for (int largeStarCounter = 0; largeStarCounter < 20; largeStarCounter++)
            {
                instantiatedStar = Instantiate(starLG);
                if (instantiatedStar != null)
                {
                    instantiatedStar.transform.SetParent(this.transform);
                    instantiatedStar.GetComponent<Image>().SetNativeSize();
                    instantiatedStar.transform.localScale = Vector3.one;
                    instantiatedStar.transform.localPosition = Vector3.zero;
                    instantiatedStar.GetComponent<RectTransform>().anchoredPosition = new Vector2(UnityEngine.Random.Range(0.0f, recttransformContentArea.rect.width), UnityEngine.Random.Range(0.0f, recttransformContentArea.rect.height));
                    // Large stars use the 0.1 to 0.5 alpha range with 2 to 4 second legs.
                    instantiatedStar.GetComponent<Image>().ZKalphaTo(UnityEngine.Random.Range(0.1f, 0.5f), UnityEngine.Random.Range(2.0f, 4.0f)).setLoops(LoopType.PingPong, 10000000, 0f).start();
                }

            }

        }
    }
}
