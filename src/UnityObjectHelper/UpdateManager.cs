/*
 * Keeps a list of IUpdatable objects and forwards Unity's Update, FixedUpdate and LateUpdate to
 * each one whose StatusUpdate is true. The instance is created on first access to Inst, on a new
 * GameObject. On destroy it calls OnResetScene on every entry, clears the list and resets inst, so
 * the next access builds a fresh manager.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 *  Update manager singletonclass.
 */
namespace UnityObjectHelper {
	public class UpdateManager : MonoBehaviour {
		
		private static UpdateManager inst = null;

		private List<IUpdatable> updates = new List<IUpdatable>();

		public static UpdateManager Inst {
			get {
				if(inst == null){
					GameObject _gameObject = new GameObject("UpdateManager");
					inst = _gameObject.AddComponent<UpdateManager>();
				}
				return inst;
			}
		}
		/// <summary>
		/// Duplicates are not checked, so an object registered twice is updated twice per frame.
		/// </summary>
		public void RegisterUpdate(IUpdatable update) {
			updates.Add(update);
		}
		public void UnRegisterUpdate(IUpdatable update) {
			if(update == null){
				return;
			}
			// The entry is nulled, not removed, so a loop that is running over the list does not
			// skip the next item; the loops drop null entries.
			int index = updates.IndexOf(update);
			// Only the first matching entry is nulled, so a double registration needs two calls.
			if(index >= 0){
				updates[index] = null;
			}
		}

		void Start () {
		
		}

		void Update () {
			for(int i = 0; i < updates.Count; i++){
				IUpdatable _update = updates[i];
				if(_update == null){
					// Stepping i back keeps the loop from skipping the item that moves into this
					// slot.
					updates.RemoveAt(i);
					i--;
				}else if(_update.StatusUpdate){
					_update.OnUpdate();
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
				}
			}
		}
		void OnDestroy () {
			for(int i = 0; i < updates.Count; i++){
				IUpdatable _update = updates[i];
				if(_update == null){
					updates.RemoveAt(i);
					i--;
				}else{
					_update.OnResetScene();
				}
			}
			updates.Clear();

			inst = null;
		}
	}
}
