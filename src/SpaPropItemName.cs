/*
 * Component that holds a prop item's name and its default and clicked textures.
 */
using UnityEngine;

public class SpaPropItemName : MonoBehaviour {
	public string 		ItemName;
	public Texture2D 	ItemDefaultTexture;
	public Texture2D 	ItemClickTexture;

	void Start () {
	
	}
	
	void Update () {
	
	}
}
