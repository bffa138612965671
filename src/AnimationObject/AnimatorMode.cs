namespace AnimationObject
{
	/// <summary>
	/// TimeAnimate takes the value as seconds in all, SpeedAnimate as a step per frame.
	/// </summary>
	public enum AnimatorMode
	{
		TimeAnimate,
		SpeedAnimate
	}
}
