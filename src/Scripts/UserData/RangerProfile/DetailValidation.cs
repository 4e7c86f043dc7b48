/// <summary>
/// Two values with implicit numbers: EMAIL is 0 and CONFIRM is 1.
/// </summary>
public enum DetailValidation
{
	EMAIL,
	CONFIRM
}
