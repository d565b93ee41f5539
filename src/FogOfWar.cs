/*
 * Fog overlay built from a mesh with one vertex colour per map cell. Every cell starts opaque
 * black. UpdateFogOpacity lowers a cell's alpha, and LateUpdate pushes the colour array to the
 * mesh at most once per frame, after all updates for that frame.
 */
using UnityEngine;

public class FogOfWar : MonoBehaviour
{
	private void Start()
	{
		if (base.gameObject.GetComponent<MeshFilter>() != null)
		{
			this.mesh = base.gameObject.GetComponent<MeshFilter>().mesh;
			if (this.mesh != null)
			{
				global::UnityEngine.Debug.Log("Fog Of War vertexCount: " + this.mesh.vertexCount);
				this.colors = new Color[this.mesh.vertexCount];
				for (int i = 0; i < this.mesh.vertexCount; i++)
				{
					this.colors[i] = Color.black;
				}
				this.mesh.colors = this.colors;
			}
		}
	}

	private void LateUpdate()
	{
		if (this.isChanged)
		{
			this.mesh.colors = this.colors;
			this.isChanged = false;
		}
	}

	public void UpdateFogOpacity(BasicTypes.Vector2i mapPoint, float opacityValue)
	{
		this.UpdateFogOpacity(mapPoint.x, mapPoint.y, opacityValue);
	}

	/// <summary>
	/// Cell (x, y) maps to vertex y * worldSizeX + x. For example, with worldSizeX 100, cell (3, 2)
	/// maps to vertex 203. Alpha only ever goes down, so once a cell is revealed it stays revealed.
	/// Indices at or past vertexCount are ignored.
	/// </summary>
	public void UpdateFogOpacity(int x, int y, float opacityValue)
	{
		if (this.mesh != null)
		{
			this.updateIndex = y * ControllerHelper.worldController.world.worldSizeX + x;
			if (this.mesh.vertexCount > this.updateIndex && this.colors[this.updateIndex].a > opacityValue)
			{
				this.colors[this.updateIndex].a = opacityValue;
				this.isChanged = true;
			}
		}
	}

	private Mesh mesh;

	private Color[] colors;

	private bool isChanged;

	private int updateIndex;
}
