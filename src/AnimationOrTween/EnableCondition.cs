namespace AnimationOrTween
{
	/// <summary>
	/// Enable condition describes what to do when the animation is enabled.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Don't do anything. The object is presumed to be actively playing.
		/// </summary>

		DoNothing = 0,

		/// <summary>
		/// Enable the object and force the animation to play from the start.
		/// </summary>

		EnableThenPlay = 1,

		/// <summary>
		/// Do nothing if the object is disabled, or the animation is playing.
		/// </summary>

		IgnoreDisabledState = 2,
	}
}
