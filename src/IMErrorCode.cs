/// <summary>
/// Six error outcomes, numbered implicitly from zero in declaration order.
/// </summary>
public enum IMErrorCode
{
	INVALID_REQUEST,
	INTERNAL_ERROR,
	NO_FILL,
	DO_MONETIZE,
	DO_NOTHING,
	NETWORK_ERROR
}
