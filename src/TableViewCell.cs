/// <summary>
/// A Button used as one TableView row. TableView sets row, tableView and _animationHeight, and
/// switches _isSetuped and _hasNewMaterial as the row enters and leaves the screen. staticComponent
/// lists the children whose textures survive going off screen. Awake builds the material and mesh,
/// and the mesh is marked dynamic.
/// </summary>
public class TableViewCell : Button {
	
	[UnityEngine.HideInInspector]
	public int row;
    [UnityEngine.HideInInspector]
    public TableView tableView;
	
	//方便动态修改width
	[UnityEngine.HideInInspector]
	public float _animationWidth;
	//方便动态修改height
	[UnityEngine.HideInInspector]
	public float _animationHeight;
	[UnityEngine.HideInInspector]
	public bool _isSetuped;
	[UnityEngine.HideInInspector]
	public bool _hasNewMaterial;
	
	[UnityEngine.HideInInspector]
	public System.Collections.ArrayList staticComponent;

    public void UpdateMesh (bool forceCreate = true) {
        base.UpdateMesh(forceCreate);
        GetComponent<UnityEngine.MeshFilter> ().sharedMesh.MarkDynamic ();
    }

	void Awake () {
		CreateMaterial(false);
		UpdateMesh(false);
		// Must exist before TableView's first visibility pass adds to it.
		staticComponent = new System.Collections.ArrayList();
		texture = texture;
	}

	void Update () {
		// Re-enables the collider on every frame.
		GetComponent<UnityEngine.Collider>().enabled = true;
	}
}
