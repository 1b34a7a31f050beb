public enum PauseMode
{
	/// <summary>
	/// The trailing comments tell the two pause causes apart.
	/// </summary>
	UserAction,    // for pausing gameplay as determined by the player
	EffectScene,   // for pausing as a result of visual effects
}
