/*
 * Shows a live copy of an assigned model under this object. Setting modelGameObject stores the
 * source in _model, and Reload replaces any earlier copy in _model2 with a fresh instance at the
 * local origin. The getter returns that copy, not the source, and scale is applied to the copy
 * both at once and on every Reload.
 */
using UnityEngine;

public class Model : MonoBehaviour {
	
	#region Values
	[HideInInspector]
	public GameObject _model; // 모델
	[HideInInspector]
	public GameObject _model2; // 렌더될 오브젝트
	[HideInInspector]
	public Animation anim;
	
	[HideInInspector]
	[SerializeField]
	float _scale = 1;
	#endregion
	
	public void Reload() {
		if(_model) {
			if(_model2) {
				// The old copy is destroyed first so only one instance is ever parented here.
				DestroyImmediate(_model2);
			}
			
			GameObject obj = Instantiate(_model);
			// Strips the seven-character "(Clone)" suffix Unity appends to instantiated names and
			// prefixes an underscore.
			obj.name = "_" + obj.name.Substring(0, obj.name.Length-7);
			obj.transform.parent = transform;
			obj.transform.localPosition = new Vector3(0,0,0);
			obj.transform.localRotation = new Quaternion(0, 180, 0, 0);
			
			obj.SetActive(true);
			
			_model2 = obj;
			
			anim = modelGameObject.GetComponent<Animation>();
			
			modelGameObject.transform.parent = transform;
			modelGameObject.transform.localPosition = new Vector3(0,0,0);
			modelGameObject.transform.localRotation = new Quaternion(0, 180, 0, 0);
			
			_model2.transform.localScale = new Vector3(_scale, _scale, _scale);
		}
	}
	
	#region Getter, Setter
	public GameObject modelGameObject {
		get {
			return _model2;
		} set {
			if(value != null) {
				_model = value;
				Reload();
			} else {
				// Clearing destroys the shown copy and forgets the source, so Reload then does
				// nothing.
				if(_model2) {
					DestroyImmediate(_model2);
				}
				
				_model = null;
				_model2 = null;
			}
		}
	}
	
	public float scale {
		get { return _scale; }
		set {
			_scale = value;
			
			// Without a copy the value is only stored, and Reload applies it later.
			if(_model2 != null) {
				_model2.transform.localScale = new Vector3(_scale, _scale, _scale);
			}
		}
	}
	#endregion
	
	#region Extern 
	public static Model Find(string name) {
		GameObject obj = GameObject.Find(name);
		if(obj != null) {
			return obj.GetComponent<Model>();
		} else {
			return null;
		}
	}
	#endregion
	
	#region Static Method
	public static Model Create(string name) {
		GameObject obj = new GameObject(name);
		return obj.AddComponent<Model>();
	}
	#endregion
}
