/// <summary>
/// Three login behaviour options; without explicit values they number 0, 1 and 2.
/// </summary>
public enum FacebookSessionLoginBehavior
{
	SSO_ONLY,
	SSO_WITH_FALLBACK,
	SUPPRESS_SSO
}
