/*
 * Keeps one shared object pool for each main-menu prefab (stars, ring parts, planet buttons, shop
 * and item buttons, popups, news buttons and a helper bubble) and exposes a static Get/Return pair
 * per pool. Awake builds a GameObjectPool from every prefab assigned in the Inspector and stores
 * it in a static field. From then on, any code can call the static methods without holding a
 * reference to this component. Awake must run before any Get or Return. Each object taken from a
 * pool should go back through the Return method of that same pool.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The prefab fields are per-instance Inspector values, but the pools are static, so one
/// component's Awake fills pools that the whole program shares.
/// </summary>
public class MainMenuPoolManager : MonoBehaviour {

	[Header ("Stars")]
	public GameObject prefabStarSM;
	public GameObject prefabStarMD;
	public GameObject prefabStarLG;
	public GameObject prefabStarXL;
	public GameObject prefabRingPart;

	/// <summary>
	/// Static pools stay alive across instances of this component; a later instance's Awake
	/// replaces any pool whose prefab it has assigned.
	/// </summary>
	private static IPool<GameObject> poolStarSM;
	private static IPool<GameObject> poolStarMD;
	private static IPool<GameObject> poolStarLG;
	private static IPool<GameObject> poolStarXL;
	private static IPool<GameObject> poolRingPart;

	[Header ("Planet Buttons")]
	public GameObject prefabButtonSmallPlanet;
	public GameObject prefabButtonMediumPlanet;
	public GameObject prefabButtonLargePlanet;

	/// <summary>
	/// These stay null until an Awake runs with the matching prefab set. Calling their Get or
	/// Return before that throws a NullReferenceException.
	/// </summary>
	private static IPool<GameObject> poolButtonSmallPlanet;
	private static IPool<GameObject> poolButtonMediumPlanet;
	private static IPool<GameObject> poolButtonLargePlanet;

	[Header ("Shop Buttons")]
	public GameObject prefabButtonShopMainCategory;
	public GameObject prefabButtonShopItem;
	public GameObject prefabButtonShopSubItem;
	public GameObject prefabButtonShopItemHighlighted;

	/// <summary>
	/// The shop pools follow the same rule: each is set only by an Awake whose matching shop prefab
	/// is assigned.
	/// </summary>
	private static IPool<GameObject> poolButtonShopMainCategory;
	private static IPool<GameObject> poolButtonShopItem;
	private static IPool<GameObject> poolButtonShopSubItem;
	private static IPool<GameObject> poolButtonShopItemHighlighted;

	[Header ("Items")]
	public GameObject prefabItemPackPlaceholder;
	public GameObject prefabButtonShopRandomItem;

	/// <summary>
	/// Filled in the "Instatiate Items" region of Awake, and only when the matching prefab field is
	/// set.
	/// </summary>
	private static IPool<GameObject> poolItemPackPlaceholder;
	private static IPool<GameObject> poolButtonShopRandomItem;

	[Header ("Popups")]
	public GameObject prefabPopupWithOneButtonAndClose;
	public GameObject prefabPopupWithScrollGroup;
	public GameObject prefabPopupWithRandomBoxes;
	public GameObject prefabPopupWithDescriptionAndClose;
	public GameObject prefabPopupAccount;
	public GameObject prefabPopupWithTwoButtonsAndAccept;

	/// <summary>
	/// Six popup pools, each built from the popup prefab of the same name.
	/// </summary>
	private static IPool<GameObject> poolPopupWithOneButtonAndClose;
	private static IPool<GameObject> poolPopupWithScrollGroup;
	private static IPool<GameObject> poolPopupWithRandomBoxes;
	private static IPool<GameObject> poolPopupWithDescriptionAndClose;
	private static IPool<GameObject> poolPopupAccount;
	private static IPool<GameObject> poolPopupWithTwoButtonsAndAccept;

	[Header ("News Button")]
	public GameObject prefabButtonNewsItem1x3;
	public GameObject prefabButtonNewsItem2x3;
	public GameObject prefabButtonNewsItem3x3;
	/// <summary>
	/// The three news-button pools each get the argument 3 in Awake.
	/// </summary>
	private static IPool<GameObject> poolButtonNewsItem1x3;
	private static IPool<GameObject> poolButtonNewsItem2x3;
	private static IPool<GameObject> poolButtonNewsItem3x3;

	[Header("Helper Bubble")]
	public GameObject prefabHelperBubble;
	/// <summary>
	/// The only pool in its group; it is built only when prefabHelperBubble is assigned.
	/// </summary>
	private static IPool<GameObject> poolHelperBubble;

	/// <summary>
	/// Each pool is created only when its prefab is assigned, so an empty Inspector slot leaves
	/// that static field unchanged. On first load it stays null; after an earlier instance it keeps
	/// that instance's pool.
	/// </summary>
	private void Awake () {

		#region Instantiate Stars
		// Worked case: with prefabStarSM assigned, poolStarSM becomes a new GameObjectPool built
		// from it with the argument 10. With the slot empty, the assignment is skipped.
		if(prefabStarSM != null)
		{
			poolStarSM = new GameObjectPool(prefabStarSM, 10);
		}

		if(prefabStarMD != null)
		{
			poolStarMD = new GameObjectPool(prefabStarMD, 35);
		}

		if(prefabStarLG != null)
		{
			poolStarLG = new GameObjectPool(prefabStarLG, 20);
		}

		if(prefabStarXL != null)
		{
			poolStarXL = new GameObjectPool(prefabStarXL, 10);
		}

		if(prefabRingPart != null)
		{
			// The ring-part pool gets 130, the largest number passed to any pool constructor here.
			poolRingPart = new GameObjectPool(prefabRingPart, 130);
		}
		#endregion

		#region Instantiate Planet Buttons
		if(prefabButtonSmallPlanet != null)
		{
			poolButtonSmallPlanet = new GameObjectPool(prefabButtonSmallPlanet, 10);
		}
		if(prefabButtonMediumPlanet != null)
		{
			poolButtonMediumPlanet = new GameObjectPool(prefabButtonMediumPlanet, 10);
		}
		if(prefabButtonLargePlanet != null)
		{
			poolButtonLargePlanet = new GameObjectPool(prefabButtonLargePlanet, 10);
		}
		#endregion

		#region Instantiate Shop Buttons
		if(prefabButtonShopMainCategory != null)
		{
			poolButtonShopMainCategory = new GameObjectPool(prefabButtonShopMainCategory, 3);
		}
		if(prefabButtonShopItem != null)
		{
			poolButtonShopItem = new GameObjectPool(prefabButtonShopItem, 10);
		}
		// This uses UnityEngine.Object's implicit bool conversion, which is false for a null or
		// destroyed object. It therefore behaves like the "!= null" checks used elsewhere in this
		// method.
		if(prefabButtonShopSubItem)
		{
			poolButtonShopSubItem = new GameObjectPool(prefabButtonShopSubItem, 10);
		}
		if(prefabButtonShopItemHighlighted)
		{
			// The highlighted shop item pool gets the argument 1, as do most popup pools below.
			poolButtonShopItemHighlighted = new GameObjectPool(prefabButtonShopItemHighlighted, 1);
		}
		#endregion

		#region Instatiate Items

		if(prefabItemPackPlaceholder != null)
		{
			poolItemPackPlaceholder = new GameObjectPool(prefabItemPackPlaceholder, 5);
		}
		if(prefabButtonShopRandomItem != null)
		{
			poolButtonShopRandomItem = new GameObjectPool(prefabButtonShopRandomItem, 5);
		}

		#endregion

		#region Instantiate Popups
		if(prefabPopupWithOneButtonAndClose != null)
		{
			poolPopupWithOneButtonAndClose = new GameObjectPool(prefabPopupWithOneButtonAndClose, 1);
		}
		if(prefabPopupWithScrollGroup)
		{
			poolPopupWithScrollGroup = new GameObjectPool(prefabPopupWithScrollGroup, 1);
		}
		if(prefabPopupWithRandomBoxes)
		{
			poolPopupWithRandomBoxes = new GameObjectPool(prefabPopupWithRandomBoxes, 1);
		}
		if(prefabPopupWithDescriptionAndClose)
		{
			poolPopupWithDescriptionAndClose = new GameObjectPool(prefabPopupWithDescriptionAndClose, 1);
		}
		if(prefabPopupAccount)
		{
			// The account popup is the only popup pool given 2 instead of 1.
			poolPopupAccount = new GameObjectPool(prefabPopupAccount,2);
		}
		if(prefabPopupWithTwoButtonsAndAccept)
		{
			poolPopupWithTwoButtonsAndAccept = new GameObjectPool(prefabPopupWithTwoButtonsAndAccept,1);
		}
		#endregion
		#region News Item
		if(prefabButtonNewsItem1x3 != null)
		{
			poolButtonNewsItem1x3 = new GameObjectPool(prefabButtonNewsItem1x3, 3);
		}	
		if(prefabButtonNewsItem2x3 != null)
		{
			poolButtonNewsItem2x3 = new GameObjectPool(prefabButtonNewsItem2x3, 3);
		}		
		if(prefabButtonNewsItem3x3 != null)
		{
			poolButtonNewsItem3x3 = new GameObjectPool(prefabButtonNewsItem3x3, 3);
		}			
		#endregion
		#region HelperBubble
		// Last pool set up. Every Get or Return below depends on its field having been assigned
		// here or by an earlier Awake.
		if(prefabHelperBubble != null){
			poolHelperBubble = new GameObjectPool(prefabHelperBubble,3);
		}
		#endregion
	}

	/* ----------------------------------------------------------------
	 * Stars
	 * -------------------------------------------------------------- */
	#region StarSM
	public static GameObject GetStarSM(){
		// Hands the request straight to the shared pool. The result is whatever IPool.Get returns
		// for this prefab.
		return poolStarSM.Get();
	}
	
	public static void ReturnStarSM(GameObject _gameObject){
		// Gives a small star back to the pool it came from. It should not be passed to a different
		// pool's Return.
		poolStarSM.Return(_gameObject);
	}
	#endregion
	#region StarMD
	public static GameObject GetStarMD(){
		return poolStarMD.Get();
	}
	
	public static void ReturnStarMD(GameObject _gameObject){
		poolStarMD.Return(_gameObject);
	}
	#endregion
	#region StarLG
	public static GameObject GetStarLG(){
		return poolStarLG.Get();
	}
	
	public static void ReturnStarLG(GameObject _gameObject){
		poolStarLG.Return(_gameObject);
	}
	#endregion
	#region StarXL
	public static GameObject GetStarXL(){
		return poolStarXL.Get();
	}
	
	public static void ReturnStarXL(GameObject _gameObject){
		poolStarXL.Return(_gameObject);
	}
	#endregion
	#region StarRing
	public static GameObject GetRingPart(){
		// Ring parts use their own pool, separate from the four star sizes.
		return poolRingPart.Get();
	}
	
	public static void ReturnRingPart(GameObject _gameObject){
		poolRingPart.Return(_gameObject);
	}
	#endregion

	/* ----------------------------------------------------------------
	 * Planet Buttons
	 * -------------------------------------------------------------- */
	#region Planet Small
	public static GameObject GetButtonSmallPlanet(){
		// Small, medium and large planet buttons each come from their own pool, so each must go
		// back through its own Return method.
		return poolButtonSmallPlanet.Get();
	}
	
	public static void ReturnButtonSmallPlanet(GameObject _gameObject){
		poolButtonSmallPlanet.Return(_gameObject);
	}
	#endregion
	#region Planet Medium
	public static GameObject GetButtonMediumPlanet(){
		return poolButtonMediumPlanet.Get();
	}
	
	public static void ReturnButtonMediumPlanet(GameObject _gameObject){
		poolButtonMediumPlanet.Return(_gameObject);
	}
	#endregion
	#region Planet Large
	public static GameObject GetButtonLargePlanet(){
		return poolButtonLargePlanet.Get();
	}
	
	public static void ReturnButtonLargePlanet(GameObject _gameObject){
		poolButtonLargePlanet.Return(_gameObject);
	}
	#endregion

	/* ----------------------------------------------------------------
	 * Shop Buttons
	 * -------------------------------------------------------------- */
	#region Shop Main Category
	public static GameObject GetButtonShopMainCategory(){
		// Static access to the main-category shop button pool. It throws if no Awake has assigned
		// prefabButtonShopMainCategory.
		return poolButtonShopMainCategory.Get();
	}
	
	public static void ReturnButtonShopMainCategory(GameObject _gameObject){
		poolButtonShopMainCategory.Return(_gameObject);
	}
	#endregion
	#region Shop Item 
	public static GameObject GetButtonShopItem(){
		return poolButtonShopItem.Get();
	}
	
	public static void ReturnButtonShopItem(GameObject _gameObject){
		poolButtonShopItem.Return(_gameObject);
	}
	#endregion
	#region Shop Item Highlighted
	public static GameObject GetButtonShopItemHighlighted(){
		// Draws from the pool built with the argument 1 in Awake.
		return poolButtonShopItemHighlighted.Get();
	}
	
	public static void ReturnButtonShopItemHighlighted(GameObject _gameObject){
		poolButtonShopItemHighlighted.Return(_gameObject);
	}
	#endregion
	#region Shop Sub Item
	public static GameObject GetButtonShopSubItem(){
		// Sub-item buttons have their own pool, separate from the plain shop item pool.
		return poolButtonShopSubItem.Get();
	}
	
	public static void ReturnButtonShopSubItem(GameObject _gameObject){
		poolButtonShopSubItem.Return(_gameObject);
	}
	#endregion

	/* ----------------------------------------------------------------
	 * Items
	 * -------------------------------------------------------------- */
	#region Item Pack Placeholder
	
	public static GameObject GetItemPackPlaceholder(){
		// Pack placeholders are drawn from the pool built with the argument 5.
		return poolItemPackPlaceholder.Get();
	}
	
	public static void ReturnItemPackPlaceholder(GameObject _gameObject){
		poolItemPackPlaceholder.Return(_gameObject);
	}
	#endregion

	#region Item Random Item
	public static GameObject GetButtonShopRandomItem(){
		// The random-item shop button lives in the Items group and is separate from the shop item
		// pools.
		return poolButtonShopRandomItem.Get();
	}
	
	public static void ReturnButtonShopRandomItem(GameObject _gameObject){
		poolButtonShopRandomItem.Return(_gameObject);
	}
	#endregion

	/* ----------------------------------------------------------------
	 * Popups
	 * -------------------------------------------------------------- */
	#region Popup Account
	public static GameObject GetPopupAccount(){
		// The account popup pool is the one built with the argument 2.
		return poolPopupAccount.Get();
	}
	
	public static void ReturnPopupAccount(GameObject _gameObject){
		poolPopupAccount.Return(_gameObject);
	}	
	#endregion
	#region Popup With Description 
	public static GameObject GetPopupWithDescriptionAndClose(){
		// Each popup layout has its own pool, so a popup must be returned through the method for
		// its own layout.
		return poolPopupWithDescriptionAndClose.Get();
	}
	
	public static void ReturnPopupWithDescriptionAndClose(GameObject _gameObject){
		poolPopupWithDescriptionAndClose.Return(_gameObject);
	}
	#endregion
	#region Popup With One Button
	public static GameObject GetPopupWithOneButtonAndClose(){
		return poolPopupWithOneButtonAndClose.Get();
	}
	
	public static void ReturnPopupWithOneButtonAndClose(GameObject _gameObject){
		poolPopupWithOneButtonAndClose.Return(_gameObject);
	}
	#endregion
	#region Popup With Random Boxes
	public static GameObject GetPopupWithRandomBoxes(){
		// Holds the popup built from prefabPopupWithRandomBoxes.
		return poolPopupWithRandomBoxes.Get();
	}
	
	public static void ReturnPopupWithRandomBoxes(GameObject _gameObject){
		poolPopupWithRandomBoxes.Return(_gameObject);
	}
	#endregion
	#region Popup With Scroll Group
	public static GameObject GetPopupWithScrollGroup(){
		// Holds the popup built from prefabPopupWithScrollGroup.
		return poolPopupWithScrollGroup.Get();
	}
	
	public static void ReturnPopupWithScrollGroup(GameObject _gameObject){
		poolPopupWithScrollGroup.Return(_gameObject);
	}
	#endregion
	#region Popup With Two Buttons
	public static GameObject GetPopupWithTwoButtonsAndAccept(){
		// Holds the popup built from prefabPopupWithTwoButtonsAndAccept.
		return poolPopupWithTwoButtonsAndAccept.Get();
	}
	
	public static void ReturnPopupWithTwoButtonsAndAccept(GameObject _gameObject){
		poolPopupWithTwoButtonsAndAccept.Return(_gameObject);
	}
	#endregion

	/* ----------------------------------------------------------------
	 * News Button
	 * -------------------------------------------------------------- */
	#region 1x3
	public static GameObject GetButtonNewsItem1x3(){
		// The 1x3, 2x3 and 3x3 news buttons are three separate pools, each built with the argument
		// 3.
		return poolButtonNewsItem1x3.Get();
	}
	
	public static void ReturnButtonNewsItem1x3(GameObject _gameObject){
		poolButtonNewsItem1x3.Return(_gameObject);
	}
	#endregion

	#region 2x3
	public static GameObject GetButtonNewsItem2x3(){
		// Serves the 2x3 size only; return the object through ReturnButtonNewsItem2x3.
		return poolButtonNewsItem2x3.Get();
	}
	
	public static void ReturnButtonNewsItem2x3(GameObject _gameObject){
		poolButtonNewsItem2x3.Return(_gameObject);
	}
	#endregion

	#region 3x3
	public static GameObject GetButtonNewsItem3x3(){
		// Serves the 3x3 size only; return the object through ReturnButtonNewsItem3x3.
		return poolButtonNewsItem3x3.Get();
	}
	
	public static void ReturnButtonNewsItem3x3(GameObject _gameObject){
		poolButtonNewsItem3x3.Return(_gameObject);
	}
	#endregion

	#region Helper Bubble
	public static GameObject GetHelperBubble(){
		// Serves the helper bubble. It throws a NullReferenceException if no Awake has set
		// poolHelperBubble.
		return poolHelperBubble.Get();
	}

	public static void ReturnHelperBubble(GameObject _gameObject){
		// Pairs with GetHelperBubble, and sends the bubble back to the same static pool it was
		// drawn from.
		poolHelperBubble.Return(_gameObject);
	}
	#endregion
}
