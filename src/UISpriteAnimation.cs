using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Playes an animation of Image sprites.
/// It should be connected to any game object with an Image component.
/// </summary>
public class UISpriteAnimation : MonoBehaviour {

	[Serializable]
	public class AnimationConf {
		
		public AnimationFrame[] frames; // frames for the animation
			
		// clears arrays etc so they wouldn't show in weird places in inspector
		public void Clear() {
			frames = null;
		}
	}

	[Serializable]
	public class AnimationFrame {
		public Sprite frameSprite;	// sprite for the animation frame
		public float frameTime = 0.35f; 		// time for one frame
	}

	public AnimationConf animationConf;
	public System.Action<Sprite> OnFrameChange;

	private float currentTime = 0f;
	private AnimationFrame currentFrame = null;
	private int currentFrameIndex = 0;

	//Image to animate
	public Image _targetImage = null;

	public bool useStretch = true; //Will target image fill its parent
	public bool useNativeSize = true;

	private void Start() {
		if (animationConf.frames.Length > 0 && animationConf.frames[0] != null) {
			SetConf(animationConf);
			Init();
		}
	}


	/// <summary>
	/// Inits the sprite animation. Set to first frame.
	/// </summary>
	public void Init() {
		currentFrame = null;
		currentTime = 0f;
		currentFrameIndex = 0;
		
		if (_targetImage != null) {
			_targetImage.sprite = GetCurrentFrame().frameSprite;
			if (useNativeSize) {
				_targetImage.SetNativeSize();
			}
		}
	}
	
	/// <summary>
	/// Updates the animation.
	/// </summary>
	public void Update() {
		if (animationConf.frames == null || animationConf.frames.Length < 1) {
			return;
		}

		currentTime += Time.deltaTime;

		//Time for next animation frame.
		if (animationConf.frames[currentFrameIndex] == null || currentTime > animationConf.frames[currentFrameIndex].frameTime) {
			currentFrameIndex++;

			//Restart animation.
			if (currentFrameIndex > animationConf.frames.Length-1) {
				currentFrameIndex = 0;
			}

			if (animationConf.frames[currentFrameIndex] == null) {
				return;
			}

			//Set current frame
			currentFrame = animationConf.frames[currentFrameIndex];

			if ( _targetImage != null) {
				_targetImage.sprite = currentFrame.frameSprite;
				if (useNativeSize) {
					_targetImage.SetNativeSize();
				}

				if (useStretch) {
					Vector2 min = _targetImage.rectTransform.anchorMin;
					Vector2 max = _targetImage.rectTransform.anchorMax;
					min.x = min.y = 0.0f;
					max.x = max.y = 1.0f;
					_targetImage.rectTransform.sizeDelta = new Vector2(0,0);
					_targetImage.rectTransform.anchorMin = min;
					_targetImage.rectTransform.anchorMax = max;
				}
			}

			currentTime = 0f;
		}
	}

	/// <summary>
	/// Gets the current frame.
	/// </summary>
	/// <returns>The current frame.</returns>
	public AnimationFrame GetCurrentFrame() {
		if (currentFrame == null) {
			currentFrame = animationConf.frames[0];
		}
			
		return currentFrame;
	}

	/// <summary>
	/// Clears the animation.
	/// </summary>
	public void ClearAnimationConfig() {
		animationConf.Clear();
	}


	/// <summary>
	/// Load animation from texture
	/// </summary>
	public void AddAnimationFrames(Sprite[] frames, bool clearFirst = false) {
		if (clearFirst) {
			animationConf.Clear();
		}

		if (animationConf.frames == null) {
			animationConf.frames = new AnimationFrame[frames.Length];
		} else if (animationConf.frames.Length < frames.Length) {
			Array.Resize(ref animationConf.frames, frames.Length);
		}

		for (int i = 0; i < frames.Length; i++) {
			if (animationConf.frames[i] == null) {
				animationConf.frames[i] = new AnimationFrame();
			}
			animationConf.frames[i].frameSprite = frames[i];
		}

		Init();
	}

	/// <summary>
	/// Sets the conf. Clears existing conf.
	/// </summary>
	public void SetConf(AnimationConf _conf) {
		animationConf = _conf;
	}

	/// <summary>
	/// Copys the config.
	/// </summary>
	public void CopyConfig(AnimationConf _conf) {
		if (animationConf != null) {
			animationConf.frames = null;
			animationConf = null;
		}

		animationConf = new AnimationConf();
		animationConf.frames = new AnimationFrame[_conf.frames.Length];

		_conf.frames.CopyTo(animationConf.frames, 0);

		Init();
	}

	/// <summary>
	/// Copys the store animation config.
	/// </summary>
	public void CopyStoreConfig(MainMenuShopLogic.StoreImageAnimation.StoreImageAnimationConf _conf) {
		if (animationConf != null) {
			animationConf.frames = null;
			animationConf = null;
		}
		
		animationConf = new AnimationConf();

		AddAnimationFrames(_conf.frames, true);
	}

	/// <summary>
	/// Sets the target image.
	/// </summary>
	/// <param name="img">Image.</param>
	public void SetTargetImage(Image img) {
		_targetImage = img;
	}
}
