/// <summary>
/// Marks an icon component that shows an amount tip (UICardIcon, UIIcon).
/// </summary>
public interface IAmountTipAddon
{
}
