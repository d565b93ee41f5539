/*
 * Shop categories reached by id from outside the shop. Uusimmat ("newest") is the shop's front
 * page, the root node with id 0 that MainMenuShopLogic builds first.
 */
public enum ShopCategory
{
	Uusimmat = 0
}
