/// <summary>
/// Called by AudioManager when a sound started with Play has finished.
/// </summary>
public delegate void OnDonePlaying();
