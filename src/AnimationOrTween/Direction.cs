namespace AnimationOrTween
{
	/// <summary>
	/// How to play animations.
	/// </summary>

	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1, }
}
