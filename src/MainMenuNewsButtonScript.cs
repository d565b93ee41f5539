/*
 * Renders one news entry from a BSON object as a main-menu button in one of three layouts chosen
 * by size, and reacts to clicks by opening a link, showing a message popup or flipping the card.
 * Awake caches the child objects of the chosen layout, Init copies the title, texts, banner and
 * image settings from the data, and a coroutine fetches any web image. The flip is a chain of
 * tweens on buttonGroup: front to edge-on, then a swap of the visible faces, then on to the back,
 * and the reverse on the next click. The flipped field records which side was last fully reached.
 */
using Kernys.Bson;
using Prime31.ZestKit;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuNewsButtonScript : MonoBehaviour
{
    /// <summary>
    /// The numeric values come from the data's action field as strings: 0 is Link, 1 is Popup and 2
    /// is Flip.
    /// </summary>
    private enum ButtonAction
    {
        Link,
        Popup,
        Flip
    }

    /// <summary>
    /// Records which image is showing. Init sets Local, Web is set only after a successful
    /// download, and the flip back uses this value to pick which image to show again.
    /// </summary>
    private enum NewsImageType
    {
        None,
        Local,
        Web
    }

    /// <summary>
    /// The image name and URL from the data; an empty string or "-" means there is no image of that
    /// kind.
    /// </summary>
    private string imageLocal = string.Empty;
    private string imageWeb = string.Empty;
    /// <summary>
    /// Seconds for each half of the flip, so a full turn takes 0.4 seconds.
    /// </summary>
    private float timeFlipAnimation = 0.2f;

    /// <summary>
    /// Layout variant set in the Inspector: 1 has short and footer text, 2 has only footer text,
    /// and 3 is the flippable card with long text and a banner corner. Awake reads it once, so
    /// changing it later does not rebind the children.
    /// </summary>
    public int size = 1;
    private MainMenuLogic ourMainMenuLogic;
    private MainMenuNewsButtonScript.ButtonAction action;

    private MainMenuNewsButtonScript.NewsImageType imageType;
    public Texture2D imageWebBasicTexture;

    // object references for flip
    private bool flipped;
    /// <summary>
    /// Rotated by the flip tweens. It is only found for size 3, so the Flip action relies on that
    /// layout.
    /// </summary>
    private Transform buttonGroup;
    private GameObject title;
    private TextMeshProUGUI textmeshLabelTitle, textmeshLabelShortText, textmeshLabelLongText, textmeshLabelFooterText;
    private GameObject cornerFront;
    private TextMeshProUGUI textmeshLabelCorner;
    private GameObject imageFront;
    private GameObject cornerBack;
    private GameObject contentBack;
    /// <summary>
    /// The current flip tween, kept so that a new click can stop one still running before starting
    /// another.
    /// </summary>
    private ITween<UnityEngine.Quaternion> tween;
    private Quaternion rotationFront;
    private Quaternion rotationHalfway;
    private Quaternion rotationBack;

    // object references for news content
    private BSONObject newsData;
    private Image imageIconLocal;
    private RawImage imageIconWeb;
    private bool loading;
    public float animationDelay;
    public float animationDuration;

    private void Awake()
    {
        // Euler angles of 0, 90 and 180 degrees about Y give the front, edge-on and back
        // orientations.
        rotationFront = rotationHalfway = rotationBack = Quaternion.identity;
        rotationFront.eulerAngles  = Vector3.zero;
        rotationHalfway.eulerAngles = new Vector3(0, 90, 0);
        rotationBack.eulerAngles   = new Vector3(0, 180, 0);

        if (this.size == 1) {
            textmeshLabelTitle = this.transform.Find("Title").GetComponent<TextMeshProUGUI>();
            textmeshLabelShortText = this.transform.Find("Short Text").GetComponent<TextMeshProUGUI>();
            textmeshLabelFooterText = this.transform.Find("Footer Text").GetComponent<TextMeshProUGUI>();
            imageIconLocal = this.transform.Find("Item Background/Mask Area/Image Local").GetComponent<Image>();
            imageIconWeb = this.transform.Find("Item Background/Mask Area/Image Web").GetComponent<RawImage>();
        } else if (this.size == 2) {
            textmeshLabelTitle = this.transform.Find("Title").GetComponent<TextMeshProUGUI>();
            textmeshLabelFooterText = this.transform.Find("Group/Text Group/Footer Text").GetComponent<TextMeshProUGUI>();
            imageIconLocal = this.transform.Find("Item Background/Mask Area/Image Local").GetComponent<Image>();
            imageIconWeb = this.transform.Find("Item Background/Mask Area/Image Web").GetComponent<RawImage>();
        } else if (this.size == 3) {
            buttonGroup = this.transform.Find("Group");

            title = this.transform.Find("Group/Content Front/Title").gameObject;
            textmeshLabelTitle = this.transform.Find("Group/Content Front/Title").GetComponent<TextMeshProUGUI>();

            imageIconLocal = this.transform.Find("Group/Content Front/Group/Image Local").GetComponent<Image>();
            imageIconWeb = this.transform.Find("Group/Content Front/Group/Image Web").GetComponent<RawImage>();

            cornerFront = this.transform.Find("Group/Content Front/Corner Front").gameObject;
            textmeshLabelCorner = this.transform.Find("Group/Content Front/Corner Front/Label").GetComponent<TextMeshProUGUI>();

            textmeshLabelLongText = this.transform.Find("Group/Content Back/Long Text").GetComponent<TextMeshProUGUI>();

            cornerBack = this.transform.Find("Group/Corner Back").gameObject;
            contentBack = this.transform.Find("Group/Content Back").gameObject;
        }

        Button button = this.transform.GetComponent<Button>();
		if(button != null) {
			button.onClick.AddListener(() => {
				this.ButtonOnClick();
			});
		}
    }

    /// <summary>
    /// Either argument may be null. A null logic keeps the earlier one, and null data leaves all
    /// shown content unchanged, so Init can be called repeatedly on a reused button.
    /// </summary>
    public void Init(MainMenuLogic mainmenuLogic = null, BSONObject _newsData = null)
    {
        if (mainmenuLogic != null) {
            ourMainMenuLogic = mainmenuLogic;
        }

		if (_newsData != null)
        {	
            newsData = _newsData;

			// TryParse writes 0 on failure, so the value is reset to 1 to make unparsable actions
			// behave as Popup. Numbers outside 0 to 2 are cast anyway and then match no branch in
			// ButtonOnClick.
			int actionIndex = 1;
			if (!int.TryParse((string)newsData["action"], out actionIndex)) {
				actionIndex = 1;
			}
            action = (MainMenuNewsButtonScript.ButtonAction)actionIndex;

            if (textmeshLabelTitle != null) {
                if ((string)_newsData["title"] != string.Empty) {
                    textmeshLabelTitle.text = (string)_newsData["title"];
                } else {
                    textmeshLabelTitle.text = string.Empty;
                }
            }

            // Re-shows the front title, which a previous flip may have hidden.
            if (title != null) {
                title.SetActive(true);
            }

            imageLocal = (string)_newsData["imageName"];
            imageWeb = (string)_newsData["imageUrl"];
            // Both images are hidden and the web image is reset to the placeholder texture before
            // choosing which one to show, clearing state left by a previous entry.
            if (imageIconWeb != null) {
                imageIconWeb.texture = imageWebBasicTexture;
                imageIconWeb.gameObject.SetActive(false);
            }
            if (imageIconLocal != null) {
                imageIconLocal.sprite = null;
                imageIconLocal.gameObject.SetActive(false);
            }

			// The local image wins when both are given; the web image is only fetched if no usable
			// local name exists.
			if ((imageIconLocal != null) && (imageLocal != "-") && (imageLocal != string.Empty))
            {
                imageType = MainMenuNewsButtonScript.NewsImageType.Local;
                imageIconLocal.gameObject.SetActive(true);
            }
			else if ((imageIconWeb != null) && (imageWeb != "-") && (imageWeb != string.Empty))
            {
                imageIconWeb.gameObject.SetActive(true);
                // loading stays true until the coroutine ends, whether or not the download worked.
                this.loading = true;
                base.StartCoroutine(this.LoadImageFromUrl(this.imageWeb, this.imageIconWeb));
            }

            if (this.size == 1) {
                if (textmeshLabelShortText != null) {
                    if ((string)_newsData["shortText"] != string.Empty) {
                        textmeshLabelShortText.text = (string)_newsData["shortText"];
                    } else {
                        textmeshLabelShortText.text = string.Empty;
                    }
                }

                if (textmeshLabelFooterText != null) {
                    if ((string)_newsData["footerText"] != string.Empty) {
                        textmeshLabelFooterText.text = (string)_newsData["footerText"];
                    } else {
                        textmeshLabelFooterText.text = string.Empty;
                    }
                }
            } else if (this.size == 2) {
                if (textmeshLabelFooterText != null) {
                    // For size 2, a missing footerText key is treated the same as an empty one.
                    if (_newsData.ContainsKey("footerText")) {
                        if ((string)_newsData["footerText"] != string.Empty) {
                            textmeshLabelFooterText.text = (string)_newsData["footerText"];
                        } else {
                            textmeshLabelFooterText.text = string.Empty;
                        }
                    } else {
                        textmeshLabelFooterText.text = string.Empty;
                    }
                }
            } else if (this.size == 3) {
                //remove flip (for every time)
                this.ResetRotation();

                if (textmeshLabelLongText != null) {
                    if ((string)_newsData["longText"] != string.Empty) {
                        textmeshLabelLongText.text = (string)_newsData["longText"];
                    } else {
                        textmeshLabelLongText.text = string.Empty;
                    }
                }

                if (cornerFront != null) {
					//show banner text
					if (_newsData.ContainsKey("bannerText")) {
                        // A bannerText that is present but empty hides the corner, just like a
                        // missing key.
                        if (textmeshLabelCorner != null && (string)_newsData["bannerText"] != string.Empty) {
                            cornerFront.SetActive(true);
                            textmeshLabelCorner.text = (string)_newsData["bannerText"];
                        } else {
                            cornerFront.SetActive(false);
                        }
					} else { //hide banner text
						cornerFront.SetActive(false);
					}
				} 

                // Every Init leaves the card front side up with the back content hidden.
                if (contentBack != null) {
                    contentBack.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Snaps straight to the front without animation; does nothing for layouts without buttonGroup.
    /// </summary>
    public void ResetRotation()
    {
        if (buttonGroup != null)
        {
            buttonGroup.eulerAngles = Vector3.zero;
            flipped = false;
        }
    }

    private IEnumerator LoadImageFromUrl(string url, RawImage targetImage = null)
    {
        // Waits a random 0.1 to 0.3 seconds, so buttons initialised in the same frame do not all
        // start their downloads at the same moment.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.3f));

        if (url != string.Empty)
        {
            WWW www = new WWW(url);

            yield return www;
            // Any download error leaves the placeholder texture in place.
            Texture2D downloadedTexture = string.IsNullOrEmpty(www.error) ? www.texture : null;
            if (downloadedTexture != null && targetImage != null)
            {
                this.imageType = MainMenuNewsButtonScript.NewsImageType.Web;
                // The image is copied into a fresh ARGB32 texture of the downloaded size with no
                // mipmaps, and the temporary downloaded texture is then destroyed.
                targetImage.texture = new Texture2D(downloadedTexture.width, downloadedTexture.height, TextureFormat.ARGB32, false);
                www.LoadImageIntoTexture(targetImage.texture as Texture2D);
                Object.DestroyImmediate(downloadedTexture);
                www.Dispose();
                www = null;
            }
        }

        this.loading = false;
    }

    private void ButtonOnClick()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        // A Link with an empty linkUrl does nothing beyond the click sound.
        if (this.action == MainMenuNewsButtonScript.ButtonAction.Link) {
            if (newsData != null) {
                string newsUrl = (string)newsData["linkUrl"];

                if (newsUrl != string.Empty) {
                    Application.OpenURL(newsUrl);
                }
            }

        } else if (this.action == MainMenuNewsButtonScript.ButtonAction.Popup) {
            if (newsData != null && ourMainMenuLogic != null) {
				string popupTitle = (string)newsData["popupTitle"];
				// The popup reuses longText, the same field the size 3 card shows on its back.
				string popupMessage = (string)newsData["longText"];

				ourMainMenuLogic.CreatePopup(Popup.Message, null, popupTitle, popupMessage, null, null, string.Empty, null, string.Empty);
            }

        } else if (this.action == MainMenuNewsButtonScript.ButtonAction.Flip) {
            // flipped changes only when the second half of a flip completes, so a click mid-flip
            // starts the same direction again from the current angle rather than reversing.
            if (this.flipped) {
                this.FlipBackToHalfway();
            } else {
                this.FlipFrontToHalfway();
            }
        }
    }

    private void FlipFrontToHalfway()
    {
        if (this.tween != null && this.tween.isRunning())
        {
            this.tween.stop(true);
        }
        // SineIn speeds up toward the edge-on angle and SineOut in the second half slows into the
        // final side, giving one smooth turn. Recycling is off so the pool does not reuse the
        // stored tween reference.
        this.tween = this.buttonGroup.ZKlocalRotationTo(this.rotationHalfway, this.timeFlipAnimation)
			.setContext(base.transform)
			.setEaseType(EaseType.SineIn)
			.setRecycleTween(false)
			.setCompletionHandler(delegate (ITween<Quaternion> tween)
				{
					// Faces are swapped at 90 degrees, when the card is edge-on, so the change is
					// not seen. The front corner (when a banner exists), title and images are
					// hidden, and the back corner and content are shown.
					if ((cornerFront != null) && (cornerBack != null) && (newsData.ContainsKey("bannerText")) && ((string)newsData["bannerText"] != string.Empty))
					{
						this.cornerFront.SetActive(false);
						this.cornerBack.SetActive(true);
					}
					if (this.contentBack != null)
					{
						this.contentBack.SetActive(true);
					}
               if (this.title != null) {
                  this.title.SetActive(false);
               }
					if (imageIconLocal != null) {
						imageIconLocal.gameObject.SetActive(false);
					}
					if (imageIconWeb != null) {
						imageIconWeb.gameObject.SetActive(false);
					}
					// Chaining from the completion handler makes the second half start only after
					// the first half has reached the edge-on angle.
					this.FlipHalfwayToBack();
				});
        this.tween.start();
    }

    private void FlipHalfwayToBack()
    {
        if (this.tween != null && this.tween.isRunning())
        {
            this.tween.stop(true);
        }
        this.tween = this.buttonGroup.ZKlocalRotationTo(this.rotationBack, this.timeFlipAnimation)
			.setContext(base.transform)
			.setEaseType(EaseType.SineOut)
			.setRecycleTween(false)
			.setCompletionHandler(delegate (ITween<Quaternion> tween)
				{
					// flipped becomes true only here, after the card fully shows its back.
					this.flipped = true;
				});
        this.tween.start();
    }

    private void FlipBackToHalfway()
    {
        if (this.tween != null && this.tween.isRunning())
        {
            this.tween.stop(true);
        }
        this.tween = this.buttonGroup.ZKlocalRotationTo(this.rotationHalfway, this.timeFlipAnimation)
			.setContext(base.transform)
			.setEaseType(EaseType.SineIn)
			.setRecycleTween(false)
			.setCompletionHandler(delegate (ITween<Quaternion> tween)
            {
                // Mirrors the forward swap: the back corner and content are hidden, and the front
                // title and banner corner are restored.
                if ((this.cornerFront != null) && (this.cornerBack != null) && (newsData.ContainsKey("bannerText")) && ((string)newsData["bannerText"] != string.Empty))
                {
                    this.cornerBack.SetActive(false);
                    this.cornerFront.SetActive(true);
                }
                if (this.contentBack != null)
                {
                    this.contentBack.SetActive(false);
                }
				if (this.title != null) {
					this.title.SetActive(true);
				}
				// Only the image chosen in Init is shown again, and a web image only if its
				// download succeeded.
				if ((this.imageType == MainMenuNewsButtonScript.NewsImageType.Local) && (imageIconLocal != null) && (imageLocal != string.Empty) && (this.imageLocal != "-"))
					{
						imageIconLocal.gameObject.SetActive(true);
					}
					else if ((this.imageType == MainMenuNewsButtonScript.NewsImageType.Web) && (imageIconWeb != null) && (imageWeb != string.Empty) && (this.imageWeb != "-"))
					{
						imageIconWeb.gameObject.SetActive(true);
					}
				this.FlipHalfwayToFront();
			});
        this.tween.start();
    }

    private void FlipHalfwayToFront()
    {
        if (this.tween != null && this.tween.isRunning())
        {
            this.tween.stop(true);
        }
        this.tween = this.buttonGroup.ZKlocalRotationTo(this.rotationFront, this.timeFlipAnimation)
			.setContext(base.transform)
			.setEaseType(EaseType.SineOut)
			.setRecycleTween(false)
			.setCompletionHandler(delegate (ITween<Quaternion> tween)
				{
					// The front side has been reached, so the next click flips to the back again.
					this.flipped = false;
				});
        this.tween.start();
    }
}
