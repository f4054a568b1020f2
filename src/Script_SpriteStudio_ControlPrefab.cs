/*
 * Instantiates the assigned prefab as a child of this object on start; if the new instance has a
 * Script_SpriteStudio_Root, it points that root back at this object and hands it this component's
 * draw manager.
 */
using UnityEngine;
using System;

using Library_SpriteStudio.Utility;


[System.Serializable]
[ExecuteInEditMode]
public class Script_SpriteStudio_ControlPrefab : MonoBehaviour
{
	public Script_SpriteStudio_ManagerDraw InstanceManagerDraw;	// インタフェース参照先

	public UnityEngine.Object PrefabUnderControl;	// スプライトアニメ管理対象Prefab
	// Use this for initialization
	void Start()
	{
		// Prefab有効時に指定のPrefabをインスタンス化して子に登録
		if(null != this.PrefabUnderControl) {
			GameObject	InstanceNew = Library_SpriteStudio.Miscellaneousness.Asset.PrefabInstantiateChild(gameObject, (GameObject)this.PrefabUnderControl, null, false);
			if(null != InstanceNew) {
				Script_SpriteStudio_Root	scriptRoot = InstanceNew.GetComponent<Script_SpriteStudio_Root>();
				if(null != scriptRoot) {
					scriptRoot.InstanceGameObjectControl = gameObject;
					// A draw manager already set on the root is kept; only an unset one takes this
					// component's.
					if(null == scriptRoot.InstanceManagerDraw) {
						scriptRoot.InstanceManagerDraw = InstanceManagerDraw;
					}
				}
			}
		}
	}
}
