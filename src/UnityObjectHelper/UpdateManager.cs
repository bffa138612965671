using UnityEngine;
using System.Collections.Generic;

/**
 *  Update manager singletonclass.
 */
namespace UnityObjectHelper {
	public class UpdateManager : MonoBehaviour {
		
		private static UpdateManager inst = null;

		private List<IUpdatable> updates = new List<IUpdatable>();

		/// <summary>
		/// Created on first access. After OnDestroy clears inst, the next access builds a new host
		/// object.
		/// </summary>
		public static UpdateManager Inst {
			get {
				if(inst == null){
					GameObject _gameObject = new GameObject("UpdateManager");
					inst = _gameObject.AddComponent<UpdateManager>();
				}
				return inst;
			}
		}
		public void RegisterUpdate(IUpdatable update) {
			updates.Add(update);
		}
		public void UnRegisterUpdate(IUpdatable update) {
			if(update == null){
				return;
			}
			updates.Remove(update);
		}

		void Start () {
		
		}

		void Update () {
			// Null entries, and items that unregister themselves in their callback, leave the list
			// in place, with i-- so the next item is not skipped; items with StatusUpdate false
			// stay registered.
			for(int i = 0; i < updates.Count; i++){
				IUpdatable _update = updates[i];
				if(_update == null){
					updates.RemoveAt(i);
					i--;
				}else if(_update.StatusUpdate){
					_update.OnUpdate();
					if(i >= updates.Count || updates[i] != _update){
						i--;
					}
				}
			}
		}
		void FixedUpdate () {
			for(int i = 0; i < updates.Count; i++){
				IUpdatable _update = updates[i];
				if(_update == null){
					updates.RemoveAt(i);
					i--;
				}else if(_update.StatusUpdate){
					_update.OnFixedUpdate();
					if(i >= updates.Count || updates[i] != _update){
						i--;
					}
				}
			}
		}
		void LateUpdate () {
			for(int i = 0; i < updates.Count; i++){
				IUpdatable _update = updates[i];
				if(_update == null){
					updates.RemoveAt(i);
					i--;
				}else if(_update.StatusUpdate){
					_update.OnLateUpdate();
					if(i >= updates.Count || updates[i] != _update){
						i--;
					}
				}
			}
		}
		/// <summary>
		/// Every remaining item gets OnResetScene before the list is emptied.
		/// </summary>
		void OnDestroy () {
			for(int i = 0; i < updates.Count; i++){
				IUpdatable _update = updates[i];
				if(_update == null){
					updates.RemoveAt(i);
					i--;
				}else{
					_update.OnResetScene();
					if(i >= updates.Count || updates[i] != _update){
						i--;
					}
				}
			}
			updates.Clear();

			inst = null;
		}
	}
}
