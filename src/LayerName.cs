/*
 * Physics layer names, turned into layer indices with LayerMask.NameToLayer(LayerName.X.ToString()).
 */
public enum LayerName
{
	Block,
	BlockOneWay
}
