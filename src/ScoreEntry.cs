/// <summary>
/// One row of a score list as ScoreSystem reads it.
/// </summary>
public class ScoreEntry {
	public int position;
	public string name;
	public int score;
	public string country;
	public bool isYou;
}
