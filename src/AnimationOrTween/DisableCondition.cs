namespace AnimationOrTween
{
	/// <summary>
	/// Disable condition describes what to do when the animation finishes playing.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Do not do anything special.
		/// </summary>

		DoNotDisable = 0,

		/// <summary>
		/// Disable the game object after animation plays in the forward direction (animation ends)
		/// </summary>

		DisableAfterForward = 1,

		/// <summary>
		/// Disable the game object after the animation plays in reverse (animation starts)
		/// </summary>

		DisableAfterReverse = -1,
	}
}
