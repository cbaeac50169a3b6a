/// <summary>
/// Four ping kinds, implicitly numbered zero to three in declaration order.
/// </summary>
public enum IMLTVPPingType
{
	IMPRESSION,
	CLICK,
	GOAL_SUCCESS,
	GOAL_FAILURE
}
