// Stand-in for the 2D Toolkit (tk2d), not the real asset: text meshes, sprites, UI items, the
// drop-down menu and the camera settings keep the state that scripts set and read. Nothing is drawn.
using System;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour {
	public string text = string.Empty;
	public Color color = Color.white;
	/// <summary>Rebuilds the mesh in the real toolkit; nothing to build here.</summary>
	public void Commit() {}
}

public class tk2dSprite : MonoBehaviour {
	public Color color = Color.white;
}

public class tk2dUIItem : MonoBehaviour {
	public event Action OnDown;
	public event Action<tk2dUIItem> OnClickUIItem;

	/// <summary>A press on the item: OnDown, then OnClickUIItem.</summary>
	void OnMouseDown() {
		if (OnDown != null) OnDown();
		if (OnClickUIItem != null) OnClickUIItem(this);
	}
}

public class tk2dUIDropDownMenu : MonoBehaviour {
	public int Index;
}

public class tk2dCameraSettings {
	public float orthographicSize = 1f;
}

public class tk2dCamera : MonoBehaviour {
	public tk2dCameraSettings CameraSettings = new tk2dCameraSettings();
}

public class tk2dSpriteCollectionData : MonoBehaviour {}
