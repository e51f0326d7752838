/// <summary>
/// Achievement triggers of the local mails (JsonParse.FindLocalMail); none is named yet.
/// </summary>
public enum AchivementItems
{
}
