/*
 * Callback types, one taking nothing and one taking a value.
 */
namespace AnimationObject
{
	public delegate void AnimationAction();

	public delegate void AnimationAction<T>(T value);
}
