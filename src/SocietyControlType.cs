/// <summary>
/// Society control states numbered from 1, so the default 0 matches no member.
/// </summary>
public enum SocietyControlType
{
	Independent = 1,
	Dependent = 2,
	Controlled = 3
}
