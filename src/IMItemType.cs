/// <summary>
/// Three item kinds, with implicit values zero through two, in order.
/// </summary>
public enum IMItemType
{
	CONSUMABLE,
	DURABLE,
	PERSONALIZATION
}
