/// <summary>
/// Music track kinds: Ambient is 0, Chase is 1.
/// </summary>
public enum MusicTrackType
{
	Ambient,
	Chase
}
