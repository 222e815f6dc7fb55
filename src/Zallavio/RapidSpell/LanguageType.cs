namespace Zallavio.RapidSpell
{
	/// <summary>
	/// The languages whose word parsing rules the checker knows.
	/// </summary>
	public enum LanguageType
	{
		ENGLISH,
		FRENCH,
		DUTCH,
		GERMAN
	}
}
