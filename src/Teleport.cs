/*
 * Turns a player's sprite into a mesh of per-pixel particles and plays a teleport effect with it.
 * ActivateOut and ActivateIn first place the parent wrapper on the player. They then render the
 * player through renderCamera into renderTexture, and GenerateParticles reads that texture back to
 * build one quad per visible pixel while the player's own object is hidden. LateUpdate then runs
 * one of two animations: a per-particle alpha fade for entrance portals and checkpoints, or a
 * shrink or grow with two full turns for portals and vortex portals. FadeOver ends the effect,
 * restores the player and deactivates the parent wrapper, which TeleportController reads as this
 * teleport being free.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
 
public class Teleport : MonoBehaviour {
	
	/// <summary>
	/// Side length, in render-texture pixels, of each particle quad built by GenerateParticles.
	/// </summary>
	private float size = 1f;
	
	private struct Particle{
		public Vector2 speed;
		public float lifetime;
		public int index;
		public float target;
		public float startValue;
		public float value;

		/// <summary>
		/// Copies lifetime, speed and index back from p and counts lifetime down at 8 per second.
		/// It then sets value with Mathf.Lerp(target, startValue, lifetime), whose t is clamped to
		/// 0..1. So value stays at startValue while lifetime is 1 or more and reaches target at 0.
		/// For example, a lifetime of 5 holds for 0.5 s and then fades over 0.125 s.
		/// </summary>
		public void Update(Vector3 pos, Particle p){
			this.lifetime = p.lifetime;
			this.speed = p.speed;
			this.index = p.index;
			this.lifetime -= Time.deltaTime * 8f;
			this.value = Mathf.Lerp (this.target, this.startValue, this.lifetime);
		}
	}

	/// <summary>
	/// Chooses what LateUpdate runs: the particle fade for ParticlesIn, ParticlesOut and
	/// CheckPoint, and the scale-and-rotate animation for the three Scale values.
	/// </summary>
	public enum TeleportAnimationType{
		ParticlesIn,
		ParticlesOut,
		ScaleIn,
		ScaleOut,
		ScaleOutInToCurrentWorld,
		CheckPoint,
	}

	private Transform myTransform;

    /// <summary>
    /// Set in Awake to the parent wrapper. The effect moves, scales and rotates this parent, and
    /// TeleportController treats an inactive parent as a free teleport.
    /// </summary>
    public GameObject myParentGameObject;
    public Transform myParentTransform;
	
	private TeleportAnimationType teleportAnimationType;
	
	public Camera renderCamera;
	public RenderTexture renderTexture;
	private Mesh mesh;
	/// <summary>
	/// Pixel coordinates of each opaque pixel found by GenerateParticles, sized to the whole render
	/// texture so that every pixel fits; only the first vi entries belong to the current run.
	/// </summary>
	private Vector2[] vPositions;
	private Vector3[] mestVertices;
	private int[] indicies;
	private Vector3[] normals;
	private Color32[] colors;
	/// <summary>
	/// Number of opaque pixels, and so of quads and particles, from the last GenerateParticles.
	/// </summary>
	private int vi;
	/// <summary>
	/// Holds one entry per quad in the same order, so particle i drives mesh vertices 4i to 4i+3.
	/// </summary>
	private List<Particle> particles;
	/// <summary>
	/// True from an activation until FadeOver or Reset; LateUpdate does nothing while it is false.
	/// </summary>
	private bool animate;
	
	public GameObject playerGameObject;
	
	private GameObject playerInner;
	
	/// <summary>
	/// Subtracted from the player position, so the wrapper sits 0.16 units above the player.
	/// </summary>
	private Vector3 parentWrapperLocalPositionCorrection = new Vector3 (0f, -0.16f, 0f);
	
	/// <summary>
	/// True after ActivateIn; it tells FadeOver to show the hidden player object again instead of
	/// only setting it to Idle.
	/// </summary>
	private bool fadeInStart;

    /// <summary>
    /// Set on each activation; GenerateParticles and FadeIn read it to give checkpoints a shared
    /// lifetime.
    /// </summary>
    private World.BlockType blockType;
	
	private Player playerScript;
	
	/// <summary>
	/// Timer gain per second, so the scale animation reaches 1 after 0.4 s.
	/// </summary>
	private float scaleAnimationSpeed = 2.5f;
	private float scaleAnimationTimer;
	private Vector3 localScaleStart;
	private Vector3 localScaleEnd;
	
	private Vector3 eulerAnglesStart = new Vector3 (0f, 0f, 0f);
	/// <summary>
	/// Two full turns around z over the course of the scale animation.
	/// </summary>
	private Vector3 eulerAnglesEnd = new Vector3 (0f, 0f, -720f);
	
	private BasicTypes.Vector2i targetMapPointScaleOutInToCurrentWorld = BasicTypes.Vector2i.GetZero();
	
	/// <summary>
	/// Map point that FadeOver uses when a ScaleOutInToCurrentWorld effect ends for the local
	/// player; it has to be set before that animation finishes.
	/// </summary>
	public void SetTargetMapPointScaleOutInToCurrentWorld(BasicTypes.Vector2i mapPoint){
		this.targetMapPointScaleOutInToCurrentWorld = mapPoint;
	}
	
	/// <summary>
	/// False while an effect runs. FadeOver and Reset set it back, and TeleportController calls
	/// Reset on any teleport it reuses while this is false.
	/// </summary>
	public bool isFadeOver = true;
	
	/// <summary>
	/// Guards MyStart, which runs once from the first ActivateOut or ActivateIn rather than from
	/// Unity's Start.
	/// </summary>
	private bool isStarted;
	
	private Color32 tempColor;
	/// <summary>
	/// Read-back buffers sized to the render texture; pixels is replaced by GetPixels32 on each
	/// read.
	/// </summary>
	private Color32[] pixels;
	private Color32[] tempColors;
	private Texture2D tex;
	
	private System.Random rand;
	
	/// <summary>
	/// Caches the parent wrapper, reading parent.gameObject directly, so this component has to sit
	/// under a parent.
	/// </summary>
	private void Awake() {
		this.myTransform = this.transform;

        this.myParentGameObject = this.myTransform.parent.gameObject;
        this.myParentTransform = this.myTransform.parent;
    }
	
	/// <summary>
	/// Sizes the position buffer from renderTexture, so renderTexture must be assigned before the
	/// first activation.
	/// </summary>
	private void MyStart() {
		this.mesh = new Mesh();
		this.vPositions = new Vector2[this.renderTexture.width * this.renderTexture.height];
		particles = new List<Particle>();
		isStarted = true;
	}
	
	/// <summary>
	/// Runs after the frame's Update calls and steps whichever animation the last activation chose.
	/// </summary>
	private void LateUpdate () {
		if(animate)
		{
			switch(teleportAnimationType){
			case TeleportAnimationType.ParticlesIn:
			case TeleportAnimationType.CheckPoint:
				case TeleportAnimationType.ParticlesOut:
					UpdateEntrancePortalParticles();
					break;
			case TeleportAnimationType.ScaleIn:
			case TeleportAnimationType.ScaleOut:
			case TeleportAnimationType.ScaleOutInToCurrentWorld:
					this.UpdateScaleAnimation();
					break;
			}
		}
	}
	
	/// <summary>
	/// Sets every vertex alpha to 0 and makes every particle rise from 0 to 1. Checkpoints give all
	/// particles ConfigData.playerFadeInTimeFromCheckPoint so they appear together. Other blocks
	/// draw a lifetime from 1 to 13, so each particle waits (lifetime-1)/8 s, up to 1.5 s, before
	/// its 0.125 s fade.
	/// </summary>
	public void FadeIn(){
		int ci = 0;
		for (int i = 0; i < this.colors.Length; i++) {
			
			this.tempColor = colors[i];
			this.tempColor.a = 0;
			
			this.colors[ci] = this.tempColor;
			ci++;
		}
		if (this.rand == null) {
			this.rand = new System.Random();
		}
		ci = 0;
		for (int pi=0; pi < this.particles.Count; pi++) {
			var tempParticle = this.particles[pi];
			tempParticle.target = 1f;
			tempParticle.startValue = 0f;
			tempParticle.value = 0f;
            if (ConfigData.IsBlockCheckPoint(this.blockType))
            {
                tempParticle.lifetime = ConfigData.playerFadeInTimeFromCheckPoint;
            }
            else {
                tempParticle.lifetime = ((float)this.rand.NextDouble() * 12f + 1f);
            }
            
			
			this.particles[ci] = tempParticle;
			ci++;
		}
		// Pushes the zeroed alphas to the mesh so it starts invisible before LateUpdate's first
		// step.
		this.mesh.colors32 = this.colors;
	}
	
	/// <summary>
	/// Mirror of FadeIn: every vertex starts opaque, and every particle goes from 1 to 0 after a
	/// random lifetime of 1 to 13, with no checkpoint case.
	/// </summary>
	public void FadeOut(){
		
		
		
		int ci = 0;
		for (int i = 0; i < this.colors.Length; i++) {
			
			this.tempColor = colors[i];
			this.tempColor.a = 255;
			
			this.colors[ci] = this.tempColor;
			ci++;
		}
		if (this.rand == null) {
			this.rand = new System.Random();
		}
		ci = 0;
		for (int pi=0; pi < this.particles.Count; pi++) {
			var tempParticle = this.particles[pi];
			tempParticle.target = 0f;
			tempParticle.startValue = 1f;
			tempParticle.value = 1f;
			tempParticle.lifetime = ((float)this.rand.NextDouble() * 12f + 1f);
			
			this.particles[ci] = tempParticle;
			ci++;
		}
		this.mesh.colors32 = this.colors;
	}
	
	/// <summary>
	/// Starts the leaving effect for player. The order matters: the player is rendered and turned
	/// into particles while playerForTeleport is active, and only then hidden, so the particle copy
	/// takes its place on screen. itsScaleOutIntoThisWorld only affects Portal and VortexPortal.
	/// </summary>
	public void ActivateOut(GameObject player, World.BlockType blockType, bool itsScaleOutIntoThisWorld = false){
		
		if (!this.isStarted) {
			MyStart ();
		}
		
		this.blockType = blockType;
		
		// The local player's sound is played at distance 0; other players pass their distance from
		// the local player.
		bool isLocalPlayer = false;
		if (player.GetComponent<Player>() != null) {
			isLocalPlayer = player.GetComponent<Player>().GetIsLocalPlayer();
		}

		this.isFadeOver = false;
		// A fresh mesh for this run; GenerateParticles fills it, and FadeOver or Reset destroys
		// it.
		this.mesh = new Mesh();
		this.playerGameObject = player;
		this.playerScript = player.GetComponent<Player>();
		this.playerScript.skipFirstFallPlayerDust = true;
        this.playerScript.isFirstStartFallDone = false;
        this.renderCamera.gameObject.SetActive (true);
		// The wrapper is placed before rendering so the particles line up with the player.
		this.myParentTransform.position = player.transform.position - this.parentWrapperLocalPositionCorrection;
		// From here on, player refers to the direction/scale wrapper child, not the object that
		// was passed in.
		player = player.transform.Find (ConfigData.playerWrapperDirectionScale).gameObject;

		this.renderCamera.gameObject.SetActive (true);
		// Renders one frame of playerForTeleport, set up from this player, into renderTexture so
		// GenerateParticles can read it back.
		ControllerHelper.teleportController.playerForTeleport.Activate (this.playerScript);
		renderCamera.Render ();
		GenerateParticles ();
		ControllerHelper.teleportController.playerForTeleport.Deactivate ();
		this.renderCamera.gameObject.SetActive (false);
		
		// Overwrites the lifetimes that GenerateParticles gave, so the particles start opaque.
		FadeOut();
		
		this.animate = true;
		
		GetComponent<Renderer>().sortingLayerName = "Player";
		GetComponent<Renderer>().sortingOrder = 10;
		
		// Hides the object two levels above the wrapper while the particle copy plays.
		player.transform.parent.parent.gameObject.SetActive (false);
		this.renderCamera.gameObject.SetActive (false);
		
		this.playerInner = player;
		
		fadeInStart = false;
		this.gameObject.GetComponent<MeshRenderer>().enabled = true;

        // EntrancePortal uses the particle fade. Portal and VortexPortal shrink from scale 1 to 0
        // while turning. Any other block type leaves the previous animation type in place.
        switch (this.blockType)
        {
            case World.BlockType.EntrancePortal:
			this.teleportAnimationType = TeleportAnimationType.ParticlesOut;
			this.myParentTransform.localScale = Vector3.one;
			this.myParentTransform.eulerAngles = this.eulerAnglesStart;
			break;
            case World.BlockType.Portal:
            case World.BlockType.VortexPortal:
			if(itsScaleOutIntoThisWorld){
				this.teleportAnimationType = TeleportAnimationType.ScaleOutInToCurrentWorld;
			}else{
            this.teleportAnimationType = TeleportAnimationType.ScaleOut;
			}
			this.scaleAnimationTimer = 0f;
			this.localScaleStart = Vector3.one;
			this.localScaleEnd = Vector3.zero;
			this.myParentTransform.localScale = localScaleStart;
			this.myParentTransform.eulerAngles = this.eulerAnglesStart;
			break;
        }
		
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.GoOutPortal, this.blockType, isLocalPlayer ? 0f : Functions.GetDistanceFromLocalPlayer(this.gameObject.transform), -1);
	}
	
	/// <summary>
	/// Starts the arriving effect, using the same render-then-hide order as ActivateOut, and sets
	/// fadeInStart so that FadeOver brings the player back.
	/// </summary>
	public void ActivateIn(GameObject player, World.BlockType blockType){
		
		if (!this.isStarted) {
			MyStart ();
		}
		
		this.blockType = blockType;
		
		this.isFadeOver = false;

		bool isLocalPlayer = false;
		this.playerScript = player.GetComponent<Player>();
		isLocalPlayer = this.playerScript.GetIsLocalPlayer ();

		this.mesh = new Mesh();
		this.playerGameObject = player;
		this.renderCamera.gameObject.SetActive (true);
		this.myParentTransform.position = player.transform.position - this.parentWrapperLocalPositionCorrection;
		player = player.transform.Find (ConfigData.playerWrapperDirectionScale).gameObject;
		this.renderCamera.gameObject.SetActive (true);
		
		ControllerHelper.teleportController.playerForTeleport.Activate (this.playerScript);
		renderCamera.Render ();
		GenerateParticles ();
		ControllerHelper.teleportController.playerForTeleport.Deactivate ();
		
		this.renderCamera.gameObject.SetActive (false);
		
		this.animate = true;
		
		GetComponent<Renderer>().sortingLayerName = "Player";
		GetComponent<Renderer>().sortingOrder = 10;
		
		player.transform.parent.parent.gameObject.SetActive (false);
		this.renderCamera.gameObject.SetActive (false);
		
		this.playerInner = player;
		
		fadeInStart = true;
		this.gameObject.GetComponent<MeshRenderer>().enabled = true;
		
		switch (this.blockType)
		{
		case World.BlockType.EntrancePortal:
            case World.BlockType.CheckPoint:
			    // Reached for EntrancePortal and CheckPoint; this picks CheckPoint whenever
			    // ConfigData counts the block as a checkpoint.
			    if (ConfigData.IsBlockCheckPoint(this.blockType))
			    {
				    this.teleportAnimationType = TeleportAnimationType.CheckPoint;
			    } else
			    {
				    this.teleportAnimationType = TeleportAnimationType.ParticlesIn;
			    }
			
			// player is the wrapper at this point, so these calls run only if the wrapper itself
			// has a Player component.
			if (player.GetComponent<Player> () != null)
            {
                player.GetComponent<Player>().PlayMainAnimation(AnimationNames.Idle, 0f, 0f, 0f);
                player.GetComponent<Player> ().SetPupilsDirection (Player.Direction.Center);
				player.GetComponent<Player> ().SetPupils ();
				player.GetComponent<Player> ().skipFirstFallPlayerDust = true;
                player.GetComponent<Player>().isFirstStartFallDone = false;
            }

            // Particles start invisible and appear one by one as their lifetimes run down.
            FadeIn();
			this.myParentTransform.localScale = Vector3.one;
			this.myParentTransform.eulerAngles = this.eulerAnglesStart;
			break;
            case World.BlockType.VortexPortal:
            case World.BlockType.Portal:
			this.teleportAnimationType = TeleportAnimationType.ScaleIn;
			if (player.GetComponent<Player> () != null)
            {
                player.GetComponent<Player>().PlayMainAnimation(AnimationNames.Idle, 0f, 0f, 0f);
                player.GetComponent<Player> ().SetPupilsDirection (Player.Direction.Center);
				player.GetComponent<Player> ().SetPupils ();
				player.GetComponent<Player> ().skipFirstFallPlayerDust = true;
                player.GetComponent<Player>().isFirstStartFallDone = false;
            }

            // Portal arrivals start opaque and grow from 0 to 1. Particle lifetimes are set but
            // never stepped, because LateUpdate runs only the scale animation for this type.
            FadeOut();
			
			this.scaleAnimationTimer = 0f;
			this.localScaleStart = Vector3.zero;
			this.localScaleEnd = Vector3.one;
			this.myParentTransform.localScale = localScaleStart;
			this.myParentTransform.eulerAngles = this.eulerAnglesStart;
			break;
		}
		
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.GoInPortal, this.blockType, isLocalPlayer ? 0f : Functions.GetDistanceFromLocalPlayer(this.gameObject.transform), -1);
	}
	
	/// <summary>
	/// Steps each live particle and writes its value as the alpha of its four vertices. A dead
	/// particle keeps the value from its last step, which the clamped Lerp has already set to
	/// target. When no particle was alive at the start of this frame, FadeOver ends the effect.
	/// </summary>
	private void UpdateEntrancePortalParticles() {
        // Does nothing during the first two seconds of game time (Time.time) or when there are no
        // particles.
        if (this.particles.Count <= 0 || Time.time < 2f) {
            return;
		}
		int i = 0;
		int count = 0;
		// By index: on .NET writing an element back (particles [i] = p) ends a foreach over the list.
		for (int pi = 0; pi < particles.Count; pi++) {
			Particle p = particles [pi];
			if (p.lifetime > 0f)
            {
				p.Update (this.vPositions [p.index], p);
				count++;
			}
			particles [i] = p;
            // For example, particle 3 owns vertices 12 to 15, and a value of 0.5 gives alpha 127.
            for (int j = (i * 4); j < ((i * 4)+4) && j < colors.Length; j++)
            {
                this.tempColor = colors[j];
                var a = p.value;
                this.tempColor.a = (byte)(a * 255f);
                this.colors[j] = this.tempColor;
            }
			i++;
		}
		// count only counts particles alive before this step. So the frame in which the last one
		// reaches 0 still shows target, and the next frame ends the effect.
		if (count <= 0) {
			
			FadeOver();
		}
		
		this.mesh.colors32 = this.colors;
	}
	
	/// <summary>
	/// Reads renderTexture into a temporary Texture2D and keeps every pixel with nonzero alpha. It
	/// builds one size-by-size quad per kept pixel in texture-pixel coordinates, coloured with that
	/// pixel's RGB at alpha 0. It then adds one Particle per quad and assigns the mesh to the
	/// MeshFilter.
	/// </summary>
	private void GenerateParticles(){
        var index = 0;
        if (pixels == null)
        {
            this.pixels = new Color32[this.renderTexture.width * this.renderTexture.height];
        }
        if (tempColors == null)
        {
            this.tempColors = new Color32[this.renderTexture.width * this.renderTexture.height];
        }
        //sORRY, but ReadPixel - slow
        this.tex = new Texture2D(this.renderTexture.width, this.renderTexture.height, TextureFormat.ARGB32, false);
		// ReadPixels copies from RenderTexture.active, so the render texture has to be made active
		// first.
		RenderTexture.active = this.renderTexture;
		this.tex.ReadPixels(new Rect(0,0,this.renderTexture.width,this.renderTexture.height), 0, 0);
		this.tex.Apply();
		this.pixels = this.tex.GetPixels32 ();
        // The texture is only needed to fetch the pixels; destroying it keeps each activation from
        // leaving one behind.
        UnityEngine.Object.Destroy(this.tex);
        this.vi = 0;
		for (int i = 0; i < this.pixels.Length; i++) {
            if (this.pixels[i].a != 0)
            {
				// Converts the row-major index to coordinates: with width 64, index 130 gives y 2
				// and x 2.
				int y = index / this.renderTexture.width;
				int x = index - y * this.renderTexture.width;
				
				this.vPositions [this.vi].x = x;
				this.vPositions [this.vi].y = y;
				
				this.tempColors [this.vi].r = this.pixels [i].r;
				this.tempColors [this.vi].g = this.pixels [i].g;
				this.tempColors [this.vi].b = this.pixels [i].b;
                // Alpha starts at 0; FadeIn or FadeOut sets it before the mesh is shown.
                this.tempColors[this.vi].a = 0;
                vi++;
			}

            index++;
        }

        this.mestVertices = new Vector3[vi*4];
		this.indicies = new int[vi  * 6];

		
		for (int i = 0; i < vi; i++) {
			// Corners go in the order bottom-left, bottom-right, top-left, top-right, and the
			// triangles below use them as 0-2-1 and 2-3-1.
			this.mestVertices[i * 4] = new Vector3 (this.vPositions[i].x, this.vPositions[i].y, 0);
			this.mestVertices[i * 4 + 1] = new Vector3 (this.vPositions[i].x  + size, this.vPositions[i].y, 0);
			
			this.mestVertices[i * 4 + 2] = new Vector3 (this.vPositions[i].x, this.vPositions[i].y  + size, 0);
			this.mestVertices[i * 4 + 3] = new Vector3 (this.vPositions[i].x  + size, this.vPositions[i].y + size, 0);
		}
		
		for (int i = 0; i < vi; i++) {
			this.indicies[i * 6] = 0 + i * 4;
			this.indicies[i * 6 + 1] =  2 + i * 4;;
			this.indicies[i * 6 + 2] =  1 + i * 4;
			this.indicies[i * 6 + 3] = 2 + i * 4;
			this.indicies[i * 6 + 4] = 3 + i * 4;
			this.indicies[i * 6 + 5] = 1 + i * 4;
		}
		
		this.normals = new Vector3[vi  * 4];
		// All four vertices of a quad take their pixel's colour; for example, vertex 9 uses
		// tempColors[2].
		this.colors = new Color32[vi  * 4];
		for (int i = 0; i < vi*4; i++) {
			this.normals[i] = -Vector3.forward;
			this.colors[i] = this.tempColors [i / 4];
		}
		this.mesh.vertices = this.mestVertices;
		this.mesh.triangles = indicies;
		this.mesh.normals = this.normals;
		this.mesh.colors32 = this.colors;
		this.mesh.name = "TeleportParticles";
		
		if (rand == null) {
			rand = new System.Random();
		}
		for (int i = 0; i < vi; i++) {
			
			Particle p = new Particle();
			
			p.index = i;
            if (ConfigData.IsBlockCheckPoint(this.blockType))
            {
                p.lifetime = ConfigData.playerFadeInTimeFromCheckPoint;
            }
            else {
                // Non-checkpoint lifetimes are random in 0 to 12; FadeIn or FadeOut replaces them
                // before animation.
                p.lifetime = 0 + (float)this.rand.NextDouble() * 12;
            }
            p.target = 1f;
      p.startValue = 0f;
      this.particles.Add (p);
    }

    GetComponent<MeshFilter>().mesh = this.mesh;

    }

    /// <summary>
    /// Advances a 0-to-1 timer at 2.5 per second and lerps scale from localScaleStart to
    /// localScaleEnd and rotation towards two turns. For example, after 0.2 s the timer is 0.5, so
    /// a ScaleOut wrapper is at half size and -360 degrees. At 1 it snaps to the end scale, resets
    /// the rotation and calls FadeOver.
    /// </summary>
    private void UpdateScaleAnimation() {
        this.scaleAnimationTimer += Time.deltaTime * this.scaleAnimationSpeed;
        this.myParentTransform.localScale = Vector3.Lerp(this.localScaleStart, this.localScaleEnd, this.scaleAnimationTimer);
        this.myParentTransform.eulerAngles = Vector3.Lerp(this.eulerAnglesStart, this.eulerAnglesEnd, this.scaleAnimationTimer);
        if (this.scaleAnimationTimer >= 1f) {
            this.myParentTransform.localScale = this.localScaleEnd;
            this.myParentTransform.eulerAngles = this.eulerAnglesStart;
            this.FadeOver();
		}
	}
	
	/// <summary>
	/// Frees the mesh data, stops animation and restores the player. After ActivateIn the hidden
	/// object is shown again and the world buttons refresh. After ActivateOut the Player two levels
	/// above the wrapper is set back to Idle while it stays hidden.
	/// </summary>
	private void FadeOver(){
		this.indicies = null;
		this.mestVertices = null;
		this.colors = null;
		
		Destroy (mesh);
        if (this.particles != null)
        {
            this.particles.Clear();
        }
        this.animate = false;
		
		if (this.fadeInStart) {
			if (this.playerInner != null && this.playerInner.transform.parent != null && this.playerInner.transform.parent.parent != null) {
				this.playerInner.transform.parent.parent.gameObject.SetActive (true);
				if(ControllerHelper.worldButtonsUI != null){
					ControllerHelper.worldButtonsUI.ForceUpdate ();
				}
			}
		} else {
			if (this.playerInner != null && this.playerInner.transform.parent != null && this.playerInner.transform.parent.parent != null &&
			    this.playerInner.transform.parent.parent.GetComponent<Player>() != null) {
                this.playerInner.transform.parent.parent.GetComponent<Player>().PlayMainAnimation(AnimationNames.Idle, 0f, 0f, 0f);
            }
		}
		
		// Hides the particle mesh and deactivates the wrapper, which marks this teleport as free
		// for TeleportController.
		if (this.gameObject != null && this.gameObject.GetComponent<MeshRenderer>() != null) {
			this.gameObject.GetComponent<MeshRenderer>().enabled = false;
		}
		if (this.myTransform != null && this.myTransform.parent!=null) {
			this.myTransform.parent.localScale = Vector3.one;
		}
		if (this.myParentGameObject != null) {
			this.myParentGameObject.SetActive(false);
		}
		
		this.isFadeOver = true;
		
		// On a portal exit back into this world by the local player, the player is reset at the
		// chosen map point, and the portal activation and position are sent through
		// OutgoingMessages.
		if(this.teleportAnimationType == TeleportAnimationType.ScaleOutInToCurrentWorld){
			if(this.playerInner!=null && this.playerInner.transform.parent!=null && this.playerInner.transform.parent.parent!=null && 
			   this.playerInner.transform.parent.parent.GetComponent<Player>()!=null && this.playerInner.transform.parent.parent.GetComponent<Player>().GetIsLocalPlayer()){				
				this.playerInner.transform.parent.parent.GetComponent<Player>().ResetFunctionalityLocal(
					this.targetMapPointScaleOutInToCurrentWorld);
				OutgoingMessages.SendPlayerActivateInPortal(this.targetMapPointScaleOutInToCurrentWorld);
				OutgoingMessages.SendPlayerPosition(this.playerInner.transform.parent.parent.GetComponent<Player>().GetMovementAsBSON(false));
				this.playerInner.transform.parent.parent.GetComponent<Player>().CheckMapPointChange();
			}
		}
	}
	
	/// <summary>
	/// Stops an effect early with the same clean-up as FadeOver but without the Idle or map-point
	/// follow-up. Unlike FadeOver, it reads playerInner's grandparent, the parent transform and the
	/// MeshRenderer directly.
	/// </summary>
	public void Reset(){
		this.indicies = null;
		this.mestVertices = null;
		this.colors = null;
		
		Destroy (mesh);
        if (this.particles != null)
        {
            this.particles.Clear();
        }
        animate = false;
		
		// Only an interrupted arrival shows the hidden player object again.
		if (fadeInStart && this.playerInner != null) {
			this.playerInner.transform.parent.parent.gameObject.SetActive (true);
		}
		this.gameObject.GetComponent<MeshRenderer>().enabled = false;
		this.myTransform.parent.localScale = Vector3.one;
		this.myParentGameObject.SetActive(false);
		isFadeOver = true;
	}
}
