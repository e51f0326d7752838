/// <summary>
/// Names are the data's language keys and, in lower case, the language file names.
/// </summary>
public enum SystemLanguageEx
{
	English,
	Korean,
	Japanese,
	Chinese,
	ChineseSimplified,
	ChineseTraditional,
	French,
	German,
	Russian,
	Spanish,
	Portuguese,
	Indonesian,
	Thai,
	Vietnamese,
	Hindi,
}
