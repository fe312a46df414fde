using UnityEngine;

[System.Serializable]
public class ObjectLayer
{
	public int layerIndex;
	
	public ObjectLayer()
	{
		layerIndex = 0;
	}
	
	public ObjectLayer(int layerIndex)
	{
		this.layerIndex = layerIndex;
	}
	
	/// <summary>
	/// Lets an ObjectLayer be used wherever an int layer is expected. A null reference throws here.
	/// </summary>
	public static implicit operator int(ObjectLayer layer)
	{
		return layer.layerIndex;
	}
	
	/// <summary>
	/// Each conversion from int creates a new instance.
	/// </summary>
	public static implicit operator ObjectLayer(int i)
	{
		return new ObjectLayer(i);	
	}
}
