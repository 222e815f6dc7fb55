namespace Zallavio.RapidSpell
{
	/// <summary>
	/// The spell checking engine, as RapidSpellChecker implements it.
	/// </summary>
	public interface ICheckerEngine
	{
	}
}
