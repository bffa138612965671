namespace UnityObjectHelper {
	/// <summary>
	/// A plain object that UpdateManager calls each frame while StatusUpdate is true.
	/// </summary>
	public interface IUpdatable {
		void OnAwake();
		void OnStart();
		void OnUpdate();
		void OnFixedUpdate();
		void OnLateUpdate();
		void OnResetScene();
		bool StatusUpdate { get; set; }
	}
}
