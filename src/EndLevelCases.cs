/// <summary>
/// Byte-sized enum naming how a level ends, including an unknown case.
/// </summary>
public enum EndLevelCases : byte
{
	Live, Completed, Failed, Unknown
}
