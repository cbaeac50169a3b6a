/// <summary>
/// Marks an icon component that takes add-on marks (UICardIcon, UIIcon).
/// </summary>
public interface IAddon
{
}
